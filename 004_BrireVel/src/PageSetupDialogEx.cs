/*
 * Edits a PageSettingsEx through a tabbed modal form. Assigning the PageSettings property copies
 * its values, plus the printer's paper sizes, paper sources and resolutions, into the controls.
 * Clicking OK copies the controls back into the same object. Lengths are stored as integers and
 * shown divided by 100 with two decimals, so 75 appears as 0.75 and is written back as 75. Small
 * holder classes wrap paper sizes, sources and resolutions so the combo boxes can show readable
 * names and match an item against the current setting. PageSettings must be set before the dialog
 * is shown or confirmed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using BrireVel.Printing;
using System.ComponentModel;

namespace BrireVel
{
	/// <summary>
	/// Summary description for PageSetupDialogEx.
	/// </summary>
	public class PageSetupDialogEx : System.Windows.Forms.Form
	{
        #region Designer generated code
        private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TabControl tabCtrlPageSetup;
		private System.Windows.Forms.TabPage tabPage;
		private System.Windows.Forms.TabPage tabMargins;
		private System.Windows.Forms.GroupBox groupBoxOrientation;
		private System.Windows.Forms.RadioButton radioButtonPortrait;
		private System.Windows.Forms.GroupBox groupBoxScalling;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numHeaderGap;
		private System.Windows.Forms.Label labelHeaderGap;
		private System.Windows.Forms.NumericUpDown numTop;
		private System.Windows.Forms.Label labelTop;
		private System.Windows.Forms.NumericUpDown numBottom;
		private System.Windows.Forms.Label labelBottom;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.NumericUpDown numHeader;
		private System.Windows.Forms.Label labelFooter;
		private System.Windows.Forms.NumericUpDown numFooter;
		private System.Windows.Forms.Label labelRight;
		private System.Windows.Forms.NumericUpDown numRight;
		private System.Windows.Forms.Label labelFooterGap;
		private System.Windows.Forms.NumericUpDown numFooterGap;
		private System.Windows.Forms.Label labelLeft;
		private System.Windows.Forms.NumericUpDown numLeft;
		/// <summary>
		/// Preview drawing whose ActiveMargin highlights the edge being edited. The margin boxes
		/// set it when they get focus, and entering the Margins tab reads it back to decide which
		/// box to focus.
		/// </summary>
		private BrireVel.Printing.PrintPageMarginsCtrl printPageMarginsCtrl;
		/// <summary>
		/// The settings being edited. It is null until the PageSettings property is set, and every
		/// loader and the OK handler dereference it.
		/// </summary>
		private PageSettingsEx m_PageSettings;
		private System.Windows.Forms.RadioButton radioButtonLanscape;
		/// <summary>
		/// Percentage scale, limited by the designer to 5 through 300. An incoming Scalling outside
		/// that range makes the Value assignment throw.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numScalling;
		private System.Windows.Forms.TabPage tabPrinters;
		private System.Windows.Forms.ComboBox cbPrinters;
		private System.Windows.Forms.ComboBox cbPaperSize;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox boxLanscape;
		private System.Windows.Forms.PictureBox boxPortrait;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox cbPrintToFile;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cbPaperSources;
		private System.Windows.Forms.ComboBox cbPrinterQuality;
		private System.Windows.Forms.TabPage tabPages;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.PictureBox pictBoxOverThenDown;
		private System.Windows.Forms.PictureBox pictBoxDownThenOver;
		private System.Windows.Forms.RadioButton radioButtonOverThenDown;
		private System.Windows.Forms.RadioButton radioButtonDownThenOver;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox cbPrintHeader;
		private System.Windows.Forms.CheckBox cbPrintFooter;
		private System.Windows.Forms.CheckBox cbPrintBackground;
		private System.Windows.Forms.CheckBox cbPrintCellsBackground;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TabPage tabRanges;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.RadioButton radioButtonPageAll;
		private System.Windows.Forms.RadioButton radioButtonPageRanges;
		/// <summary>
		/// Free text of page numbers and ranges. It is stored as typed on OK and not parsed in this
		/// dialog.
		/// </summary>
		private BrireVel.Printing.PagesPrintEdit tbPageRanges;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.CheckBox cbCollate;
		/// <summary>
		/// Copies box, limited by the designer to 1 through 65535.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownCopies;
		/// <summary>
		/// Horizontal overlap between neighbouring pages, shown with two decimals up to 1000 and
		/// stored multiplied by 100. The Y box beside it works the same way.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownPagesOverlappingX;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown numericUpDownPagesOverlappingY;
		private System.Windows.Forms.RadioButton radioButtonAdjustTo;
		private System.Windows.Forms.RadioButton radioButtonFitTo;
		private System.Windows.Forms.NumericUpDown numScaleWidth;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numScaleTall;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		/// <summary>
		/// First page number, from 0 up to the designer maximum of 1000000000.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numFirstPageNumber;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the five tabs in the order Page, Pages, Margins, Printers, Ranges&amp;Copies and
		/// wires the events the dialog relies on. Numeric boxes without explicit limits keep the
		/// NumericUpDown defaults of 0 through 100, which bounds the margins, header and footer
		/// sizes and gaps, and the fit-to page counts. Each pair of orientation or page-order
		/// pictures sits at the same spot, and the properties make only one visible.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PageSetupDialogEx));
			this.tabCtrlPageSetup = new System.Windows.Forms.TabControl();
			this.tabPage = new System.Windows.Forms.TabPage();
			this.label15 = new System.Windows.Forms.Label();
			this.numFirstPageNumber = new System.Windows.Forms.NumericUpDown();
			this.cbPrinterQuality = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbPaperSize = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBoxScalling = new System.Windows.Forms.GroupBox();
			this.label14 = new System.Windows.Forms.Label();
			this.numScaleTall = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.numScaleWidth = new System.Windows.Forms.NumericUpDown();
			this.radioButtonFitTo = new System.Windows.Forms.RadioButton();
			this.radioButtonAdjustTo = new System.Windows.Forms.RadioButton();
			this.numScalling = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBoxOrientation = new System.Windows.Forms.GroupBox();
			this.radioButtonLanscape = new System.Windows.Forms.RadioButton();
			this.boxLanscape = new System.Windows.Forms.PictureBox();
			this.radioButtonPortrait = new System.Windows.Forms.RadioButton();
			this.boxPortrait = new System.Windows.Forms.PictureBox();
			this.tabPages = new System.Windows.Forms.TabPage();
			this.label13 = new System.Windows.Forms.Label();
			this.numericUpDownPagesOverlappingY = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.numericUpDownPagesOverlappingX = new System.Windows.Forms.NumericUpDown();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.cbPrintCellsBackground = new System.Windows.Forms.CheckBox();
			this.cbPrintBackground = new System.Windows.Forms.CheckBox();
			this.cbPrintFooter = new System.Windows.Forms.CheckBox();
			this.cbPrintHeader = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.pictBoxDownThenOver = new System.Windows.Forms.PictureBox();
			this.pictBoxOverThenDown = new System.Windows.Forms.PictureBox();
			this.radioButtonDownThenOver = new System.Windows.Forms.RadioButton();
			this.radioButtonOverThenDown = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.tabMargins = new System.Windows.Forms.TabPage();
			this.labelFooterGap = new System.Windows.Forms.Label();
			this.numFooterGap = new System.Windows.Forms.NumericUpDown();
			this.labelHeaderGap = new System.Windows.Forms.Label();
			this.numHeaderGap = new System.Windows.Forms.NumericUpDown();
			this.labelLeft = new System.Windows.Forms.Label();
			this.numLeft = new System.Windows.Forms.NumericUpDown();
			this.labelRight = new System.Windows.Forms.Label();
			this.numRight = new System.Windows.Forms.NumericUpDown();
			this.labelFooter = new System.Windows.Forms.Label();
			this.numFooter = new System.Windows.Forms.NumericUpDown();
			this.labelHeader = new System.Windows.Forms.Label();
			this.numHeader = new System.Windows.Forms.NumericUpDown();
			this.labelBottom = new System.Windows.Forms.Label();
			this.numBottom = new System.Windows.Forms.NumericUpDown();
			this.labelTop = new System.Windows.Forms.Label();
			this.numTop = new System.Windows.Forms.NumericUpDown();
			this.printPageMarginsCtrl = new BrireVel.Printing.PrintPageMarginsCtrl();
			this.tabPrinters = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.cbPaperSources = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cbPrintToFile = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbPrinters = new System.Windows.Forms.ComboBox();
			this.tabRanges = new System.Windows.Forms.TabPage();
			this.cbCollate = new System.Windows.Forms.CheckBox();
			this.numericUpDownCopies = new System.Windows.Forms.NumericUpDown();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.tbPageRanges = new BrireVel.Printing.PagesPrintEdit();
			this.radioButtonPageRanges = new System.Windows.Forms.RadioButton();
			this.radioButtonPageAll = new System.Windows.Forms.RadioButton();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabCtrlPageSetup.SuspendLayout();
			this.tabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numFirstPageNumber)).BeginInit();
			this.groupBoxScalling.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numScaleTall)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numScaleWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numScalling)).BeginInit();
			this.groupBoxOrientation.SuspendLayout();
			this.tabPages.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPagesOverlappingY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPagesOverlappingX)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.tabMargins.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numFooterGap)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeaderGap)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numFooter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numBottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numTop)).BeginInit();
			this.tabPrinters.SuspendLayout();
			this.tabRanges.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCopies)).BeginInit();
			this.groupBox7.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabCtrlPageSetup
			// 
			this.tabCtrlPageSetup.Controls.Add(this.tabPage);
			this.tabCtrlPageSetup.Controls.Add(this.tabPages);
			this.tabCtrlPageSetup.Controls.Add(this.tabMargins);
			this.tabCtrlPageSetup.Controls.Add(this.tabPrinters);
			this.tabCtrlPageSetup.Controls.Add(this.tabRanges);
			this.tabCtrlPageSetup.Location = new System.Drawing.Point(8, 8);
			this.tabCtrlPageSetup.Name = "tabCtrlPageSetup";
			this.tabCtrlPageSetup.SelectedIndex = 0;
			this.tabCtrlPageSetup.Size = new System.Drawing.Size(288, 248);
			this.tabCtrlPageSetup.TabIndex = 0;
			// 
			// tabPage
			// 
			this.tabPage.Controls.Add(this.label15);
			this.tabPage.Controls.Add(this.numFirstPageNumber);
			this.tabPage.Controls.Add(this.cbPrinterQuality);
			this.tabPage.Controls.Add(this.label5);
			this.tabPage.Controls.Add(this.cbPaperSize);
			this.tabPage.Controls.Add(this.groupBox1);
			this.tabPage.Controls.Add(this.label3);
			this.tabPage.Controls.Add(this.groupBoxScalling);
			this.tabPage.Controls.Add(this.groupBoxOrientation);
			this.tabPage.Location = new System.Drawing.Point(4, 22);
			this.tabPage.Name = "tabPage";
			this.tabPage.Size = new System.Drawing.Size(280, 222);
			this.tabPage.TabIndex = 0;
			this.tabPage.Text = "Page";
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(8, 192);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(104, 16);
			this.label15.TabIndex = 12;
			this.label15.Text = "First page number:";
			// 
			// numFirstPageNumber
			// 
			this.numFirstPageNumber.Location = new System.Drawing.Point(120, 192);
			this.numFirstPageNumber.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
			this.numFirstPageNumber.Name = "numFirstPageNumber";
			this.numFirstPageNumber.Size = new System.Drawing.Size(72, 20);
			this.numFirstPageNumber.TabIndex = 11;
			// 
			// cbPrinterQuality
			// 
			this.cbPrinterQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrinterQuality.Location = new System.Drawing.Point(80, 168);
			this.cbPrinterQuality.Name = "cbPrinterQuality";
			this.cbPrinterQuality.Size = new System.Drawing.Size(192, 21);
			this.cbPrinterQuality.Sorted = true;
			this.cbPrinterQuality.TabIndex = 10;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 16);
			this.label5.TabIndex = 9;
			this.label5.Text = "Print Quality:";
			// 
			// cbPaperSize
			// 
			this.cbPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPaperSize.Location = new System.Drawing.Point(80, 144);
			this.cbPaperSize.Name = "cbPaperSize";
			this.cbPaperSize.Size = new System.Drawing.Size(192, 21);
			this.cbPaperSize.Sorted = true;
			this.cbPaperSize.TabIndex = 8;
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(8, 128);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(264, 8);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Paper Size:";
			// 
			// groupBoxScalling
			// 
			this.groupBoxScalling.Controls.Add(this.label14);
			this.groupBoxScalling.Controls.Add(this.numScaleTall);
			this.groupBoxScalling.Controls.Add(this.label1);
			this.groupBoxScalling.Controls.Add(this.numScaleWidth);
			this.groupBoxScalling.Controls.Add(this.radioButtonFitTo);
			this.groupBoxScalling.Controls.Add(this.radioButtonAdjustTo);
			this.groupBoxScalling.Controls.Add(this.numScalling);
			this.groupBoxScalling.Controls.Add(this.label2);
			this.groupBoxScalling.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxScalling.Location = new System.Drawing.Point(8, 56);
			this.groupBoxScalling.Name = "groupBoxScalling";
			this.groupBoxScalling.Size = new System.Drawing.Size(264, 72);
			this.groupBoxScalling.TabIndex = 1;
			this.groupBoxScalling.TabStop = false;
			this.groupBoxScalling.Text = "Scalling";
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(232, 40);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(24, 16);
			this.label14.TabIndex = 12;
			this.label14.Text = "tall.";
			// 
			// numScaleTall
			// 
			this.numScaleTall.Location = new System.Drawing.Point(184, 40);
			this.numScaleTall.Name = "numScaleTall";
			this.numScaleTall.Size = new System.Drawing.Size(48, 20);
			this.numScaleTall.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(112, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 10;
			this.label1.Text = "page(s) width,";
			// 
			// numScaleWidth
			// 
			this.numScaleWidth.Location = new System.Drawing.Point(64, 40);
			this.numScaleWidth.Name = "numScaleWidth";
			this.numScaleWidth.Size = new System.Drawing.Size(48, 20);
			this.numScaleWidth.TabIndex = 9;
			// 
			// radioButtonFitTo
			// 
			this.radioButtonFitTo.Location = new System.Drawing.Point(8, 40);
			this.radioButtonFitTo.Name = "radioButtonFitTo";
			this.radioButtonFitTo.Size = new System.Drawing.Size(56, 16);
			this.radioButtonFitTo.TabIndex = 8;
			this.radioButtonFitTo.Text = "Fit to:";
			this.radioButtonFitTo.CheckedChanged += new System.EventHandler(this.radioButtonFitTo_CheckedChanged);
			// 
			// radioButtonAdjustTo
			// 
			this.radioButtonAdjustTo.Location = new System.Drawing.Point(8, 16);
			this.radioButtonAdjustTo.Name = "radioButtonAdjustTo";
			this.radioButtonAdjustTo.Size = new System.Drawing.Size(72, 16);
			this.radioButtonAdjustTo.TabIndex = 7;
			this.radioButtonAdjustTo.Text = "Adjust to:";
			this.radioButtonAdjustTo.CheckedChanged += new System.EventHandler(this.radioButtonAdjustTo_CheckedChanged);
			// 
			// numScalling
			// 
			this.numScalling.Increment = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numScalling.Location = new System.Drawing.Point(80, 16);
			this.numScalling.Maximum = new System.Decimal(new int[] {
            300,
            0,
            0,
            0});
			this.numScalling.Minimum = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numScalling.Name = "numScalling";
			this.numScalling.Size = new System.Drawing.Size(64, 20);
			this.numScalling.TabIndex = 5;
			this.numScalling.Value = new System.Decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numScalling.ValueChanged += new System.EventHandler(this.Scalling_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(152, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "% of normal size.";
			// 
			// groupBoxOrientation
			// 
			this.groupBoxOrientation.Controls.Add(this.radioButtonLanscape);
			this.groupBoxOrientation.Controls.Add(this.boxLanscape);
			this.groupBoxOrientation.Controls.Add(this.radioButtonPortrait);
			this.groupBoxOrientation.Controls.Add(this.boxPortrait);
			this.groupBoxOrientation.Location = new System.Drawing.Point(8, 0);
			this.groupBoxOrientation.Name = "groupBoxOrientation";
			this.groupBoxOrientation.Size = new System.Drawing.Size(264, 56);
			this.groupBoxOrientation.TabIndex = 0;
			this.groupBoxOrientation.TabStop = false;
			this.groupBoxOrientation.Text = "Orientation";
			// 
			// radioButtonLanscape
			// 
			this.radioButtonLanscape.Location = new System.Drawing.Point(144, 24);
			this.radioButtonLanscape.Name = "radioButtonLanscape";
			this.radioButtonLanscape.Size = new System.Drawing.Size(80, 16);
			this.radioButtonLanscape.TabIndex = 3;
			this.radioButtonLanscape.Text = "&Landscape";
			this.radioButtonLanscape.Click += new System.EventHandler(this.ButtonLanscape_Click);
			// 
			// boxLanscape
			// 
			this.boxLanscape.Image = ((System.Drawing.Image)(resources.GetObject("boxLanscape.Image")));
			this.boxLanscape.Location = new System.Drawing.Point(16, 16);
			this.boxLanscape.Name = "boxLanscape";
			this.boxLanscape.Size = new System.Drawing.Size(31, 23);
			this.boxLanscape.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.boxLanscape.TabIndex = 2;
			this.boxLanscape.TabStop = false;
			// 
			// radioButtonPortrait
			// 
			this.radioButtonPortrait.Location = new System.Drawing.Point(64, 24);
			this.radioButtonPortrait.Name = "radioButtonPortrait";
			this.radioButtonPortrait.Size = new System.Drawing.Size(72, 16);
			this.radioButtonPortrait.TabIndex = 1;
			this.radioButtonPortrait.Text = "Por&trait";
			this.radioButtonPortrait.Click += new System.EventHandler(this.ButtonPortrait_Click);
			// 
			// boxPortrait
			// 
			this.boxPortrait.Image = ((System.Drawing.Image)(resources.GetObject("boxPortrait.Image")));
			this.boxPortrait.Location = new System.Drawing.Point(16, 16);
			this.boxPortrait.Name = "boxPortrait";
			this.boxPortrait.Size = new System.Drawing.Size(25, 31);
			this.boxPortrait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.boxPortrait.TabIndex = 0;
			this.boxPortrait.TabStop = false;
			// 
			// tabPages
			// 
			this.tabPages.Controls.Add(this.label13);
			this.tabPages.Controls.Add(this.numericUpDownPagesOverlappingY);
			this.tabPages.Controls.Add(this.label12);
			this.tabPages.Controls.Add(this.numericUpDownPagesOverlappingX);
			this.tabPages.Controls.Add(this.groupBox6);
			this.tabPages.Controls.Add(this.label8);
			this.tabPages.Controls.Add(this.cbPrintCellsBackground);
			this.tabPages.Controls.Add(this.cbPrintBackground);
			this.tabPages.Controls.Add(this.cbPrintFooter);
			this.tabPages.Controls.Add(this.cbPrintHeader);
			this.tabPages.Controls.Add(this.groupBox5);
			this.tabPages.Controls.Add(this.groupBox4);
			this.tabPages.Controls.Add(this.label7);
			this.tabPages.Location = new System.Drawing.Point(4, 22);
			this.tabPages.Name = "tabPages";
			this.tabPages.Size = new System.Drawing.Size(280, 222);
			this.tabPages.TabIndex = 3;
			this.tabPages.Text = "Pages";
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(160, 184);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(24, 16);
			this.label13.TabIndex = 24;
			this.label13.Text = "Y=";
			// 
			// numericUpDownPagesOverlappingY
			// 
			this.numericUpDownPagesOverlappingY.DecimalPlaces = 2;
			this.numericUpDownPagesOverlappingY.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numericUpDownPagesOverlappingY.Location = new System.Drawing.Point(184, 184);
			this.numericUpDownPagesOverlappingY.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownPagesOverlappingY.Name = "numericUpDownPagesOverlappingY";
			this.numericUpDownPagesOverlappingY.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownPagesOverlappingY.TabIndex = 23;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(8, 184);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(24, 16);
			this.label12.TabIndex = 22;
			this.label12.Text = "X=";
			// 
			// numericUpDownPagesOverlappingX
			// 
			this.numericUpDownPagesOverlappingX.DecimalPlaces = 2;
			this.numericUpDownPagesOverlappingX.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numericUpDownPagesOverlappingX.Location = new System.Drawing.Point(32, 184);
			this.numericUpDownPagesOverlappingX.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.numericUpDownPagesOverlappingX.Name = "numericUpDownPagesOverlappingX";
			this.numericUpDownPagesOverlappingX.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownPagesOverlappingX.TabIndex = 21;
			// 
			// groupBox6
			// 
			this.groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox6.Location = new System.Drawing.Point(208, 160);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(56, 8);
			this.groupBox6.TabIndex = 20;
			this.groupBox6.TabStop = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 160);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(200, 16);
			this.label8.TabIndex = 19;
			this.label8.Text = "Overlapping between each two pages:";
			// 
			// cbPrintCellsBackground
			// 
			this.cbPrintCellsBackground.Location = new System.Drawing.Point(120, 136);
			this.cbPrintCellsBackground.Name = "cbPrintCellsBackground";
			this.cbPrintCellsBackground.Size = new System.Drawing.Size(144, 16);
			this.cbPrintCellsBackground.TabIndex = 18;
			this.cbPrintCellsBackground.Text = "Print Cells Background";
			// 
			// cbPrintBackground
			// 
			this.cbPrintBackground.Location = new System.Drawing.Point(120, 120);
			this.cbPrintBackground.Name = "cbPrintBackground";
			this.cbPrintBackground.Size = new System.Drawing.Size(144, 16);
			this.cbPrintBackground.TabIndex = 17;
			this.cbPrintBackground.Text = "Print Background";
			// 
			// cbPrintFooter
			// 
			this.cbPrintFooter.Location = new System.Drawing.Point(16, 136);
			this.cbPrintFooter.Name = "cbPrintFooter";
			this.cbPrintFooter.Size = new System.Drawing.Size(104, 16);
			this.cbPrintFooter.TabIndex = 16;
			this.cbPrintFooter.Text = "Print Footer";
			// 
			// cbPrintHeader
			// 
			this.cbPrintHeader.Location = new System.Drawing.Point(16, 120);
			this.cbPrintHeader.Name = "cbPrintHeader";
			this.cbPrintHeader.Size = new System.Drawing.Size(104, 16);
			this.cbPrintHeader.TabIndex = 15;
			this.cbPrintHeader.Text = "Print Header";
			// 
			// groupBox5
			// 
			this.groupBox5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox5.Location = new System.Drawing.Point(136, 96);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(128, 8);
			this.groupBox5.TabIndex = 14;
			this.groupBox5.TabStop = false;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.pictBoxDownThenOver);
			this.groupBox4.Controls.Add(this.pictBoxOverThenDown);
			this.groupBox4.Controls.Add(this.radioButtonDownThenOver);
			this.groupBox4.Controls.Add(this.radioButtonOverThenDown);
			this.groupBox4.Location = new System.Drawing.Point(8, 8);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(256, 72);
			this.groupBox4.TabIndex = 13;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Page Order";
			// 
			// pictBoxDownThenOver
			// 
			this.pictBoxDownThenOver.Image = ((System.Drawing.Image)(resources.GetObject("pictBoxDownThenOver.Image")));
			this.pictBoxDownThenOver.Location = new System.Drawing.Point(176, 16);
			this.pictBoxDownThenOver.Name = "pictBoxDownThenOver";
			this.pictBoxDownThenOver.Size = new System.Drawing.Size(74, 49);
			this.pictBoxDownThenOver.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictBoxDownThenOver.TabIndex = 3;
			this.pictBoxDownThenOver.TabStop = false;
			// 
			// pictBoxOverThenDown
			// 
			this.pictBoxOverThenDown.Image = ((System.Drawing.Image)(resources.GetObject("pictBoxOverThenDown.Image")));
			this.pictBoxOverThenDown.Location = new System.Drawing.Point(176, 16);
			this.pictBoxOverThenDown.Name = "pictBoxOverThenDown";
			this.pictBoxOverThenDown.Size = new System.Drawing.Size(74, 49);
			this.pictBoxOverThenDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictBoxOverThenDown.TabIndex = 2;
			this.pictBoxOverThenDown.TabStop = false;
			// 
			// radioButtonDownThenOver
			// 
			this.radioButtonDownThenOver.Location = new System.Drawing.Point(8, 48);
			this.radioButtonDownThenOver.Name = "radioButtonDownThenOver";
			this.radioButtonDownThenOver.Size = new System.Drawing.Size(112, 16);
			this.radioButtonDownThenOver.TabIndex = 1;
			this.radioButtonDownThenOver.Text = "Down, then over.";
			this.radioButtonDownThenOver.Click += new System.EventHandler(this.radioButtonDownThenOver_Click);
			// 
			// radioButtonOverThenDown
			// 
			this.radioButtonOverThenDown.Location = new System.Drawing.Point(8, 24);
			this.radioButtonOverThenDown.Name = "radioButtonOverThenDown";
			this.radioButtonOverThenDown.Size = new System.Drawing.Size(112, 16);
			this.radioButtonOverThenDown.TabIndex = 0;
			this.radioButtonOverThenDown.Text = "Over, then down.";
			this.radioButtonOverThenDown.Click += new System.EventHandler(this.radioButtonOverThenDown_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 96);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(128, 16);
			this.label7.TabIndex = 12;
			this.label7.Text = "Print Pages Parameters:";
			// 
			// tabMargins
			// 
			this.tabMargins.Controls.Add(this.labelFooterGap);
			this.tabMargins.Controls.Add(this.numFooterGap);
			this.tabMargins.Controls.Add(this.labelHeaderGap);
			this.tabMargins.Controls.Add(this.numHeaderGap);
			this.tabMargins.Controls.Add(this.labelLeft);
			this.tabMargins.Controls.Add(this.numLeft);
			this.tabMargins.Controls.Add(this.labelRight);
			this.tabMargins.Controls.Add(this.numRight);
			this.tabMargins.Controls.Add(this.labelFooter);
			this.tabMargins.Controls.Add(this.numFooter);
			this.tabMargins.Controls.Add(this.labelHeader);
			this.tabMargins.Controls.Add(this.numHeader);
			this.tabMargins.Controls.Add(this.labelBottom);
			this.tabMargins.Controls.Add(this.numBottom);
			this.tabMargins.Controls.Add(this.labelTop);
			this.tabMargins.Controls.Add(this.numTop);
			this.tabMargins.Controls.Add(this.printPageMarginsCtrl);
			this.tabMargins.Location = new System.Drawing.Point(4, 22);
			this.tabMargins.Name = "tabMargins";
			this.tabMargins.Size = new System.Drawing.Size(280, 222);
			this.tabMargins.TabIndex = 1;
			this.tabMargins.Text = "Margins";
			// 
			// labelFooterGap
			// 
			this.labelFooterGap.Location = new System.Drawing.Point(32, 152);
			this.labelFooterGap.Name = "labelFooterGap";
			this.labelFooterGap.Size = new System.Drawing.Size(72, 16);
			this.labelFooterGap.TabIndex = 15;
			this.labelFooterGap.Text = "Footer G&ap:";
			// 
			// numFooterGap
			// 
			this.numFooterGap.DecimalPlaces = 2;
			this.numFooterGap.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numFooterGap.Location = new System.Drawing.Point(32, 168);
			this.numFooterGap.Name = "numFooterGap";
			this.numFooterGap.Size = new System.Drawing.Size(64, 20);
			this.numFooterGap.TabIndex = 16;
			// 
			// labelHeaderGap
			// 
			this.labelHeaderGap.Location = new System.Drawing.Point(24, 32);
			this.labelHeaderGap.Name = "labelHeaderGap";
			this.labelHeaderGap.Size = new System.Drawing.Size(72, 16);
			this.labelHeaderGap.TabIndex = 13;
			this.labelHeaderGap.Text = "Header &Gap:";
			// 
			// numHeaderGap
			// 
			this.numHeaderGap.DecimalPlaces = 2;
			this.numHeaderGap.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numHeaderGap.Location = new System.Drawing.Point(24, 48);
			this.numHeaderGap.Name = "numHeaderGap";
			this.numHeaderGap.Size = new System.Drawing.Size(64, 20);
			this.numHeaderGap.TabIndex = 14;
			// 
			// labelLeft
			// 
			this.labelLeft.Location = new System.Drawing.Point(8, 88);
			this.labelLeft.Name = "labelLeft";
			this.labelLeft.Size = new System.Drawing.Size(64, 16);
			this.labelLeft.TabIndex = 11;
			this.labelLeft.Text = "&Left:";
			// 
			// numLeft
			// 
			this.numLeft.DecimalPlaces = 2;
			this.numLeft.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numLeft.Location = new System.Drawing.Point(8, 104);
			this.numLeft.Name = "numLeft";
			this.numLeft.Size = new System.Drawing.Size(64, 20);
			this.numLeft.TabIndex = 12;
			// 
			// labelRight
			// 
			this.labelRight.Location = new System.Drawing.Point(200, 88);
			this.labelRight.Name = "labelRight";
			this.labelRight.Size = new System.Drawing.Size(64, 16);
			this.labelRight.TabIndex = 9;
			this.labelRight.Text = "&Right:";
			// 
			// numRight
			// 
			this.numRight.DecimalPlaces = 2;
			this.numRight.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numRight.Location = new System.Drawing.Point(200, 104);
			this.numRight.Name = "numRight";
			this.numRight.Size = new System.Drawing.Size(64, 20);
			this.numRight.TabIndex = 10;
			// 
			// labelFooter
			// 
			this.labelFooter.Location = new System.Drawing.Point(184, 168);
			this.labelFooter.Name = "labelFooter";
			this.labelFooter.Size = new System.Drawing.Size(80, 16);
			this.labelFooter.TabIndex = 7;
			this.labelFooter.Text = "&Footer Height:";
			// 
			// numFooter
			// 
			this.numFooter.DecimalPlaces = 2;
			this.numFooter.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numFooter.Location = new System.Drawing.Point(184, 184);
			this.numFooter.Name = "numFooter";
			this.numFooter.Size = new System.Drawing.Size(64, 20);
			this.numFooter.TabIndex = 8;
			// 
			// labelHeader
			// 
			this.labelHeader.Location = new System.Drawing.Point(184, 8);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(80, 16);
			this.labelHeader.TabIndex = 5;
			this.labelHeader.Text = "&Header Height:";
			// 
			// numHeader
			// 
			this.numHeader.DecimalPlaces = 2;
			this.numHeader.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numHeader.Location = new System.Drawing.Point(184, 24);
			this.numHeader.Name = "numHeader";
			this.numHeader.Size = new System.Drawing.Size(64, 20);
			this.numHeader.TabIndex = 6;
			// 
			// labelBottom
			// 
			this.labelBottom.Location = new System.Drawing.Point(104, 168);
			this.labelBottom.Name = "labelBottom";
			this.labelBottom.Size = new System.Drawing.Size(64, 16);
			this.labelBottom.TabIndex = 3;
			this.labelBottom.Text = "&Bottom:";
			// 
			// numBottom
			// 
			this.numBottom.DecimalPlaces = 2;
			this.numBottom.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numBottom.Location = new System.Drawing.Point(104, 184);
			this.numBottom.Name = "numBottom";
			this.numBottom.Size = new System.Drawing.Size(64, 20);
			this.numBottom.TabIndex = 4;
			// 
			// labelTop
			// 
			this.labelTop.Location = new System.Drawing.Point(104, 8);
			this.labelTop.Name = "labelTop";
			this.labelTop.Size = new System.Drawing.Size(64, 16);
			this.labelTop.TabIndex = 1;
			this.labelTop.Text = "&Top:";
			// 
			// numTop
			// 
			this.numTop.DecimalPlaces = 2;
			this.numTop.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.numTop.Location = new System.Drawing.Point(104, 24);
			this.numTop.Name = "numTop";
			this.numTop.Size = new System.Drawing.Size(64, 20);
			this.numTop.TabIndex = 2;
			// 
			// printPageMarginsCtrl
			// 
			this.printPageMarginsCtrl.ActiveMargin = BrireVel.Printing.PrintPageMarginsCtrl.PageMargin.Left;
			this.printPageMarginsCtrl.HeaderFooterGap = 12;
			this.printPageMarginsCtrl.HeaderFooterPos = 5;
			this.printPageMarginsCtrl.Location = new System.Drawing.Point(104, 56);
			this.printPageMarginsCtrl.MarginPos = 16;
			this.printPageMarginsCtrl.Name = "printPageMarginsCtrl";
			this.printPageMarginsCtrl.Size = new System.Drawing.Size(80, 104);
			this.printPageMarginsCtrl.TabIndex = 17;
			this.printPageMarginsCtrl.TabStop = false;
			// 
			// tabPrinters
			// 
			this.tabPrinters.Controls.Add(this.groupBox3);
			this.tabPrinters.Controls.Add(this.label6);
			this.tabPrinters.Controls.Add(this.cbPaperSources);
			this.tabPrinters.Controls.Add(this.groupBox2);
			this.tabPrinters.Controls.Add(this.cbPrintToFile);
			this.tabPrinters.Controls.Add(this.label4);
			this.tabPrinters.Controls.Add(this.cbPrinters);
			this.tabPrinters.Location = new System.Drawing.Point(4, 22);
			this.tabPrinters.Name = "tabPrinters";
			this.tabPrinters.Size = new System.Drawing.Size(280, 222);
			this.tabPrinters.TabIndex = 2;
			this.tabPrinters.Text = "Printers";
			// 
			// groupBox3
			// 
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(96, 89);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(168, 8);
			this.groupBox3.TabIndex = 14;
			this.groupBox3.TabStop = false;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 89);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 13;
			this.label6.Text = "&Paper Sources:";
			// 
			// cbPaperSources
			// 
			this.cbPaperSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPaperSources.Location = new System.Drawing.Point(8, 113);
			this.cbPaperSources.Name = "cbPaperSources";
			this.cbPaperSources.Size = new System.Drawing.Size(256, 21);
			this.cbPaperSources.Sorted = true;
			this.cbPaperSources.TabIndex = 12;
			// 
			// groupBox2
			// 
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(48, 16);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(216, 8);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			// 
			// cbPrintToFile
			// 
			this.cbPrintToFile.Location = new System.Drawing.Point(8, 184);
			this.cbPrintToFile.Name = "cbPrintToFile";
			this.cbPrintToFile.Size = new System.Drawing.Size(256, 24);
			this.cbPrintToFile.TabIndex = 10;
			this.cbPrintToFile.Text = "Print to f&ile";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(40, 16);
			this.label4.TabIndex = 1;
			this.label4.Text = "&Name:";
			// 
			// cbPrinters
			// 
			this.cbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrinters.Location = new System.Drawing.Point(8, 40);
			this.cbPrinters.Name = "cbPrinters";
			this.cbPrinters.Size = new System.Drawing.Size(256, 21);
			this.cbPrinters.Sorted = true;
			this.cbPrinters.TabIndex = 0;
			this.cbPrinters.SelectionChangeCommitted += new System.EventHandler(this.cbPrinters_SelectionChangeCommitted);
			// 
			// tabRanges
			// 
			this.tabRanges.Controls.Add(this.cbCollate);
			this.tabRanges.Controls.Add(this.numericUpDownCopies);
			this.tabRanges.Controls.Add(this.label11);
			this.tabRanges.Controls.Add(this.label10);
			this.tabRanges.Controls.Add(this.groupBox8);
			this.tabRanges.Controls.Add(this.groupBox7);
			this.tabRanges.Location = new System.Drawing.Point(4, 22);
			this.tabRanges.Name = "tabRanges";
			this.tabRanges.Size = new System.Drawing.Size(280, 222);
			this.tabRanges.TabIndex = 4;
			this.tabRanges.Text = "Ranges&&Copies";
			// 
			// cbCollate
			// 
			this.cbCollate.Location = new System.Drawing.Point(192, 176);
			this.cbCollate.Name = "cbCollate";
			this.cbCollate.Size = new System.Drawing.Size(72, 16);
			this.cbCollate.TabIndex = 5;
			this.cbCollate.Text = "Collate";
			// 
			// numericUpDownCopies
			// 
			this.numericUpDownCopies.Location = new System.Drawing.Point(192, 144);
			this.numericUpDownCopies.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numericUpDownCopies.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownCopies.Name = "numericUpDownCopies";
			this.numericUpDownCopies.Size = new System.Drawing.Size(72, 20);
			this.numericUpDownCopies.TabIndex = 4;
			this.numericUpDownCopies.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(8, 144);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(96, 16);
			this.label11.TabIndex = 3;
			this.label11.Text = "Number of copies:";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 120);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(48, 16);
			this.label10.TabIndex = 2;
			this.label10.Text = "Copies:";
			// 
			// groupBox8
			// 
			this.groupBox8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox8.Location = new System.Drawing.Point(56, 120);
			this.groupBox8.Name = "groupBox8";
			this.groupBox8.Size = new System.Drawing.Size(208, 8);
			this.groupBox8.TabIndex = 1;
			this.groupBox8.TabStop = false;
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.label9);
			this.groupBox7.Controls.Add(this.tbPageRanges);
			this.groupBox7.Controls.Add(this.radioButtonPageRanges);
			this.groupBox7.Controls.Add(this.radioButtonPageAll);
			this.groupBox7.Location = new System.Drawing.Point(8, 8);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(256, 104);
			this.groupBox7.TabIndex = 0;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = "Page Range";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 64);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(240, 32);
			this.label9.TabIndex = 3;
			this.label9.Text = "Enter page numbers and/or page ranges separated by commas. For example, 1,3,5-9";
			// 
			// tbPageRanges
			// 
			this.tbPageRanges.Location = new System.Drawing.Point(64, 40);
			this.tbPageRanges.Name = "tbPageRanges";
			this.tbPageRanges.Size = new System.Drawing.Size(184, 20);
			this.tbPageRanges.TabIndex = 2;
			this.tbPageRanges.Text = "";
			this.tbPageRanges.TextChanged += new System.EventHandler(this.tbPageRanges_TextChanged);
			// 
			// radioButtonPageRanges
			// 
			this.radioButtonPageRanges.Location = new System.Drawing.Point(8, 40);
			this.radioButtonPageRanges.Name = "radioButtonPageRanges";
			this.radioButtonPageRanges.Size = new System.Drawing.Size(56, 16);
			this.radioButtonPageRanges.TabIndex = 1;
			this.radioButtonPageRanges.Text = "Pages";
			this.radioButtonPageRanges.CheckedChanged += new System.EventHandler(this.radioButtonPageRanges_CheckedChanged);
			// 
			// radioButtonPageAll
			// 
			this.radioButtonPageAll.Location = new System.Drawing.Point(8, 16);
			this.radioButtonPageAll.Name = "radioButtonPageAll";
			this.radioButtonPageAll.Size = new System.Drawing.Size(56, 16);
			this.radioButtonPageAll.TabIndex = 0;
			this.radioButtonPageAll.Text = "All";
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(128, 264);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 24);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(208, 264);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// PageSetupDialogEx
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(314, 295);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.tabCtrlPageSetup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PageSetupDialogEx";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Page Setup";
			this.tabCtrlPageSetup.ResumeLayout(false);
			this.tabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numFirstPageNumber)).EndInit();
			this.groupBoxScalling.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numScaleTall)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numScaleWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numScalling)).EndInit();
			this.groupBoxOrientation.ResumeLayout(false);
			this.tabPages.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPagesOverlappingY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownPagesOverlappingX)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.tabMargins.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numFooterGap)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeaderGap)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numFooter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numBottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numTop)).EndInit();
			this.tabPrinters.ResumeLayout(false);
			this.tabRanges.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCopies)).EndInit();
			this.groupBox7.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
        /// Wires focus tracking for the margin boxes, lists installed printers and sets defaults
        /// for page order and range. These defaults hold only until PageSettings is assigned, which
        /// overwrites every control.
        /// </summary>
        public PageSetupDialogEx()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            numHeaderGap.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numHeader.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numFooter.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numFooterGap.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numLeft.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numTop.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numLeft.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numBottom.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            numRight.GotFocus += new EventHandler(HeaderFooter_GotFocus);
            tabCtrlPageSetup.SelectedIndexChanged += new EventHandler(SelectedTabIndexChanged);

            // The printer combo is sorted, so indexes found later by FindStringExact are sorted
            // positions, not enumeration order.
            foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                cbPrinters.Items.Add(printerName);
            
            PrintOverThenDown = true;
            
            radioButtonPageAll.Checked=true;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Fields

        /// <summary>
        /// Wraps a PrinterResolution so the quality combo can show a readable name and recognise
        /// the page's current resolution through Equals.
        /// </summary>
        private class PrinterResolutionHolder
        {
            private System.Drawing.Printing.PrinterResolution m_pr;
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="pr"></param>
            public PrinterResolutionHolder(System.Drawing.Printing.PrinterResolution pr)
            {
                m_pr = pr;
            }

            public System.Drawing.Printing.PrinterResolution PrinterResolution
            {
                get { return m_pr; }
            }

            public override string ToString()
            {
                // Named kinds show their name. Any other kind shows its resolution, for example
                // X=600,Y=600 gives "600 dpi." and X=600,Y=300 gives "600 x 300 dpi.".
                switch (m_pr.Kind)
                {
                    case System.Drawing.Printing.PrinterResolutionKind.Draft:
                        return "Draft";
                    case System.Drawing.Printing.PrinterResolutionKind.High:
                        return "High";
                    case System.Drawing.Printing.PrinterResolutionKind.Low:
                        return "Low";
                    case System.Drawing.Printing.PrinterResolutionKind.Medium:
                        return "Medium";
                    default:
                        if (m_pr.X == m_pr.Y)
                            return m_pr.X.ToString() + " dpi.";
                        else
                            return m_pr.X.ToString() + " x " + m_pr.Y.ToString() + " dpi.";
                }
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        
            /// <summary>
            /// Against a PrinterResolution, named kinds match on Kind alone, while Custom also
            /// needs equal X and Y. Custom 600x600 matches Custom 600x600 but not Custom 300x300.
            /// Because &amp;&amp; binds tighter than ||, the expression is the OR of those two
            /// cases; any other object falls back to the base comparison.
            /// </summary>
            public override bool Equals(Object obj)
            {
                if (obj is System.Drawing.Printing.PrinterResolution)
                {
                    return (m_pr.Kind == ((System.Drawing.Printing.PrinterResolution)obj).Kind) &&
                        (m_pr.Kind != System.Drawing.Printing.PrinterResolutionKind.Custom) ||
                        (m_pr.Kind == ((System.Drawing.Printing.PrinterResolution)obj).Kind) &&
                        (m_pr.Kind == System.Drawing.Printing.PrinterResolutionKind.Custom) &&
                        (m_pr.X == ((System.Drawing.Printing.PrinterResolution)obj).X) &&
                        (m_pr.Y == ((System.Drawing.Printing.PrinterResolution)obj).Y);
                }
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Wraps a PaperSource, shows its SourceName in the combo and matches a PaperSource only
        /// when both Kind and SourceName agree.
        /// </summary>
        private class PaperSourceHolder
        {
            private System.Drawing.Printing.PaperSource m_ps;
            public PaperSourceHolder(System.Drawing.Printing.PaperSource ps)
            {
                m_ps = ps;
            }

            public System.Drawing.Printing.PaperSource PaperSource
            {
                get { return m_ps; }
            }

            public override string ToString()
            {
                return m_ps.SourceName;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(Object obj)
            {
                if (obj is System.Drawing.Printing.PaperSource)
                {
                    System.Drawing.Printing.PaperSource ps = 
                        (System.Drawing.Printing.PaperSource)obj;
                    if (ps.Kind == m_ps.Kind && 
                        ps.SourceName == m_ps.SourceName)
                        return true;
                }

                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Has no Equals override, so paper sizes are matched by their displayed name through
        /// FindStringExact instead.
        /// </summary>
        private class PaperSizeHolder
        {
            private System.Drawing.Printing.PaperSize m_ps;
            public PaperSizeHolder(System.Drawing.Printing.PaperSize ps)
            {
                m_ps = ps;
            }

            public System.Drawing.Printing.PaperSize PaperSize
            {
                get { return m_ps; }
            }

            public override string ToString()
            {
                return m_ps.PaperName;
            }
        }
        #endregion

        #region Properties

        #region Page Settings

        /// <summary>
        /// Setting this reloads every control from the new object, replacing whatever the user had
        /// entered. The getter returns the object that the OK click writes into.
        /// </summary>
        public PageSettingsEx PageSettings
        {
            get { return m_PageSettings; }
            set
            {
                m_PageSettings = value;
                InitPagePrinterSettings();
            }
        }
        
        /// <summary>
        /// Keeps the two orientation radios exclusive and shows only the picture for the chosen
        /// orientation.
        /// </summary>
        public bool Portrait
        {
            get{ return radioButtonPortrait.Checked; }
            set
            {
                radioButtonPortrait.Checked=value;
                radioButtonLanscape.Checked=!value;
                boxLanscape.Visible=  radioButtonLanscape.Checked;
                boxPortrait.Visible = radioButtonPortrait.Checked;
            }
        }

        /// <summary>
        /// Keeps the page-order radios exclusive and shows only the picture for the chosen order.
        /// </summary>
        public bool PrintOverThenDown
        {
            get { return radioButtonOverThenDown.Checked; }
            set
            {
                radioButtonOverThenDown.Checked = value;
                radioButtonDownThenOver.Checked = !value;
                pictBoxOverThenDown.Visible = radioButtonOverThenDown.Checked;
                pictBoxDownThenOver.Visible = radioButtonDownThenOver.Checked;
            }
        }

        /// <summary>
        /// Switches between percentage scaling and fit-to-pages by enabling only the inputs of the
        /// chosen mode. The radios' CheckedChanged handlers call back into this setter, and the
        /// recursion stops because assigning an unchanged Checked raises no event.
        /// </summary>
        public bool AdjustTo
        {
            get { return radioButtonAdjustTo.Checked; }
            set
            {
                radioButtonAdjustTo.Checked = value;
                radioButtonFitTo.Checked = !value;
                numScalling.Enabled = radioButtonAdjustTo.Checked;
                numScaleWidth.Enabled = radioButtonFitTo.Checked;
                numScaleTall.Enabled = radioButtonFitTo.Checked;
            }
        }
       

        #endregion

        #endregion

        #region Utils

        /// <summary>
        /// Copies every setting into the controls and rebuilds the paper size, paper source and
        /// quality lists for the current printer. A wait cursor is shown on the active form while
        /// the printer is queried, and the previous cursor is restored at the end.
        /// </summary>
        private void InitPagePrinterSettings()
        {
            System.Windows.Forms.Cursor oldCursor = null;
            if (Form.ActiveForm != null)
            {
                oldCursor = Form.ActiveForm.Cursor;
                Form.ActiveForm.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            }

            int index;
            // If the printer name is not in the list, the printer combo keeps its previous
            // selection.
            index = cbPrinters.FindStringExact(PageSettings.PrinterSettings.PrinterName);
            if (index >= 0)
                cbPrinters.SelectedIndex = index;


            // Margins are in hundredths of an inch and are shown as inches, so 75 becomes 0.75. A
            // stored margin above 10000 would exceed the box's default maximum of 100 and make the
            // assignment throw.
            numLeft.Value = ((decimal)PageSettings.PageSettings.Margins.Left) / 100;
            numTop.Value = ((decimal)PageSettings.PageSettings.Margins.Top) / 100;
            numRight.Value = ((decimal)PageSettings.PageSettings.Margins.Right) / 100;
            numBottom.Value = ((decimal)PageSettings.PageSettings.Margins.Bottom) / 100;
            // Header and footer gaps and heights use the same divide-by-100 display as the
            // margins.
            numHeaderGap.Value = ((decimal)PageSettings.HeaderGap) / 100;
            numFooterGap.Value = ((decimal)PageSettings.FooterGap) / 100;
            numHeader.Value = ((decimal)PageSettings.HeaderHeight) / 100;
            numFooter.Value = ((decimal)PageSettings.FooterHeight) / 100;
            Portrait = !PageSettings.PageSettings.Landscape;
            numScalling.Value = PageSettings.Scalling;

            cbPaperSize.Items.Clear();
            // First selects the printer's default paper size when the same object is found. The
            // name lookup below then overrides that choice when the page's own paper size is in
            // the list.
            foreach (System.Drawing.Printing.PaperSize ps in PageSettings.PrinterSettings.PaperSizes)
            {
                index = cbPaperSize.Items.Add(new PaperSizeHolder(ps));
                if (PageSettings.PrinterSettings.DefaultPageSettings.PaperSize == ps)
                    cbPaperSize.SelectedIndex = index;
            }

            index = cbPaperSize.FindStringExact(PageSettings.PageSettings.PaperSize.PaperName);
            if(index>=0)
                cbPaperSize.SelectedIndex = index;

            cbPaperSources.Items.Clear();
            object defaultPaperSource = null;
            // Remembers the matching holder rather than its index. With no match, SelectedItem is
            // set to null, so the combo has no selection and OK leaves the paper source unchanged.
            foreach (System.Drawing.Printing.PaperSource ps in PageSettings.PrinterSettings.PaperSources)
            {
                index = cbPaperSources.Items.Add(new PaperSourceHolder(ps));
                if(cbPaperSources.Items[index].Equals(PageSettings.PageSettings.PaperSource))
                    defaultPaperSource = cbPaperSources.Items[index];
            }
            cbPaperSources.SelectedItem = defaultPaperSource;

            cbPrinterQuality.Items.Clear();
            object resolution = null;
            // The list was cleared above, so when no resolution matches the combo stays unselected
            // and OK leaves the page's resolution as it was.
            foreach (PrinterResolution rz in PageSettings.PrinterSettings.PrinterResolutions)
            {
                index = cbPrinterQuality.Items.Add(new PrinterResolutionHolder(rz));
                if (cbPrinterQuality.Items[index].Equals(PageSettings.PageSettings.PrinterResolution))
                    resolution = cbPrinterQuality.Items[index];
            }
            if (resolution != null)
                cbPrinterQuality.SelectedItem = resolution;

            cbPrintToFile.Checked = PageSettings.PrinterSettings.PrintToFile;

            PrintOverThenDown = PageSettings.PrintOverThenDown;
            cbPrintHeader.Checked = PageSettings.PrintHeader;
            cbPrintFooter.Checked = PageSettings.PrintFooter;
            cbPrintBackground.Checked = PageSettings.PrintBackground;
            cbPrintCellsBackground.Checked = PageSettings.PrintCellsBackground;
            
            cbCollate.Checked = PageSettings.PrinterSettings.Collate;
            // A copy count of 0 is skipped because the box's minimum is 1, so the box keeps its
            // current value.
            if(PageSettings.PrinterSettings.Copies!=0)
                numericUpDownCopies.Value = PageSettings.PrinterSettings.Copies;
            
            // Overlap uses the same scaling as the margins, so a stored 25 shows as 0.25.
            numericUpDownPagesOverlappingX.Value = 
                ((decimal)PageSettings.PageOverlapping.Width) / 100;
            numericUpDownPagesOverlappingY.Value =
                ((decimal)PageSettings.PageOverlapping.Height) / 100;

            // Setting the text fires the range handler, which checks Pages or All according to
            // whether the text is empty.
            tbPageRanges.Text = PageSettings.PageRanges;
            radioButtonPageRanges.Checked = !PageSettings.PageRangeAll;
            radioButtonPageAll.Checked = PageSettings.PageRangeAll;

            AdjustTo = PageSettings.AdjustTo;
            // The fit-to counts must fall within the default 0 through 100 range, or the
            // assignment throws.
            numScaleWidth.Value = PageSettings.FitToPages.Width;
            numScaleTall.Value = PageSettings.FitToPages.Height;

            numFirstPageNumber.Value = PageSettings.FirstPageNumber;

            if (Form.ActiveForm != null)
                Form.ActiveForm.Cursor = oldCursor;
        }

		#endregion

		#region Event Handlers

        /// <summary>
        /// Maps the focused margin box to the matching edge in the preview so the drawing
        /// highlights what is being edited. Any other sender clears the highlight with None.
        /// </summary>
        private void HeaderFooter_GotFocus(object sender, EventArgs ea)
        {
            PrintPageMarginsCtrl.PageMargin pageMargin;
            if (sender == numHeaderGap)
                pageMargin = PrintPageMarginsCtrl.PageMargin.HeaderGap;
            else if (sender == numHeader)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Header;
            else if (sender == numFooter)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Footer;
            else if (sender == numFooterGap)
                pageMargin = PrintPageMarginsCtrl.PageMargin.FooterGap;
            else if (sender == numLeft)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Left;
            else if (sender == numTop)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Top;
            else if (sender == numBottom)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Bottom;
            else if (sender == numRight)
                pageMargin = PrintPageMarginsCtrl.PageMargin.Right;
            else
                pageMargin = PrintPageMarginsCtrl.PageMargin.None;
            printPageMarginsCtrl.ActiveMargin=pageMargin;
        }

        /// <summary>
        /// On entering the Margins tab, moves focus to the box for the edge the preview currently
        /// highlights, and None leaves focus alone. Focusing fires HeaderFooter_GotFocus, which
        /// sets the same edge again, so the highlight stays steady.
        /// </summary>
        private void SelectedTabIndexChanged(object sender, EventArgs ea)
        {
            if (tabCtrlPageSetup.SelectedTab == tabMargins)
                switch (printPageMarginsCtrl.ActiveMargin)
                {
                    case PrintPageMarginsCtrl.PageMargin.Left:
                        numLeft.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.Top:
                        numTop.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.Right:
                        numRight.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.Bottom:
                        numBottom.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.Header:
                        numHeader.Focus();
                        break;                   
                    case PrintPageMarginsCtrl.PageMargin.Footer:
                        numFooter.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.HeaderGap:
                        numHeaderGap.Focus();
                        break;
                    case PrintPageMarginsCtrl.PageMargin.FooterGap:
                        numFooterGap.Focus();
                        break;

                }
        }

		/// <summary>
		/// Writes every control back into PageSettings, reversing the ×100 scaling with truncation,
		/// so 0.75 becomes 75. The button's DialogResult closes the dialog after this handler
		/// returns, which means Cancel never reaches this write-back.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Saves the active form's cursor and restores it onto this dialog after the
			// write-back.
			Cursor oldCursor = Form.ActiveForm.Cursor;
			this.Cursor = Cursors.WaitCursor;

            PageSettings.PageSettings.Margins.Left = (int)(numLeft.Value * 100);
            PageSettings.PageSettings.Margins.Top = (int)(numTop.Value * 100);
            PageSettings.PageSettings.Margins.Right = (int)(numRight.Value * 100);
            PageSettings.PageSettings.Margins.Bottom = (int)(numBottom.Value * 100);
            PageSettings.HeaderGap = (int)(numHeaderGap.Value * 100);
            PageSettings.FooterGap = (int)(numFooterGap.Value * 100);
            PageSettings.HeaderHeight = (int)(numHeader.Value * 100);
            PageSettings.FooterHeight = (int)(numFooter.Value * 100);
            PageSettings.PageSettings.Landscape = !Portrait;
            PageSettings.AdjustTo = AdjustTo;
            PageSettings.Scalling = (int)numScalling.Value;
            PageSettings.FitToPages = new Size((int)numScaleWidth.Value,
                (int)numScaleTall.Value);

            // Paper size, quality and paper source are written only when an item is selected, so
            // a value that had no match in the lists stays as it was.
            if (cbPaperSize.SelectedIndex >= 0)
                PageSettings.PageSettings.PaperSize = ((PaperSizeHolder)cbPaperSize.SelectedItem).PaperSize;
            if (cbPrinterQuality.SelectedIndex >= 0)
                PageSettings.PageSettings.PrinterResolution = ((PrinterResolutionHolder)cbPrinterQuality.SelectedItem).PrinterResolution;
            if (cbPaperSources.SelectedIndex >= 0)
                PageSettings.PageSettings.PaperSource = ((PaperSourceHolder)cbPaperSources.SelectedItem).PaperSource;

            PageSettings.PrinterSettings.PrintToFile = cbPrintToFile.Checked;
            PageSettings.PrintOverThenDown = PrintOverThenDown;
            PageSettings.PrintHeader = cbPrintHeader.Checked;
            PageSettings.PrintFooter = cbPrintFooter.Checked;
            PageSettings.PrintBackground = cbPrintBackground.Checked;
            PageSettings.PrintCellsBackground = cbPrintCellsBackground.Checked;
            PageSettings.PrinterSettings.Collate = cbCollate.Checked;
            // Copies and collation go to the printer settings, not the page settings.
            PageSettings.PrinterSettings.Copies = (short)numericUpDownCopies.Value;
            
            // Overlap is stored like the margins, so 0.25 in each box becomes a size of 25 by 25.
            PageSettings.PageOverlapping = new System.Drawing.Size(
                (int)(numericUpDownPagesOverlappingX.Value*100),
                (int)(numericUpDownPagesOverlappingY.Value * 100));

            PageSettings.PageRanges = tbPageRanges.Text;
            // The range text is kept even when All is chosen, so switching back to Pages later
            // restores it.
            PageSettings.PageRangeAll = radioButtonPageAll.Checked;

            PageSettings.FirstPageNumber = (int)numFirstPageNumber.Value;                
            
			this.Cursor = oldCursor;
		}

		private void Scalling_ValueChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Routed through the Portrait property so the orientation picture swaps along with the
		/// radios.
		/// </summary>
		private void ButtonPortrait_Click(object sender, System.EventArgs e)
		{
			Portrait = true;
		}

		private void ButtonLanscape_Click(object sender, System.EventArgs e)
		{
			Portrait = false;
		}

		/// <summary>
		/// Builds fresh printer settings for the chosen name and assigns a new PageSettingsEx. The
		/// setter reloads every control from it, so edits made before switching printers are
		/// discarded, and later reads of PageSettings return the new object.
		/// </summary>
		private void cbPrinters_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			System.Drawing.Printing.PrinterSettings ps = new System.Drawing.Printing.PrinterSettings();
			ps.PrinterName = (string)cbPrinters.Items[cbPrinters.SelectedIndex];
			PageSettings = new PageSettingsEx(ps);
		}

		/// <summary>
		/// Routed through PrintOverThenDown so the page-order picture follows the choice.
		/// </summary>
		private void radioButtonOverThenDown_Click(object sender, System.EventArgs e)
		{
			PrintOverThenDown=true;
		}

		private void radioButtonDownThenOver_Click(object sender, System.EventArgs e)
		{
			PrintOverThenDown=false;
		}

		/// <summary>
		/// Ties the radio pair to the text box: any text selects Pages, and an empty box selects
		/// All.
		/// </summary>
		private void tbPageRanges_TextChanged(object sender, System.EventArgs e)
		{
			radioButtonPageRanges.Checked=tbPageRanges.Text.Length!=0;
			radioButtonPageAll.Checked=tbPageRanges.Text.Length==0;
		}

		/// <summary>
		/// Re-applies the text rule whenever the Pages radio becomes checked, so Pages with an
		/// empty box falls back to All, while choosing All is left as it is.
		/// </summary>
		private void radioButtonPageRanges_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonPageRanges.Checked)
				tbPageRanges_TextChanged(sender,e);
		}

        /// <summary>
        /// Keeps the enabled inputs in step when Adjust to is checked or cleared.
        /// </summary>
        private void radioButtonAdjustTo_CheckedChanged(object sender, EventArgs e)
        {
            AdjustTo = radioButtonAdjustTo.Checked;
        }

        /// <summary>
        /// Mirror of the Adjust to handler, so either radio drives the same AdjustTo setter.
        /// </summary>
        private void radioButtonFitTo_CheckedChanged(object sender, EventArgs e)
        {
            AdjustTo = !radioButtonFitTo.Checked;
        }

		#endregion
	}
}
