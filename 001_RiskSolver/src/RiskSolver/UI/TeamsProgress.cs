/*
 * Shows a small modeless progress dialog with a marquee bar and one status line while a long send
 * runs. Start builds the dialog, shows it over the active window or the workbook's main window,
 * and returns it. Step rewrites the status line and End closes the dialog, so callers keep the
 * returned instance between these calls. Each update repaints at once, so the text appears even
 * while the calling thread stays busy.
 */
using RiskSolver.Globals;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RiskSolver.UI
{
    internal class TeamsProgress : TeldazoForm
    {
        private readonly Label _step;

        /// <summary>
        /// GetActiveWindow gives the active window attached to the calling thread's message queue,
        /// or zero when there is none. GetWindowRect fills in that window's bounds in screen
        /// coordinates.
        /// </summary>
        [DllImport("user32.dll")] private static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll")] private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        private TeamsProgress()
        {
            Text = Global.AppData.Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 96);
            Font = new System.Drawing.Font("Segoe UI", 9F);

            _step = new Label {
                AutoSize = false,
                Location = new System.Drawing.Point(20, 18),
                Size = new System.Drawing.Size(340, 22),
                Text = "Sending to Teams..."
            };

            ProgressBar bar = new ProgressBar {
                Style = ProgressBarStyle.Marquee,
                MarqueeAnimationSpeed = 30,
                Location = new System.Drawing.Point(20, 50),
                Size = new System.Drawing.Size(340, 14)
            };

            Controls.Add(_step);
            Controls.Add(bar);
        }

        internal static TeamsProgress Start(string step)
        {
            // Any failure while creating or showing the dialog returns null instead of throwing,
            // and End accepts that null.
            try
            {
                // The nested initializer sets Text on the label the constructor built, so the
                // readonly field itself is never reassigned.
                TeamsProgress p = new TeamsProgress { _step = { Text = step } };
                // The thread's active window is preferred, so the dialog sits over a form that is
                // already open; otherwise it falls back to the main workbook window.
                IWin32Window owner = ActiveOwner() ?? Global.ExcelMainWindow;
                p.Show(owner);
                // Centering is done by hand after Show, from the owner's window rectangle.
                p.CenterOn(owner);
                // Update paints now rather than waiting for the message loop.
                p.Update();
                return p;
            }
            catch { return null; }
        }

        internal void Step(string step)
        {
            // A dialog that was already closed is skipped silently, so late Step calls do no harm.
            if (IsDisposed) { return; }
            _step.Text = step;
            _step.Update();
        }

        internal static void End(TeamsProgress p)
        {
            if (p != null && !p.IsDisposed) { p.Close(); }
        }

        private void CenterOn(IWin32Window owner)
        {
            if (owner == null || !WinRect(owner.Handle, out Rectangle r)) { return; }
            // Example: an owner at Left 100 and 800 wide, with a form 400 wide, gives Left 100 +
            // (800 - 400) / 2 = 300; Top is found the same way.
            Location = new Point(r.Left + (r.Width - Width) / 2, r.Top + (r.Height - Height) / 2);
        }

        private static IWin32Window ActiveOwner()
        {
            IntPtr h = GetActiveWindow();
            // The raw handle is wrapped so that Show and CenterOn can take it as an owner.
            return h != IntPtr.Zero ? new WindowHandle(h) : null;
        }

        private static bool WinRect(IntPtr h, out Rectangle r)
        {
            RECT rc = new RECT();
            // A zero handle skips the call and reports failure, so CenterOn leaves the position
            // unchanged.
            bool ok = h != IntPtr.Zero && GetWindowRect(h, out rc);
            r = ok ? Rectangle.FromLTRB(rc.Left, rc.Top, rc.Right, rc.Bottom) : Rectangle.Empty;
            return ok;
        }

        private class WindowHandle : IWin32Window
        {
            private readonly IntPtr h;
            public WindowHandle(IntPtr h) { this.h = h; }
            IntPtr IWin32Window.Handle => h;
        }

        /// <summary>
        /// The four ints are in Win32 RECT order, which GetWindowRect writes into.
        /// </summary>
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }
    }
}
