/*
 * Declares local COM definitions of the workbook and worksheet interfaces. A cast of a live workbook
 * or sheet to one queries it for the interface with the same GUID, so the add-in can call it through
 * them (no TypeIdentifier: that would hide them from the host's implementation). Each member's DispId ties it to the matching Excel member.
 * Sheets and parents come back either as interfaces or as untyped IDispatch objects. Optional
 * VARIANT arguments let callers pass only what they need.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport]
    [GuidAttribute("000208DA-0000-0000-C000-000000000046")]
    public interface _Workbook
    {
        [DispId(148)]
        Microsoft.Office.Interop.Excel.Application Application { [DispId(148), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// LCIDConversion(0) makes the runtime insert the locale id as the first unmanaged
        /// argument, so managed callers pass nothing for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(304)]
        [LCIDConversion(0)]
        void Activate();

        /// <summary>
        /// Typed as object because it comes back through IDispatch. A cast to _Worksheet queries
        /// the object for that interface and throws InvalidCastException if the active sheet
        /// doesn't support it.
        /// </summary>
        [DispId(307)]
        object ActiveSheet
        {
            [DispId(307)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// All three arguments are optional VARIANTs, and any that is omitted goes over as missing.
        /// LCIDConversion(3) appends the locale id after the third argument, so the unmanaged call
        /// takes four.
        /// </summary>
        [LCIDConversion(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(277)]
        void Close(
          [MarshalAs(UnmanagedType.Struct), In, Optional] object SaveChanges,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object Filename,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object RouteWorkbook);

        [DispId(288)]
        Microsoft.Office.Interop.Excel.XlFileFormat FileFormat { [DispId(288), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(289)]
        string FullName { [DispId(289), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Getter only: a workbook's name can't be set here, unlike _Worksheet.Name.
        /// </summary>
        [DispId(110)]
        string Name { [DispId(110)] [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(442)]
        Microsoft.Office.Interop.Excel.Names Names
        {
            [DispId(442)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(291)]
        string Path { [DispId(291), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [LCIDConversion(0)]
        [DispId(283)]
        void Save();

        /// <summary>
        /// LCIDConversion(1) places the locale id after Filename.
        /// </summary>
        [DispId(175)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [LCIDConversion(1)]
        void SaveCopyAs([MarshalAs(UnmanagedType.Struct), In, Optional] object Filename);

        [DispId(494)]
        Microsoft.Office.Interop.Excel.Sheets Worksheets
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(494)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Eleven VARIANTs plus AccessMode make twelve arguments, so LCIDConversion(12) puts the
        /// locale id thirteenth, after Local. AccessMode is passed as a plain enum and defaults to
        /// xlNoChange when omitted.
        /// </summary>
        [LCIDConversion(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1925)]
        void SaveAs(
          [MarshalAs(UnmanagedType.Struct), In, Optional] object Filename,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object FileFormat,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object Password,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object WriteResPassword,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object ReadOnlyRecommended,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object CreateBackup,
          [In, Optional, DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object ConflictResolution,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object AddToMru,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object TextCodepage,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object TextVisualLayout,
          [MarshalAs(UnmanagedType.Struct), In, Optional] object Local);
    }

    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        /// <summary>
        /// Returned as an untyped IDispatch object; cast it to the interface you expect.
        /// </summary>
        [DispId(150)]
        object Parent
        {
            [DispId(150)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        [DispId(304)]
        [LCIDConversion(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Activate();

        [DispId(486)]
        int Index { [LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall), DispId(486)] get; }

        [DispId(110)]
        string Name { [DispId(110)] [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [DispId(110), MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.BStr)] [param: In] set; }

        [DispId(235)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [LCIDConversion(1)]
        void Select([MarshalAs(UnmanagedType.Struct), In, Optional] object Replace);

        [DispId(238)]
        Microsoft.Office.Interop.Excel.Range Cells
        {
            [DispId(238)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Both argument and result are VARIANTs, so the returned object's runtime type depends on
        /// what the expression yields.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [LCIDConversion(1)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Evaluate([MarshalAs(UnmanagedType.Struct), In] object Name);

        [DispId(442)]
        Microsoft.Office.Interop.Excel.Names Names { [DispId(442), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// IndexerName("Range") exposes this indexer under the name Range, while C# still writes
        /// sheet["A1"]. Cell2 is optional: one argument gives a single address, and two give the
        /// opposite corners of a block.
        /// </summary>
        [DispId(197)]
        [IndexerName("Range")]
        Microsoft.Office.Interop.Excel.Range this[[MarshalAs(UnmanagedType.Struct), In] object Cell1, [MarshalAs(UnmanagedType.Struct), In, Optional] object Cell2] { [DispId(197), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(108)]
        Microsoft.Office.Interop.Excel.XlSheetType Type { [DispId(108), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(412)]
        Microsoft.Office.Interop.Excel.Range UsedRange { [DispId(412), LCIDConversion(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(575)]
        Microsoft.Office.Interop.Excel.Comments Comments { [DispId(575), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
