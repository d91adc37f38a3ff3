/*
 * Defines modal states and selection-style flags for the reference editor.
 */
namespace Teldazo.UI
{
  public enum RECModalState
  {
    None,
    Modal,
    Modeless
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
      refSelStyleFlags = 7
  };
}
