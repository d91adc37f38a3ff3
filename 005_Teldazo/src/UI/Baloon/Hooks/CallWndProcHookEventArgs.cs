/*
 * Wraps the two Windows call-window-procedure hooks, one that sees a message before the target
 * procedure runs and one that sees it afterwards. Each hook's InvokeHookEvent copies the unmanaged
 * record pointed to by lparam into a Windows Forms Message and passes it to the Parent's matching
 * handler. A nonzero wparam is recorded as SentFromCurrentProcess, and the return variant also
 * copies the procedure's result into Message.Result. The code argument is ignored by both hooks.
 */
using System;

using System.Runtime.InteropServices;

namespace Teldazo.UI.Baloon.Hooks
{
    public class CallWndProcHookEventArgs : EventArgs
    {
        private System.Windows.Forms.Message message;
        private bool sentFromCurrentProcess;


        public CallWndProcHookEventArgs(IntPtr wparam, IntPtr lparam)
        {
            sentFromCurrentProcess = (wparam != IntPtr.Zero);

            CWPSTRUCT cwp = (CWPSTRUCT)Marshal.PtrToStructure(lparam, typeof(CWPSTRUCT));

            message = System.Windows.Forms.Message.Create(cwp.hwnd, cwp.message, cwp.wparam, cwp.lparam);
        }

        public System.Windows.Forms.Message Message
        {
            get
            {
                return message;
            }
        }

        public bool SentFromCurrentProcess
        {
            get
            {
                return sentFromCurrentProcess;
            }
        }

        /// <summary>
        /// Sequential layout makes PtrToStructure read the fields in declared order, so lparam,
        /// wparam, message and hwnd must stay in this sequence to match the native record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class CWPSTRUCT
        {
            public IntPtr lparam;
            public IntPtr wparam;

            public int message;
            public IntPtr hwnd;
        }
    }

    public class CallWndProcHook : BaseHook
    {
        public CallWndProcHook()
            : base()
        {
        }


        public override HookType Type
        {
            get { return HookType.CallWndProc; }
        }


        #region HookProc
        protected override void InvokeHookEvent(int code, IntPtr wparam, IntPtr lparam)
        {
            // Event args are built on each call, so the pointed-to record is read while the hook
            // callback is still running.
            CallWndProcHookEventArgs e = new CallWndProcHookEventArgs(wparam, lparam);

            Parent.OnCallWndProcHook(this, e);
        }
        #endregion
    }

    public class CallWndProcRetHookEventArgs : EventArgs
    {
        private System.Windows.Forms.Message message;
        private bool sentFromCurrentProcess;

        public CallWndProcRetHookEventArgs(IntPtr wparam, IntPtr lparam)
        {
            sentFromCurrentProcess = (wparam != IntPtr.Zero);

            CWPRETSTRUCT cwpret = (CWPRETSTRUCT)Marshal.PtrToStructure(lparam, typeof(CWPRETSTRUCT));

            message = System.Windows.Forms.Message.Create(cwpret.hwnd, cwpret.message, cwpret.wparam, cwpret.lparam);


            // The result is placed on the copied Message, so handlers can see what the target
            // procedure returned.
            message.Result = cwpret.result;
        }

        public System.Windows.Forms.Message Message
        {
            get
            {
                return message;
            }
        }

        public bool SentFromCurrentProcess
        {
            get
            {
                return sentFromCurrentProcess;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public class CWPRETSTRUCT
        {
            /// <summary>
            /// Result comes first in the native return record, ahead of the same four fields used
            /// by CWPSTRUCT.
            /// </summary>
            public IntPtr result;
            public IntPtr lparam;
            public IntPtr wparam;
            public int message;
            public IntPtr hwnd;
        }
    }

    public class CallWndProcRetHook : BaseHook
    {
        public CallWndProcRetHook()
            : base()
        {
        }

        public override HookType Type
        {
            get { return HookType.CallWndProcRet; }
        }


        #region HookProc
        protected override void InvokeHookEvent(int code, IntPtr wparam, IntPtr lparam)
        {
            CallWndProcRetHookEventArgs e = new CallWndProcRetHookEventArgs(wparam, lparam);

            Parent.OnCallWndRetProcHook(this, e);
        }
        #endregion
    }
}
