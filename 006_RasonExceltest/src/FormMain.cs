// The window that runs a Solver model outside Excel: a RASON model, or a
// workbook with a Solver model in it.
//
// Everything on it is built in code rather than in the form designer. Its
// tabs hold the input cells the model reads from the workbook, the results
// the solver puts into cells, a C# console program that runs the same model
// with the input values you have typed, and the model as RASON.
//
// The C# project can be saved with the model at any time with Save as C#
// project. The RASON model can be edited in VS Code with the RASON Desktop
// extension: the window's buttons open the model in it, first installing the
// extension if it is not there, with your say so.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using SolverPlatform;

namespace RasonExceltest
{
	/// <summary>
	/// Holds at most one SdkModel at a time and takes it through a fixed cycle. OpenModel creates
	/// it, ShowModel rebuilds the tabs for its kind, Solve runs it on a worker task, and
	/// ShowResults fills the Results and RASON tabs back on the UI thread. The Inputs grid writes
	/// each edit straight into the model, so the C# code tab, the project writer and the next solve
	/// all read the same values.
	/// </summary>
	public class FormMain : Form
	{
		/// <summary>
		/// The open model, owned by this form: it is disposed when OpenModel replaces it and when
		/// the form closes, and it stays null until a model first loads.
		/// </summary>
		SdkModel _model;
		/// <summary>
		/// Set from the start of Solve until its continuation runs on the UI thread. While it is
		/// set, Solve returns at once and OnFormClosing refuses to close the window.
		/// </summary>
		bool _bSolving;
		Label _lblTitle;
		Label _lblIntro;
		FlowLayoutPanel _pnlChips;
		Button _btnSolve;
		Button _btnOpen;
		TabControl _tabs;
		TabPage _tabInputs;
		TabPage _tabResults;
		TabPage _tabCode;
		TabPage _tabRason;
		Label _lblInputsHelp;
		ListBox _lstInputs;
		DataGridView _gridInput;
		Button _btnReset;
		Label _lblStatus;
		Label _lblObjective;
		DataGridView _gridResults;
		TextBox _txtCalcResults;
		RichTextBox _txtCode;
		Button _btnProject;
		Button _btnVisualStudio;
		RichTextBox _txtRason;
		Button _btnVsCode;
		ToolStripStatusLabel _lblFolder;
		ToolStripStatusLabel _lnkFolder;
		/// <summary>
		/// Reset to false for every newly opened model and set only after GetRason succeeds, so a
		/// conversion that failed is tried again after the next run.
		/// </summary>
		bool _bInitialRasonGenerated;

		// Where the C# project was saved, or "" if it has not been yet.
		string _strProjectFolder = "";

		ToolTip _tip = new ToolTip();

		/// <summary>
		/// Shared palette. The accent pair styles buttons, chips and grid selection. The good and
		/// bad pairs colour the status line after a run. clrEdited shades input cells that differ
		/// from the workbook, and clrChrome is the background of headers and the status strip.
		/// </summary>
		static readonly Color clrAccent = ColorTranslator.FromHtml("#1F5FA8");
		static readonly Color clrAccentSoft = ColorTranslator.FromHtml("#E6EEF8");
		static readonly Color clrMuted = ColorTranslator.FromHtml("#5A6577");
		static readonly Color clrGood = ColorTranslator.FromHtml("#1D7A46");
		static readonly Color clrGoodSoft = ColorTranslator.FromHtml("#E3F3EA");
		static readonly Color clrBad = ColorTranslator.FromHtml("#A03228");
		static readonly Color clrBadSoft = ColorTranslator.FromHtml("#FBEAE7");
		static readonly Color clrEdited = ColorTranslator.FromHtml("#FBF0DC");
		static readonly Color clrChrome = ColorTranslator.FromHtml("#F4F6F9");

