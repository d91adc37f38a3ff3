/*
 * Shows a workbook's simulation model in a borderless, topmost window with five collapsible panes:
 * variables, functions, statistics, correlations and trials. ShowAtPoint keeps at most one
 * instance in _This and acts as a toggle: a first call builds the form, a second call disposes it.
 * The private constructor creates an RSE.Problem through Init, and the four model trees are filled
 * from it, some children only when a node is expanded. Tree events select the linked cells in
 * Excel, and double-click or the Open menu item opens an editor. A 50 ms timer shows hover
 * previews in _frmPreview and closes the window once neither it nor the preview is active, which
 * it tracks through _nActivated. The trial buttons move the solver's trial index.
 */
using System;
using System.Web;
using System.Text;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.SimModel
{
	internal class frmSimModel : System.Windows.Forms.Form
	{
		/// <summary>
		/// Label for the context menu's expand item when the right-clicked node is already
		/// expanded.
		/// </summary>
		private const string strCollapse = "Collapse";
		private const string strExpand = "Expand";

		/// <summary>
		/// Sequential layout and this field order match the Win32 RECT that GetWindowRect fills by
		/// reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		private Excel.Workbook _Workbook;
		private System.ComponentModel.IContainer components;
		private RiskSolver.UI.XPPane.XPTreePane panelInputs;
		private RiskSolver.UI.XPPane.XPTreePane panelOutputs;
		private RiskSolver.UI.XPPane.XPTreePane panelStatistics;
		private RiskSolver.UI.XPPane.XPTreePane panelCorrelations;
		/// <summary>
		/// The single open instance. OnClosed and ShowAtPoint clear it, so the next ShowAtPoint
		/// builds a fresh form.
		/// </summary>
		private static frmSimModel _This;
		private RiskSolver.UI.XPPane.XPOval _xpOval;
		private RiskSolver.UI.XPPane.XPTreeForm treeForm;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuVarOpen;
		private System.Windows.Forms.ContextMenuStrip contextMenuVariables;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuVarExpand;
		private System.Windows.Forms.ContextMenuStrip contextMenuFunctions;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuFuncOpen;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuFuncExpand;
		private System.Windows.Forms.ContextMenuStrip contextMenuCorrelations;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuCorrelationsOpen;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuCorrelationsExpand;
		private System.Windows.Forms.ContextMenuStrip contextMenuStatistic;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuStatOpen;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuStatExpand;
		private RiskSolver.UI.XPTrialTreePane panelTrials;
		/// <summary>
		/// Net count of activations minus deactivations of this form and the preview form together.
		/// When it falls to zero, TimerSelect_Tick closes the window.
		/// </summary>
		private int _nActivated = 0;
		/// <summary>
		/// Set once this form has been activated. Where the window system activates a shown form
		/// only after the timer's first tick (X11 under Mono, and never without a window
		/// manager), the window is not closed for inactivity before that.
		/// </summary>
		private bool _bWasActivated;
		private frmSimModelPreview _frmPreview;
		/// <summary>
		/// Tick counter that throttles the hover check. It climbs from 0 to 10 on ten ticks, and
		/// the eleventh tick runs the check and resets it, so at 50 ms per tick the check runs
		/// about every 550 ms.
		/// </summary>
		private int _nCounter = 0;
		/// <summary>
		/// True between a context menu's Opening and Closed events. While it is set, the timer
		/// shows no previews.
		/// </summary>
		private bool _bContextMenuActive = false;
		private System.Windows.Forms.Timer tmSelect;
		/// <summary>
		/// Result of Init. ShowAtPoint disposes the instance when this is false.
		/// </summary>
		private bool _bInited = false;
		private ResourcesHolder _resHolder = new ResourcesHolder();

		/// <summary>
		/// Owned by this form and created only in Init. It is disposed and set to null on Init
		/// failure, in OnHandleDestroyed, and just before an output editor opens.
		/// </summary>
		private RiskSolver.RSE.Problem _problem;

		/// <summary>
		/// Finds the ribbon window among the Excel main window's children. It picks the "NetUIHWND"
		/// child with the smallest top edge whose height is over 10 pixels. _rc.top starts at
		/// int.MaxValue, so the first match always wins the comparison; if matches have tops of 120
		/// and 40, the one at 40 is kept.
		/// </summary>
		private class RibbonFinder
		{
			private RECT _rc;
			private StringBuilder _lpString = new StringBuilder(256);
			public IntPtr _hWndMenu = IntPtr.Zero;

			public RibbonFinder()
			{
				_rc.top = int.MaxValue;
			}

			/// <summary>
			/// Returns 1 on every child so that the enumeration visits all of them and the topmost
			/// match can be chosen.
			/// </summary>
			protected int EnumChildProc(IntPtr hWnd, uint lParam)
			{
				GetClassName(hWnd, _lpString, _lpString.Capacity);
				if (_lpString.ToString() == "NetUIHWND")
				{
					RECT rc = new RECT();
					GetWindowRect(hWnd, ref rc);
					if (rc.top < _rc.top && Math.Abs(rc.bottom) - Math.Abs(rc.top) > 10)
					{
						_rc = rc;
						_hWndMenu = hWnd;
					}
				}
				return 1;
			}
			/// <summary>
			/// Callers read _hWndMenu rather than this result. The delegate built from
			/// EnumChildProc only has to live for this synchronous call.
			/// </summary>
			public bool Find(IntPtr hWndParent)
			{
				return (0 == EnumChildWindows(hWndParent, EnumChildProc, 0));
			}
		}

		[DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr GetWindowRect(
		   IntPtr hWnd,
		   ref RECT rect
		);
		[DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr GetClientRect(
		   IntPtr hWnd,
		   ref RECT rect
		);

		internal delegate Int32 EnumWindowCallback(IntPtr hWnd, UInt32 lParam);
		[DllImport("user32", EntryPoint = "EnumWindows")]
		public static extern Int32 EnumWindows(EnumWindowCallback func, UInt32 lParam);
		[DllImport("user32", EntryPoint = "EnumChildWindows")]
		public static extern Int32 EnumChildWindows(IntPtr hWndParent, EnumWindowCallback func, UInt32 lParam);

		[DllImport("user32", EntryPoint = "GetClassName")]
		public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);

		private enum GW
		{
			HWNDFIRST = 0,
			HWNDLAST = 1,
			HWNDNEXT = 2,
			HWNDPREV = 3,
			OWNER = 4,
			CHILD = 5,
			ENABLEDPOPUP = 6
		} ;

		/// <summary>
		/// ReleaseCapture and SetForegroundWindow are used together by RestoreExcelWindow.
		/// </summary>
		[DllImport("user32", EntryPoint = "ReleaseCapture")]
		private static extern int ReleaseCapture();
		[DllImport("user32", EntryPoint = "SetForegroundWindow")]
		private static extern int SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// Chains to the parameterless constructor for controls and event wiring, then creates the
		/// preview form. The preview's activation events feed the same _nActivated counter, so
		/// moving focus into the preview does not count as leaving. If Init fails, it returns
		/// before the title and sizing are set; ShowAtPoint checks _bInited and discards the
		/// instance.
		/// </summary>
		private frmSimModel(Excel.Workbook workbook)
			: this()
		{
			_Workbook = workbook;

			_frmPreview = new frmSimModelPreview(false);
			_frmPreview.Deactivate += new EventHandler(FrmPreview_Deactivate);
			_frmPreview.Activated += new EventHandler(FrmPreview_Activated);
			_frmPreview.MouseWheel += new MouseEventHandler(TreeView_MouseWheel);

			if (!(_bInited = Init()))
				return;
			this.Text = "Model of \"" + _Workbook.Name + "\"";
			// The handler is attached before ResizePanes is called so that the form is sized to
			// its content once at construction.
			treeForm.ResizePanesEvent += new RiskSolver.UI.XPPane.ResizePanes(treeForm_ResizePanesEvent);
			treeForm.ResizePanes();
		}

		/// <summary>
		/// Sets captions and title icons, collapses the trials pane (the designer leaves it
		/// expanded), and wires tree, menu and context-menu events. BeforeExpand is wired only for
		/// the three panes whose tags support IncrementalPopulate.
		/// </summary>
		public frmSimModel()
		{
			_xpOval = new RiskSolver.UI.XPPane.XPOval(this);

			InitializeComponent();

			this.AutoScroll = false;

			panelInputs.Caption = "Variables";
			panelOutputs.Caption = "Functions";
			panelStatistics.Caption = "Statistics";
			panelCorrelations.Caption = "Correlations";
			panelTrials.Caption = "Trials";

			panelInputs.TitleImageList = _resHolder.ImgListVariables;
			panelInputs.TitleImageIndex = 3;
			panelOutputs.TitleImageList = _resHolder.ImgListFunctions;
			panelOutputs.TitleImageIndex = 3;
			panelStatistics.TitleImageList = _resHolder.ImgListStatistics;
			panelStatistics.TitleImageIndex = 2;
			panelCorrelations.TitleImageList = _resHolder.ImgListCorrelations;
			panelCorrelations.TitleImageIndex = 2;
			panelTrials.TitleImageList = _resHolder.ImgListTrilas;
			panelTrials.TitleImageIndex = 0;


			panelTrials.Expanded = false;

			((UI.TrialsTreeControl)panelTrials.TreeView).TrialButtonClicked += new UI.TrialButtonClickedEvent(frmSimModel_TrialButtonClicked);

			panelInputs.TreeView.AfterSelect += new TreeViewEventHandler(Inputs_AfterSelect);
			panelInputs.TreeView.MouseDown += new MouseEventHandler(Inputs_MouseDown);
			panelInputs.TreeView.DoubleClick += new EventHandler(Inputs_DoubleClick);
			panelInputs.TreeView.MouseWheel += new MouseEventHandler(TreeView_MouseWheel);

			panelOutputs.TreeView.AfterSelect += new TreeViewEventHandler(Outputs_AfterSelect);
			panelOutputs.TreeView.MouseDown += new MouseEventHandler(Outputs_MouseDown);
			panelOutputs.TreeView.DoubleClick += new EventHandler(Outputs_DoubleClick);
			panelOutputs.TreeView.MouseWheel += new MouseEventHandler(TreeView_MouseWheel);


			panelCorrelations.TreeView.DoubleClick += new EventHandler(Correlations_DoubleClick);
			panelCorrelations.TreeView.AfterSelect += new TreeViewEventHandler(Correlations_AfterSelect);
			panelCorrelations.TreeView.MouseDown += new MouseEventHandler(Correlations_MouseDown);
			panelCorrelations.TreeView.MouseWheel += new MouseEventHandler(TreeView_MouseWheel);

			panelStatistics.TreeView.DoubleClick += new EventHandler(Statistics_DoubleClick);
			panelStatistics.TreeView.AfterSelect += new TreeViewEventHandler(Statistics_AfterSelect);
			panelStatistics.TreeView.MouseDown += new MouseEventHandler(Statistics_MouseDown);
			panelStatistics.TreeView.MouseWheel += new MouseEventHandler(TreeView_MouseWheel);

			toolStripMenuVarExpand.Click += new EventHandler(MenuVarExpand_Click);
			toolStripMenuVarOpen.Click += new EventHandler(MenuVarOpen_Click);

			toolStripMenuFuncOpen.Click += new EventHandler(MenuFuncOpen_Click);
			toolStripMenuFuncExpand.Click += new EventHandler(MenuFuncExpand_Click);

			toolStripMenuCorrelationsOpen.Click += new EventHandler(MenuCorrelationsOpen_Click);
			toolStripMenuCorrelationsExpand.Click += new EventHandler(MenuCorrelationsExpand_Click);

			toolStripMenuStatOpen.Click += new EventHandler(MenuStatOpen_Click);
			toolStripMenuStatExpand.Click += new EventHandler(MenuStatExpand_Click);

			contextMenuVariables.Closed += new ToolStripDropDownClosedEventHandler(ContextMenu_Closed);
			contextMenuVariables.Opening += new CancelEventHandler(ContextMenu_Opening);
			contextMenuFunctions.Closed += new ToolStripDropDownClosedEventHandler(ContextMenu_Closed);
			contextMenuFunctions.Opening += new CancelEventHandler(ContextMenu_Opening);
			contextMenuCorrelations.Closed += new ToolStripDropDownClosedEventHandler(ContextMenu_Closed);
			contextMenuCorrelations.Opening += new CancelEventHandler(ContextMenu_Opening);
			contextMenuStatistic.Closed += new ToolStripDropDownClosedEventHandler(ContextMenu_Closed);
			contextMenuStatistic.Opening += new CancelEventHandler(ContextMenu_Opening);

			panelInputs.TreeView.BeforeExpand += new TreeViewCancelEventHandler(TreeView_BeforeExpand);
			panelOutputs.TreeView.BeforeExpand += new TreeViewCancelEventHandler(TreeView_BeforeExpand);
			panelStatistics.TreeView.BeforeExpand += new TreeViewCancelEventHandler(TreeView_BeforeExpand);
		}
		/// <summary>
		/// Wheel input from any tree or the preview scrolls the outer pane container, so the whole
		/// stack moves instead of one tree.
		/// </summary>
		void TreeView_MouseWheel(object sender, MouseEventArgs e)
		{
			treeForm.PerformMouseWheel(e.Delta);
		}

		/// <summary>
		/// Adds children lazily from the node's tag object. Nodes tagged with anything else, such
		/// as a bare Excel.Range, expand unchanged.
		/// </summary>
		private void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Tag is RiskInput)
				((RiskInput)e.Node.Tag).IncrementalPopulate(e.Node);
			else if (e.Node.Tag is RiskOutput)
				((RiskOutput)e.Node.Tag).IncrementalPopulate(e.Node);
			else if (e.Node.Tag is RiskStatistic)
				((RiskStatistic)e.Node.Tag).IncrementalPopulate(e.Node);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (this.FormBorderStyle == FormBorderStyle.None)
				_xpOval.RecalcLayout();
			base.OnLoad(e);
		}

		/// <summary>
		/// Releases the problem and the preview when the window handle goes away, which covers both
		/// Close and Dispose.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (_problem != null)
				_problem.Dispose();
			_problem = null;
			if (_frmPreview != null)
				_frmPreview.Dispose();
			base.OnHandleDestroyed(e);
		}
		/// <summary>
		/// Fits the form to its content: the height is the content height plus 15, capped at 700,
		/// and scrolling is on only at the cap. For content of 500 the height is 515 with no
		/// scroll; for content of 900 it is capped at 700 and scrolling turns on. The form then
		/// moves up if its bottom would pass the primary screen.
		/// </summary>
		private void treeForm_ResizePanesEvent(object sender, int nMaxHeight)
		{
			int nHeight = Math.Min(nMaxHeight + 15, 700);
			Size sz = ClientSize;
			treeForm.AutoScroll = nHeight == 700;
			ClientSize = new Size(sz.Width, nHeight);
			if (Bottom > Screen.PrimaryScreen.Bounds.Height)
				Top = Screen.PrimaryScreen.Bounds.Height - Height;
		}
		/// <summary>
		/// Keeps the pane container inset by one pixel on every side, leaving room for the painted
		/// border. A client area of 248x700 puts it at (1,1) with a size of 246x698.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if (this.FormBorderStyle == FormBorderStyle.None) // if the form is borderless
				_xpOval.RecalcLayout();
			base.OnSizeChanged(e);
			Size sz = ClientSize;
			treeForm.Location = new Point(1, 1);
			treeForm.Size = new Size(sz.Width - 2, sz.Height - 2);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.FormBorderStyle == FormBorderStyle.None)
			{
				_xpOval.DrawBorder(e.Graphics);
			}
		}
		/// <summary>
		/// Hides the preview and forgets its node, so after the menu closes even the same node is
		/// previewed again.
		/// </summary>
		private void ContextMenu_Opening(object sender, CancelEventArgs e)
		{
			_bContextMenuActive = true;
			_frmPreview.Visible = false;
			_frmPreview._Node = null;
		}

		private void ContextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			_bContextMenuActive = false;
		}

		/// <summary>
		/// Toggle: if a window exists, it is disposed whatever workbook is passed. A new window
		/// gets a tool-window caption when bTitle is set. It is moved above the point only if it
		/// would overflow the screen bottom and also fits above. With a screen height of 1080 and a
		/// form height of 700, Y=900 becomes 200, while Y=600 stays because 600-700 is negative.
		/// </summary>
		public static void ShowAtPoint(Excel.Workbook workbook, Point point, bool bTitle)
		{
			RestoreExcelWindow();
			if (_This == null)
			{
				_This = new frmSimModel(workbook);
				if (!_This._bInited)
				{
					_This.Dispose();
					_This = null;
					return;
				}
				if (bTitle)
					_This.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				if ((point.Y + _This.Height > Screen.PrimaryScreen.Bounds.Height) &&
						(point.Y - _This.Height >= 0))
					point.Y -= _This.Height;
				_This.Location = point;
				_This.Show();
			}
			else
			{
				_This.Dispose();
				_This = null;
			}
		}

		public static void Show(Excel.Workbook workbook)
		{
			// Anchors the window just below the ribbon, with no caption.
			ShowAtPoint(workbook, FindRibbonLocation(), false);
		}

		public Excel.Workbook Workbook
		{
			get
			{
				return _Workbook;
			}
		}

		/// <summary>
		/// Shows the wait cursor while it builds the problem from the workbook and fills the four
		/// trees. Any exception is reported, the partly built problem is disposed, and it returns
		/// false. The cursor is restored in every case.
		/// </summary>
		private bool Init()
		{
			Cursor c = Cursor;
			Cursor = Cursors.WaitCursor;
			try
			{
				_problem = new RSE.Problem();
				_problem.RSInit(_Workbook);

				new RiskInputs(_problem, false).PopulateTreeView(panelInputs.TreeView);
				new RiskOutputs(_problem).PopulateTreeView(panelOutputs.TreeView);
				new RiskStatistics(_problem).PopulateTreeView(panelStatistics.TreeView);
				new CorrelationCollection(_problem, (Excel._Workbook)_Workbook).PopulateTreeView(panelCorrelations.TreeView);
			}
			catch (Exception ex)
			{
				Global.ShowError(ex);
				if (_problem != null)
					_problem.Dispose();
				_problem = null;
				return false;
			}
			finally
			{
				Cursor = c;
			}
			return true;
		}
		/// <summary>
		/// The worksheet is activated first because Range.Select requires its sheet to be active.
		/// Failures are swallowed so a bad range does not disturb the tree.
		/// </summary>
		void SelectRange(Excel.Range r)
		{
			try
			{
				r.Worksheet.Activate();
				r.Select();
			}
			catch (Exception) { }
		}
		/// <summary>
		/// On a right-click, the node under the pointer is selected, which also selects its cells
		/// through AfterSelect. Open is shown only for leaves. Expand/Collapse is shown only for
		/// nodes with children, labelled from their current state.
		/// </summary>
		private void Inputs_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode node = panelInputs.TreeView.GetNodeAt(e.X, e.Y);
			if (node != null && (e.Button == MouseButtons.Right))
			{
				if (node != null)
				{
					panelInputs.TreeView.SelectedNode = node;
					bool bHasChildren = (node.Nodes.Count != 0);
					this.toolStripMenuVarExpand.Visible = bHasChildren;
					this.toolStripMenuVarOpen.Visible = (node.Nodes.Count == 0);
					if (bHasChildren)
						if (node.IsExpanded)
							this.toolStripMenuVarExpand.Text = strCollapse;
						else
							this.toolStripMenuVarExpand.Text = strExpand;
					this.contextMenuVariables.Show(panelInputs.TreeView, e.X, e.Y);
				}
			}
		}
		/// <summary>
		/// SelectedNode was set by the right-click before the menu opened, so this toggles that
		/// node.
		/// </summary>
		void MenuVarExpand_Click(Object sender, EventArgs e)
		{
			if (panelInputs.TreeView.SelectedNode.IsExpanded)
				panelInputs.TreeView.SelectedNode.Collapse();
			else
				panelInputs.TreeView.SelectedNode.Expand();
		}

		/// <summary>
		/// Open reuses the double-click path so both behave the same.
		/// </summary>
		void MenuVarOpen_Click(Object sender, EventArgs e)
		{
			Inputs_DoubleClick(sender, e);
		}
		private void Inputs_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag != null || e.Node.Tag is RiskInput)
				SelectRange(((RiskInput)e.Node.Tag).Range);
		}
		/// <summary>
		/// Opens the editor only for an input tagged RiskInput that covers exactly one cell. The
		/// address is absolute A1 without a sheet name, such as "$B$3". The cell's formula is
		/// passed as both the current and the initial text. Focus then returns to Excel.
		/// </summary>
		private void Inputs_DoubleClick(Object sender, EventArgs e)
		{
			if (panelInputs.TreeView.SelectedNode == null)
				return;
			if (panelInputs.TreeView.SelectedNode.Tag == null || !(panelInputs.TreeView.SelectedNode.Tag is RiskInput))
				return;
			RiskInput inp = (RiskInput)panelInputs.TreeView.SelectedNode.Tag;
			if (inp.Range.Count != 1)
				return;
			Cursor c = Cursor;
			Cursor = Cursors.WaitCursor;
			string strAddress = inp.Range.get_Address(true, true,
				Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
			Global.ShowRVFormRng(strAddress, inp.Range.Formula.ToString(), false, inp.Range.Formula.ToString());
			RestoreExcelWindow();
		}
		private void Outputs_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Right))
			{
				TreeNode node = panelOutputs.TreeView.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					panelOutputs.TreeView.SelectedNode = node;
					bool bHasChildren = (node.Nodes.Count != 0);
					this.toolStripMenuFuncExpand.Visible = bHasChildren;
					this.toolStripMenuFuncOpen.Visible = (node.Nodes.Count == 0);
					if (bHasChildren)
						if (node.IsExpanded)
							this.toolStripMenuFuncExpand.Text = strCollapse;
						else
							this.toolStripMenuFuncExpand.Text = strExpand;
					this.contextMenuFunctions.Show(panelOutputs.TreeView, e.X, e.Y);
				}
			}
		}
		void MenuFuncExpand_Click(Object sender, EventArgs e)
		{
			if (panelOutputs.TreeView.SelectedNode.IsExpanded)
				panelOutputs.TreeView.SelectedNode.Collapse();
			else
				panelOutputs.TreeView.SelectedNode.Expand();
		}

		void MenuFuncOpen_Click(Object sender, EventArgs e)
		{
			Outputs_DoubleClick(sender, e);
		}

		private void Outputs_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag != null || e.Node.Tag is RiskOutput)
				SelectRange(((RiskOutput)e.Node.Tag).Range);
		}
		/// <summary>
		/// Same single-cell rule as inputs. This form's problem is disposed and cleared before the
		/// output editor opens, and no later code in this instance recreates it.
		/// </summary>
		private void Outputs_DoubleClick(Object sender, EventArgs e)
		{
			if (panelOutputs.TreeView.SelectedNode == null)
				return;
			if (panelOutputs.TreeView.SelectedNode.Tag == null || !(panelOutputs.TreeView.SelectedNode.Tag is RiskOutput))
				return;
			RiskOutput outp = (RiskOutput)panelOutputs.TreeView.SelectedNode.Tag;
			if (outp.Range.Count != 1)
				return;

			Cursor c = Cursor;
			Cursor = Cursors.WaitCursor;
			string strAddress = outp.Range.get_Address(true, true,
				Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
			try
			{
				_problem.Dispose();
				_problem = null;
				Global.ShowOutForm(strAddress, false);
			}
			catch (Exception ex)
			{
				// The error is shown and then rethrown to the event dispatcher, so
				// RestoreExcelWindow is skipped on this path.
				Global.Box(ex.Message, Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
				throw ex;
			}
			RestoreExcelWindow();

		}
		private void Statistics_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Right))
			{
				TreeNode node = panelStatistics.TreeView.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					panelStatistics.TreeView.SelectedNode = node;
					bool bHasChildren = (node.Nodes.Count != 0);
					this.toolStripMenuStatExpand.Visible = bHasChildren;
					this.toolStripMenuStatOpen.Visible = (node.Nodes.Count == 0);
					if (bHasChildren)
						if (node.IsExpanded)
							this.toolStripMenuStatExpand.Text = strCollapse;
						else
							this.toolStripMenuStatExpand.Text = strExpand;
					this.contextMenuStatistic.Show(panelStatistics.TreeView, e.X, e.Y);
				}
			}
		}
		void MenuStatOpen_Click(Object sender, EventArgs e)
		{
			Statistics_DoubleClick(sender, e);
		}
		void MenuStatExpand_Click(Object sender, EventArgs e)
		{
			if (panelStatistics.TreeView.SelectedNode.IsExpanded)
				panelStatistics.TreeView.SelectedNode.Collapse();
			else
				panelStatistics.TreeView.SelectedNode.Expand();
		}
		private void Statistics_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag != null)
				if (e.Node.Tag is RiskStatistic)
					SelectRange(((RiskStatistic)e.Node.Tag).Range);
				else if (e.Node.Tag is Excel.Range)
					SelectRange((Excel.Range)e.Node.Tag);
		}
		/// <summary>
		/// Acts only on statistic nodes tagged with a bare range. The address is looked up as a
		/// model function, and the output editor opens only if one is found. The function object is
		/// disposed in finally, and errors are shown but not rethrown.
		/// </summary>
		private void Statistics_DoubleClick(Object sender, EventArgs e)
		{
			if (panelStatistics.TreeView.SelectedNode == null)
				return;
			if (panelStatistics.TreeView.SelectedNode.Tag == null || !(panelStatistics.TreeView.SelectedNode.Tag is Excel.Range))
				return;
			Cursor c = Cursor;
			Cursor = Cursors.WaitCursor;
			String strAddress = ((Excel.Range)panelStatistics.TreeView.SelectedNode.Tag).get_Address(true, true,
				Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
			RSE.Function fun = null;
			try
			{
				fun = _problem.Model.NameFunction[strAddress];
				if (fun != null)
				{
					if (_problem != null)
						_problem.Dispose();
					_problem = null;
					Global.ShowOutForm(strAddress, false);
				}
			}
			catch (Exception ex)
			{
				Global.Box(ex.Message, Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				if (fun != null)
					fun.Dispose();
			}
			RestoreExcelWindow();
		}
		/// <summary>
		/// Unlike the other panes, Open stays visible here whether or not the node has children.
		/// </summary>
		private void Correlations_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Right))
			{
				TreeNode node = panelCorrelations.TreeView.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					panelCorrelations.TreeView.SelectedNode = node;
					bool bHasChildren = (node.Nodes.Count != 0);
					this.toolStripMenuCorrelationsExpand.Visible = bHasChildren;
					if (bHasChildren)
						if (node.IsExpanded)
							this.toolStripMenuCorrelationsExpand.Text = "Collapse";
						else
							this.toolStripMenuCorrelationsExpand.Text = "Expand";
					this.contextMenuCorrelations.Show(panelCorrelations.TreeView, e.X, e.Y);
				}
			}
		}
		void MenuCorrelationsOpen_Click(Object sender, EventArgs e)
		{
			Correlations_DoubleClick(sender, e);
		}
		void MenuCorrelationsExpand_Click(Object sender, EventArgs e)
		{
			if (panelCorrelations.TreeView.SelectedNode.IsExpanded)
				panelCorrelations.TreeView.SelectedNode.Collapse();
			else
				panelCorrelations.TreeView.SelectedNode.Expand();
		}
		private void Correlations_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node.Tag != null)
				if (e.Node.Tag is CorrelationMatrix)
					SelectRange(((CorrelationMatrix)e.Node.Tag).Range);
				else if (e.Node.Tag is Excel.Range)
					SelectRange((Excel.Range)e.Node.Tag);
		}
		/// <summary>
		/// A matrix node opens the correlations page with "address|name", with quotes trimmed from
		/// the name. Address "$D$2:$F$4" and name "\"M1\"" give "$D$2:$F$4|M1". A null name leaves
		/// nothing after the bar, and a failed address leaves it empty before the bar. A range node
		/// follows the single-cell editor path used for inputs.
		/// </summary>
		private void Correlations_DoubleClick(Object sender, EventArgs e)
		{
			if (panelCorrelations.TreeView.SelectedNode == null)
				return;
			if (panelCorrelations.TreeView.SelectedNode.Tag != null)
				if (panelCorrelations.TreeView.SelectedNode.Tag is CorrelationMatrix)
				{
					Cursor c = Cursor;
					Cursor = Cursors.WaitCursor;
					CorrelationMatrix cm = ((CorrelationMatrix)panelCorrelations.TreeView.SelectedNode.Tag);
					string strAddr = "";
					try
					{
						strAddr = cm.Range.get_Address(true, true,
						Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
					}
					catch
					{ }
					RestoreExcelWindow();
					Global.ResourceLocator.ShowCorrelationsPage(strAddr + "|" + (cm.InstanceName ?? "").Trim(new char[] { '"' }));
				}
				else if (panelCorrelations.TreeView.SelectedNode.Tag is Excel.Range)
				{
					Cursor c = Cursor;
					Cursor = Cursors.WaitCursor;
					Excel.Range range = (Excel.Range)panelCorrelations.TreeView.SelectedNode.Tag;
					if (range.Count != 1)
						return;
					string strAddress = range.get_Address(true, true,
							Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
					Global.ShowRVFormRng(strAddress, range.Formula.ToString(), false, range.Formula.ToString());
					RestoreExcelWindow();
				}
		}

		/// <summary>
		/// When focus comes back to the main window, any open preview is hidden and its node
		/// forgotten.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			_nActivated++;
			_bWasActivated = true;
			if (_frmPreview.Visible)
			{
				_frmPreview.Visible = false;
				_frmPreview._Node = null;
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			_nActivated--;
		}

		private void FrmPreview_Activated(object sender, EventArgs e)
		{
			_nActivated++;
		}

		private void FrmPreview_Deactivate(object sender, EventArgs e)
		{
			_nActivated--;
		}
		/// <summary>
		/// Returns (0,0) if no ribbon is found. Otherwise it returns a point 8 pixels in from
		/// Excel's left edge and 22 above the ribbon's height below Excel's top. An Excel window at
		/// left 100, top 50 with a 150-pixel ribbon gives (108, 178).
		/// </summary>
		private static Point FindRibbonLocation()
		{
			RibbonFinder finder = new RibbonFinder();
			finder.Find(Global.ExcelMainWindow.Handle);
			if (finder._hWndMenu == IntPtr.Zero)
				return new Point(0, 0);
			else
			{
				RECT rcRibbon = new RECT();
				GetWindowRect(finder._hWndMenu, ref rcRibbon);
				RECT rc = new RECT();
				GetWindowRect(Global.ExcelMainWindow.Handle, ref rc);
				return new Point(rc.left + 8, rc.top + (rcRibbon.bottom - rcRibbon.top) - 22);
			}
		}

		/// <summary>
		/// Drops any mouse capture this thread holds and brings the Excel main window to the front.
		/// </summary>
		private static void RestoreExcelWindow()
		{
			ReleaseCapture();
			SetForegroundWindow(Global.ExcelMainWindow.Handle);
		}

		/// <summary>
		/// True while the pointer is over a visible preview, so the timer keeps it open while the
		/// user points at it.
		/// </summary>
		private bool CheckPreviewWindow()
		{
			if (!_frmPreview.Visible)
				return false;
			if (_frmPreview.Bounds.Contains(Control.MousePosition))
				return true;
			return false;
		}

		/// <summary>
		/// The pointer, in screen coordinates, must lie in both the pane's client area and its
		/// tree's bounds. Only leaf nodes are previewed. The same node returns true without
		/// redrawing. A new node hides the preview, moves it to the node's right edge and loads the
		/// formula. If loading fails, it stays hidden and the method returns false so the timer
		/// tries the next pane.
		/// </summary>
		private bool ShowPreviewInput()
		{
			if (!panelInputs.RectangleToScreen(panelInputs.ClientRectangle).Contains(_ptMouseCurrent) ||
					!panelInputs.RectangleToScreen(panelInputs.TreeView.Bounds).Contains(_ptMouseCurrent))
				return false;
			Point point1 = panelInputs.TreeView.PointToClient(_ptMouseCurrent);
			TreeNode node = panelInputs.TreeView.GetNodeAt(point1);
			if (node == null || (node.Nodes.Count != 0))
				return false;
			if (_frmPreview._Node == null || node != _frmPreview._Node)
			{
				Rectangle rect = panelInputs.TreeView.RectangleToScreen(node.Bounds);
				_frmPreview.Visible = false;
				_frmPreview.Location = new Point(rect.Right, rect.Top);
				_frmPreview._Node = node;
				if (!_frmPreview.SetInputFormula(((RiskInput)node.Tag).Range))
				{
					if (_frmPreview.Visible)
						_frmPreview.Visible = false;
					return false;
				}
				_frmPreview.BringToFront();
				_frmPreview.Visible = true;
			}
			return true;
		}
		private bool ShowPreviewOutput()
		{
			if (!panelOutputs.RectangleToScreen(panelOutputs.ClientRectangle).Contains(_ptMouseCurrent) ||
					!panelOutputs.RectangleToScreen(panelOutputs.TreeView.Bounds).Contains(_ptMouseCurrent))
				return false;
			Point point1 = panelOutputs.TreeView.PointToClient(_ptMouseCurrent);
			TreeNode node = panelOutputs.TreeView.GetNodeAt(point1);
			// Output previews also require Global.EventListener.Attached.
			if (node == null || (node.Nodes.Count != 0) || !Global.EventListener.Attached)
				return false;
			if (_frmPreview._Node == null || node != _frmPreview._Node)
			{
				Rectangle rect = panelOutputs.TreeView.RectangleToScreen(node.Bounds);
				_frmPreview.Visible = false;
				_frmPreview.Location = new Point(rect.Right, rect.Top);
				_frmPreview._Node = node;
				if (!_frmPreview.SetOutputFormula(((RiskOutput)node.Tag).Range, _problem))
				{
					if (_frmPreview.Visible)
						_frmPreview.Visible = false;
					return false;
				}
				_frmPreview.BringToFront();
				_frmPreview.Visible = true;
			}
			return true;
		}
		private bool ShowPreviewStatistic()
		{
			if (!panelStatistics.RectangleToScreen(panelStatistics.ClientRectangle).Contains(_ptMouseCurrent) ||
					!panelStatistics.RectangleToScreen(panelStatistics.TreeView.Bounds).Contains(_ptMouseCurrent))
				return false;
			Point point1 = panelStatistics.TreeView.PointToClient(_ptMouseCurrent);
			TreeNode node = panelStatistics.TreeView.GetNodeAt(point1);
			// Statistic previews need a leaf tagged with a bare range and use the output formula
			// view.
			if (node == null || (node.Nodes.Count != 0) || !Global.EventListener.Attached || !(node.Tag is Excel.Range))
				return false;
			if (_frmPreview._Node == null || node != _frmPreview._Node)
			{
				Rectangle rect = panelStatistics.TreeView.RectangleToScreen(node.Bounds);
				_frmPreview.Visible = false;
				_frmPreview.Location = new Point(rect.Right, rect.Top);
				_frmPreview._Node = node;
				if (!_frmPreview.SetOutputFormula((Excel.Range)node.Tag, _problem))
				{
					if (_frmPreview.Visible)
						_frmPreview.Visible = false;
					return false;
				}
				_frmPreview.BringToFront();
				_frmPreview.Visible = true;
			}
			return true;
		}
		private bool ShowPreviewCorrelations()
		{
			if (!panelCorrelations.RectangleToScreen(panelCorrelations.ClientRectangle).Contains(_ptMouseCurrent) ||
					!panelCorrelations.RectangleToScreen(panelCorrelations.TreeView.Bounds).Contains(_ptMouseCurrent))
				return false;
			Point point1 = panelCorrelations.TreeView.PointToClient(_ptMouseCurrent);
			TreeNode node = panelCorrelations.TreeView.GetNodeAt(point1);
			// Correlation previews need a leaf tagged with a bare range and use the input formula
			// view.
			if (node == null || (node.Nodes.Count != 0) || !(node.Tag is Excel.Range))
				return false;
			if (_frmPreview._Node == null || node != _frmPreview._Node)
			{
				Rectangle rect = panelCorrelations.TreeView.RectangleToScreen(node.Bounds);
				_frmPreview.Visible = false;
				_frmPreview.Location = new Point(rect.Right, rect.Top);
				_frmPreview._Node = node;
				if (!_frmPreview.SetInputFormula((Excel.Range)node.Tag))
				{
					if (_frmPreview.Visible)
						_frmPreview.Visible = false;
					return false;
				}
				_frmPreview.BringToFront();
				_frmPreview.Visible = true;
			}
			return true;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			_This = null;
		}
		/// <summary>
		/// Last screen position of the pointer. It starts at (-1,-1), so a pointer anywhere on the
		/// primary screen counts as moved on the first evaluated tick.
		/// </summary>
		private Point _ptMouseCurrent = new Point(-1, -1);

		/// <summary>
		/// Runs its steps in order. The close check runs on every tick. The rest runs on every
		/// eleventh tick and is skipped while a context menu is open or the pointer is over the
		/// preview. Panes are tried only when the pointer has moved, and the first pane that shows
		/// a preview wins; if none does, the preview is hidden. A pointer that stays still leaves
		/// the preview unchanged.
		/// </summary>
		private void TimerSelect_Tick(object sender, EventArgs e)
		{
			// Zero means neither this form nor the preview is active. The window closes and Excel
			// gets focus back.
			if (_nActivated == 0 && _bWasActivated)
			{
				if (_This != null)
				{
					_This.Close();
					RestoreExcelWindow();
				}
				return;
			}
			if (_nCounter < 10)
			{
				++_nCounter;
				return;
			}
			_nCounter = 0;
			if (_bContextMenuActive)
				return;
			if (CheckPreviewWindow())
				return;
			Point ptCursor = Control.MousePosition;
			if (_ptMouseCurrent != ptCursor)
			{
				_ptMouseCurrent = ptCursor;
				if (!ShowPreviewInput() && !ShowPreviewOutput() && !ShowPreviewStatistic() && !ShowPreviewCorrelations())
				{
					_frmPreview.Visible = false;
					_frmPreview._Node = null;
				}
			}
		}
		/// <summary>
		/// Mean resets the index to 0 and steps by 0 using the All type. First resets and steps by
		/// +1. Previous and Next step by -1 and +1 from the current index. Last resets and steps by
		/// NumTrials, so with 1000 trials it steps 1000 from 0. Other trial types are passed
		/// through as their integer value.
		/// </summary>
		private void frmSimModel_TrialButtonClicked(object sender, UI.TrialButtonEventArgs e)
		{
			try
			{
				int num = 0;
				if (e.TrialType == UI.RSTrialType.Mean)
					_problem.Solver.TrialIndex = 0;
				else
					switch (e.Direction)
					{
						case UI.RSTrialDirection.First:
							_problem.Solver.TrialIndex = 0;
							++num;
							break;
						case UI.RSTrialDirection.Previous:
							--num;
							break;
						case UI.RSTrialDirection.Next:
							++num;
							break;
						case UI.RSTrialDirection.Last:
							_problem.Solver.TrialIndex = 0;
							num = _problem.Solver.NumTrials;
							break;
					}
				_problem.Solver.TrialStep(num, e.TrialType != UI.RSTrialType.Mean ? (int)e.TrialType : (int)UI.RSTrialType.All);
			}
			catch (Exception ex)
			{
				// The counter is raised around the error dialog so that the deactivation the
				// dialog causes cannot drop it to zero and make the timer close the window while
				// the dialog is open.
				++_nActivated;
				Global.ShowError((Exception)ex);
				--_nActivated;
			}
		}

		/// <summary>
		/// The components container owns the context menus and the timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The timer is enabled here with the 50 ms interval that
		/// TimerSelect_Tick's counter assumes. The 962-pixel height is replaced once ResizePanes
		/// sizes the form to its content.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStripMenuVarOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuVariables = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuVarExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuFunctions = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuFuncOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuFuncExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuCorrelations = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuCorrelationsOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuCorrelationsExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStatistic = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuStatOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuStatExpand = new System.Windows.Forms.ToolStripMenuItem();
			this.tmSelect = new System.Windows.Forms.Timer(this.components);
			this.treeForm = new RiskSolver.UI.XPPane.XPTreeForm();
			this.panelTrials = new RiskSolver.UI.XPTrialTreePane();
			this.panelInputs = new RiskSolver.UI.XPPane.XPTreePane();
			this.panelCorrelations = new RiskSolver.UI.XPPane.XPTreePane();
			this.panelOutputs = new RiskSolver.UI.XPPane.XPTreePane();
			this.panelStatistics = new RiskSolver.UI.XPPane.XPTreePane();
			this.contextMenuVariables.SuspendLayout();
			this.contextMenuFunctions.SuspendLayout();
			this.contextMenuCorrelations.SuspendLayout();
			this.contextMenuStatistic.SuspendLayout();
			this.treeForm.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripMenuVarOpen
			// 
			this.toolStripMenuVarOpen.Name = "toolStripMenuVarOpen";
			this.toolStripMenuVarOpen.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuVarOpen.Text = "Open";
			// 
			// contextMenuVariables
			// 
			this.contextMenuVariables.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripMenuVarOpen,
				this.toolStripMenuVarExpand});
			this.contextMenuVariables.Name = "contextMenuVariables";
			this.contextMenuVariables.Size = new System.Drawing.Size(122, 48);
			// 
			// toolStripMenuVarExpand
			// 
			this.toolStripMenuVarExpand.Name = "toolStripMenuVarExpand";
			this.toolStripMenuVarExpand.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuVarExpand.Text = "Expand";
			// 
			// contextMenuFunctions
			// 
			this.contextMenuFunctions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripMenuFuncOpen,
				this.toolStripMenuFuncExpand});
			this.contextMenuFunctions.Name = "contextMenuVariables";
			this.contextMenuFunctions.Size = new System.Drawing.Size(122, 48);
			// 
			// toolStripMenuFuncOpen
			// 
			this.toolStripMenuFuncOpen.Name = "toolStripMenuFuncOpen";
			this.toolStripMenuFuncOpen.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuFuncOpen.Text = "Open";
			// 
			// toolStripMenuFuncExpand
			// 
			this.toolStripMenuFuncExpand.Name = "toolStripMenuFuncExpand";
			this.toolStripMenuFuncExpand.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuFuncExpand.Text = "Expand";
			// 
			// contextMenuCorrelations
			// 
			this.contextMenuCorrelations.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripMenuCorrelationsOpen,
				this.toolStripMenuCorrelationsExpand});
			this.contextMenuCorrelations.Name = "contextMenuVariables";
			this.contextMenuCorrelations.Size = new System.Drawing.Size(122, 48);
			// 
			// toolStripMenuCorrelationsOpen
			// 
			this.toolStripMenuCorrelationsOpen.Name = "toolStripMenuCorrelationsOpen";
			this.toolStripMenuCorrelationsOpen.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuCorrelationsOpen.Text = "Open";
			// 
			// toolStripMenuCorrelationsExpand
			// 
			this.toolStripMenuCorrelationsExpand.Name = "toolStripMenuCorrelationsExpand";
			this.toolStripMenuCorrelationsExpand.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuCorrelationsExpand.Text = "Expand";
			// 
			// contextMenuStatistic
			// 
			this.contextMenuStatistic.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.toolStripMenuStatOpen,
				this.toolStripMenuStatExpand});
			this.contextMenuStatistic.Name = "contextMenuVariables";
			this.contextMenuStatistic.Size = new System.Drawing.Size(122, 48);
			// 
			// toolStripMenuStatOpen
			// 
			this.toolStripMenuStatOpen.Name = "toolStripMenuStatOpen";
			this.toolStripMenuStatOpen.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuStatOpen.Text = "Open";
			// 
			// toolStripMenuStatExpand
			// 
			this.toolStripMenuStatExpand.Name = "toolStripMenuStatExpand";
			this.toolStripMenuStatExpand.Size = new System.Drawing.Size(121, 22);
			this.toolStripMenuStatExpand.Text = "Expand";
			// 
			// tmSelect
			// 
			this.tmSelect.Enabled = true;
			this.tmSelect.Interval = 50;
			this.tmSelect.Tick += new System.EventHandler(this.TimerSelect_Tick);
			// 
			// treeForm
			// 
			this.treeForm.AutoScroll = true;
			this.treeForm.BackColor = System.Drawing.Color.WhiteSmoke;
			this.treeForm.Controls.Add(this.panelTrials);
			this.treeForm.Controls.Add(this.panelInputs);
			this.treeForm.Controls.Add(this.panelCorrelations);
			this.treeForm.Controls.Add(this.panelOutputs);
			this.treeForm.Controls.Add(this.panelStatistics);
			this.treeForm.Location = new System.Drawing.Point(0, 0);
			this.treeForm.Name = "treeForm";
			this.treeForm.Size = new System.Drawing.Size(245, 580);
			this.treeForm.TabIndex = 4;
			this.treeForm.Text = "XPTreeForm";
			// 
			// panelTrials
			// 
			this.panelTrials.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.panelTrials.Caption = "Caption";
			this.panelTrials.Expanded = true;
			this.panelTrials.Location = new System.Drawing.Point(17, 327);
			this.panelTrials.Name = "panelTrials";
			this.panelTrials.Size = new System.Drawing.Size(211, 121);
			this.panelTrials.TabIndex = 4;
			this.panelTrials.TitleImageIndex = -1;
			this.panelTrials.TitleImageList = null;
			// 
			// panelInputs
			// 
			this.panelInputs.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.panelInputs.Caption = "Caption";
			this.panelInputs.Expanded = true;
			this.panelInputs.Location = new System.Drawing.Point(17, 16);
			this.panelInputs.Name = "panelInputs";
			this.panelInputs.Size = new System.Drawing.Size(211, 39);
			this.panelInputs.TabIndex = 0;
			this.panelInputs.TitleImageIndex = -1;
			this.panelInputs.TitleImageList = null;
			// 
			// panelCorrelations
			// 
			this.panelCorrelations.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.panelCorrelations.Caption = "Caption";
			this.panelCorrelations.Expanded = true;
			this.panelCorrelations.Location = new System.Drawing.Point(17, 200);
			this.panelCorrelations.Name = "panelCorrelations";
			this.panelCorrelations.Size = new System.Drawing.Size(211, 121);
			this.panelCorrelations.TabIndex = 3;
			this.panelCorrelations.TitleImageIndex = -1;
			this.panelCorrelations.TitleImageList = null;
			// 
			// panelOutputs
			// 
			this.panelOutputs.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.panelOutputs.Caption = "Caption";
			this.panelOutputs.Expanded = true;
			this.panelOutputs.Location = new System.Drawing.Point(17, 61);
			this.panelOutputs.Name = "panelOutputs";
			this.panelOutputs.Size = new System.Drawing.Size(211, 42);
			this.panelOutputs.TabIndex = 1;
			this.panelOutputs.TitleImageIndex = -1;
			this.panelOutputs.TitleImageList = null;
			// 
			// panelStatistics
			// 
			this.panelStatistics.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
			this.panelStatistics.Caption = "Caption";
			this.panelStatistics.Expanded = true;
			this.panelStatistics.Location = new System.Drawing.Point(17, 109);
			this.panelStatistics.Name = "panelStatistics";
			this.panelStatistics.Size = new System.Drawing.Size(211, 85);
			this.panelStatistics.TabIndex = 2;
			this.panelStatistics.TitleImageIndex = -1;
			this.panelStatistics.TitleImageList = null;
			// 
			// frmSimModel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.FromArgb(194, 217, 247);
			this.ClientSize = new System.Drawing.Size(248, 962);
			this.Controls.Add(this.treeForm);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSimModel";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "frmSimModel";
			this.TopMost = true;
			this.contextMenuVariables.ResumeLayout(false);
			this.contextMenuFunctions.ResumeLayout(false);
			this.contextMenuCorrelations.ResumeLayout(false);
			this.contextMenuStatistic.ResumeLayout(false);
			this.treeForm.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
