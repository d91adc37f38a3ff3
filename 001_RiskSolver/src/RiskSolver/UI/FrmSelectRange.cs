/*
 * Gets a cell range from the user. A reference typed in the box, or written there from a sheet
 * selection, drives a live preview of the formula template, and Accept resolves it to an Excel
 * Range or keeps the dialog open with an error. The sheet active at construction sets the
 * sheet-name prefix for selections and resolves unqualified references. The layout is fixed in
 * code and restyled by TeldazoForm on load.
 */
using RiskSolver.Globals;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Range = Microsoft.Office.Interop.Excel.Range;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using XlReferenceStyle = Microsoft.Office.Interop.Excel.XlReferenceStyle;
using AppEvents_Event = Microsoft.Office.Interop.Excel.AppEvents_Event;
using AppEvents_SheetSelectionChangeEventHandler = Microsoft.Office.Interop.Excel.AppEvents_SheetSelectionChangeEventHandler;

namespace RiskSolver.UI {
	// A prompt for the user to select cells on the sheet: type a reference, or just click
	// or drag on the sheet. The formula (or option) being chosen is shown as a read-only
	// field at the top.
	internal sealed class FrmSelectRange : TeldazoForm {
		private const string FontName = "Segoe UI";
		private readonly string _strFormula;
		private readonly Worksheet _wksStart;
		private Range _result;
		private bool _bDone;
		private readonly Label _prompt = new Label();
		private readonly Label _formula = new Label();
		private readonly TextBox _text = new TextBox();
		private readonly Label _hint = new Label();
		private readonly Button _ok = new Button();
		private readonly Button _cancel = new Button();

		private FrmSelectRange(string strPrompt, string strDefault, string strFormula) {
			_strFormula = strFormula ?? "";
			try {
				// Stays null when the active sheet is not a worksheet or the call throws, and
				// later code treats null as having no start sheet.
				_wksStart = Global.Application.ActiveSheet as Worksheet;
			}
			catch { }
			// y is a running top edge: each control is placed at y and y moves below it, so the
			// formula row takes space only when there is a template.
			int y = 16;
			SuspendLayout();
			_prompt.AutoSize = false;
			_prompt.Font = new Font(FontName, 9.75f);
			_prompt.Text = strPrompt;
			_prompt.Bounds = new Rectangle(16, y, 400, _prompt.GetPreferredSize(new Size(400, 0)).Height);
			y = _prompt.Bottom + 10;
			// The formula being executed, read-only.
			if(_strFormula != "") {
				_formula.AutoSize = false;
				_formula.AutoEllipsis = true;
				_formula.BackColor = AccentSoft;
				_formula.ForeColor = AccentDark;
				_formula.Padding = new Padding(8, 0, 8, 0);
				_formula.TextAlign = ContentAlignment.MiddleLeft;
				_formula.Bounds = new Rectangle(16, y, 400, 30);
				y = _formula.Bottom + 12;
			}
			_text.Font = new Font(FontName, 9.75f);
			_text.Text = strDefault ?? "";
			_text.Bounds = new Rectangle(16, y, 400, _text.PreferredHeight);
			// The formula above tracks the edited reference.
			_text.TextChanged += (a, b) => ShowFormula();
			y = _text.Bottom + 6;
			_hint.AutoSize = false;
			_hint.Font = new Font(FontName, 8.25f);
			_hint.ForeColor = Muted;
			_hint.Text = "Click or drag on the sheet to select the cells, or type a reference.";
			_hint.Bounds = new Rectangle(16, y, 400, 16);
			y = _hint.Bottom + 22;
			_ok.Text = "OK";
			_ok.Font = new Font(FontName, 9f);
			// OK and Cancel are 88 wide with a 6 px gap and end at 416, the right edge of the
			// 400-wide column that starts at 16, which is the same place TeldazoForm.AlignRow
			// puts them at 96 DPI.
			_ok.Bounds = new Rectangle(234, y, 88, 28);
			_ok.Click += (a, b) => Accept();
			_cancel.Text = "Cancel";
			_cancel.Font = new Font(FontName, 9f);
			_cancel.Bounds = new Rectangle(328, y, 88, 28);
			_cancel.Click += (a, b) => Close();
			Controls.AddRange(new Control[] { _prompt, _formula, _text, _hint, _ok, _cancel });
			// With no template the label comes off the form, matching the layout above that gave
			// it no room.
			if(_strFormula == "")
				Controls.Remove(_formula);
			AcceptButton = _ok;
			CancelButton = _cancel;
			AutoScaleDimensions = new SizeF(96, 96);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(432, _ok.Bottom + 12);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			ShowIcon = false;
			StartPosition = FormStartPosition.Manual;
			Text = Global.AppData.Title;
			ResumeLayout(false);
			// Fills the preview before any TextChanged, so a default reference shows at once.
			ShowFormula();
		}