		/// <summary>
		/// strModelFile and strWorkbook go to SdkModel unchanged, and bWriteProject asks for the C#
		/// project to be saved next to the model file once it loads. The layout is built first
		/// because ShowEmpty and ShowModel only fill in controls that already exist.
		/// </summary>
		public FormMain(string strModelFile, string strWorkbook, bool bWriteProject)
		{
			Text = "Solver SDK";
			Font = new Font("Segoe UI", 9f);
			BackColor = Color.White;
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(1040, 720);
			MinimumSize = new Size(760, 520);
			// The window takes the icon of its own executable file.
			Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

			BuildLayout();

			// Switch Solver SDK into RSP mode before any model is loaded.
			try
			{
				// The environment object is disposed as soon as the mode is set. The mode is set
				// here because no SdkModel exists until OpenModel runs, which happens only from
				// Shown or later.
				using (RSPEnvironment env = new RSPEnvironment("00000000-0000-0000-0000-000000000000"))
				{
					env.RSPMode = true;
				}
			}
			catch (SolverException ex)
			{
				// A failure is reported, but the window still opens.
				MessageBox.Show(this, "Solver SDK could not start.\r\n\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Loading waits for Shown, so the window is on screen and can own any error box before
			// a possibly slow load starts. With no file named, the window opens in its empty
			// state.
			if (strModelFile != "")
				Shown += delegate { OpenModel(strModelFile, strWorkbook, bWriteProject); };
			else
				ShowEmpty();
		}

		/// <summary>
		/// The base handler runs first, then the model is released. OnFormClosing refuses a close
		/// while _bSolving is set, so a normal close does not dispose a model that the worker task
		/// is still solving.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (_model != null)
				_model.Dispose();
			_model = null;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Cancel is set before the base call, so FormClosing subscribers already see the
			// refusal.
			if (_bSolving)
			{
				e.Cancel = true;
				MessageBox.Show(this, "Solver SDK is still solving. Close the window when it has finished.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			base.OnFormClosing(e);
		}

		// ----------------------------------------------------------------- layout

		void BuildLayout()
		{
			// Layout is suspended while the controls are created and docked, and it is resumed
			// once at the end.
			SuspendLayout();

			// Top area: what is running, plus the Solve / Open buttons.
			TableLayoutPanel pnlTop = new TableLayoutPanel();
			pnlTop.Dock = DockStyle.Top;
			pnlTop.AutoSize = true;
			pnlTop.ColumnCount = 2;
			pnlTop.RowCount = 3;
			pnlTop.Padding = new Padding(20, 16, 20, 14);
			pnlTop.BackColor = Color.White;
			pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			// The first column takes all spare width for the title, intro and chips. The second
			// column sizes to the button stack, which spans all three rows.
			pnlTop.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

			_lblTitle = new Label();
			_lblTitle.AutoSize = true;
			_lblTitle.Font = new Font("Segoe UI Semibold", 13f);
			_lblTitle.Margin = new Padding(0, 0, 0, 4);

			_lblIntro = new Label();
			_lblIntro.AutoSize = true;
			_lblIntro.ForeColor = clrMuted;
			// A fixed maximum width with zero height lets the auto-sized intro wrap onto several
			// lines instead of growing sideways.
			_lblIntro.MaximumSize = new Size(720, 0);
			_lblIntro.Margin = new Padding(0, 0, 0, 8);

			_pnlChips = new FlowLayoutPanel();
			_pnlChips.AutoSize = true;
			_pnlChips.WrapContents = true;
			_pnlChips.Margin = new Padding(0);

			_btnSolve = new Button();
			_btnSolve.Text = "Solve";
			_btnSolve.AutoSize = true;
			_btnSolve.MinimumSize = new Size(110, 36);
			_btnSolve.FlatStyle = FlatStyle.Flat;
			_btnSolve.BackColor = FormMain.clrAccent;
			_btnSolve.ForeColor = Color.White;
			_btnSolve.Font = new Font("Segoe UI Semibold", 10f);
			_btnSolve.Anchor = AnchorStyles.Right;
			_btnSolve.Margin = new Padding(16, 0, 0, 0);
			_btnSolve.FlatAppearance.BorderSize = 0;
			_btnSolve.Click += delegate { Solve(); };

			_btnOpen = new Button();
			_btnOpen.Text = "Open model...";
			_btnOpen.AutoSize = true;
			_btnOpen.MinimumSize = new Size(110, 36);
			_btnOpen.Anchor = AnchorStyles.Right;
			_btnOpen.Margin = new Padding(16, 0, 0, 0);
			_btnOpen.Click += delegate { OpenModelDialog(); };

			FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
			pnlButtons.AutoSize = true;
			pnlButtons.FlowDirection = FlowDirection.TopDown;
			pnlButtons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pnlButtons.Margin = new Padding(0);
			pnlButtons.Controls.Add(_btnSolve);
			pnlButtons.Controls.Add(_btnOpen);

			LinkLabel lnkHelp = new LinkLabel();
			lnkHelp.Text = "What is all this?";
			lnkHelp.AutoSize = true;
			lnkHelp.LinkColor = FormMain.clrAccent;
			lnkHelp.Anchor = AnchorStyles.Right;
			lnkHelp.Margin = new Padding(16, 8, 0, 0);
			lnkHelp.LinkClicked += delegate
			{
				using (HelpForm frmHelp = new HelpForm())
				{
					frmHelp.ShowDialog(this);
				}
			};
			pnlButtons.Controls.Add(lnkHelp);

			pnlTop.Controls.Add(_lblTitle, 0, 0);
			pnlTop.Controls.Add(_lblIntro, 0, 1);
			pnlTop.Controls.Add(_pnlChips, 0, 2);
			pnlTop.Controls.Add(pnlButtons, 1, 0);
			pnlTop.SetRowSpan(pnlButtons, 3);

			Panel pnlLine = new Panel();
			pnlLine.Dock = DockStyle.Top;
			pnlLine.Height = 1;
			pnlLine.BackColor = Color.FromArgb(217, 222, 230);

			// The tabs.
			_tabs = new TabControl();
			_tabs.Dock = DockStyle.Fill;
			_tabs.Padding = new Point(14, 5);
			_tabInputs = new TabPage("1  Inputs");
			_tabInputs.BackColor = Color.White;
			_tabInputs.Padding = new Padding(16);
			_tabResults = new TabPage("2  Results");
			_tabResults.BackColor = Color.White;
			_tabResults.Padding = new Padding(16);
			_tabCode = new TabPage("3  C# code");
			_tabCode.BackColor = Color.White;
			_tabCode.Padding = new Padding(16);
			_tabRason = new TabPage("4  RASON model");
			_tabRason.BackColor = Color.White;
			_tabRason.Padding = new Padding(16);
			_tabs.TabPages.AddRange(new TabPage[] { _tabInputs, _tabResults, _tabCode, _tabRason });
			// The C# code is regenerated each time its tab is selected rather than on every edit,
			// so it matches the Inputs grid as it stands at that moment.
			_tabs.SelectedIndexChanged += delegate
			{
				if (_tabs.SelectedTab == _tabCode)
					RefreshCode();
			};

			// The tab builders run after the pages exist because each one adds controls to its own
			// TabPage.
			BuildInputsTab();
			BuildResultsTab();
			BuildCodeTab();
			BuildRasonTab();

			// The status strip along the bottom: the project folder, and a link
			// to it once one has been saved.
			StatusStrip strip = new StatusStrip();
			strip.BackColor = clrChrome;
			strip.SizingGrip = true;
			_lblFolder = new ToolStripStatusLabel();
			// Spring makes the folder label take all the strip's free width, which pushes the link
			// to the right.
			_lblFolder.Spring = true;
			_lblFolder.TextAlign = ContentAlignment.MiddleLeft;
			_lblFolder.ForeColor = clrMuted;
			_lnkFolder = new ToolStripStatusLabel();
			_lnkFolder.Text = "Open folder";
			_lnkFolder.IsLink = true;
			_lnkFolder.Visible = false;
			// The link stays hidden until ShowFolder has a saved project folder.
			_lnkFolder.Click += delegate { OpenFolder(); };
			strip.Items.AddRange(new ToolStripItem[] { _lblFolder, _lnkFolder });

			// Docking is laid out from the last-added control backwards. The strip claims the
			// bottom edge first, then the top panel and its divider take the top. The tabs, added
			// first, fill whatever is left.
			Controls.Add(_tabs);
			Controls.Add(pnlLine);
			Controls.Add(pnlTop);
			Controls.Add(strip);

			ResumeLayout();
		}

		// ------------------------------------------------------------ inputs tab

		void BuildInputsTab()
		{
			// Its text is set for each model by ShowModel.
			_lblInputsHelp = HelpLabel("");
			_lstInputs = new ListBox();
			_lstInputs.Dock = DockStyle.Left;
			_lstInputs.Width = 200;
			// Without integral height, the list fills its docked height exactly instead of
			// snapping to a whole number of items.
			_lstInputs.IntegralHeight = false;
			_lstInputs.BorderStyle = BorderStyle.FixedSingle;
			_lstInputs.SelectedIndexChanged += delegate { ShowInput(); };

			_gridInput = Grid();
			// CellEndEdit pushes each edit into the model, and CellFormatting shades cells that
			// differ from the workbook.
			_gridInput.CellEndEdit += GridInput_CellEndEdit;
			_gridInput.CellFormatting += GridInput_CellFormatting;

			Panel pnlGap = new Panel();
			pnlGap.Dock = DockStyle.Left;
			pnlGap.Width = 12;

			_btnReset = new Button();
			_btnReset.Text = "Reset to workbook values";
			_btnReset.AutoSize = true;
			_btnReset.Click += delegate
			{
				// The button is visible only when the model has input cells and is disabled during
				// a run, so a model is present here. The grid is then rebuilt from the reset
				// values.
				_model.ResetInputs();
				ShowInput();
			};
			FlowLayoutPanel pnlInputsButtons = ButtonRow();
			pnlInputsButtons.Controls.Add(_btnReset);

			// The docking rule is the same as for the window: the grid fills, the gap and list
			// take the left edge, the buttons take the bottom and the help label takes the top.
			_tabInputs.Controls.Add(_gridInput);
			_tabInputs.Controls.Add(pnlGap);
			_tabInputs.Controls.Add(_lstInputs);
			_tabInputs.Controls.Add(pnlInputsButtons);
			_tabInputs.Controls.Add(_lblInputsHelp);
		}

		// ------------------------------------------------------------ results tab

		void BuildResultsTab()
		{
			// The status and the objective are docked to the top; the grid
			// below them takes up the rest of the space.
			_lblStatus = new Label();
			_lblStatus.Dock = DockStyle.Top;
			_lblStatus.AutoSize = false;
			_lblStatus.Height = 38;
			_lblStatus.Padding = new Padding(10, 0, 10, 0);
			_lblStatus.TextAlign = ContentAlignment.MiddleLeft;

			_lblObjective = new Label();
			_lblObjective.Dock = DockStyle.Top;
			_lblObjective.AutoSize = true;
			_lblObjective.Font = new Font("Segoe UI Semibold", 14f);
			_lblObjective.Padding = new Padding(0, 12, 0, 12);

			_gridResults = Grid();
			_gridResults.ReadOnly = true;
			// In virtual mode the grid stores no values. It asks GridResults_CellValueNeeded for
			// each visible cell, and ShowResults sets RowCount to the number of result rows.
			_gridResults.VirtualMode = true;
			_gridResults.RowHeadersVisible = false;
			_gridResults.CellValueNeeded += GridResults_CellValueNeeded;

			_txtCalcResults = new TextBox();
			_txtCalcResults.Dock = DockStyle.Fill;
			_txtCalcResults.Multiline = true;
			_txtCalcResults.ReadOnly = true;
			_txtCalcResults.ScrollBars = ScrollBars.Both;
			_txtCalcResults.WordWrap = false;
			_txtCalcResults.Font = new Font("Consolas", 10f);
			// Calculation models have no result columns, so this box stands in for the grid;
			// ShowModel switches which of the two is visible.
			_txtCalcResults.Visible = false;
			_txtCalcResults.BackColor = Color.White;

			// This order docks the status above the objective, with both above whichever of the
			// grid or text box fills the rest.
			_tabResults.Controls.Add(_gridResults);
			_tabResults.Controls.Add(_txtCalcResults);
			_tabResults.Controls.Add(_lblObjective);
			_tabResults.Controls.Add(_lblStatus);
		}

		// ------------------------------------------------------- C# code tab

		void BuildCodeTab()
		{
			Label lbl = HelpLabel("A complete C# console program that does what this window does: it loads your model into Solver SDK, plugs data into the input cells, solves, and prints the results by cell range. It is saved with your model as a Visual Studio project, ready to build and run. The input values shown are the ones on the Inputs tab.");

			_txtCode = CodeBox();

			_btnVisualStudio = new Button();
			_btnVisualStudio.Text = "Open in Visual Studio";
			_btnVisualStudio.AutoSize = true;
			_btnVisualStudio.Click += delegate { OpenInVisualStudio(); };

			_btnProject = new Button();
			_btnProject.AutoSize = true;
			// ShowFolder sets this button's text. The button saves the project while no folder is
			// known, and opens that folder once one is.
			_btnProject.Click += delegate
			{
				if (_strProjectFolder != "")
					OpenFolder();
				else
					SaveProjectAs();
			};

			Button btnCopy = new Button();
			btnCopy.Text = "Copy code";
			btnCopy.AutoSize = true;
			// Copies the program as it was last generated, which RefreshCode renews whenever the
			// tab is selected.
			btnCopy.Click += delegate { Clipboard.SetText(_txtCode.Text); };

			FlowLayoutPanel pnlCodeButtons = ButtonRow();
			pnlCodeButtons.Controls.AddRange(new Control[] { _btnVisualStudio, _btnProject, btnCopy });

			// The label last, so it ends up along the top.
			_tabCode.Controls.Add(_txtCode);
			_tabCode.Controls.Add(pnlCodeButtons);
			_tabCode.Controls.Add(lbl);
		}

		// -------------------------------------------------------- RASON tab

		void BuildRasonTab()
		{
			Label lbl = HelpLabel("Your model in RASON, the JSON modeling language that Solver SDK and the RASON cloud service run. This is what Analytic Solver translates your workbook into. Open it in VS Code with our RASON Desktop extension to edit it, solve it on your PC or in the RASON cloud, and diagnose it.");

			// ShowResults fills this box after a run. Its text is what Save as writes and, for
			// workbooks, what is handed to VS Code.
			_txtRason = CodeBox();

			_btnVsCode = new Button();
			_btnVsCode.Text = "Open in VS Code";
			_btnVsCode.AutoSize = true;
			_btnVsCode.Click += delegate { OpenInVsCode(); };
			Button btnSaveAs = new Button();
			btnSaveAs.Text = "Save as...";
			btnSaveAs.AutoSize = true;
			btnSaveAs.Click += delegate { SaveRasonAs(); };
			FlowLayoutPanel pnlRasonButtons = ButtonRow();
			pnlRasonButtons.Controls.AddRange(new Control[] { _btnVsCode, btnSaveAs });

			_tabRason.Controls.Add(_txtRason);
			_tabRason.Controls.Add(pnlRasonButtons);
			_tabRason.Controls.Add(lbl);
		}

		// ----------------------------------------------------------- helpers

		static Label HelpLabel(string strText)
		{
			return new Label
			{
				Text = strText,
				Dock = DockStyle.Top,
				AutoSize = true,
				ForeColor = clrMuted,
				MaximumSize = new Size(820, 0),
				Padding = new Padding(0, 0, 0, 12)
			};
		}

		/// <summary>
		/// A bottom-docked row for a tab's buttons, with a gap above it.
		/// </summary>
		static FlowLayoutPanel ButtonRow()
		{
			return new FlowLayoutPanel
			{
				Dock = DockStyle.Bottom,
				AutoSize = true,
				Padding = new Padding(0, 10, 0, 0)
			};
		}

		/// <summary>
		/// Common setup for the inputs and results grids. The user cannot add or delete rows, so
		/// the row count always matches what the code puts in, and selection is by cell.
		/// </summary>
		static DataGridView Grid()
		{
			DataGridView grd = new DataGridView();
			grd.Dock = DockStyle.Fill;
			grd.BackgroundColor = Color.White;
			grd.BorderStyle = BorderStyle.FixedSingle;
			grd.AllowUserToAddRows = false;
			grd.AllowUserToDeleteRows = false;
			grd.AllowUserToResizeRows = false;
			grd.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			grd.SelectionMode = DataGridViewSelectionMode.CellSelect;
			grd.EnableHeadersVisualStyles = false;
			grd.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			grd.GridColor = Color.FromArgb(230, 233, 238);
			grd.ColumnHeadersDefaultCellStyle.BackColor = clrChrome;
			grd.ColumnHeadersDefaultCellStyle.ForeColor = clrMuted;
			grd.RowHeadersDefaultCellStyle.BackColor = clrChrome;
			grd.RowHeadersDefaultCellStyle.ForeColor = clrMuted;
			grd.DefaultCellStyle.SelectionBackColor = clrAccentSoft;
			grd.DefaultCellStyle.SelectionForeColor = Color.Black;
			return grd;
		}

		/// <summary>
		/// A read-only monospaced box for generated code and RASON. URL detection is off so that no
		/// text in it turns into links.
		/// </summary>
		static RichTextBox CodeBox()
		{
			RichTextBox rtb = new RichTextBox();
			rtb.Dock = DockStyle.Fill;
			rtb.ReadOnly = true;
			rtb.WordWrap = false;
			rtb.BackColor = Color.FromArgb(247, 248, 250);
			rtb.BorderStyle = BorderStyle.FixedSingle;
			rtb.Font = new Font("Consolas", 10f);
			rtb.DetectUrls = false;
			return rtb;
		}

		/// <summary>
		/// A small coloured tag for the chip panel, one per fact about the model, such as its kind
		/// or a count.
		/// </summary>
		Label Chip(string strText)
		{
			return new Label
			{
				Text = strText,
				AutoSize = true,
				BackColor = clrAccentSoft,
				ForeColor = clrAccent,
				Padding = new Padding(8, 3, 8, 3),
				Margin = new Padding(0, 0, 6, 0)
			};
		}

		// ----------------------------------------------------------- display

		// Nothing is open yet: say so, and wait for a model to be deployed.
		void ShowEmpty()
		{
			Text = "Solver SDK";
			_lblTitle.Text = "Run an Analytic Solver model in Solver SDK";
			_lblIntro.Text = "In Excel, choose Deploy Model > Solver SDK on the Analytic Solver ribbon. Analytic Solver saves your model and opens it here, outside Excel, together with a C# program that solves it. You can also open a RASON model (.json) or a workbook with a Solver model yourself.";
			_pnlChips.Controls.Clear();
			_btnSolve.Visible = false;
			_btnOpen.Visible = true;
			// Hiding the tabs also hides every control that needs a model, so their handlers
			// cannot run while _model is null.
			_tabs.Visible = false;
			_lblFolder.Text = "";
			_lnkFolder.Visible = false;
		}

		/// <summary>
		/// A file opened from the dialog has no separate workbook, and no project is written for
		/// it; one can be saved later from the C# code tab.
		/// </summary>
		void OpenModelDialog()
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Models (*.json;*.rason;*.xlsx;*.xlsm;*.xlsb)|*.json;*.rason;*.xlsx;*.xlsm;*.xlsb|All files (*.*)|*.*";
				if (dlg.ShowDialog(this) == DialogResult.OK)
					OpenModel(dlg.FileName, "", false);
			}
		}

		/// <summary>
		/// The new model is built before the old one is disposed. A file that fails to load leaves
		/// the current model open and shown, and the window falls back to its empty state only when
		/// no model exists at all.
		/// </summary>
		void OpenModel(string strFile, string strWorkbook, bool bWriteProject)
		{
			// Loading a model from a large workbook can take a while, so the
			// wait cursor is shown meanwhile.
			Cursor = Cursors.WaitCursor;
			SdkModel mdl;
			try { mdl = new SdkModel(strFile, strWorkbook); }
			catch (Exception ex)
			{
				Cursor = Cursors.Default;
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				if (_model == null)
					ShowEmpty();
				return;
			}
			Cursor = Cursors.Default;

			// Per-model state is reset along with the model, so a project folder or RASON flag
			// never carries over to the next file.
			if (_model != null)
				_model.Dispose();
			_model = mdl;
			_strProjectFolder = "";
			_bInitialRasonGenerated = false;

			ShowModel();

			// A project is written only when asked, and never for calculation models, which have
			// no code tab. It goes in the model file's own folder; the path is made absolute
			// first, so a bare file name still yields a folder.
			if (bWriteProject && _model.Kind != ModelKind.Calculation)
				WriteProject(Path.GetDirectoryName(Path.GetFullPath(strFile)));
			else
				ShowFolder(null);

			// Every successful open runs the model once, so results appear straight away.
			Solve();
		}

		/// <summary>
		/// Rebuilds the window for the current model's kind and inputs. For example, an
		/// optimization model with two input ranges gets an "Optimization, maximize" chip, its
		/// counts and "2 input ranges". It opens on the Inputs tab, and its Results grid gets four
		/// columns.
		/// </summary>
		void ShowModel()
		{
			string strName = _model.WorkbookName;
			Text = Path.GetFileNameWithoutExtension(strName) + " - Solver SDK";
			_lblTitle.Text = "Your model is running in Solver SDK";
			string strSource = _model.IsExcelFile
				? "Solver SDK loaded the model in " + strName + " directly from the workbook file, without Excel."
				: "Analytic Solver translated " + strName + " into a RASON model, and Solver SDK loaded it here, without Excel.";
			string strWhat;
			string strVerb = SolveVerb(_model.Kind);
			// There are three intro endings: no inputs (just run it again), a calculation with
			// inputs, or a solvable model with inputs.
			if (_model.Inputs.Count == 0)
				strWhat = " Click " + strVerb + " to run it again" + (_model.Kind == ModelKind.Calculation ? "." : ", and read the results by cell range.");
			else if (_model.Kind == ModelKind.Calculation)
				strWhat = " Change the input cells and click Calculate to see the results.";
			else
				strWhat = " Change the input cells, click " + strVerb + ", and read the results by cell range.";
			bool bCode = _model.Kind != ModelKind.Calculation;
			_lblIntro.Text = strSource + strWhat + (bCode ? " The C# code tab shows a program that does the same thing." : "");

			// For calculation models the code tab is removed. For the others it is put back at
			// index 2, between Results and RASON, and the RASON tab's number follows so the tabs
			// stay numbered in order.
			if (bCode)
			{
				if (!_tabs.TabPages.Contains(_tabCode))
					_tabs.TabPages.Insert(2, _tabCode);
			}
			else if (_tabs.TabPages.Contains(_tabCode))
				_tabs.TabPages.Remove(_tabCode);
			_tabRason.Text = bCode ? "4  RASON model" : "3  RASON model";

			_pnlChips.Controls.Clear();
			if (_model.Kind == ModelKind.Optimization)
			{
				// Any sense other than maximize or minimize adds nothing to the chip.
				string strSense = _model.Sense == Solver_Type.Maximize ? ", maximize" : _model.Sense == Solver_Type.Minimize ? ", minimize" : "";
				_pnlChips.Controls.Add(Chip("Optimization" + strSense));
				_pnlChips.Controls.Add(Chip(Count(_model.NumDecisions, "decision")));
				_pnlChips.Controls.Add(Chip(Count(_model.NumConstraints, "constraint")));
				if (_model.NumUncertainInputs > 0)
					_pnlChips.Controls.Add(Chip(Count(_model.NumUncertainInputs, "uncertain input")));
				if (_model.EngineName != "")
					_pnlChips.Controls.Add(Chip(_model.EngineName + " engine"));
			}
			else if (_model.Kind == ModelKind.Simulation)
			{
				_pnlChips.Controls.Add(Chip("Simulation"));
				_pnlChips.Controls.Add(Chip(Count(_model.NumUncertainInputs, "uncertain input")));
				_pnlChips.Controls.Add(Chip(Count(_model.NumUncertainOutputs, "uncertain output")));
			}
			else
				_pnlChips.Controls.Add(Chip("Calculation"));
			_pnlChips.Controls.Add(Chip(_model.Inputs.Count == 0 ? "No input cells" : Count(_model.Inputs.Count, "input range")));

			_btnSolve.Text = SolveVerb(_model.Kind);
			_btnSolve.Visible = true;
			_btnOpen.Visible = false;
			_tabs.Visible = true;

			// Inputs tab: the ranges the model reads from the workbook.
			_lstInputs.Items.Clear();
			if (_model.Inputs.Count == 0)
			{
				_lblInputsHelp.Text = "This model has no input cells. Input cells are the ones you can change from your own program before solving: prices, demands, capacities. To add some, select the cells in Excel, mark them with Identify Inputs on the Analytic Solver ribbon, and deploy again.";
				// The chained assignment hides all three controls at once.
				_gridInput.Visible = _btnReset.Visible = _lstInputs.Visible = false;
			}
			else
			{
				_lblInputsHelp.Text = "These are the cells you marked as inputs in Analytic Solver. Your own program can fill them from a database, a file or a web service; here you can type over them. Then click " + _btnSolve.Text + ". To add more, mark more cells with Identify Inputs and deploy again.";
				_gridInput.Visible = _btnReset.Visible = _lstInputs.Visible = true;
				foreach (ModelInput input in _model.Inputs)
					_lstInputs.Items.Add(input.Display + "   (" + input.Rows + " x " + input.Columns + ")");
				// With a single range the list is hidden but still filled and selected, so
				// SelectedInput and ShowInput work the same either way.
				_lstInputs.Visible = _model.Inputs.Count > 1;
				// Setting the index raises SelectedIndexChanged, which fills the grid through
				// ShowInput.
				_lstInputs.SelectedIndex = 0;
			}

			// Results tab: columns depend on what was solved.
			_gridResults.Rows.Clear();
			_gridResults.Columns.Clear();
			if (_model.Kind == ModelKind.Optimization)
			{
				AddColumn("Cell", 120, false);
				AddColumn("Type", 120, false);
				AddColumn("Final value", 140, true);
				AddColumn("Bound", 160, false);
			}
			else if (_model.Kind == ModelKind.Simulation)
			{
				AddColumn("Cell", 120, false);
				foreach (string strStat in new string[] { "Mean", "Std Dev", "Minimum", "5th pct", "Median", "95th pct", "Maximum" })
					AddColumn(strStat, 110, true);
			}
			_gridResults.Visible = _model.Kind != ModelKind.Calculation;
			_txtCalcResults.Visible = _model.Kind == ModelKind.Calculation;

			_lblObjective.Visible = false;
			_lblStatus.Text = "";
			_lblStatus.BackColor = Color.White;

			// The window opens on Inputs when there is something to edit, otherwise on Results;
			// Solve moves to Results anyway once the run starts.
			_tabs.SelectedTab = _model.Inputs.Count > 0 ? _tabInputs : _tabResults;
		}

		// The button's word for running the model: "Solve" in Analytic Solver's
		// own terms, or what a spreadsheet-only model actually does in it.
		static string SolveVerb(ModelKind nKind)
		{
			return nKind == ModelKind.Calculation ? "Calculate" : nKind == ModelKind.Simulation ? "Simulate" : "Solve";
		}

		/// <summary>
		/// For example, Count(1, "decision") gives "1 decision", and Count(1234, "constraint")
		/// gives "1,234 constraints" with the current culture's group separator. Zero takes the
		/// plural, as in "0 constraints".
		/// </summary>
		static string Count(int n, string strWhat)
		{
			return n.ToString("#,##0") + " " + strWhat + (n == 1 ? "" : "s");
		}

		/// <summary>
		/// Number columns are right aligned in a monospaced font so the digits line up.
		/// </summary>
		void AddColumn(string strHeader, int nWidth, bool bNumber)
		{
			DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
			col.HeaderText = strHeader;
			col.Width = nWidth;
			col.SortMode = DataGridViewColumnSortMode.NotSortable;
			if (bNumber)
			{
				col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				col.DefaultCellStyle.Font = new Font("Consolas", 9.5f);
			}
			_gridResults.Columns.Add(col);
		}

		/// <summary>
		/// The range picked in the list, or null when no model is open or nothing is selected.
		/// Nothing is selected just after the list is cleared, when the index is -1.
		/// </summary>
		ModelInput SelectedInput
		{
			get
			{
				int i = _lstInputs.SelectedIndex;
				if (_model == null || i < 0 || i >= _model.Inputs.Count)
					return null;
				return _model.Inputs[i];
			}
		}

		/// <summary>
		/// The grid is always cleared first, so with no selection it stays empty. Headings from
		/// CellNames.Headings are indexed by column and row, so they must have at least Columns and
		/// Rows entries.
		/// </summary>
		void ShowInput()
		{
			ModelInput input = SelectedInput;
			_gridInput.Rows.Clear();
			_gridInput.Columns.Clear();
			if (input == null)
				return;

			string[] strColHeads;
			string[] strRowHeads;
			CellNames.Headings(input.Name, input.Rows, input.Columns, out strColHeads, out strRowHeads);

			for (int j = 0; j < input.Columns; j++)
			{
				DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
				col.Name = "c" + j;
				col.HeaderText = strColHeads[j];
				col.SortMode = DataGridViewColumnSortMode.NotSortable;
				col.Width = 90;
				col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				_gridInput.Columns.Add(col);
			}
			// Rows.Add with a count below one throws, hence the check for a range with no rows.
			if (input.Rows > 0)
				_gridInput.Rows.Add(input.Rows);
			for (int i = 0; i < input.Rows; i++)
			{
				_gridInput.Rows[i].HeaderCell.Value = strRowHeads[i];
				for (int j = 0; j < input.Columns; j++)
					_gridInput[j, i].Value = _model.GetInput(input, i, j);
			}
		}

		/// <summary>
		/// Problem models accept only text that parses as a double and answer anything else with a
		/// message. Calculation models take the value as typed. Typing "abc" into an optimization
		/// input therefore leaves its previous value showing.
		/// </summary>
		void GridInput_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			ModelInput input = SelectedInput;
			if (input == null)
				return;
			object val = _gridInput[e.ColumnIndex, e.RowIndex].Value;
			if (_model.IsProblem)
			{
				double dVal;
				if (val != null && double.TryParse(val.ToString(), out dVal))
					_model.SetInput(input, e.RowIndex, e.ColumnIndex, dVal);
				else
					MessageBox.Show(this, "Type a number. Input cells hold numbers only.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else if (_model.IsCalc)
				_model.SetInput(input, e.RowIndex, e.ColumnIndex, val);
			// Put back what was kept, so a rejected edit is undone.
			_gridInput[e.ColumnIndex, e.RowIndex].Value = _model.GetInput(input, e.RowIndex, e.ColumnIndex);
		}

		// Cells whose value differs from the workbook's are shaded, with the
		// workbook's value in the tooltip.
		void GridInput_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			ModelInput input = SelectedInput;
			// Formatting also fires for header cells, whose indices are -1, and while the grid is
			// being rebuilt. The indices are therefore checked against the range before Original
			// is read.
			if (input == null || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= input.Rows || e.ColumnIndex >= input.Columns)
				return;
			object orig = input.Original[e.RowIndex, e.ColumnIndex];
			DataGridViewCell cell = _gridInput[e.ColumnIndex, e.RowIndex];
			// Equals on two boxed doubles compares their values, so a cell typed back to its
			// workbook number loses its shading.
			bool bChanged = !Equals(_model.GetInput(input, e.RowIndex, e.ColumnIndex), orig);
			e.CellStyle.BackColor = bChanged ? clrEdited : Color.White;
			cell.ToolTipText = bChanged ? "In the workbook: " + (orig is double ? Format.Number((double)orig) : orig.ToString()) : "";
			// FormattingApplied tells the grid the Format.Number text is final, so the grid does
			// not format the value again.
			if (e.Value is double)
			{
				e.Value = Format.Number((double)e.Value);
				e.FormattingApplied = true;
			}
		}

		// ----------------------------------------------------------- solving

		void Solve()
		{
			if (_model == null || _bSolving)
				return;
			_gridInput.EndEdit();
			_bSolving = true;
			_btnSolve.Enabled = false;
			_gridInput.ReadOnly = true;
			_btnReset.Enabled = false;
			_lblStatus.Text = _model.Kind == ModelKind.Calculation ? "Calculating..." : _model.Kind == ModelKind.Simulation ? "Simulating..." : "Solving...";
			_lblStatus.BackColor = clrChrome;
			_lblStatus.ForeColor = clrMuted;
			_lblObjective.Visible = false;
			// Zero rows empties the virtual results grid, so no old rows are drawn while the run
			// is in progress.
			_gridResults.RowCount = 0;
			_tabs.SelectedTab = _tabResults;
			UseWaitCursor = true;
			// The model is captured in a local so the continuation can tell whether _model was
			// replaced during the run. Results of a replaced model are not shown.
			SdkModel mdl = _model;
			// The continuation is scheduled on the UI synchronization context, so it may touch
			// controls. It runs whether or not Solve threw, and ShowResults then reads whatever
			// the model reports.
			Task.Run(delegate { mdl.Solve(); }).ContinueWith(delegate(Task t)
			{
				_bSolving = false;
				UseWaitCursor = false;
				_btnSolve.Enabled = true;
				_gridInput.ReadOnly = false;
				_btnReset.Enabled = true;
				if (mdl == _model)
					ShowResults();
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Reports the finished run from the model's own state. For example, a 2.345 s run that did
		/// not succeed, with 1000 trials, shows "Did not finish.", the status text, "1,000 trials."
		/// and "(2.3 s)" on the red background. A run under one second shows no time.
		/// </summary>
		void ShowResults()
		{
			string strTime = _model.SolveTime.TotalSeconds < 1 ? "" : "  (" + _model.SolveTime.TotalSeconds.ToString("0.0") + " s)";
			_lblStatus.Text = (_model.Succeeded ? "" : "Did not finish.  ") + _model.StatusText.Trim() +
				(_model.NumTrials > 0 ? "  " + _model.NumTrials.ToString("#,##0") + " trials." : "") + strTime;
			_lblStatus.BackColor = _model.Succeeded ? clrGoodSoft : clrBadSoft;
			_lblStatus.ForeColor = _model.Succeeded ? clrGood : clrBad;

			// Solve hid the objective label when the run began; it reappears only when the model
			// reports an objective.
			if (_model.Objective != null)
			{
				_lblObjective.Text = "Objective " + _model.Objective.Cell + " = " + Format.Number(_model.Objective.Value);
				_lblObjective.Visible = true;
			}

			if (_model.Kind == ModelKind.Calculation)
				_txtCalcResults.Text = _model.CalcResults ?? "";
			else
			{
				// Setting RowCount and invalidating makes the virtual grid ask afresh for every
				// visible cell.
				_gridResults.RowCount = _model.Results.Count;
				_gridResults.Invalidate();
			}

			// Show the model as RASON: once, or after every run when it has
			// data inputs. A failure here is shown on the RASON tab instead.
			if (!_bInitialRasonGenerated || _model.HasDataInputs)
			{
				try
				{
					_txtRason.Text = _model.GetRason();
					_bInitialRasonGenerated = true;
				}
				catch (Exception ex) { _txtRason.Text = "Solver SDK could not show this model as RASON.\r\n\r\n" + ex.Message; }
			}
		}

		void GridResults_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			// Column indices follow the order ShowModel gave the columns. The row check guards
			// against a request for a row beyond the current results.
			if (_model == null || e.RowIndex >= _model.Results.Count)
				return;
			ResultRow row = _model.Results[e.RowIndex];
			if (_model.Kind == ModelKind.Optimization)
			{
				if (e.ColumnIndex == 0) e.Value = row.Cell;
				else if (e.ColumnIndex == 1) e.Value = row.Role;
				else if (e.ColumnIndex == 2) e.Value = Format.Number(row.Value);
				else if (e.ColumnIndex == 3) e.Value = row.Bound;
			}
			else
			{
				if (e.ColumnIndex == 0) e.Value = row.Cell;
				else if (e.ColumnIndex == 1) e.Value = Format.Number(row.Value);
				else if (e.ColumnIndex == 2) e.Value = Format.Number(row.StdDev);
				else if (e.ColumnIndex == 3) e.Value = Format.Number(row.Minimum);
				else if (e.ColumnIndex == 4) e.Value = Format.Number(row.P5);
				else if (e.ColumnIndex == 5) e.Value = Format.Number(row.P50);
				else if (e.ColumnIndex == 6) e.Value = Format.Number(row.P95);
				else if (e.ColumnIndex == 7) e.Value = Format.Number(row.Maximum);
			}
		}

		// -------------------------------------------------------- C# code tab

		object CurrentInput(ModelInput input, int nRow, int nCol)
		{
			return _model.GetInput(input, nRow, nCol);
		}

		// Show the C# program for this model, with the input values currently
		// on the Inputs tab.
		void RefreshCode()
		{
			if (_model != null)
				_txtCode.Text = SampleProject.Generate(_model, CurrentInput);
		}

		// Save the model and the project that runs it in this folder.
		void WriteProject(string strFolder)
		{
			try
			{
				List<string> kept = SampleProject.Write(_model, strFolder, CurrentInput);
				_strProjectFolder = strFolder;
				ShowFolder(kept);
			}
			catch (Exception ex)
			{
				_strProjectFolder = "";
				ShowFolder(null);
				MessageBox.Show(this, "The C# project could not be saved in " + strFolder + ".\r\n\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Updates the status bar and the code tab's buttons from _strProjectFolder. For example,
		/// kept {"A", "B"} reads "You changed A and B, so the new versions were saved with .new
		/// added, in" followed by the folder. With no folder, the bar shows the model's file name.
		/// </summary>
		void ShowFolder(List<string> kept)
		{
			if (_strProjectFolder != "")
			{
				if (kept != null && kept.Count > 0)
					_lblFolder.Text = "You changed " + string.Join(" and ", kept) + ", so the new version" + (kept.Count > 1 ? "s were" : " was") + " saved with .new added, in " + _strProjectFolder;
				else
					_lblFolder.Text = "Model and C# project saved in " + _strProjectFolder;
				_lblFolder.ToolTipText = _strProjectFolder;
				_lnkFolder.Visible = true;
				_btnProject.Text = "Open project folder";
				_btnVisualStudio.Visible = true;
			}
			else
			{
				_lblFolder.Text = _model != null ? _model.FileName : "";
				_lnkFolder.Visible = false;
				_btnProject.Text = "Save as C# project...";
				_btnVisualStudio.Visible = false;
			}
		}

		void SaveProjectAs()
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = "Choose a folder for the model and its C# project.";
				if (dlg.ShowDialog(this) == DialogResult.OK)
					WriteProject(dlg.SelectedPath);
			}
		}

		void OpenFolder()
		{
			// Only a folder that still exists is opened. The path is quoted so that a path with
			// spaces reaches the shell as one argument.
			if (_strProjectFolder != "" && Directory.Exists(_strProjectFolder))
				System.Diagnostics.Process.Start("explorer.exe", "\"" + _strProjectFolder + "\"");
		}

		// Open the project's solution in Visual Studio, where F5 builds and
		// runs it.
		void OpenInVisualStudio()
		{
			// The solution is opened through the shell, and any failure to start it is reported as
			// no program for .sln files. This button is shown only once a project folder is known.
			string strSln = Path.Combine(_strProjectFolder, SampleProject.ProjectName(_model) + ".sln");
			try
			{
				System.Diagnostics.Process.Start(strSln);
			}
			catch (Exception)
			{
				MessageBox.Show(this, "Windows has no program for .sln files. Install Visual Studio (the free Community edition works), then open " + strSln + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		// The file VS Code should open. For a workbook, the RASON shown is
		// saved as a .json file in the project folder, or in a temporary
		// folder if no project has been saved.
		string RasonFile()
		{
			if (!_model.IsExcelFile)
				return _model.FileName;
			string strFolder = (_strProjectFolder != "") ? _strProjectFolder : Path.Combine(Path.GetTempPath(), "Solver SDK");
			Directory.CreateDirectory(strFolder);
			string strFile = Path.Combine(strFolder, Path.GetFileNameWithoutExtension(_model.FileName) + ".json");
			File.WriteAllText(strFile, _txtRason.Text);
			return strFile;
		}

		// Open the model as RASON in VS Code, with our RASON Desktop extension.
		// If VS Code is not on the computer, the RASON Desktop page is offered
		// instead.
		void OpenInVsCode()
		{
			if (_model == null)
				return;
			// When FindExe returns an empty string, the editor is taken as not found, and the user
			// is only offered the extension's web page.
			string strCode = VsCode.FindExe();
			if (strCode == "")
			{
				if (MessageBox.Show(this,
					"VS Code is not installed on this PC.\r\n\r\nVS Code is a free editor from Microsoft. With our RASON Desktop extension you can edit this model, solve it on your PC or in the RASON cloud, and diagnose it.\r\n\r\nOpen the RASON Desktop page, which also links to VS Code?",
					Text, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					System.Diagnostics.Process.Start("https://marketplace.visualstudio.com/items?itemName=BravaRen.rason");
				return;
			}
			string strFile;
			try { strFile = RasonFile(); }
			catch (Exception ex)
			{
				MessageBox.Show(this, "The RASON model could not be saved for VS Code.\r\n\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// With the extension present, the model opens at once. Otherwise the user chooses
			// between installing the extension first, opening without it, or cancelling.
			if (VsCode.HasExtension())
			{
				VsCode.Open(strCode, strFile);
				return;
			}
			DialogResult res = MessageBox.Show(this,
				"Install our RASON Desktop extension for VS Code?\r\n\r\nWith it you can edit this model, solve it on your PC or in the RASON cloud, and diagnose it, right in VS Code. It comes from the VS Code Marketplace.\r\n\r\nYes installs the extension and opens the model. No opens the model without it.",
				Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (res == DialogResult.Cancel)
				return;
			if (res == DialogResult.No)
			{
				VsCode.Open(strCode, strFile);
				return;
			}
			// Installing can take a while, so it runs as a task.
			_btnVsCode.Enabled = false;
			_btnVsCode.Text = "Installing RASON Desktop...";
			UseWaitCursor = true;
			// The install runs on a worker task with the button disabled. The continuation returns
			// to the UI thread and takes the error text from the fault or from the returned
			// string. It warns when that text is not empty and opens the model either way.
			Task.Run(delegate { return VsCode.InstallExtension(strCode); }).ContinueWith(delegate(Task<string> t)
			{
				UseWaitCursor = false;
				_btnVsCode.Enabled = true;
				_btnVsCode.Text = "Open in VS Code";
				string strErr = t.IsFaulted ? t.Exception.GetBaseException().Message : t.Result;
				if (strErr != "")
					MessageBox.Show(this, "VS Code could not install the RASON Desktop extension, so the model opens without it. You can install it later from the Extensions view in VS Code: search for RASON Desktop.\r\n\r\n" + strErr, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				VsCode.Open(strCode, strFile);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Writes the RASON tab's text under a name built from the workbook name, or from "model"
		/// when nothing is open. A write failure is shown in a message, not thrown.
		/// </summary>
		void SaveRasonAs()
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = "RASON models (*.json)|*.json|All files (*.*)|*.*";
				dlg.FileName = Path.GetFileNameWithoutExtension(_model != null ? _model.WorkbookName : "model") + ".json";
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					try { File.WriteAllText(dlg.FileName, _txtRason.Text); }
					catch (Exception ex) { MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning); }
				}
			}
		}
	}
}
