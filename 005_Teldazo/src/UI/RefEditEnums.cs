/*
 * Defines modal states and selection-style flags for the reference editor.
 */
namespace Teldazo.UI
{
  public enum RECModalState
  {
    None,
    Modal,
    Modeless,
    /// <summary>
    /// Leaves the host's modal state as it is when an edit session begins.
    /// </summary>
    Normal,
    Idle
  };

  public enum RefStyle
  {
      refAreaSel = 0,
      refSingleCellSel = 1,
      refMultiAreasSel = 2,
      refRelativeAddress = 4,
      refExternalAddress = 8,
      /// <summary>
      /// Seven is 1|2|4, a mask over the three low flags.
      /// </summary>
      refSelStyleFlags = 7,
      /// <summary>
      /// Styles named by the forms and grid cells, in terms of the flags above: a plain or
      /// single-area pick, a pick that may add areas, and an A1 address of the area picked (a
      /// cell or a data range).
      /// </summary>
      Normal = refAreaSel,
      xlMergeSingleArea = refAreaSel,
      xlMergeMultiArea = refMultiAreasSel,
      A1 = refAreaSel
  };
}
