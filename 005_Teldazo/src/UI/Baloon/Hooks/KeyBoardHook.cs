/*
 * Keyboard hook that wraps each wparam and lparam pair in KeyBoardHookEventArgs and passes it to
 * the Parent's OnKeyBoardHook.
 */
namespace Teldazo.UI.Baloon.Hooks
{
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