		// Asks for a range the way an input box would, but stays modeless over Excel while it is
		// open, pumping messages here until the dialog closes. Returns the accepted range, or null
		// when the dialog was cancelled or closed.
		internal static Range Ask(string strPrompt, string strDefault, string strFormula) {
			using(FrmSelectRange frm = new FrmSelectRange(strPrompt, strDefault, strFormula)) {
				// Selections made on the sheet while the dialog is open are written into its box.
				AppEvents_Event events = Global.Application as AppEvents_Event;
				AppEvents_SheetSelectionChangeEventHandler onChange = new AppEvents_SheetSelectionChangeEventHandler(frm.OnSheetSelectionChange);
				if(events != null)
					events.SheetSelectionChange += onChange;
				try {
					frm.Show(Global.ExcelMainWindow);
					frm.FocusText();
					while(!frm._bDone) {
						Application.DoEvents();
						if(!frm._bDone)
							WaitMessage();
					}
				}
				finally {
					if(events != null)
						events.SheetSelectionChange -= onChange;
				}
				return frm._result;
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Set after base.OnLoad, because TeldazoForm's restyling there turns every
			// non-container font into Segoe UI and would overwrite a font set earlier.
			_formula.Font = new Font("Consolas", 10f);
			// Centered on the Excel window, not the screen.
			RECT rect;
			// Example: an Excel window from x 100 to 1100 and a 448-wide dialog give Left = 100 +
			// (1000 - 448) / 2 = 376. If GetWindowRect fails, the location is left unchanged.
			if(GetWindowRect(Global.ResourceLocator.ExcelMainHWnd, out rect)) {
				Location = new Point(rect.Left + ((rect.Right - rect.Left) - Width) / 2,
					rect.Top + ((rect.Bottom - rect.Top) - Height) / 2);
			}
			_text.SelectAll();
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			_bDone = true;
			base.OnFormClosed(e);
		}

		// Put the edited reference into the formula, so the user sees what will be
		// executed as they fill it in.
		private void ShowFormula() {
			// Example: the template "=SUM({0})" with text " A1:B3 " shows "=SUM(A1:B3)", and a
			// blank box shows "=SUM(…)".
			if(_strFormula != "")
				_formula.Text = _strFormula.Replace("{0}", _text.Text.Trim() != "" ? _text.Text.Trim() : "…");
		}

		private void OnSheetSelectionChange(object Sh, Range Target) {
			// The selection the user makes with the mouse, as an absolute A1 reference.
			// A selection on another sheet gets that sheet's name in front.
			try {
				string strRange = Target.get_Address(true, true, XlReferenceStyle.xlA1);
				// The sheet name is quoted with embedded apostrophes doubled, so a sheet named Q'1
				// gives 'Q''1'!$A$1.
				if(!IsStartSheet((Worksheet) Target.Worksheet))
					strRange = "'" + ((Worksheet) Target.Worksheet).Name.Replace("'", "''") + "'!" + strRange;
				_text.Text = strRange;
				_text.SelectAll();
				// The selection steals the focus; put it straight back so typing continues.
				BeginInvoke((MethodInvoker) delegate() {
					// This runs through BeginInvoke, so it happens after the selection event
					// handling has finished.
					Activate();
					_text.Focus();
				});
			}
			catch { }
		}

		// Whether the sheet is the one that was active when the dialog opened.
		private bool IsStartSheet(Worksheet wks) {
			// Sheets match by sheet name and workbook name. With no start sheet this is false, so
			// every selection gets a sheet prefix.
			return _wksStart != null && wks.Name == _wksStart.Name && ((Workbook) wks.Parent).Name == ((Workbook) _wksStart.Parent).Name;
		}

		private void Accept() {
			string strRange = _text.Text.Trim().TrimStart('=');
			try {
				// An unqualified reference resolves on the start sheet rather than whichever sheet
				// is active now. One containing '!' goes through the application, and any
				// exception counts as invalid.
				_result = strRange.IndexOf('!') < 0 && _wksStart != null
					? _wksStart.get_Range(strRange, Type.Missing)
					: Global.Application.get_Range(strRange, Type.Missing);
			}
			catch {
				_result = null;
			}
			if(_result == null) {
				// On error the dialog stays open with focus back in the box, so only a resolved
				// range closes it through Accept.
				Global.ShowError(strRange == "" ? "Please select the cells." : "'" + strRange + "' is not a valid cell reference.");
				_text.Focus();
				return;
			}
			Close();
		}

		// Brings the dialog to the front and puts the focus in the reference box.
		private void FocusText() {
			Activate();
			_text.Focus();
		}

		[DllImport("user32.dll")]
		private static extern bool WaitMessage();

		[DllImport("user32.dll")]
		private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

		private struct RECT {
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}
	}
}
