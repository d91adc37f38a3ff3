/*
 * Base for settings pages: it keeps a dirty flag for unsaved edits and raises DirtyChanged
 * whenever a subclass sets it. A counter lets subclasses mark stretches where their own change
 * handlers should stay quiet. On load it calls ShowData(true), and LoadData, SaveData and ShowData
 * are empty here for subclasses to fill. DecimalChar is a key filter for numeric text boxes.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace RiskSolver.Globals {
	internal class ucPrefsBase : UserControl, ISettingsEditControl {
		internal delegate void PrefsChangeHandler(ucPrefsBase sender);
		internal delegate void DirtyChangedEventHandler(object sender, DirtyChangedEventArgs args);
		private System.ComponentModel.Container components = null;

		public void OnChange(PrefsChangeHandler handler) {
			if(handler != null)
				handler(this);
		}

		private bool _dirty;
		/// <summary>
		/// Nesting count: each SuspendEvents needs a matching RestoreEvents, and extra restores
		/// stop at zero rather than going negative.
		/// </summary>
		private int _suspendEventsRequests;

		protected void SuspendEvents() {
			++_suspendEventsRequests;
		}

		protected void RestoreEvents() {
			if(_suspendEventsRequests > 0)
				--_suspendEventsRequests;
		}

		protected bool EventsSuspended {
			get { return _suspendEventsRequests > 0; }
		}

		/// <summary>
		/// Every set raises DirtyChanged, even when the value does not change, and the suspend
		/// counter does not gate it.
		/// </summary>
		protected bool DirtyProtected {
			set {
				_dirty = value;
				OnDirtyChanged(_dirty);
			}
		}

		public bool Dirty {
			get { return _dirty; }
		}

		public event DirtyChangedEventHandler DirtyChanged;

		public class DirtyChangedEventArgs : System.EventArgs {
			private bool _state;
			public DirtyChangedEventArgs(bool state) {
				_state = state;
			}
			public bool State {
				get { return _state; }
			}
		}

		public ucPrefsBase() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void OnLoad(System.EventArgs e) {
			base.OnLoad(e);
			ShowData(true);
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Name = "ucSettingsBase";
		}
		#endregion

		private void OnDirtyChanged(bool state) {
			if(DirtyChanged != null) {
				DirtyChanged(this, new DirtyChangedEventArgs(state));
			}
		}

		/// <summary>
		/// Returns whether a typed key should be accepted. Backspace (character 8) always is, and
		/// any other key is refused once the text reaches maxLen. Below that limit, the method
		/// accepts a minus only at pos 0 when negative is allowed and none exists yet. It also
		/// accepts a single decimal point, and digits. Example: with text "12.5", maxLen 6 and key
		/// '.', iDec is 2, so the key falls to the digit test and is refused.
		/// </summary>
		protected static bool DecimalChar(string text, char keyChar, Int16 maxLen, Int32 pos, bool negative) {
			Int32 iMinus = text.IndexOf("-");
			Int32 iDec = text.IndexOf(".");
			if(keyChar != 8) {
				if(text.Length < maxLen) {
					if(negative && keyChar == '-' && pos == 0 && iMinus < 0) {
						// Minus
						return true;
					} else if(keyChar == '.' && iDec < 0) {
						// Decimal point
						return true;
					} else if(keyChar < '0' || keyChar > '9') {
						// Not a digit
						return false;
					}
				} else {
					return false;
				}
			}
			return true;
		}

		public virtual void LoadData() {
		}

		public virtual void SaveData() {
		}

		public virtual void ShowData(bool loadData) {
		}
	}
}
