/*
 * Mouse hook that turns each callback's wparam into a MouseMessages value and reads the
 * MOUSEHOOKSTRUCT that lparam points to. The resulting point, window, hit-test code and extra info
 * are passed to the Parent's OnMouseHook.
 */
using System;
using Teldazo.UI.Baloon;

namespace Teldazo.UI.Baloon.Hooks
{
    public class MouseHookEventArgs
    {
        private MouseMessages message;
        private System.Drawing.Point point;
        private IntPtr hwnd;
        private HitTestCodes hitTestCode;
        private IntPtr extraInfo;

        public MouseHookEventArgs(System.IntPtr wparam, IntPtr lparam)
        {
            // A wparam with no matching MouseMessages member becomes Unknown rather than an
            // undefined enum value.
            if (!Enum.IsDefined(typeof(MouseMessages), wparam.ToInt32()))
            {
                message = MouseMessages.Unknown;
            }
            else
            {
                message = (MouseMessages)wparam.ToInt32();
            }

            MOUSEHOOKSTRUCT hookstruct = (MOUSEHOOKSTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lparam, typeof(MOUSEHOOKSTRUCT));

            point = new System.Drawing.Point(hookstruct.pt.x, hookstruct.pt.y);
            hwnd = hookstruct.hwnd;
            // The hit-test code is cast without a check, so values outside HitTestCodes pass
            // through unchanged.
            hitTestCode = (HitTestCodes)hookstruct.hitTestCode;
            extraInfo = hookstruct.extraInfo;
        }

        public MouseMessages Message
        {
            get { return message; }
        }

        public System.Drawing.Point Point
        {
            get { return point; }
        }

        public IntPtr Hwnd
        {
            get { return hwnd; }
        }

        public HitTestCodes HitTestCode
        {
            get { return hitTestCode; }
        }

        public IntPtr ExtraInfo
        {
            get { return extraInfo; }
        }

        /// <summary>
        /// Sequential layout with POINT declared as a struct keeps the coordinates inline at the
        /// start of the record, ahead of hwnd, hitTestCode and extraInfo, matching the native field
        /// order.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public class MOUSEHOOKSTRUCT
        {
            public POINT pt;
            public IntPtr hwnd;
            public int hitTestCode;
            public IntPtr extraInfo;
        }
        public struct POINT
        {
            public int x;
            public int y;
        }
    }

    public class MouseHook : BaseHook
    {
        public MouseHook() : base()
        {
        }

        #region HookProc
        protected override void InvokeHookEvent(int code, IntPtr wparam, IntPtr lparam)
        {
            // The code argument is not used; each callback builds fresh event args from wparam and
            // lparam.
            Parent.OnMouseHook(this, new MouseHookEventArgs(wparam, lparam));
        }
        #endregion

        public override HookType Type
        {
            get { return HookType.Mouse; }
        }

    }

}
