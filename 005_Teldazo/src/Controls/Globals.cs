/*
 * Routes the controls' calls to the spreadsheet host through a COM object bound late by member
 * name. Globals.Current builds one DefaultGlobals on first read from the static _GlobConn and
 * keeps it, so _GlobConn must be set before that first read; later changes are not seen. If
 * _GlobConn is null, the object is created from a fixed class ID. Otherwise the supplied object is
 * used as it is. Every DefaultGlobals member then forwards to that object through
 * Type.InvokeMember. WindowsAPI holds a few mouse message IDs, Win32 boolean values and user32
 * imports for enabling windows.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;


namespace Teldazo.Controls
{
    internal class DefaultGlobals : GlobalsInterface
    {
        /// <summary>
        /// _RSPType is the type whose members are looked up by name on each call, and _RSPObject is
        /// the target of every one of those calls.
        /// </summary>
        Type _RSPType;
        object _RSPObject;
        Excel.Application _Application;

        // Allows RSP-Object to be passed, or null to create RSP-Object on Library
        internal DefaultGlobals(object rspObject)
        {
            if (rspObject == null)
            {
                // CreateInstance throws if no COM class is registered under this class ID, so
                // building the default connection fails at this point rather than on a later call.
                _RSPType = Type.GetTypeFromCLSID(
                    new Guid("91A8306D-F1C7-4DA4-98FC-D41380B76E67"));

                _RSPObject = System.Activator.CreateInstance(_RSPType);
            }
            else
            {
                // The supplied object's runtime type is used for binding, so its members are
                // looked up by name when each call is made.
                _RSPType = rspObject.GetType();
                _RSPObject = rspObject;
            }
        }


        /// <summary>
        /// A null worksheet selects the one-argument member GetRangeName; any other worksheet
        /// selects GetRangeName2, which receives the range text and the sheet.
        /// </summary>
        public string GetRangeName(string strRange, object wksActive)
        {
            if (wksActive == null)
                return (string)_RSPType.InvokeMember("GetRangeName", BindingFlags.InvokeMethod, null,
                    _RSPObject, new object[] { strRange });
            else
                return (string)_RSPType.InvokeMember("GetRangeName2", BindingFlags.InvokeMethod, null,
                    _RSPObject, new object[] { strRange, wksActive });        
        }

        public void FocusExcel()
        {
            _RSPType.InvokeMember("FocusExcel", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { });  
        }

        public Excel.Application Application
        {
            get
            {
                // While _Application is null, the host is asked again on every read and the result
                // is not stored.
                if(_Application == null)
                    return (Excel.Application)_RSPType.InvokeMember("Application", BindingFlags.GetProperty, null,
                        _RSPObject, new object[] { });
                else
                    return _Application;
            }
        }

        public double ExcelVersion 
        {
            get
            {
                // Any failure falls back to 12, including a missing member or a result that is not
                // a boxed double; for example, a boxed int 12 fails the (double) unboxing and
                // still yields 12 through the catch.
                try
                {
                    return (double)_RSPType.InvokeMember("ExcelVersion", BindingFlags.GetProperty, null,
                        _RSPObject, new object[] { });
                }
                catch
                {
                    // assume Excel 12 if library is not available
                    return 12;
                }
            }
        }

        public void ConfigRefEdit(object callback)
        {
            _RSPType.InvokeMember("ConfigRefEdit", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { callback });  
        }

        public void RefEditSetModalState(bool bModalState)
        {
            _RSPType.InvokeMember("RefEditSetModalState", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { bModalState });
        }

        public void ClearRefEdit()
        {
            _RSPType.InvokeMember("ClearRefEdit", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { });    
        }

        public int DefaultWinProc()
        {
            // The result must be a boxed int, or the cast throws InvalidCastException.
            return (int)_RSPType.InvokeMember("DefaultWinProc", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { }); 
        }

        public IntPtr ExcelMainHWnd
        {
            get
            {
                // The result is unboxed as long before it is converted, so the member must return
                // a 64-bit integer; a boxed 32-bit int throws InvalidCastException here.
                return (IntPtr)(long)_RSPType.InvokeMember("XLMainHWnd", BindingFlags.GetProperty, null,
                    _RSPObject, new object[] { });
            }
        }

        public bool StopMenu
        {
            get
            {
                return (bool)_RSPType.InvokeMember("StopMenu", BindingFlags.GetProperty, null,
                    _RSPObject, new object[] { });
            }
            set
            {
                _RSPType.InvokeMember("StopMenu", BindingFlags.SetProperty, null,
                    _RSPObject, new object[] { value });
            }
        }


        public void CancelFormulaEdit()
        {
            _RSPType.InvokeMember("CancelFormulaEdit", BindingFlags.InvokeMethod, null,
                _RSPObject, new object[] { });
        }
    }
  
    public class Globals
    {
        public static object _GlobConn;
        
        static GlobalsInterface _Globs; //  by default we are Excel

        internal static GlobalsInterface Current
        {
            get
            {
                if (_Globs == null)
                {
                    _Globs = new DefaultGlobals(_GlobConn);
                }

                return _Globs;
            }
        }
    }

    // ------------ local -----------

    internal class WindowsAPI
    {        
        internal class WM
        {
            public const uint LBUTTONDOWN = 0x0201;
            public const uint LBUTTONUP = 0x0202;
            public const uint MOUSEMOVE = 0x0200;
        }

        internal class WBOOL
        {
            public const int FALSE = 0;
            public const int TRUE = 1;
        }

        /// <summary>
        /// EnableWindow returns nonzero when the window was disabled before the call, so the return
        /// value reports the previous state, not success.
        /// </summary>
        [DllImport("user32")] public static extern int EnableWindow(IntPtr hWnd, int bEnable);

        [DllImport("user32")]
        public static extern int IsWindowEnabled(IntPtr hWnd);
    }
}
