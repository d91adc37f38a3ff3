/*
 * A help balloon that follows the mouse and asks its owner to close it. Keyboard and mouse hooks
 * on the current thread start in OnLoad and are disposed in OnClosed. A 1 ms timer also moves it
 * to the cursor. Key presses, most mouse-button messages and application deactivation raise
 * RequestClose, with true only for keys. Left-button releases raise MouseKeyUp when Excel's
 * selection is a Range. The constructor sets Globals.Current.StopMenu and Dispose clears it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Teldazo.UI.Baloon.Hooks;
using Teldazo.Controls;

namespace Teldazo.UI.Baloon
{
	/// <summary>
	/// bKeyClicked is true when a key press caused the request and false for mouse clicks or
	/// deactivation.
	/// </summary>
	public delegate void RequestClose(object sender, bool bKeyClicked);
	public class BalloonHelp : BalloonWindow
	{
		public event RequestClose RequestClose;
		private WindowsHook windowsHook;
		private System.ComponentModel.IContainer components;

		private const int CLOSEBUTTON_WIDTH = 14;
		private const int CLOSEBUTTON_HEIGHT = 14;
		// Various display flags to query classes.
		private const uint SHOWCLOSEBUTTON  = 0x00000001;
		// Various Balloon Style Flags
		private const uint CLOSEONMOUSECLICK   = 0x00000002;
		private const uint CLOSEONKEYPRESS     = 0x00000004;
		private const uint CLOSEONMOUSEMOVE    = 0x00000010;
		private const uint CLOSEONDEACTIVATE   = 0x00000020;
		private const uint ENABLETIMEOUT       = 0x00000040;
		/// <summary>
		/// Enabled at 1 ms intervals, so it keeps snapping the balloon to the cursor alongside the
		/// mouse hook.
		/// </summary>
		private System.Windows.Forms.Timer timerMouseMove;

		private const int WM_ACTIVATEAPP		= 0x001C;

		/// <summary>
		/// Modifier keys held at the previous keyboard event, or at construction before the first
		/// one.
		/// </summary>
		private Keys _modKeys;

		protected override void Dispose( bool disposing )
		{
			Globals.Current.StopMenu = false;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public BalloonHelp()
		{
			// Captured before any hook runs, so a modifier held when the balloon opens does not
			// close it on the next key down.
			_modKeys = System.Windows.Forms.Control.ModifierKeys;
			InitializeComponent();

			Globals.Current.StopMenu = true;
		}

		protected System.Drawing.Size CalcClientSize()
		{
			return this.ClientSize;
		}

		private void Draw(System.Drawing.Graphics g)
		{
		}


		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Draw(e.Graphics);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.windowsHook = new WindowsHook(this.components);
			this.timerMouseMove = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this.windowsHook.ThreadID = 0;
			// 
			// timerMouseMove
			// 
			this.timerMouseMove.Enabled = true;
			this.timerMouseMove.Interval = 1;
			this.timerMouseMove.Tick += new System.EventHandler(this.timerMouseMove_Tick);
			// 
			//BalloonHelp
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(134, 105);
			this.Name = "BalloonHelp";
			this.ResumeLayout(false);

		}
		#endregion

		#region Events
		protected virtual void OnRequestClose(bool bKeyClicked)
		{
			if (this.RequestClose != null)
				this.RequestClose(this, bKeyClicked);
		}
		public event EventHandler MouseKeyUp;
		protected virtual void OnMouseKeyUp(EventArgs e)
		{
			if (this.MouseKeyUp != null)
				this.MouseKeyUp(this, e);
		}
		protected override void OnLoad(EventArgs e)
		{
			// Opens 16 pixels below the cursor; mouse moves then place it at the cursor itself.
			this.Location = new Point(Control.MousePosition.X, Control.MousePosition.Y + 16);
			windowsHook.KeyBoardHook += new KeyBoardHookEventHandler(windowsHook_KeyBoardHook);
			windowsHook.MouseHook += new MouseHookEventHandler(windowsHook_MouseHook);	
			windowsHook.HookCurrentThread();
			
			base.OnLoad(e);
		}
		private void windowsHook_KeyBoardHook(object sender, KeyBoardHookEventArgs e)
		{
			Keys modKeys = System.Windows.Forms.Control.ModifierKeys;
			// Only a key down arriving when no modifier was held last time closes the balloon. If
			// the balloon opened with Shift held, the next key down is ignored, and later ones
			// close it once Shift is no longer recorded.
			if (_modKeys == Keys.None && !e.IsKeyUp)
				OnRequestClose(true);
			_modKeys = modKeys;
		}
		/// <summary>
		/// Time of the last handled left-button release. It starts at construction, so releases
		/// within 200 ms of opening are ignored.
		/// </summary>
		private DateTime _now = DateTime.Now;
		private void windowsHook_MouseHook(object sender, MouseHookEventArgs e)
		{
			switch (e.Message)
			{
				case MouseMessages.MouseMove:
					this.Location = new Point(e.Point.X, e.Point.Y);
					break;
				case MouseMessages.LButtonUp:
					try
					{
						// Throttles releases: one 150 ms after the last handled release is dropped
						// and does not reset the timer.
						if ((DateTime.Now - _now).TotalMilliseconds > 200)
						{
							object oSelObj = Globals.Current.Application.Selection;
							if (Globals.Current.Application.Selection != null && oSelObj is Microsoft.Office.Interop.Excel.Range)
								OnMouseKeyUp(new EventArgs());
							_now = DateTime.Now;
						}
					}
					catch
					{
						// Any failure while reading the selection cancels the formula edit
						// instead.
						Globals.Current.CancelFormulaEdit();
					}
					// Returns rather than breaking; the hook handler does nothing after the switch
					// anyway.
					return;
				case MouseMessages.LButtonDown: //Eats up click if we don't pass control
				case MouseMessages.MouseWheel:	//Solves the issue with intellisense leaving a gap when scrolling down during intellisense
				case MouseMessages.XButtonUP: 
					break;
				case MouseMessages.LButtonDblClk: 
				case MouseMessages.RButtonDown: 
				case MouseMessages.RButtonUp: 
				case MouseMessages.RButtonDblClk: 
				case MouseMessages.MButtonDown: 
				case MouseMessages.MButtonUp: 
				case MouseMessages.MButtonDblClk: 
				case MouseMessages.XButtonDown: 
				case MouseMessages.XButtonDblClk: 
					//Allow for intellisense normal behavior
					OnRequestClose(false);
					break;
			}
			
		}
		protected virtual void OnDeactivateApp(EventArgs pe) 
		{
			OnRequestClose(false);
		}
		protected override void WndProc(ref Message m)
		{
			// WM_ACTIVATEAPP with WParam zero means the application is being deactivated; that
			// message goes to OnDeactivateApp and is not passed on to the base handler.
			if (m.Msg == WM_ACTIVATEAPP && m.WParam == IntPtr.Zero)
			{
				OnDeactivateApp(EventArgs.Empty);
				return;
			}
			base.WndProc (ref m);
		}
		protected override void OnClosed(EventArgs e)
		{
			// The hooks are released on close, not on Dispose.
			this.windowsHook.Dispose();
			base.OnClosed (e);
		}
		private void timerMouseMove_Tick(object sender, System.EventArgs e)
		{
			if (this.Location != Control.MousePosition)
				this.Location = Control.MousePosition;
		}
	}
	#endregion
}
