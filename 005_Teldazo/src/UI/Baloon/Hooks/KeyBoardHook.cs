/*
 * Keyboard hook that wraps each wparam and lparam pair in KeyBoardHookEventArgs (whether the
 * key is going up) and passes it to the Parent's OnKeyBoardHook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
    public class KeyBoardHookEventArgs : System.EventArgs
    {
        private bool isKeyUp;

        public KeyBoardHookEventArgs(System.IntPtr wparam, System.IntPtr lparam)
        {
            // Bit 31 of lparam is the transition state, set while the key is being released.
            isKeyUp = (lparam.ToInt64() & 0x80000000) != 0;
        }

        public bool IsKeyUp
        {
            get { return isKeyUp; }
        }
    }

    public class KeyBoardHook : BaseHook
    {
        public KeyBoardHook()
            : base()
        {
        }

        #region HookProc
        protected override void InvokeHookEvent(int code, System.IntPtr wparam, System.IntPtr lparam)
        {
            Parent.OnKeyBoardHook(this, new KeyBoardHookEventArgs(wparam, lparam));
        }
        #endregion

        public override HookType Type
        {
            get { return HookType.Keyboard; }
        }
    }
}
