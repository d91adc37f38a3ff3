/*
 * Builds the dialog's seven tabs of controls and connects their events to handler methods on the
 * form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace RiskSolver
{
  internal partial class ModelParams : RiskSolver.UI.TeldazoForm
  {
    #region Windows Form Designer generated code
    /// <summary>
    /// Layout is suspended while the controls are added, then resumed once at the end.
    /// </summary>
    private void InitializeComponent()
    {
            this.tabCtrl = new System.Windows.Forms.TabControl();
            this.tabPageRSE = new System.Windows.Forms.TabPage();
            this.grbConvergence = new System.Windows.Forms.GroupBox();
            this.chkConvPerc = new System.Windows.Forms.CheckBox();
            this.chkConvStDev = new System.Windows.Forms.CheckBox();
            this.chkConvMean = new System.Windows.Forms.CheckBox();
            this.txtAtPerc = new System.Windows.Forms.TextBox();
            this.label69 = new System.Windows.Forms.Label();
            this.txtConfLevel = new System.Windows.Forms.TextBox();
            this.label68 = new System.Windows.Forms.Label();
            this.txtTolerance = new System.Windows.Forms.TextBox();
            this.label67 = new System.Windows.Forms.Label();
            this.txtConvergenceStep = new System.Windows.Forms.TextBox();
            this.label66 = new System.Windows.Forms.Label();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.cbUseCorrelations = new System.Windows.Forms.CheckBox();
            this.gbRandNumGen = new System.Windows.Forms.GroupBox();
            this.rbHDR = new System.Windows.Forms.RadioButton();
            this.rbMersenneTwister = new System.Windows.Forms.RadioButton();
            this.rbWell = new System.Windows.Forms.RadioButton();
            this.rbCMRG = new System.Windows.Forms.RadioButton();
            this.rbParkMiller = new System.Windows.Forms.RadioButton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.nudTrialShow = new System.Windows.Forms.NumericUpDown();
            this.lstTrials = new System.Windows.Forms.ComboBox();
            this.gbRandomStreams = new System.Windows.Forms.GroupBox();
            this.rbIndependentStream = new System.Windows.Forms.RadioButton();
            this.rbSingleStream = new System.Windows.Forms.RadioButton();
            this.gbSamplingMethod = new System.Windows.Forms.GroupBox();
            this.rbSobolRQMC = new System.Windows.Forms.RadioButton();
            this.rbLatinHypercube = new System.Windows.Forms.RadioButton();
            this.rbMonteCarlo = new System.Windows.Forms.RadioButton();
            this.gpbSimulations = new System.Windows.Forms.GroupBox();
            this.txtCLT = new System.Windows.Forms.TextBox();
            this.label65 = new System.Windows.Forms.Label();
            this.txtSpecificSim = new System.Windows.Forms.TextBox();
            this.label60 = new System.Windows.Forms.Label();
            this.lstInterpreter = new System.Windows.Forms.ComboBox();
            this.label26 = new System.Windows.Forms.Label();
            this.nudRandomSeed = new System.Windows.Forms.NumericUpDown();
            this.nudSims = new System.Windows.Forms.NumericUpDown();
            this.nudTrials = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.lbNumSim = new System.Windows.Forms.Label();
            this.lbTrials = new System.Windows.Forms.Label();
            this.tabPageOpt = new System.Windows.Forms.TabPage();
            this.groupBox13 = new System.Windows.Forms.GroupBox();
            this.chkSparseCubes = new System.Windows.Forms.CheckBox();
            this.chkScanBounds = new System.Windows.Forms.CheckBox();
            this.label32 = new System.Windows.Forms.Label();
            this.chkActiveSheet = new System.Windows.Forms.CheckBox();
            this.chkSparse = new System.Windows.Forms.CheckBox();
            this.chkIncremental = new System.Windows.Forms.CheckBox();
            this.lstStructure = new System.Windows.Forms.ComboBox();
            this.label41 = new System.Windows.Forms.Label();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.chkAdjust = new System.Windows.Forms.CheckBox();
            this.lstNorm = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.lstStochastic = new System.Windows.Forms.ComboBox();
            this.txtBigM = new System.Windows.Forms.TextBox();
            this.label38 = new System.Windows.Forms.Label();
            this.lstNonsmooth = new System.Windows.Forms.ComboBox();
            this.label34 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.txtSpecificOpt = new System.Windows.Forms.TextBox();
            this.label59 = new System.Windows.Forms.Label();
            this.lstUseofUnc = new System.Windows.Forms.ComboBox();
            this.label33 = new System.Windows.Forms.Label();
            this.chkUsePsi = new System.Windows.Forms.CheckBox();
            this.chkInteractive = new System.Windows.Forms.CheckBox();
            this.lstExcept = new System.Windows.Forms.ComboBox();
            this.label31 = new System.Windows.Forms.Label();
            this.lstUncertain = new System.Windows.Forms.ComboBox();
            this.lstMode = new System.Windows.Forms.ComboBox();
            this.lstInterpretOpt = new System.Windows.Forms.ComboBox();
            this.label27 = new System.Windows.Forms.Label();
            this.nudOpts = new System.Windows.Forms.NumericUpDown();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.tabCtlServers = new System.Windows.Forms.TabControl();
            this.tbSolveOnServer = new System.Windows.Forms.TabPage();
            this.cntSolverServers = new RiskSolver.SolverServers.SolverServersControl();
            this.tbSolveOnCluster = new System.Windows.Forms.TabPage();
            this.grpCluster = new System.Windows.Forms.GroupBox();
            this.txtClusterNodeGroup = new System.Windows.Forms.TextBox();
            this.lblClusterNodegroup = new System.Windows.Forms.Label();
            this.rdClusterSDK = new System.Windows.Forms.RadioButton();
            this.rdClusterExcel = new System.Windows.Forms.RadioButton();
            this.lblClusterUse = new System.Windows.Forms.Label();
            this.txtClusterMax = new System.Windows.Forms.TextBox();
            this.txtClusterMin = new System.Windows.Forms.TextBox();
            this.lblClusterMax = new System.Windows.Forms.Label();
            this.lblClusterMin = new System.Windows.Forms.Label();
            this.lblClusterUnits = new System.Windows.Forms.Label();
            this.txtClusterShare = new System.Windows.Forms.TextBox();
            this.txtClusterPassword = new System.Windows.Forms.TextBox();
            this.txtClusterLogin = new System.Windows.Forms.TextBox();
            this.txtClusterHeadNode = new System.Windows.Forms.TextBox();
            this.lblClusterShare = new System.Windows.Forms.Label();
            this.lblClusterPassword = new System.Windows.Forms.Label();
            this.lblClusterLogin = new System.Windows.Forms.Label();
            this.lblClusterHeadNode = new System.Windows.Forms.Label();
            this.cboClusterUnits = new System.Windows.Forms.ComboBox();
            this.groupBox15 = new System.Windows.Forms.GroupBox();
            this.cmbDimCalc = new System.Windows.Forms.ComboBox();
            this.lblDimCalc = new System.Windows.Forms.Label();
            this.lstSupportMode = new System.Windows.Forms.ComboBox();
            this.lblSupportMode = new System.Windows.Forms.Label();
            this.lstOperatingMode = new System.Windows.Forms.ComboBox();
            this.lblOperatingMode = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.lstDialogStyle = new System.Windows.Forms.ComboBox();
            this.chkVBAMacros = new System.Windows.Forms.CheckBox();
            this.chkWrap = new System.Windows.Forms.CheckBox();
            this.label42 = new System.Windows.Forms.Label();
            this.lstLogLevel = new System.Windows.Forms.ComboBox();
            this.tabTree = new System.Windows.Forms.TabPage();
            this.groupBox20 = new System.Windows.Forms.GroupBox();
            this.txtScalarB = new Teldazo.UI.RefEditControl();
            this.label58 = new System.Windows.Forms.Label();
            this.txtScalarA = new Teldazo.UI.RefEditControl();
            this.label57 = new System.Windows.Forms.Label();
            this.txtRiskTolerance = new Teldazo.UI.RefEditControl();
            this.label56 = new System.Windows.Forms.Label();
            this.groupBox19 = new System.Windows.Forms.GroupBox();
            this.rbMinimize = new System.Windows.Forms.RadioButton();
            this.rbMaximize = new System.Windows.Forms.RadioButton();
            this.groupBox18 = new System.Windows.Forms.GroupBox();
            this.rbEUF = new System.Windows.Forms.RadioButton();
            this.rbExpectedValues = new System.Windows.Forms.RadioButton();
            this.tabDefaults = new System.Windows.Forms.TabPage();
            this.groupBox14 = new System.Windows.Forms.GroupBox();
            this.txtUpperBound = new System.Windows.Forms.TextBox();
            this.txtLowerBound = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.label47 = new System.Windows.Forms.Label();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.label25 = new System.Windows.Forms.Label();
            this.cboValType2 = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.cboValType = new System.Windows.Forms.ComboBox();
            this.txtUpperCensor = new System.Windows.Forms.TextBox();
            this.txtLowerCensor = new System.Windows.Forms.TextBox();
            this.txtUpperCutoff = new System.Windows.Forms.TextBox();
            this.txtLowerCutoff = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.tabChartOptions = new System.Windows.Forms.TabPage();
            this.grbFunctions = new System.Windows.Forms.GroupBox();
            this.cbFcnClick = new System.Windows.Forms.CheckBox();
            this.cbShowPopFcn = new System.Windows.Forms.CheckBox();
            this.cbShowCharts = new System.Windows.Forms.CheckBox();
            this.grbVariables = new System.Windows.Forms.GroupBox();
            this.cbVarClick = new System.Windows.Forms.CheckBox();
            this.cbShowPopVar = new System.Windows.Forms.CheckBox();
            this.tabLimits = new System.Windows.Forms.TabPage();
            this.groupBox17 = new System.Windows.Forms.GroupBox();
            this.txtSimEngSims = new System.Windows.Forms.TextBox();
            this.label51 = new System.Windows.Forms.Label();
            this.txtSimEngTrials = new System.Windows.Forms.TextBox();
            this.txtSimEngCorrs = new System.Windows.Forms.TextBox();
            this.txtSimEngFcns = new System.Windows.Forms.TextBox();
            this.txtSimEngVars = new System.Windows.Forms.TextBox();
            this.label52 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.label54 = new System.Windows.Forms.Label();
            this.label55 = new System.Windows.Forms.Label();
            this.groupBox16 = new System.Windows.Forms.GroupBox();
            this.txtSimSims = new System.Windows.Forms.TextBox();
            this.label44 = new System.Windows.Forms.Label();
            this.txtSimTrials = new System.Windows.Forms.TextBox();
            this.txtSimCorrs = new System.Windows.Forms.TextBox();
            this.txtSimFcns = new System.Windows.Forms.TextBox();
            this.txtSimVars = new System.Windows.Forms.TextBox();
            this.label45 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.label49 = new System.Windows.Forms.Label();
            this.label50 = new System.Windows.Forms.Label();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.txtOptEngRecourse = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtOptEngInts = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtOptEngBounds = new System.Windows.Forms.TextBox();
            this.txtOptEngFcns = new System.Windows.Forms.TextBox();
            this.txtOptEngVars = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.txtOptRecourse = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtOptInts = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtOptBounds = new System.Windows.Forms.TextBox();
            this.txtOptFcns = new System.Windows.Forms.TextBox();
            this.txtOptVars = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.tabCtrl.SuspendLayout();
            this.tabPageRSE.SuspendLayout();
            this.grbConvergence.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.gbRandNumGen.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTrialShow)).BeginInit();
            this.gbRandomStreams.SuspendLayout();
            this.gbSamplingMethod.SuspendLayout();
            this.gpbSimulations.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRandomSeed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSims)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTrials)).BeginInit();
            this.tabPageOpt.SuspendLayout();
            this.groupBox13.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpts)).BeginInit();
            this.tabGeneral.SuspendLayout();
            this.tabCtlServers.SuspendLayout();
            this.tbSolveOnServer.SuspendLayout();
            this.tbSolveOnCluster.SuspendLayout();
            this.grpCluster.SuspendLayout();
            this.groupBox15.SuspendLayout();
            this.tabTree.SuspendLayout();
            this.groupBox20.SuspendLayout();
            this.groupBox19.SuspendLayout();
            this.groupBox18.SuspendLayout();
            this.tabDefaults.SuspendLayout();
            this.groupBox14.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.tabChartOptions.SuspendLayout();
            this.grbFunctions.SuspendLayout();
            this.grbVariables.SuspendLayout();
            this.tabLimits.SuspendLayout();
            this.groupBox17.SuspendLayout();
            this.groupBox16.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabCtrl
            // 
            this.tabCtrl.Controls.Add(this.tabPageRSE);
            this.tabCtrl.Controls.Add(this.tabPageOpt);
            this.tabCtrl.Controls.Add(this.tabGeneral);
            this.tabCtrl.Controls.Add(this.tabTree);
            this.tabCtrl.Controls.Add(this.tabDefaults);
            this.tabCtrl.Controls.Add(this.tabChartOptions);
            this.tabCtrl.Controls.Add(this.tabLimits);
            this.tabCtrl.Location = new System.Drawing.Point(6, 8);
            this.tabCtrl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCtrl.Multiline = true;
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new System.Drawing.Size(633, 833);
            this.tabCtrl.TabIndex = 0;
            this.tabCtrl.SelectedIndexChanged += new System.EventHandler(this.tabCtrl_SelectedIndexChanged);
            // 
            // tabPageRSE
            // 
            this.tabPageRSE.Controls.Add(this.grbConvergence);
            this.tabPageRSE.Controls.Add(this.groupBox7);
            this.tabPageRSE.Controls.Add(this.gbRandNumGen);
            this.tabPageRSE.Controls.Add(this.groupBox5);
            this.tabPageRSE.Controls.Add(this.gbRandomStreams);
            this.tabPageRSE.Controls.Add(this.gbSamplingMethod);
            this.tabPageRSE.Controls.Add(this.gpbSimulations);
            this.tabPageRSE.Location = new System.Drawing.Point(4, 29);
            this.tabPageRSE.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageRSE.Name = "tabPageRSE";
            this.tabPageRSE.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageRSE.Size = new System.Drawing.Size(625, 800);
            this.tabPageRSE.TabIndex = 0;
            this.tabPageRSE.Text = "Simulation";
            this.tabPageRSE.UseVisualStyleBackColor = true;
            // 
            // grbConvergence
            // 
            this.grbConvergence.Controls.Add(this.chkConvPerc);
            this.grbConvergence.Controls.Add(this.chkConvStDev);
            this.grbConvergence.Controls.Add(this.chkConvMean);
            this.grbConvergence.Controls.Add(this.txtAtPerc);
            this.grbConvergence.Controls.Add(this.label69);
            this.grbConvergence.Controls.Add(this.txtConfLevel);
            this.grbConvergence.Controls.Add(this.label68);
            this.grbConvergence.Controls.Add(this.txtTolerance);
            this.grbConvergence.Controls.Add(this.label67);
            this.grbConvergence.Controls.Add(this.txtConvergenceStep);
            this.grbConvergence.Controls.Add(this.label66);
            this.grbConvergence.Location = new System.Drawing.Point(10, 573);
            this.grbConvergence.Name = "grbConvergence";
            this.grbConvergence.Size = new System.Drawing.Size(591, 200);
            this.grbConvergence.TabIndex = 6;
            this.grbConvergence.TabStop = false;
            this.grbConvergence.Text = "Convergence";
            // 
            // chkConvPerc
            // 
            this.chkConvPerc.AutoSize = true;
            this.chkConvPerc.Location = new System.Drawing.Point(353, 113);
            this.chkConvPerc.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkConvPerc.Name = "chkConvPerc";
            this.chkConvPerc.Size = new System.Drawing.Size(230, 24);
            this.chkConvPerc.TabIndex = 39;
            this.chkConvPerc.Text = "Perform Test on Percentiles";
            this.chkConvPerc.UseVisualStyleBackColor = true;
            // 
            // chkConvStDev
            // 
            this.chkConvStDev.AutoSize = true;
            this.chkConvStDev.Location = new System.Drawing.Point(353, 77);
            this.chkConvStDev.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkConvStDev.Name = "chkConvStDev";
            this.chkConvStDev.Size = new System.Drawing.Size(193, 24);
            this.chkConvStDev.TabIndex = 38;
            this.chkConvStDev.Text = "Perform Test on Stdev";
            this.chkConvStDev.UseVisualStyleBackColor = true;
            // 
            // chkConvMean
            // 
            this.chkConvMean.AutoSize = true;
            this.chkConvMean.Location = new System.Drawing.Point(353, 37);
            this.chkConvMean.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkConvMean.Name = "chkConvMean";
            this.chkConvMean.Size = new System.Drawing.Size(192, 24);
            this.chkConvMean.TabIndex = 37;
            this.chkConvMean.Text = "Perform Test on Mean";
            this.chkConvMean.UseVisualStyleBackColor = true;
            // 
            // txtAtPerc
            // 
            this.txtAtPerc.BackColor = System.Drawing.SystemColors.Window;
            this.txtAtPerc.Location = new System.Drawing.Point(229, 147);
            this.txtAtPerc.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtAtPerc.Name = "txtAtPerc";
            this.txtAtPerc.Size = new System.Drawing.Size(98, 26);
            this.txtAtPerc.TabIndex = 35;
            // 
            // label69
            // 
            this.label69.AutoSize = true;
            this.label69.Location = new System.Drawing.Point(9, 150);
            this.label69.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label69.Name = "label69";
            this.label69.Size = new System.Drawing.Size(199, 20);
            this.label69.TabIndex = 36;
            this.label69.Text = "Convergence at Percentile:";
            // 
            // txtConfLevel
            // 
            this.txtConfLevel.BackColor = System.Drawing.SystemColors.Window;
            this.txtConfLevel.Location = new System.Drawing.Point(229, 111);
            this.txtConfLevel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtConfLevel.Name = "txtConfLevel";
            this.txtConfLevel.Size = new System.Drawing.Size(98, 26);
            this.txtConfLevel.TabIndex = 33;
            // 
            // label68
            // 
            this.label68.AutoSize = true;
            this.label68.Location = new System.Drawing.Point(9, 114);
            this.label68.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label68.Name = "label68";
            this.label68.Size = new System.Drawing.Size(135, 20);
            this.label68.TabIndex = 34;
            this.label68.Text = "Confidence Level:";
            // 
            // txtTolerance
            // 
            this.txtTolerance.BackColor = System.Drawing.SystemColors.Window;
            this.txtTolerance.Location = new System.Drawing.Point(229, 75);
            this.txtTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtTolerance.Name = "txtTolerance";
            this.txtTolerance.Size = new System.Drawing.Size(98, 26);
            this.txtTolerance.TabIndex = 31;
            // 
            // label67
            // 
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(9, 78);
            this.label67.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(83, 20);
            this.label67.TabIndex = 32;
            this.label67.Text = "Tolerance:";
            // 
            // txtConvergenceStep
            // 
            this.txtConvergenceStep.BackColor = System.Drawing.SystemColors.Window;
            this.txtConvergenceStep.Location = new System.Drawing.Point(227, 35);
            this.txtConvergenceStep.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtConvergenceStep.Name = "txtConvergenceStep";
            this.txtConvergenceStep.Size = new System.Drawing.Size(98, 26);
            this.txtConvergenceStep.TabIndex = 29;
            // 
            // label66
            // 
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(7, 38);
            this.label66.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label66.Name = "label66";
            this.label66.Size = new System.Drawing.Size(51, 20);
            this.label66.TabIndex = 30;
            this.label66.Text = " Step:";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.cbUseCorrelations);
            this.groupBox7.Location = new System.Drawing.Point(321, 118);
            this.groupBox7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox7.Size = new System.Drawing.Size(280, 94);
            this.groupBox7.TabIndex = 4;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Correlations";
            // 
            // cbUseCorrelations
            // 
            this.cbUseCorrelations.AutoSize = true;
            this.cbUseCorrelations.Location = new System.Drawing.Point(16, 40);
            this.cbUseCorrelations.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbUseCorrelations.Name = "cbUseCorrelations";
            this.cbUseCorrelations.Size = new System.Drawing.Size(153, 24);
            this.cbUseCorrelations.TabIndex = 10;
            this.cbUseCorrelations.Text = "Use Correlations";
            this.cbUseCorrelations.UseVisualStyleBackColor = true;
            // 
            // gbRandNumGen
            // 
            this.gbRandNumGen.Controls.Add(this.rbHDR);
            this.gbRandNumGen.Controls.Add(this.rbMersenneTwister);
            this.gbRandNumGen.Controls.Add(this.rbWell);
            this.gbRandNumGen.Controls.Add(this.rbCMRG);
            this.gbRandNumGen.Controls.Add(this.rbParkMiller);
            this.gbRandNumGen.Location = new System.Drawing.Point(321, 228);
            this.gbRandNumGen.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbRandNumGen.Name = "gbRandNumGen";
            this.gbRandNumGen.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbRandNumGen.Size = new System.Drawing.Size(280, 205);
            this.gbRandNumGen.TabIndex = 1;
            this.gbRandNumGen.TabStop = false;
            this.gbRandNumGen.Text = "Random Number generator";
            // 
            // rbHDR
            // 
            this.rbHDR.AutoSize = true;
            this.rbHDR.Location = new System.Drawing.Point(26, 171);
            this.rbHDR.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbHDR.Name = "rbHDR";
            this.rbHDR.Size = new System.Drawing.Size(70, 24);
            this.rbHDR.TabIndex = 4;
            this.rbHDR.TabStop = true;
            this.rbHDR.Text = "HDR";
            this.rbHDR.UseVisualStyleBackColor = true;
            // 
            // rbMersenneTwister
            // 
            this.rbMersenneTwister.AutoSize = true;
            this.rbMersenneTwister.Location = new System.Drawing.Point(26, 138);
            this.rbMersenneTwister.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbMersenneTwister.Name = "rbMersenneTwister";
            this.rbMersenneTwister.Size = new System.Drawing.Size(159, 24);
            this.rbMersenneTwister.TabIndex = 3;
            this.rbMersenneTwister.TabStop = true;
            this.rbMersenneTwister.Text = "Mersenne Twister";
            this.rbMersenneTwister.UseVisualStyleBackColor = true;
            // 
            // rbWell
            // 
            this.rbWell.AutoSize = true;
            this.rbWell.Location = new System.Drawing.Point(26, 105);
            this.rbWell.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbWell.Name = "rbWell";
            this.rbWell.Size = new System.Drawing.Size(78, 24);
            this.rbWell.TabIndex = 2;
            this.rbWell.TabStop = true;
            this.rbWell.Text = "WELL";
            this.rbWell.UseVisualStyleBackColor = true;
            // 
            // rbCMRG
            // 
            this.rbCMRG.AutoSize = true;
            this.rbCMRG.Location = new System.Drawing.Point(26, 69);
            this.rbCMRG.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbCMRG.Name = "rbCMRG";
            this.rbCMRG.Size = new System.Drawing.Size(83, 24);
            this.rbCMRG.TabIndex = 1;
            this.rbCMRG.TabStop = true;
            this.rbCMRG.Text = "CMRG";
            this.rbCMRG.UseVisualStyleBackColor = true;
            // 
            // rbParkMiller
            // 
            this.rbParkMiller.AutoSize = true;
            this.rbParkMiller.Location = new System.Drawing.Point(26, 34);
            this.rbParkMiller.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbParkMiller.Name = "rbParkMiller";
            this.rbParkMiller.Size = new System.Drawing.Size(107, 24);
            this.rbParkMiller.TabIndex = 0;
            this.rbParkMiller.TabStop = true;
            this.rbParkMiller.Text = "Park-Miller";
            this.rbParkMiller.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.nudTrialShow);
            this.groupBox5.Controls.Add(this.lstTrials);
            this.groupBox5.Location = new System.Drawing.Point(321, 9);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox5.Size = new System.Drawing.Size(280, 91);
            this.groupBox5.TabIndex = 3;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Value to Display";
            // 
            // nudTrialShow
            // 
            this.nudTrialShow.Location = new System.Drawing.Point(192, 37);
            this.nudTrialShow.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudTrialShow.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.nudTrialShow.Name = "nudTrialShow";
            this.nudTrialShow.Size = new System.Drawing.Size(80, 26);
            this.nudTrialShow.TabIndex = 9;
            // 
            // lstTrials
            // 
            this.lstTrials.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstTrials.FormattingEnabled = true;
            this.lstTrials.Items.AddRange(new object[] {
            "All Trials",
            "Normal Trials",
            "Error Trials",
            "Sample Mean",
            "Base Case"});
            this.lstTrials.Location = new System.Drawing.Point(9, 37);
            this.lstTrials.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstTrials.Name = "lstTrials";
            this.lstTrials.Size = new System.Drawing.Size(160, 28);
            this.lstTrials.TabIndex = 8;
            this.lstTrials.SelectedIndexChanged += new System.EventHandler(this.lstTrials_SelectedIndexChanged);
            // 
            // gbRandomStreams
            // 
            this.gbRandomStreams.Controls.Add(this.rbIndependentStream);
            this.gbRandomStreams.Controls.Add(this.rbSingleStream);
            this.gbRandomStreams.Location = new System.Drawing.Point(6, 442);
            this.gbRandomStreams.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbRandomStreams.Name = "gbRandomStreams";
            this.gbRandomStreams.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbRandomStreams.Size = new System.Drawing.Size(595, 111);
            this.gbRandomStreams.TabIndex = 2;
            this.gbRandomStreams.TabStop = false;
            this.gbRandomStreams.Text = "Random Number Streams";
            // 
            // rbIndependentStream
            // 
            this.rbIndependentStream.AutoSize = true;
            this.rbIndependentStream.Location = new System.Drawing.Point(26, 69);
            this.rbIndependentStream.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbIndependentStream.Name = "rbIndependentStream";
            this.rbIndependentStream.Size = new System.Drawing.Size(378, 24);
            this.rbIndependentStream.TabIndex = 1;
            this.rbIndependentStream.TabStop = true;
            this.rbIndependentStream.Text = "Independent Stream for each Uncertain Variable";
            this.rbIndependentStream.UseVisualStyleBackColor = true;
            // 
            // rbSingleStream
            // 
            this.rbSingleStream.AutoSize = true;
            this.rbSingleStream.Location = new System.Drawing.Point(26, 34);
            this.rbSingleStream.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbSingleStream.Name = "rbSingleStream";
            this.rbSingleStream.Size = new System.Drawing.Size(319, 24);
            this.rbSingleStream.TabIndex = 0;
            this.rbSingleStream.TabStop = true;
            this.rbSingleStream.Text = "Single Stream for all Uncertain Variables";
            this.rbSingleStream.UseVisualStyleBackColor = true;
            // 
            // gbSamplingMethod
            // 
            this.gbSamplingMethod.Controls.Add(this.rbSobolRQMC);
            this.gbSamplingMethod.Controls.Add(this.rbLatinHypercube);
            this.gbSamplingMethod.Controls.Add(this.rbMonteCarlo);
            this.gbSamplingMethod.Location = new System.Drawing.Point(10, 285);
            this.gbSamplingMethod.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbSamplingMethod.Name = "gbSamplingMethod";
            this.gbSamplingMethod.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gbSamplingMethod.Size = new System.Drawing.Size(294, 146);
            this.gbSamplingMethod.TabIndex = 5;
            this.gbSamplingMethod.TabStop = false;
            this.gbSamplingMethod.Text = "Sampling Method";
            // 
            // rbSobolRQMC
            // 
            this.rbSobolRQMC.AutoSize = true;
            this.rbSobolRQMC.Location = new System.Drawing.Point(16, 103);
            this.rbSobolRQMC.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbSobolRQMC.Name = "rbSobolRQMC";
            this.rbSobolRQMC.Size = new System.Drawing.Size(127, 24);
            this.rbSobolRQMC.TabIndex = 3;
            this.rbSobolRQMC.TabStop = true;
            this.rbSobolRQMC.Text = "Sobol RQMC";
            this.rbSobolRQMC.UseVisualStyleBackColor = true;
            // 
            // rbLatinHypercube
            // 
            this.rbLatinHypercube.AutoSize = true;
            this.rbLatinHypercube.Location = new System.Drawing.Point(16, 68);
            this.rbLatinHypercube.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbLatinHypercube.Name = "rbLatinHypercube";
            this.rbLatinHypercube.Size = new System.Drawing.Size(150, 24);
            this.rbLatinHypercube.TabIndex = 2;
            this.rbLatinHypercube.TabStop = true;
            this.rbLatinHypercube.Text = "Latin Hypercube";
            this.rbLatinHypercube.UseVisualStyleBackColor = true;
            // 
            // rbMonteCarlo
            // 
            this.rbMonteCarlo.AutoSize = true;
            this.rbMonteCarlo.Location = new System.Drawing.Point(16, 32);
            this.rbMonteCarlo.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbMonteCarlo.Name = "rbMonteCarlo";
            this.rbMonteCarlo.Size = new System.Drawing.Size(120, 24);
            this.rbMonteCarlo.TabIndex = 1;
            this.rbMonteCarlo.TabStop = true;
            this.rbMonteCarlo.Text = "Monte Carlo";
            this.rbMonteCarlo.UseVisualStyleBackColor = true;
            // 
            // gpbSimulations
            // 
            this.gpbSimulations.Controls.Add(this.txtCLT);
            this.gpbSimulations.Controls.Add(this.label65);
            this.gpbSimulations.Controls.Add(this.txtSpecificSim);
            this.gpbSimulations.Controls.Add(this.label60);
            this.gpbSimulations.Controls.Add(this.lstInterpreter);
            this.gpbSimulations.Controls.Add(this.label26);
            this.gpbSimulations.Controls.Add(this.nudRandomSeed);
            this.gpbSimulations.Controls.Add(this.nudSims);
            this.gpbSimulations.Controls.Add(this.nudTrials);
            this.gpbSimulations.Controls.Add(this.label1);
            this.gpbSimulations.Controls.Add(this.lbNumSim);
            this.gpbSimulations.Controls.Add(this.lbTrials);
            this.gpbSimulations.Location = new System.Drawing.Point(10, 9);
            this.gpbSimulations.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gpbSimulations.Name = "gpbSimulations";
            this.gpbSimulations.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.gpbSimulations.Size = new System.Drawing.Size(294, 269);
            this.gpbSimulations.TabIndex = 0;
            this.gpbSimulations.TabStop = false;
            this.gpbSimulations.Text = "General";
            // 
            // txtCLT
            // 
            this.txtCLT.BackColor = System.Drawing.SystemColors.Window;
            this.txtCLT.Location = new System.Drawing.Point(176, 231);
            this.txtCLT.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtCLT.Name = "txtCLT";
            this.txtCLT.Size = new System.Drawing.Size(98, 26);
            this.txtCLT.TabIndex = 27;
            // 
            // label65
            // 
            this.label65.AutoSize = true;
            this.label65.Location = new System.Drawing.Point(9, 232);
            this.label65.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label65.Name = "label65";
            this.label65.Size = new System.Drawing.Size(116, 20);
            this.label65.TabIndex = 28;
            this.label65.Text = "CLT Threshold:";
            // 
            // txtSpecificSim
            // 
            this.txtSpecificSim.BackColor = System.Drawing.SystemColors.Window;
            this.txtSpecificSim.Location = new System.Drawing.Point(211, 108);
            this.txtSpecificSim.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpecificSim.Name = "txtSpecificSim";
            this.txtSpecificSim.Size = new System.Drawing.Size(65, 26);
            this.txtSpecificSim.TabIndex = 5;
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(9, 111);
            this.label60.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(78, 20);
            this.label60.TabIndex = 26;
            this.label60.Text = "Only Run:";
            // 
            // lstInterpreter
            // 
            this.lstInterpreter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstInterpreter.FormattingEnabled = true;
            this.lstInterpreter.Location = new System.Drawing.Point(136, 185);
            this.lstInterpreter.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstInterpreter.Name = "lstInterpreter";
            this.lstInterpreter.Size = new System.Drawing.Size(136, 28);
            this.lstInterpreter.TabIndex = 7;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(9, 189);
            this.label26.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(88, 20);
            this.label26.TabIndex = 6;
            this.label26.Text = "Interpreter:";
            // 
            // nudRandomSeed
            // 
            this.nudRandomSeed.Location = new System.Drawing.Point(211, 145);
            this.nudRandomSeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudRandomSeed.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.nudRandomSeed.Name = "nudRandomSeed";
            this.nudRandomSeed.Size = new System.Drawing.Size(63, 26);
            this.nudRandomSeed.TabIndex = 6;
            // 
            // nudSims
            // 
            this.nudSims.Location = new System.Drawing.Point(211, 69);
            this.nudSims.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudSims.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.nudSims.Name = "nudSims";
            this.nudSims.Size = new System.Drawing.Size(67, 26);
            this.nudSims.TabIndex = 4;
            // 
            // nudTrials
            // 
            this.nudTrials.Location = new System.Drawing.Point(211, 29);
            this.nudTrials.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudTrials.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.nudTrials.Name = "nudTrials";
            this.nudTrials.Size = new System.Drawing.Size(65, 26);
            this.nudTrials.TabIndex = 3;
            this.nudTrials.Validating += new System.ComponentModel.CancelEventHandler(this.nudTrials_Validating);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 151);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 20);
            this.label1.TabIndex = 2;
            this.label1.Text = "Sim. Random Seed:";
            // 
            // lbNumSim
            // 
            this.lbNumSim.AutoSize = true;
            this.lbNumSim.Location = new System.Drawing.Point(9, 71);
            this.lbNumSim.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNumSim.Name = "lbNumSim";
            this.lbNumSim.Size = new System.Drawing.Size(147, 20);
            this.lbNumSim.TabIndex = 1;
            this.lbNumSim.Text = "Simulations to Run:";
            // 
            // lbTrials
            // 
            this.lbTrials.AutoSize = true;
            this.lbTrials.Location = new System.Drawing.Point(9, 31);
            this.lbTrials.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbTrials.Name = "lbTrials";
            this.lbTrials.Size = new System.Drawing.Size(155, 20);
            this.lbTrials.TabIndex = 0;
            this.lbTrials.Text = "Trials per Simulation:";
            // 
            // tabPageOpt
            // 
            this.tabPageOpt.Controls.Add(this.groupBox13);
            this.tabPageOpt.Controls.Add(this.groupBox12);
            this.tabPageOpt.Controls.Add(this.groupBox11);
            this.tabPageOpt.Location = new System.Drawing.Point(4, 29);
            this.tabPageOpt.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageOpt.Name = "tabPageOpt";
            this.tabPageOpt.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageOpt.Size = new System.Drawing.Size(625, 800);
            this.tabPageOpt.TabIndex = 5;
            this.tabPageOpt.Text = "Optimization";
            this.tabPageOpt.UseVisualStyleBackColor = true;
            // 
            // groupBox13
            // 
            this.groupBox13.Controls.Add(this.chkSparseCubes);
            this.groupBox13.Controls.Add(this.chkScanBounds);
            this.groupBox13.Controls.Add(this.label32);
            this.groupBox13.Controls.Add(this.chkActiveSheet);
            this.groupBox13.Controls.Add(this.chkSparse);
            this.groupBox13.Controls.Add(this.chkIncremental);
            this.groupBox13.Controls.Add(this.lstStructure);
            this.groupBox13.Controls.Add(this.label41);
            this.groupBox13.Location = new System.Drawing.Point(327, 315);
            this.groupBox13.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox13.Name = "groupBox13";
            this.groupBox13.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox13.Size = new System.Drawing.Size(274, 265);
            this.groupBox13.TabIndex = 3;
            this.groupBox13.TabStop = false;
            this.groupBox13.Text = "Advanced";
            // 
            // chkSparseCubes
            // 
            this.chkSparseCubes.AutoSize = true;
            this.chkSparseCubes.Location = new System.Drawing.Point(15, 225);
            this.chkSparseCubes.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkSparseCubes.Name = "chkSparseCubes";
            this.chkSparseCubes.Size = new System.Drawing.Size(169, 24);
            this.chkSparseCubes.TabIndex = 28;
            this.chkSparseCubes.Text = "Use Sparse Cubes";
            this.chkSparseCubes.UseVisualStyleBackColor = true;
            // 
            // chkScanBounds
            // 
            this.chkScanBounds.AutoSize = true;
            this.chkScanBounds.Location = new System.Drawing.Point(15, 191);
            this.chkScanBounds.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkScanBounds.Name = "chkScanBounds";
            this.chkScanBounds.Size = new System.Drawing.Size(154, 24);
            this.chkScanBounds.TabIndex = 27;
            this.chkScanBounds.Text = "Scan for Bounds";
            this.chkScanBounds.UseVisualStyleBackColor = true;
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(12, 51);
            this.label32.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(99, 20);
            this.label32.TabIndex = 26;
            this.label32.Text = "Engine With:";
            // 
            // chkActiveSheet
            // 
            this.chkActiveSheet.AutoSize = true;
            this.chkActiveSheet.Location = new System.Drawing.Point(15, 157);
            this.chkActiveSheet.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkActiveSheet.Name = "chkActiveSheet";
            this.chkActiveSheet.Size = new System.Drawing.Size(202, 24);
            this.chkActiveSheet.TabIndex = 25;
            this.chkActiveSheet.Text = "Only Parse Active sheet";
            this.chkActiveSheet.UseVisualStyleBackColor = true;
            // 
            // chkSparse
            // 
            this.chkSparse.AutoSize = true;
            this.chkSparse.Location = new System.Drawing.Point(15, 123);
            this.chkSparse.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkSparse.Name = "chkSparse";
            this.chkSparse.Size = new System.Drawing.Size(189, 24);
            this.chkSparse.TabIndex = 24;
            this.chkSparse.Text = "Use Sparse Variables";
            this.chkSparse.UseVisualStyleBackColor = true;
            // 
            // chkIncremental
            // 
            this.chkIncremental.AutoSize = true;
            this.chkIncremental.Location = new System.Drawing.Point(15, 89);
            this.chkIncremental.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkIncremental.Name = "chkIncremental";
            this.chkIncremental.Size = new System.Drawing.Size(209, 24);
            this.chkIncremental.TabIndex = 22;
            this.chkIncremental.Text = "Use Incremental Parsing";
            this.chkIncremental.UseVisualStyleBackColor = true;
            // 
            // lstStructure
            // 
            this.lstStructure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstStructure.FormattingEnabled = true;
            this.lstStructure.Items.AddRange(new object[] {
            "Gradients",
            "Structure",
            "Convexity",
            "Automatic"});
            this.lstStructure.Location = new System.Drawing.Point(141, 38);
            this.lstStructure.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstStructure.Name = "lstStructure";
            this.lstStructure.Size = new System.Drawing.Size(123, 28);
            this.lstStructure.TabIndex = 15;
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(12, 31);
            this.label41.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(57, 20);
            this.label41.TabIndex = 3;
            this.label41.Text = "Supply";
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.chkAdjust);
            this.groupBox12.Controls.Add(this.lstNorm);
            this.groupBox12.Controls.Add(this.label40);
            this.groupBox12.Controls.Add(this.label39);
            this.groupBox12.Controls.Add(this.lstStochastic);
            this.groupBox12.Controls.Add(this.txtBigM);
            this.groupBox12.Controls.Add(this.label38);
            this.groupBox12.Controls.Add(this.lstNonsmooth);
            this.groupBox12.Controls.Add(this.label34);
            this.groupBox12.Controls.Add(this.label35);
            this.groupBox12.Controls.Add(this.label36);
            this.groupBox12.Controls.Add(this.label37);
            this.groupBox12.Location = new System.Drawing.Point(9, 315);
            this.groupBox12.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox12.Size = new System.Drawing.Size(309, 265);
            this.groupBox12.TabIndex = 2;
            this.groupBox12.TabStop = false;
            this.groupBox12.Text = "Transformation";
            // 
            // chkAdjust
            // 
            this.chkAdjust.AutoSize = true;
            this.chkAdjust.Location = new System.Drawing.Point(14, 229);
            this.chkAdjust.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkAdjust.Name = "chkAdjust";
            this.chkAdjust.Size = new System.Drawing.Size(262, 24);
            this.chkAdjust.TabIndex = 21;
            this.chkAdjust.Text = "Auto Adjust Chance Constraints";
            this.chkAdjust.UseVisualStyleBackColor = true;
            // 
            // lstNorm
            // 
            this.lstNorm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstNorm.FormattingEnabled = true;
            this.lstNorm.Items.AddRange(new object[] {
            "L1 Norm",
            "L2 Norm",
            "L-Inf Norm",
            "D Norm"});
            this.lstNorm.Location = new System.Drawing.Point(175, 177);
            this.lstNorm.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstNorm.Name = "lstNorm";
            this.lstNorm.Size = new System.Drawing.Size(126, 28);
            this.lstNorm.TabIndex = 20;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(9, 197);
            this.label40.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(127, 20);
            this.label40.TabIndex = 19;
            this.label40.Text = "Constraints Use:";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(9, 177);
            this.label39.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(64, 20);
            this.label39.TabIndex = 18;
            this.label39.Text = "Chance";
            // 
            // lstStochastic
            // 
            this.lstStochastic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstStochastic.FormattingEnabled = true;
            this.lstStochastic.Items.AddRange(new object[] {
            "Automatic",
            "Deterministic Equivalent",
            "Robust Counterpart"});
            this.lstStochastic.Location = new System.Drawing.Point(175, 129);
            this.lstStochastic.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstStochastic.Name = "lstStochastic";
            this.lstStochastic.Size = new System.Drawing.Size(123, 28);
            this.lstStochastic.TabIndex = 17;
            // 
            // txtBigM
            // 
            this.txtBigM.BackColor = System.Drawing.SystemColors.Window;
            this.txtBigM.Location = new System.Drawing.Point(175, 89);
            this.txtBigM.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtBigM.Name = "txtBigM";
            this.txtBigM.Size = new System.Drawing.Size(123, 26);
            this.txtBigM.TabIndex = 16;
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(9, 149);
            this.label38.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(120, 20);
            this.label38.TabIndex = 15;
            this.label38.Text = "Transformation:";
            // 
            // lstNonsmooth
            // 
            this.lstNonsmooth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstNonsmooth.FormattingEnabled = true;
            this.lstNonsmooth.Items.AddRange(new object[] {
            "Automatic",
            "Always",
            "Never"});
            this.lstNonsmooth.Location = new System.Drawing.Point(175, 28);
            this.lstNonsmooth.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstNonsmooth.Name = "lstNonsmooth";
            this.lstNonsmooth.Size = new System.Drawing.Size(126, 28);
            this.lstNonsmooth.TabIndex = 14;
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(9, 129);
            this.label34.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(84, 20);
            this.label34.TabIndex = 6;
            this.label34.Text = "Stochastic";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(9, 89);
            this.label35.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(98, 20);
            this.label35.TabIndex = 2;
            this.label35.Text = "Big M Value:";
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(9, 51);
            this.label36.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(120, 20);
            this.label36.TabIndex = 1;
            this.label36.Text = "Transformation:";
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(9, 31);
            this.label37.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(138, 20);
            this.label37.TabIndex = 0;
            this.label37.Text = "Nonsmooth Model";
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.txtSpecificOpt);
            this.groupBox11.Controls.Add(this.label59);
            this.groupBox11.Controls.Add(this.lstUseofUnc);
            this.groupBox11.Controls.Add(this.label33);
            this.groupBox11.Controls.Add(this.chkUsePsi);
            this.groupBox11.Controls.Add(this.chkInteractive);
            this.groupBox11.Controls.Add(this.lstExcept);
            this.groupBox11.Controls.Add(this.label31);
            this.groupBox11.Controls.Add(this.lstUncertain);
            this.groupBox11.Controls.Add(this.lstMode);
            this.groupBox11.Controls.Add(this.lstInterpretOpt);
            this.groupBox11.Controls.Add(this.label27);
            this.groupBox11.Controls.Add(this.nudOpts);
            this.groupBox11.Controls.Add(this.label28);
            this.groupBox11.Controls.Add(this.label29);
            this.groupBox11.Controls.Add(this.label30);
            this.groupBox11.Location = new System.Drawing.Point(9, 9);
            this.groupBox11.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox11.Size = new System.Drawing.Size(592, 297);
            this.groupBox11.TabIndex = 1;
            this.groupBox11.TabStop = false;
            this.groupBox11.Text = "General";
            // 
            // txtSpecificOpt
            // 
            this.txtSpecificOpt.BackColor = System.Drawing.SystemColors.Window;
            this.txtSpecificOpt.Location = new System.Drawing.Point(490, 68);
            this.txtSpecificOpt.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpecificOpt.Name = "txtSpecificOpt";
            this.txtSpecificOpt.Size = new System.Drawing.Size(90, 26);
            this.txtSpecificOpt.TabIndex = 25;
            // 
            // label59
            // 
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(405, 71);
            this.label59.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(78, 20);
            this.label59.TabIndex = 24;
            this.label59.Text = "Only Run:";
            // 
            // lstUseofUnc
            // 
            this.lstUseofUnc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstUseofUnc.FormattingEnabled = true;
            this.lstUseofUnc.Items.AddRange(new object[] {
            "No Uncertainties",
            "With Recourse Vars",
            "In Chance Constraints",
            "In Psi Stat Functions"});
            this.lstUseofUnc.Location = new System.Drawing.Point(364, 200);
            this.lstUseofUnc.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstUseofUnc.Name = "lstUseofUnc";
            this.lstUseofUnc.Size = new System.Drawing.Size(218, 28);
            this.lstUseofUnc.TabIndex = 22;
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(14, 202);
            this.label33.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(213, 20);
            this.label33.TabIndex = 23;
            this.label33.Text = "Intended Use of Uncertainty:";
            // 
            // chkUsePsi
            // 
            this.chkUsePsi.AutoSize = true;
            this.chkUsePsi.Location = new System.Drawing.Point(303, 262);
            this.chkUsePsi.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkUsePsi.Name = "chkUsePsi";
            this.chkUsePsi.Size = new System.Drawing.Size(279, 24);
            this.chkUsePsi.TabIndex = 21;
            this.chkUsePsi.Text = "Use Psi Functions to Define Model";
            this.chkUsePsi.UseVisualStyleBackColor = true;
            // 
            // chkInteractive
            // 
            this.chkInteractive.AutoSize = true;
            this.chkInteractive.Location = new System.Drawing.Point(18, 262);
            this.chkInteractive.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkInteractive.Name = "chkInteractive";
            this.chkInteractive.Size = new System.Drawing.Size(234, 24);
            this.chkInteractive.TabIndex = 20;
            this.chkInteractive.Text = "Use Interactive Optimization";
            this.chkInteractive.UseVisualStyleBackColor = true;
            // 
            // lstExcept
            // 
            this.lstExcept.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstExcept.FormattingEnabled = true;
            this.lstExcept.Items.AddRange(new object[] {
            "Linear",
            "Quadratic",
            "Nonlinear"});
            this.lstExcept.Location = new System.Drawing.Point(364, 159);
            this.lstExcept.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstExcept.Name = "lstExcept";
            this.lstExcept.Size = new System.Drawing.Size(218, 28);
            this.lstExcept.TabIndex = 5;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(14, 160);
            this.label31.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(162, 20);
            this.label31.TabIndex = 17;
            this.label31.Text = "Intended Model Type:";
            // 
            // lstUncertain
            // 
            this.lstUncertain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstUncertain.FormattingEnabled = true;
            this.lstUncertain.Items.AddRange(new object[] {
            "Automatic",
            "Simulation Optimization",
            "Stochastic Transformation",
            "Stochastic Decomposition"});
            this.lstUncertain.Location = new System.Drawing.Point(364, 111);
            this.lstUncertain.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstUncertain.Name = "lstUncertain";
            this.lstUncertain.Size = new System.Drawing.Size(218, 28);
            this.lstUncertain.TabIndex = 4;
            // 
            // lstMode
            // 
            this.lstMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstMode.FormattingEnabled = true;
            this.lstMode.Location = new System.Drawing.Point(147, 68);
            this.lstMode.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstMode.Name = "lstMode";
            this.lstMode.Size = new System.Drawing.Size(240, 28);
            this.lstMode.TabIndex = 3;
            // 
            // lstInterpretOpt
            // 
            this.lstInterpretOpt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstInterpretOpt.FormattingEnabled = true;
            this.lstInterpretOpt.Items.AddRange(new object[] {
            "Automatic",
            "Psi Interpreter",
            "Excel Interpreter"});
            this.lstInterpretOpt.Location = new System.Drawing.Point(147, 22);
            this.lstInterpretOpt.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstInterpretOpt.Name = "lstInterpretOpt";
            this.lstInterpretOpt.Size = new System.Drawing.Size(136, 28);
            this.lstInterpretOpt.TabIndex = 1;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(14, 28);
            this.label27.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(88, 20);
            this.label27.TabIndex = 6;
            this.label27.Text = "Interpreter:";
            // 
            // nudOpts
            // 
            this.nudOpts.Location = new System.Drawing.Point(517, 23);
            this.nudOpts.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nudOpts.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.nudOpts.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudOpts.Name = "nudOpts";
            this.nudOpts.Size = new System.Drawing.Size(66, 26);
            this.nudOpts.TabIndex = 2;
            this.nudOpts.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(14, 114);
            this.label28.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(180, 20);
            this.label28.TabIndex = 2;
            this.label28.Text = "Solve Uncertain Models:";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(14, 71);
            this.label29.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(96, 20);
            this.label29.TabIndex = 1;
            this.label29.Text = "Solve Mode:";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(326, 28);
            this.label30.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(161, 20);
            this.label30.TabIndex = 0;
            this.label30.Text = "Optimizations to Run:";
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.tabCtlServers);
            this.tabGeneral.Controls.Add(this.groupBox15);
            this.tabGeneral.Location = new System.Drawing.Point(4, 29);
            this.tabGeneral.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabGeneral.Size = new System.Drawing.Size(625, 800);
            this.tabGeneral.TabIndex = 6;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // tabCtlServers
            // 
            this.tabCtlServers.Controls.Add(this.tbSolveOnServer);
            this.tabCtlServers.Controls.Add(this.tbSolveOnCluster);
            this.tabCtlServers.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tabCtlServers.Location = new System.Drawing.Point(9, 248);
            this.tabCtlServers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCtlServers.Name = "tabCtlServers";
            this.tabCtlServers.SelectedIndex = 0;
            this.tabCtlServers.Size = new System.Drawing.Size(592, 543);
            this.tabCtlServers.TabIndex = 4;
            // 
            // tbSolveOnServer
            // 
            this.tbSolveOnServer.Controls.Add(this.cntSolverServers);
            this.tbSolveOnServer.Location = new System.Drawing.Point(4, 29);
            this.tbSolveOnServer.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbSolveOnServer.Name = "tbSolveOnServer";
            this.tbSolveOnServer.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbSolveOnServer.Size = new System.Drawing.Size(601, 302);
            this.tbSolveOnServer.TabIndex = 0;
            this.tbSolveOnServer.Text = "Solver Server";
            this.tbSolveOnServer.UseVisualStyleBackColor = true;
            // 
            // cntSolverServers
            // 
            this.cntSolverServers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cntSolverServers.Location = new System.Drawing.Point(4, 5);
            this.cntSolverServers.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.cntSolverServers.Name = "cntSolverServers";
            this.cntSolverServers.Size = new System.Drawing.Size(593, 292);
            this.cntSolverServers.TabIndex = 0;
            // 
            // tbSolveOnCluster
            // 
            this.tbSolveOnCluster.Controls.Add(this.grpCluster);
            this.tbSolveOnCluster.Location = new System.Drawing.Point(4, 29);
            this.tbSolveOnCluster.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbSolveOnCluster.Name = "tbSolveOnCluster";
            this.tbSolveOnCluster.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbSolveOnCluster.Size = new System.Drawing.Size(601, 302);
            this.tbSolveOnCluster.TabIndex = 1;
            this.tbSolveOnCluster.Text = "Cluster Server";
            this.tbSolveOnCluster.UseVisualStyleBackColor = true;
            // 
            // grpCluster
            // 
            this.grpCluster.Controls.Add(this.txtClusterNodeGroup);
            this.grpCluster.Controls.Add(this.lblClusterNodegroup);
            this.grpCluster.Controls.Add(this.rdClusterSDK);
            this.grpCluster.Controls.Add(this.rdClusterExcel);
            this.grpCluster.Controls.Add(this.lblClusterUse);
            this.grpCluster.Controls.Add(this.txtClusterMax);
            this.grpCluster.Controls.Add(this.txtClusterMin);
            this.grpCluster.Controls.Add(this.lblClusterMax);
            this.grpCluster.Controls.Add(this.lblClusterMin);
            this.grpCluster.Controls.Add(this.lblClusterUnits);
            this.grpCluster.Controls.Add(this.txtClusterShare);
            this.grpCluster.Controls.Add(this.txtClusterPassword);
            this.grpCluster.Controls.Add(this.txtClusterLogin);
            this.grpCluster.Controls.Add(this.txtClusterHeadNode);
            this.grpCluster.Controls.Add(this.lblClusterShare);
            this.grpCluster.Controls.Add(this.lblClusterPassword);
            this.grpCluster.Controls.Add(this.lblClusterLogin);
            this.grpCluster.Controls.Add(this.lblClusterHeadNode);
            this.grpCluster.Controls.Add(this.cboClusterUnits);
            this.grpCluster.Location = new System.Drawing.Point(2, 9);
            this.grpCluster.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grpCluster.Name = "grpCluster";
            this.grpCluster.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grpCluster.Size = new System.Drawing.Size(592, 231);
            this.grpCluster.TabIndex = 3;
            this.grpCluster.TabStop = false;
            this.grpCluster.Text = "Solve on Cluster";
            // 
            // txtClusterNodeGroup
            // 
            this.txtClusterNodeGroup.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterNodeGroup.Location = new System.Drawing.Point(410, 35);
            this.txtClusterNodeGroup.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterNodeGroup.Name = "txtClusterNodeGroup";
            this.txtClusterNodeGroup.Size = new System.Drawing.Size(172, 26);
            this.txtClusterNodeGroup.TabIndex = 30;
            // 
            // lblClusterNodegroup
            // 
            this.lblClusterNodegroup.AutoSize = true;
            this.lblClusterNodegroup.Location = new System.Drawing.Point(298, 40);
            this.lblClusterNodegroup.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterNodegroup.Name = "lblClusterNodegroup";
            this.lblClusterNodegroup.Size = new System.Drawing.Size(100, 20);
            this.lblClusterNodegroup.TabIndex = 29;
            this.lblClusterNodegroup.Text = "Node Group:";
            // 
            // rdClusterSDK
            // 
            this.rdClusterSDK.AutoSize = true;
            this.rdClusterSDK.Location = new System.Drawing.Point(456, 182);
            this.rdClusterSDK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rdClusterSDK.Name = "rdClusterSDK";
            this.rdClusterSDK.Size = new System.Drawing.Size(67, 24);
            this.rdClusterSDK.TabIndex = 28;
            this.rdClusterSDK.TabStop = true;
            this.rdClusterSDK.Text = "SDK";
            this.rdClusterSDK.UseVisualStyleBackColor = true;
            // 
            // rdClusterExcel
            // 
            this.rdClusterExcel.AutoSize = true;
            this.rdClusterExcel.Location = new System.Drawing.Point(358, 182);
            this.rdClusterExcel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rdClusterExcel.Name = "rdClusterExcel";
            this.rdClusterExcel.Size = new System.Drawing.Size(72, 24);
            this.rdClusterExcel.TabIndex = 27;
            this.rdClusterExcel.TabStop = true;
            this.rdClusterExcel.Text = "Excel";
            this.rdClusterExcel.UseVisualStyleBackColor = true;
            // 
            // lblClusterUse
            // 
            this.lblClusterUse.AutoSize = true;
            this.lblClusterUse.Location = new System.Drawing.Point(298, 183);
            this.lblClusterUse.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterUse.Name = "lblClusterUse";
            this.lblClusterUse.Size = new System.Drawing.Size(42, 20);
            this.lblClusterUse.TabIndex = 26;
            this.lblClusterUse.Text = "Use:";
            // 
            // txtClusterMax
            // 
            this.txtClusterMax.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterMax.Location = new System.Drawing.Point(512, 131);
            this.txtClusterMax.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterMax.Name = "txtClusterMax";
            this.txtClusterMax.Size = new System.Drawing.Size(70, 26);
            this.txtClusterMax.TabIndex = 25;
            // 
            // txtClusterMin
            // 
            this.txtClusterMin.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterMin.Location = new System.Drawing.Point(358, 131);
            this.txtClusterMin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterMin.Name = "txtClusterMin";
            this.txtClusterMin.Size = new System.Drawing.Size(70, 26);
            this.txtClusterMin.TabIndex = 24;
            // 
            // lblClusterMax
            // 
            this.lblClusterMax.AutoSize = true;
            this.lblClusterMax.Location = new System.Drawing.Point(452, 135);
            this.lblClusterMax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterMax.Name = "lblClusterMax";
            this.lblClusterMax.Size = new System.Drawing.Size(42, 20);
            this.lblClusterMax.TabIndex = 23;
            this.lblClusterMax.Text = "Max:";
            // 
            // lblClusterMin
            // 
            this.lblClusterMin.AutoSize = true;
            this.lblClusterMin.Location = new System.Drawing.Point(298, 135);
            this.lblClusterMin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterMin.Name = "lblClusterMin";
            this.lblClusterMin.Size = new System.Drawing.Size(38, 20);
            this.lblClusterMin.TabIndex = 22;
            this.lblClusterMin.Text = "Min:";
            // 
            // lblClusterUnits
            // 
            this.lblClusterUnits.AutoSize = true;
            this.lblClusterUnits.Location = new System.Drawing.Point(298, 88);
            this.lblClusterUnits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterUnits.Name = "lblClusterUnits";
            this.lblClusterUnits.Size = new System.Drawing.Size(50, 20);
            this.lblClusterUnits.TabIndex = 21;
            this.lblClusterUnits.Text = "Units:";
            // 
            // txtClusterShare
            // 
            this.txtClusterShare.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterShare.Location = new System.Drawing.Point(116, 178);
            this.txtClusterShare.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterShare.Name = "txtClusterShare";
            this.txtClusterShare.Size = new System.Drawing.Size(154, 26);
            this.txtClusterShare.TabIndex = 20;
            // 
            // txtClusterPassword
            // 
            this.txtClusterPassword.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterPassword.Location = new System.Drawing.Point(116, 131);
            this.txtClusterPassword.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterPassword.Name = "txtClusterPassword";
            this.txtClusterPassword.Size = new System.Drawing.Size(154, 26);
            this.txtClusterPassword.TabIndex = 19;
            this.txtClusterPassword.UseSystemPasswordChar = true;
            // 
            // txtClusterLogin
            // 
            this.txtClusterLogin.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterLogin.Location = new System.Drawing.Point(116, 83);
            this.txtClusterLogin.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterLogin.Name = "txtClusterLogin";
            this.txtClusterLogin.Size = new System.Drawing.Size(154, 26);
            this.txtClusterLogin.TabIndex = 18;
            // 
            // txtClusterHeadNode
            // 
            this.txtClusterHeadNode.BackColor = System.Drawing.SystemColors.Window;
            this.txtClusterHeadNode.Location = new System.Drawing.Point(116, 35);
            this.txtClusterHeadNode.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtClusterHeadNode.Name = "txtClusterHeadNode";
            this.txtClusterHeadNode.Size = new System.Drawing.Size(154, 26);
            this.txtClusterHeadNode.TabIndex = 17;
            // 
            // lblClusterShare
            // 
            this.lblClusterShare.AutoSize = true;
            this.lblClusterShare.Location = new System.Drawing.Point(9, 183);
            this.lblClusterShare.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterShare.Name = "lblClusterShare";
            this.lblClusterShare.Size = new System.Drawing.Size(93, 20);
            this.lblClusterShare.TabIndex = 5;
            this.lblClusterShare.Text = "Share Path:";
            // 
            // lblClusterPassword
            // 
            this.lblClusterPassword.AutoSize = true;
            this.lblClusterPassword.Location = new System.Drawing.Point(9, 135);
            this.lblClusterPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterPassword.Name = "lblClusterPassword";
            this.lblClusterPassword.Size = new System.Drawing.Size(82, 20);
            this.lblClusterPassword.TabIndex = 4;
            this.lblClusterPassword.Text = "Password:";
            // 
            // lblClusterLogin
            // 
            this.lblClusterLogin.AutoSize = true;
            this.lblClusterLogin.Location = new System.Drawing.Point(9, 88);
            this.lblClusterLogin.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterLogin.Name = "lblClusterLogin";
            this.lblClusterLogin.Size = new System.Drawing.Size(98, 20);
            this.lblClusterLogin.TabIndex = 3;
            this.lblClusterLogin.Text = "Login Name:";
            // 
            // lblClusterHeadNode
            // 
            this.lblClusterHeadNode.AutoSize = true;
            this.lblClusterHeadNode.Location = new System.Drawing.Point(9, 40);
            this.lblClusterHeadNode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblClusterHeadNode.Name = "lblClusterHeadNode";
            this.lblClusterHeadNode.Size = new System.Drawing.Size(94, 20);
            this.lblClusterHeadNode.TabIndex = 1;
            this.lblClusterHeadNode.Text = "Head Node:";
            // 
            // cboClusterUnits
            // 
            this.cboClusterUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboClusterUnits.FormattingEnabled = true;
            this.cboClusterUnits.Items.AddRange(new object[] {
            "Cores",
            "Sockets",
            "Nodes"});
            this.cboClusterUnits.Location = new System.Drawing.Point(358, 82);
            this.cboClusterUnits.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cboClusterUnits.Name = "cboClusterUnits";
            this.cboClusterUnits.Size = new System.Drawing.Size(115, 28);
            this.cboClusterUnits.TabIndex = 2;
            // 
            // groupBox15
            // 
            this.groupBox15.Controls.Add(this.cmbDimCalc);
            this.groupBox15.Controls.Add(this.lblDimCalc);
            this.groupBox15.Controls.Add(this.lstSupportMode);
            this.groupBox15.Controls.Add(this.lblSupportMode);
            this.groupBox15.Controls.Add(this.lstOperatingMode);
            this.groupBox15.Controls.Add(this.lblOperatingMode);
            this.groupBox15.Controls.Add(this.label43);
            this.groupBox15.Controls.Add(this.lstDialogStyle);
            this.groupBox15.Controls.Add(this.chkVBAMacros);
            this.groupBox15.Controls.Add(this.chkWrap);
            this.groupBox15.Controls.Add(this.label42);
            this.groupBox15.Controls.Add(this.lstLogLevel);
            this.groupBox15.Location = new System.Drawing.Point(9, 9);
            this.groupBox15.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox15.Name = "groupBox15";
            this.groupBox15.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox15.Size = new System.Drawing.Size(592, 229);
            this.groupBox15.TabIndex = 2;
            this.groupBox15.TabStop = false;
            this.groupBox15.Text = "General";
            // 
            // cmbDimCalc
            // 
            this.cmbDimCalc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDimCalc.FormattingEnabled = true;
            this.cmbDimCalc.Items.AddRange(new object[] {
            "Manual",
            "Automatic"});
            this.cmbDimCalc.Location = new System.Drawing.Point(209, 191);
            this.cmbDimCalc.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cmbDimCalc.Name = "cmbDimCalc";
            this.cmbDimCalc.Size = new System.Drawing.Size(179, 28);
            this.cmbDimCalc.TabIndex = 12;
            // 
            // lblDimCalc
            // 
            this.lblDimCalc.AutoSize = true;
            this.lblDimCalc.Location = new System.Drawing.Point(10, 197);
            this.lblDimCalc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDimCalc.Name = "lblDimCalc";
            this.lblDimCalc.Size = new System.Drawing.Size(182, 20);
            this.lblDimCalc.TabIndex = 11;
            this.lblDimCalc.Text = "Dimensional Calculation:";
            // 
            // lstSupportMode
            // 
            this.lstSupportMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstSupportMode.FormattingEnabled = true;
            this.lstSupportMode.Items.AddRange(new object[] {
            "Active Support",
            "Standard Support",
            "Basic Support"});
            this.lstSupportMode.Location = new System.Drawing.Point(301, 156);
            this.lstSupportMode.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstSupportMode.Name = "lstSupportMode";
            this.lstSupportMode.Size = new System.Drawing.Size(260, 28);
            this.lstSupportMode.TabIndex = 10;
            this.lstSupportMode.Validating += new System.ComponentModel.CancelEventHandler(this.lstSupportMode_Validating);
            // 
            // lblSupportMode
            // 
            this.lblSupportMode.AutoSize = true;
            this.lblSupportMode.Location = new System.Drawing.Point(297, 131);
            this.lblSupportMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSupportMode.Name = "lblSupportMode";
            this.lblSupportMode.Size = new System.Drawing.Size(114, 20);
            this.lblSupportMode.TabIndex = 9;
            this.lblSupportMode.Text = "Support Mode:";
            // 
            // lstOperatingMode
            // 
            this.lstOperatingMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstOperatingMode.FormattingEnabled = true;
            this.lstOperatingMode.Items.AddRange(new object[] {
            "Guided Mode",
            "Auto-Help Mode",
            "Expert Mode"});
            this.lstOperatingMode.Location = new System.Drawing.Point(13, 156);
            this.lstOperatingMode.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstOperatingMode.Name = "lstOperatingMode";
            this.lstOperatingMode.Size = new System.Drawing.Size(228, 28);
            this.lstOperatingMode.TabIndex = 8;
            this.lstOperatingMode.Validating += new System.ComponentModel.CancelEventHandler(this.lstOperatingMode_Validating);
            // 
            // lblOperatingMode
            // 
            this.lblOperatingMode.AutoSize = true;
            this.lblOperatingMode.Location = new System.Drawing.Point(9, 131);
            this.lblOperatingMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOperatingMode.Name = "lblOperatingMode";
            this.lblOperatingMode.Size = new System.Drawing.Size(127, 20);
            this.lblOperatingMode.TabIndex = 7;
            this.lblOperatingMode.Text = "Operating Mode:";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(10, 46);
            this.label43.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(192, 20);
            this.label43.TabIndex = 3;
            this.label43.Text = "Solver Parameters Dialog:";
            // 
            // lstDialogStyle
            // 
            this.lstDialogStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstDialogStyle.FormattingEnabled = true;
            this.lstDialogStyle.Items.AddRange(new object[] {
            "Hide",
            "Automatic",
            "Standard",
            "Modern"});
            this.lstDialogStyle.Location = new System.Drawing.Point(248, 46);
            this.lstDialogStyle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstDialogStyle.Name = "lstDialogStyle";
            this.lstDialogStyle.Size = new System.Drawing.Size(152, 28);
            this.lstDialogStyle.TabIndex = 4;
            // 
            // chkVBAMacros
            // 
            this.chkVBAMacros.AutoSize = true;
            this.chkVBAMacros.Location = new System.Drawing.Point(248, 91);
            this.chkVBAMacros.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkVBAMacros.Name = "chkVBAMacros";
            this.chkVBAMacros.Size = new System.Drawing.Size(204, 24);
            this.chkVBAMacros.TabIndex = 6;
            this.chkVBAMacros.Text = "Load 2018 VBA Macros";
            this.chkVBAMacros.UseVisualStyleBackColor = true;
            this.chkVBAMacros.Visible = false;
            // 
            // chkWrap
            // 
            this.chkWrap.AutoSize = true;
            this.chkWrap.Location = new System.Drawing.Point(14, 91);
            this.chkWrap.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkWrap.Name = "chkWrap";
            this.chkWrap.Size = new System.Drawing.Size(217, 24);
            this.chkWrap.TabIndex = 5;
            this.chkWrap.Text = "Wrap Text in Output Pane";
            this.chkWrap.UseVisualStyleBackColor = true;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(417, 14);
            this.label42.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(81, 20);
            this.label42.TabIndex = 1;
            this.label42.Text = "Log Level:";
            // 
            // lstLogLevel
            // 
            this.lstLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstLogLevel.FormattingEnabled = true;
            this.lstLogLevel.Items.AddRange(new object[] {
            "None",
            "Minimal",
            "Normal",
            "Verbose"});
            this.lstLogLevel.Location = new System.Drawing.Point(422, 46);
            this.lstLogLevel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstLogLevel.Name = "lstLogLevel";
            this.lstLogLevel.Size = new System.Drawing.Size(139, 28);
            this.lstLogLevel.TabIndex = 2;
            // 
            // tabTree
            // 
            this.tabTree.Controls.Add(this.groupBox20);
            this.tabTree.Controls.Add(this.groupBox19);
            this.tabTree.Controls.Add(this.groupBox18);
            this.tabTree.Location = new System.Drawing.Point(4, 29);
            this.tabTree.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabTree.Name = "tabTree";
            this.tabTree.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabTree.Size = new System.Drawing.Size(625, 800);
            this.tabTree.TabIndex = 3;
            this.tabTree.Text = "Tree";
            this.tabTree.UseVisualStyleBackColor = true;
            // 
            // groupBox20
            // 
            this.groupBox20.Controls.Add(this.txtScalarB);
            this.groupBox20.Controls.Add(this.label58);
            this.groupBox20.Controls.Add(this.txtScalarA);
            this.groupBox20.Controls.Add(this.label57);
            this.groupBox20.Controls.Add(this.txtRiskTolerance);
            this.groupBox20.Controls.Add(this.label56);
            this.groupBox20.Location = new System.Drawing.Point(9, 142);
            this.groupBox20.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox20.Name = "groupBox20";
            this.groupBox20.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox20.Size = new System.Drawing.Size(592, 154);
            this.groupBox20.TabIndex = 4;
            this.groupBox20.TabStop = false;
            // 
            // txtScalarB
            // 
            this.txtScalarB.ActiveWorksheet = null;
            this.txtScalarB.Address = "";
            this.txtScalarB.BackColor = System.Drawing.SystemColors.Window;
            this.txtScalarB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.txtScalarB.DefaultText = "";
            this.txtScalarB.Location = new System.Drawing.Point(166, 100);
            this.txtScalarB.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScalarB.MaximumSize = new System.Drawing.Size(48000, 31);
            this.txtScalarB.MinimumSize = new System.Drawing.Size(45, 31);
            this.txtScalarB.ModalState = Teldazo.UI.RECModalState.Modeless;
            this.txtScalarB.Modified = false;
            this.txtScalarB.Name = "txtScalarB";
            this.txtScalarB.RefStyle = Teldazo.UI.RefStyle.A1;
            this.txtScalarB.Size = new System.Drawing.Size(141, 31);
            this.txtScalarB.TabIndex = 9;
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(10, 105);
            this.label58.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(73, 20);
            this.label58.TabIndex = 8;
            this.label58.Text = "Scalar &B:";
            // 
            // txtScalarA
            // 
            this.txtScalarA.ActiveWorksheet = null;
            this.txtScalarA.Address = "";
            this.txtScalarA.BackColor = System.Drawing.SystemColors.Window;
            this.txtScalarA.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.txtScalarA.DefaultText = "";
            this.txtScalarA.Location = new System.Drawing.Point(166, 60);
            this.txtScalarA.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScalarA.MaximumSize = new System.Drawing.Size(48000, 31);
            this.txtScalarA.MinimumSize = new System.Drawing.Size(45, 31);
            this.txtScalarA.ModalState = Teldazo.UI.RECModalState.Modeless;
            this.txtScalarA.Modified = false;
            this.txtScalarA.Name = "txtScalarA";
            this.txtScalarA.RefStyle = Teldazo.UI.RefStyle.A1;
            this.txtScalarA.Size = new System.Drawing.Size(141, 31);
            this.txtScalarA.TabIndex = 7;
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(10, 65);
            this.label57.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(73, 20);
            this.label57.TabIndex = 6;
            this.label57.Text = "Scalar &A:";
            // 
            // txtRiskTolerance
            // 
            this.txtRiskTolerance.ActiveWorksheet = null;
            this.txtRiskTolerance.Address = "";
            this.txtRiskTolerance.BackColor = System.Drawing.SystemColors.Window;
            this.txtRiskTolerance.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.txtRiskTolerance.DefaultText = "";
            this.txtRiskTolerance.Location = new System.Drawing.Point(166, 20);
            this.txtRiskTolerance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRiskTolerance.MaximumSize = new System.Drawing.Size(48000, 31);
            this.txtRiskTolerance.MinimumSize = new System.Drawing.Size(45, 31);
            this.txtRiskTolerance.ModalState = Teldazo.UI.RECModalState.Modeless;
            this.txtRiskTolerance.Modified = false;
            this.txtRiskTolerance.Name = "txtRiskTolerance";
            this.txtRiskTolerance.RefStyle = Teldazo.UI.RefStyle.A1;
            this.txtRiskTolerance.Size = new System.Drawing.Size(141, 31);
            this.txtRiskTolerance.TabIndex = 5;
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(10, 25);
            this.label56.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(118, 20);
            this.label56.TabIndex = 4;
            this.label56.Text = "&Risk Tolerance:";
            // 
            // groupBox19
            // 
            this.groupBox19.Controls.Add(this.rbMinimize);
            this.groupBox19.Controls.Add(this.rbMaximize);
            this.groupBox19.Location = new System.Drawing.Point(312, 14);
            this.groupBox19.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox19.Name = "groupBox19";
            this.groupBox19.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox19.Size = new System.Drawing.Size(290, 118);
            this.groupBox19.TabIndex = 3;
            this.groupBox19.TabStop = false;
            this.groupBox19.Text = "Decision Node EV/CE";
            // 
            // rbMinimize
            // 
            this.rbMinimize.AutoSize = true;
            this.rbMinimize.Location = new System.Drawing.Point(15, 72);
            this.rbMinimize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbMinimize.Name = "rbMinimize";
            this.rbMinimize.Size = new System.Drawing.Size(95, 24);
            this.rbMinimize.TabIndex = 1;
            this.rbMinimize.TabStop = true;
            this.rbMinimize.Text = "M&inimize";
            this.rbMinimize.UseVisualStyleBackColor = true;
            // 
            // rbMaximize
            // 
            this.rbMaximize.AutoSize = true;
            this.rbMaximize.Location = new System.Drawing.Point(15, 37);
            this.rbMaximize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbMaximize.Name = "rbMaximize";
            this.rbMaximize.Size = new System.Drawing.Size(99, 24);
            this.rbMaximize.TabIndex = 0;
            this.rbMaximize.TabStop = true;
            this.rbMaximize.Text = "&Maximize";
            this.rbMaximize.UseVisualStyleBackColor = true;
            // 
            // groupBox18
            // 
            this.groupBox18.Controls.Add(this.rbEUF);
            this.groupBox18.Controls.Add(this.rbExpectedValues);
            this.groupBox18.Location = new System.Drawing.Point(9, 14);
            this.groupBox18.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox18.Name = "groupBox18";
            this.groupBox18.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox18.Size = new System.Drawing.Size(294, 118);
            this.groupBox18.TabIndex = 2;
            this.groupBox18.TabStop = false;
            this.groupBox18.Text = "Certainty Equivalents";
            // 
            // rbEUF
            // 
            this.rbEUF.AutoSize = true;
            this.rbEUF.Location = new System.Drawing.Point(15, 72);
            this.rbEUF.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbEUF.Name = "rbEUF";
            this.rbEUF.Size = new System.Drawing.Size(225, 24);
            this.rbEUF.TabIndex = 1;
            this.rbEUF.TabStop = true;
            this.rbEUF.Text = "Exponential &Utility Function";
            this.rbEUF.UseVisualStyleBackColor = true;
            // 
            // rbExpectedValues
            // 
            this.rbExpectedValues.AutoSize = true;
            this.rbExpectedValues.Location = new System.Drawing.Point(15, 37);
            this.rbExpectedValues.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbExpectedValues.Name = "rbExpectedValues";
            this.rbExpectedValues.Size = new System.Drawing.Size(154, 24);
            this.rbExpectedValues.TabIndex = 0;
            this.rbExpectedValues.TabStop = true;
            this.rbExpectedValues.Text = "&Expected Values";
            this.rbExpectedValues.UseVisualStyleBackColor = true;
            // 
            // tabDefaults
            // 
            this.tabDefaults.Controls.Add(this.groupBox14);
            this.tabDefaults.Controls.Add(this.groupBox10);
            this.tabDefaults.Location = new System.Drawing.Point(4, 29);
            this.tabDefaults.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDefaults.Name = "tabDefaults";
            this.tabDefaults.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDefaults.Size = new System.Drawing.Size(625, 800);
            this.tabDefaults.TabIndex = 4;
            this.tabDefaults.Text = "Bounds";
            this.tabDefaults.UseVisualStyleBackColor = true;
            // 
            // groupBox14
            // 
            this.groupBox14.Controls.Add(this.txtUpperBound);
            this.groupBox14.Controls.Add(this.txtLowerBound);
            this.groupBox14.Controls.Add(this.label46);
            this.groupBox14.Controls.Add(this.label47);
            this.groupBox14.Location = new System.Drawing.Point(9, 14);
            this.groupBox14.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox14.Name = "groupBox14";
            this.groupBox14.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox14.Size = new System.Drawing.Size(592, 125);
            this.groupBox14.TabIndex = 1;
            this.groupBox14.TabStop = false;
            this.groupBox14.Text = "Decision Variable Bounds";
            // 
            // txtUpperBound
            // 
            this.txtUpperBound.BackColor = System.Drawing.SystemColors.Window;
            this.txtUpperBound.Location = new System.Drawing.Point(161, 77);
            this.txtUpperBound.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtUpperBound.Name = "txtUpperBound";
            this.txtUpperBound.Size = new System.Drawing.Size(100, 26);
            this.txtUpperBound.TabIndex = 5;
            // 
            // txtLowerBound
            // 
            this.txtLowerBound.BackColor = System.Drawing.SystemColors.Window;
            this.txtLowerBound.Location = new System.Drawing.Point(161, 32);
            this.txtLowerBound.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtLowerBound.Name = "txtLowerBound";
            this.txtLowerBound.Size = new System.Drawing.Size(100, 26);
            this.txtLowerBound.TabIndex = 3;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(9, 77);
            this.label46.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(108, 20);
            this.label46.TabIndex = 4;
            this.label46.Text = "Upper Bound:";
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(9, 37);
            this.label47.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(107, 20);
            this.label47.TabIndex = 2;
            this.label47.Text = "Lower Bound:";
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.label25);
            this.groupBox10.Controls.Add(this.cboValType2);
            this.groupBox10.Controls.Add(this.label24);
            this.groupBox10.Controls.Add(this.cboValType);
            this.groupBox10.Controls.Add(this.txtUpperCensor);
            this.groupBox10.Controls.Add(this.txtLowerCensor);
            this.groupBox10.Controls.Add(this.txtUpperCutoff);
            this.groupBox10.Controls.Add(this.txtLowerCutoff);
            this.groupBox10.Controls.Add(this.label23);
            this.groupBox10.Controls.Add(this.label20);
            this.groupBox10.Controls.Add(this.label21);
            this.groupBox10.Controls.Add(this.label22);
            this.groupBox10.Location = new System.Drawing.Point(9, 148);
            this.groupBox10.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox10.Size = new System.Drawing.Size(592, 180);
            this.groupBox10.TabIndex = 2;
            this.groupBox10.TabStop = false;
            this.groupBox10.Text = "Distribution Bounds";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(306, 42);
            this.label25.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(75, 20);
            this.label25.TabIndex = 11;
            this.label25.Text = "Measure:";
            // 
            // cboValType2
            // 
            this.cboValType2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboValType2.FormattingEnabled = true;
            this.cboValType2.Items.AddRange(new object[] {
            "None",
            "Percentile",
            "Std Deviation"});
            this.cboValType2.Location = new System.Drawing.Point(471, 37);
            this.cboValType2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cboValType2.Name = "cboValType2";
            this.cboValType2.Size = new System.Drawing.Size(96, 28);
            this.cboValType2.TabIndex = 6;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(9, 42);
            this.label24.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(75, 20);
            this.label24.TabIndex = 0;
            this.label24.Text = "Measure:";
            // 
            // cboValType
            // 
            this.cboValType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboValType.FormattingEnabled = true;
            this.cboValType.Items.AddRange(new object[] {
            "None",
            "Percentile",
            "Std Deviation"});
            this.cboValType.Location = new System.Drawing.Point(161, 37);
            this.cboValType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cboValType.Name = "cboValType";
            this.cboValType.Size = new System.Drawing.Size(100, 28);
            this.cboValType.TabIndex = 1;
            // 
            // txtUpperCensor
            // 
            this.txtUpperCensor.BackColor = System.Drawing.SystemColors.Window;
            this.txtUpperCensor.Location = new System.Drawing.Point(471, 123);
            this.txtUpperCensor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtUpperCensor.Name = "txtUpperCensor";
            this.txtUpperCensor.Size = new System.Drawing.Size(96, 26);
            this.txtUpperCensor.TabIndex = 9;
            // 
            // txtLowerCensor
            // 
            this.txtLowerCensor.BackColor = System.Drawing.SystemColors.Window;
            this.txtLowerCensor.Location = new System.Drawing.Point(471, 78);
            this.txtLowerCensor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtLowerCensor.Name = "txtLowerCensor";
            this.txtLowerCensor.Size = new System.Drawing.Size(95, 26);
            this.txtLowerCensor.TabIndex = 7;
            // 
            // txtUpperCutoff
            // 
            this.txtUpperCutoff.BackColor = System.Drawing.SystemColors.Window;
            this.txtUpperCutoff.Location = new System.Drawing.Point(161, 123);
            this.txtUpperCutoff.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtUpperCutoff.Name = "txtUpperCutoff";
            this.txtUpperCutoff.Size = new System.Drawing.Size(100, 26);
            this.txtUpperCutoff.TabIndex = 5;
            // 
            // txtLowerCutoff
            // 
            this.txtLowerCutoff.BackColor = System.Drawing.SystemColors.Window;
            this.txtLowerCutoff.Location = new System.Drawing.Point(161, 78);
            this.txtLowerCutoff.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtLowerCutoff.Name = "txtLowerCutoff";
            this.txtLowerCutoff.Size = new System.Drawing.Size(100, 26);
            this.txtLowerCutoff.TabIndex = 3;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(306, 123);
            this.label23.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(112, 20);
            this.label23.TabIndex = 8;
            this.label23.Text = "Upper Censor:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(306, 83);
            this.label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(111, 20);
            this.label20.TabIndex = 6;
            this.label20.Text = "Lower Censor:";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(9, 123);
            this.label21.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(105, 20);
            this.label21.TabIndex = 4;
            this.label21.Text = "Upper Cutoff:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(9, 83);
            this.label22.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(104, 20);
            this.label22.TabIndex = 2;
            this.label22.Text = "Lower Cutoff:";
            // 
            // tabChartOptions
            // 
            this.tabChartOptions.Controls.Add(this.grbFunctions);
            this.tabChartOptions.Controls.Add(this.grbVariables);
            this.tabChartOptions.Location = new System.Drawing.Point(4, 29);
            this.tabChartOptions.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabChartOptions.Name = "tabChartOptions";
            this.tabChartOptions.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabChartOptions.Size = new System.Drawing.Size(625, 800);
            this.tabChartOptions.TabIndex = 1;
            this.tabChartOptions.Text = "Charts";
            this.tabChartOptions.UseVisualStyleBackColor = true;
            // 
            // grbFunctions
            // 
            this.grbFunctions.Controls.Add(this.cbFcnClick);
            this.grbFunctions.Controls.Add(this.cbShowPopFcn);
            this.grbFunctions.Controls.Add(this.cbShowCharts);
            this.grbFunctions.Location = new System.Drawing.Point(9, 137);
            this.grbFunctions.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbFunctions.Name = "grbFunctions";
            this.grbFunctions.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbFunctions.Size = new System.Drawing.Size(592, 144);
            this.grbFunctions.TabIndex = 1;
            this.grbFunctions.TabStop = false;
            this.grbFunctions.Text = "Functions";
            // 
            // cbFcnClick
            // 
            this.cbFcnClick.AutoSize = true;
            this.cbFcnClick.Location = new System.Drawing.Point(20, 68);
            this.cbFcnClick.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbFcnClick.Name = "cbFcnClick";
            this.cbFcnClick.Size = new System.Drawing.Size(238, 24);
            this.cbFcnClick.TabIndex = 15;
            this.cbFcnClick.Text = "Show dialogs on double-click";
            this.cbFcnClick.UseVisualStyleBackColor = true;
            this.cbFcnClick.CheckedChanged += new System.EventHandler(this.cbFcnClick_CheckedChanged);
            // 
            // cbShowPopFcn
            // 
            this.cbShowPopFcn.AutoSize = true;
            this.cbShowPopFcn.Location = new System.Drawing.Point(20, 34);
            this.cbShowPopFcn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbShowPopFcn.Name = "cbShowPopFcn";
            this.cbShowPopFcn.Size = new System.Drawing.Size(177, 24);
            this.cbShowPopFcn.TabIndex = 14;
            this.cbShowPopFcn.Text = "Show pop-up charts";
            this.cbShowPopFcn.UseVisualStyleBackColor = true;
            this.cbShowPopFcn.CheckedChanged += new System.EventHandler(this.cbShowPopFcn_CheckedChanged);
            // 
            // cbShowCharts
            // 
            this.cbShowCharts.AutoSize = true;
            this.cbShowCharts.Location = new System.Drawing.Point(20, 102);
            this.cbShowCharts.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbShowCharts.Name = "cbShowCharts";
            this.cbShowCharts.Size = new System.Drawing.Size(235, 24);
            this.cbShowCharts.TabIndex = 14;
            this.cbShowCharts.Text = "Show charts after simulation";
            this.cbShowCharts.UseVisualStyleBackColor = true;
            this.cbShowCharts.CheckedChanged += new System.EventHandler(this.cbShowCharts_CheckedChanged);
            // 
            // grbVariables
            // 
            this.grbVariables.Controls.Add(this.cbVarClick);
            this.grbVariables.Controls.Add(this.cbShowPopVar);
            this.grbVariables.Location = new System.Drawing.Point(9, 15);
            this.grbVariables.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbVariables.Name = "grbVariables";
            this.grbVariables.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.grbVariables.Size = new System.Drawing.Size(592, 110);
            this.grbVariables.TabIndex = 0;
            this.grbVariables.TabStop = false;
            this.grbVariables.Text = "Variables";
            // 
            // cbVarClick
            // 
            this.cbVarClick.AutoSize = true;
            this.cbVarClick.Location = new System.Drawing.Point(20, 68);
            this.cbVarClick.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbVarClick.Name = "cbVarClick";
            this.cbVarClick.Size = new System.Drawing.Size(238, 24);
            this.cbVarClick.TabIndex = 9;
            this.cbVarClick.Text = "Show dialogs on double-click";
            this.cbVarClick.UseVisualStyleBackColor = true;
            this.cbVarClick.CheckedChanged += new System.EventHandler(this.cbVarClick_CheckedChanged);
            // 
            // cbShowPopVar
            // 
            this.cbShowPopVar.AutoSize = true;
            this.cbShowPopVar.Location = new System.Drawing.Point(20, 34);
            this.cbShowPopVar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cbShowPopVar.Name = "cbShowPopVar";
            this.cbShowPopVar.Size = new System.Drawing.Size(177, 24);
            this.cbShowPopVar.TabIndex = 8;
            this.cbShowPopVar.Text = "Show pop-up charts";
            this.cbShowPopVar.UseVisualStyleBackColor = true;
            this.cbShowPopVar.CheckedChanged += new System.EventHandler(this.cbShowPopVar_CheckedChanged);
            // 
            // tabLimits
            // 
            this.tabLimits.Controls.Add(this.groupBox17);
            this.tabLimits.Controls.Add(this.groupBox16);
            this.tabLimits.Controls.Add(this.groupBox9);
            this.tabLimits.Controls.Add(this.groupBox8);
            this.tabLimits.Location = new System.Drawing.Point(4, 29);
            this.tabLimits.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabLimits.Name = "tabLimits";
            this.tabLimits.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabLimits.Size = new System.Drawing.Size(625, 800);
            this.tabLimits.TabIndex = 2;
            this.tabLimits.Text = "Problem";
            this.tabLimits.UseVisualStyleBackColor = true;
            // 
            // groupBox17
            // 
            this.groupBox17.Controls.Add(this.txtSimEngSims);
            this.groupBox17.Controls.Add(this.label51);
            this.groupBox17.Controls.Add(this.txtSimEngTrials);
            this.groupBox17.Controls.Add(this.txtSimEngCorrs);
            this.groupBox17.Controls.Add(this.txtSimEngFcns);
            this.groupBox17.Controls.Add(this.txtSimEngVars);
            this.groupBox17.Controls.Add(this.label52);
            this.groupBox17.Controls.Add(this.label53);
            this.groupBox17.Controls.Add(this.label54);
            this.groupBox17.Controls.Add(this.label55);
            this.groupBox17.Location = new System.Drawing.Point(20, 392);
            this.groupBox17.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox17.Name = "groupBox17";
            this.groupBox17.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox17.Size = new System.Drawing.Size(561, 108);
            this.groupBox17.TabIndex = 11;
            this.groupBox17.TabStop = false;
            this.groupBox17.Text = "Simulation Engine Size Limits";
            // 
            // txtSimEngSims
            // 
            this.txtSimEngSims.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimEngSims.Enabled = false;
            this.txtSimEngSims.Location = new System.Drawing.Point(448, 57);
            this.txtSimEngSims.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimEngSims.Name = "txtSimEngSims";
            this.txtSimEngSims.ReadOnly = true;
            this.txtSimEngSims.Size = new System.Drawing.Size(100, 26);
            this.txtSimEngSims.TabIndex = 19;
            this.txtSimEngSims.Text = "Unlimited";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(444, 32);
            this.label51.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(91, 20);
            this.label51.TabIndex = 18;
            this.label51.Text = "Simulations";
            // 
            // txtSimEngTrials
            // 
            this.txtSimEngTrials.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimEngTrials.Enabled = false;
            this.txtSimEngTrials.Location = new System.Drawing.Point(339, 57);
            this.txtSimEngTrials.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimEngTrials.Name = "txtSimEngTrials";
            this.txtSimEngTrials.ReadOnly = true;
            this.txtSimEngTrials.Size = new System.Drawing.Size(100, 26);
            this.txtSimEngTrials.TabIndex = 17;
            // 
            // txtSimEngCorrs
            // 
            this.txtSimEngCorrs.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimEngCorrs.Enabled = false;
            this.txtSimEngCorrs.Location = new System.Drawing.Point(230, 57);
            this.txtSimEngCorrs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimEngCorrs.Name = "txtSimEngCorrs";
            this.txtSimEngCorrs.ReadOnly = true;
            this.txtSimEngCorrs.Size = new System.Drawing.Size(100, 26);
            this.txtSimEngCorrs.TabIndex = 16;
            // 
            // txtSimEngFcns
            // 
            this.txtSimEngFcns.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimEngFcns.Enabled = false;
            this.txtSimEngFcns.Location = new System.Drawing.Point(120, 57);
            this.txtSimEngFcns.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimEngFcns.Name = "txtSimEngFcns";
            this.txtSimEngFcns.ReadOnly = true;
            this.txtSimEngFcns.Size = new System.Drawing.Size(100, 26);
            this.txtSimEngFcns.TabIndex = 15;
            // 
            // txtSimEngVars
            // 
            this.txtSimEngVars.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimEngVars.Enabled = false;
            this.txtSimEngVars.Location = new System.Drawing.Point(10, 57);
            this.txtSimEngVars.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimEngVars.Name = "txtSimEngVars";
            this.txtSimEngVars.ReadOnly = true;
            this.txtSimEngVars.Size = new System.Drawing.Size(100, 26);
            this.txtSimEngVars.TabIndex = 14;
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(334, 32);
            this.label52.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(46, 20);
            this.label52.TabIndex = 13;
            this.label52.Text = "Trials";
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(225, 32);
            this.label53.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(94, 20);
            this.label53.TabIndex = 12;
            this.label53.Text = "Correlations";
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(116, 32);
            this.label54.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(79, 20);
            this.label54.TabIndex = 11;
            this.label54.Text = "Functions";
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(6, 32);
            this.label55.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(75, 20);
            this.label55.TabIndex = 10;
            this.label55.Text = "Variables";
            // 
            // groupBox16
            // 
            this.groupBox16.Controls.Add(this.txtSimSims);
            this.groupBox16.Controls.Add(this.label44);
            this.groupBox16.Controls.Add(this.txtSimTrials);
            this.groupBox16.Controls.Add(this.txtSimCorrs);
            this.groupBox16.Controls.Add(this.txtSimFcns);
            this.groupBox16.Controls.Add(this.txtSimVars);
            this.groupBox16.Controls.Add(this.label45);
            this.groupBox16.Controls.Add(this.label48);
            this.groupBox16.Controls.Add(this.label49);
            this.groupBox16.Controls.Add(this.label50);
            this.groupBox16.Location = new System.Drawing.Point(20, 275);
            this.groupBox16.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox16.Name = "groupBox16";
            this.groupBox16.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox16.Size = new System.Drawing.Size(561, 108);
            this.groupBox16.TabIndex = 10;
            this.groupBox16.TabStop = false;
            this.groupBox16.Text = "Current Simulation Problem";
            // 
            // txtSimSims
            // 
            this.txtSimSims.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimSims.Enabled = false;
            this.txtSimSims.Location = new System.Drawing.Point(448, 62);
            this.txtSimSims.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimSims.Name = "txtSimSims";
            this.txtSimSims.ReadOnly = true;
            this.txtSimSims.Size = new System.Drawing.Size(100, 26);
            this.txtSimSims.TabIndex = 11;
            this.txtSimSims.Text = "Unlimited";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(444, 37);
            this.label44.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(91, 20);
            this.label44.TabIndex = 10;
            this.label44.Text = "Simulations";
            // 
            // txtSimTrials
            // 
            this.txtSimTrials.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimTrials.Enabled = false;
            this.txtSimTrials.Location = new System.Drawing.Point(339, 62);
            this.txtSimTrials.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimTrials.Name = "txtSimTrials";
            this.txtSimTrials.ReadOnly = true;
            this.txtSimTrials.Size = new System.Drawing.Size(100, 26);
            this.txtSimTrials.TabIndex = 9;
            // 
            // txtSimCorrs
            // 
            this.txtSimCorrs.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimCorrs.Enabled = false;
            this.txtSimCorrs.Location = new System.Drawing.Point(230, 62);
            this.txtSimCorrs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimCorrs.Name = "txtSimCorrs";
            this.txtSimCorrs.ReadOnly = true;
            this.txtSimCorrs.Size = new System.Drawing.Size(100, 26);
            this.txtSimCorrs.TabIndex = 8;
            // 
            // txtSimFcns
            // 
            this.txtSimFcns.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimFcns.Enabled = false;
            this.txtSimFcns.Location = new System.Drawing.Point(120, 62);
            this.txtSimFcns.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimFcns.Name = "txtSimFcns";
            this.txtSimFcns.ReadOnly = true;
            this.txtSimFcns.Size = new System.Drawing.Size(100, 26);
            this.txtSimFcns.TabIndex = 7;
            // 
            // txtSimVars
            // 
            this.txtSimVars.BackColor = System.Drawing.SystemColors.Window;
            this.txtSimVars.Enabled = false;
            this.txtSimVars.Location = new System.Drawing.Point(10, 62);
            this.txtSimVars.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSimVars.Name = "txtSimVars";
            this.txtSimVars.ReadOnly = true;
            this.txtSimVars.Size = new System.Drawing.Size(100, 26);
            this.txtSimVars.TabIndex = 6;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(334, 37);
            this.label45.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(46, 20);
            this.label45.TabIndex = 5;
            this.label45.Text = "Trials";
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(225, 37);
            this.label48.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(94, 20);
            this.label48.TabIndex = 4;
            this.label48.Text = "Correlations";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(116, 37);
            this.label49.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(79, 20);
            this.label49.TabIndex = 3;
            this.label49.Text = "Functions";
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(6, 37);
            this.label50.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(75, 20);
            this.label50.TabIndex = 2;
            this.label50.Text = "Variables";
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.txtOptEngRecourse);
            this.groupBox9.Controls.Add(this.label12);
            this.groupBox9.Controls.Add(this.txtOptEngInts);
            this.groupBox9.Controls.Add(this.label19);
            this.groupBox9.Controls.Add(this.txtOptEngBounds);
            this.groupBox9.Controls.Add(this.txtOptEngFcns);
            this.groupBox9.Controls.Add(this.txtOptEngVars);
            this.groupBox9.Controls.Add(this.label14);
            this.groupBox9.Controls.Add(this.label16);
            this.groupBox9.Controls.Add(this.label17);
            this.groupBox9.Location = new System.Drawing.Point(20, 142);
            this.groupBox9.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox9.Size = new System.Drawing.Size(561, 108);
            this.groupBox9.TabIndex = 9;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "Selected Solver Engine Size Limits";
            // 
            // txtOptEngRecourse
            // 
            this.txtOptEngRecourse.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptEngRecourse.Enabled = false;
            this.txtOptEngRecourse.Location = new System.Drawing.Point(120, 57);
            this.txtOptEngRecourse.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptEngRecourse.Name = "txtOptEngRecourse";
            this.txtOptEngRecourse.ReadOnly = true;
            this.txtOptEngRecourse.Size = new System.Drawing.Size(100, 26);
            this.txtOptEngRecourse.TabIndex = 21;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(116, 32);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(78, 20);
            this.label12.TabIndex = 20;
            this.label12.Text = "Recourse";
            // 
            // txtOptEngInts
            // 
            this.txtOptEngInts.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptEngInts.Enabled = false;
            this.txtOptEngInts.Location = new System.Drawing.Point(448, 57);
            this.txtOptEngInts.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptEngInts.Name = "txtOptEngInts";
            this.txtOptEngInts.ReadOnly = true;
            this.txtOptEngInts.Size = new System.Drawing.Size(100, 26);
            this.txtOptEngInts.TabIndex = 19;
            this.txtOptEngInts.Text = "Unlimited";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(444, 32);
            this.label19.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(68, 20);
            this.label19.TabIndex = 18;
            this.label19.Text = "Integers";
            // 
            // txtOptEngBounds
            // 
            this.txtOptEngBounds.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptEngBounds.Enabled = false;
            this.txtOptEngBounds.Location = new System.Drawing.Point(339, 57);
            this.txtOptEngBounds.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptEngBounds.Name = "txtOptEngBounds";
            this.txtOptEngBounds.ReadOnly = true;
            this.txtOptEngBounds.Size = new System.Drawing.Size(100, 26);
            this.txtOptEngBounds.TabIndex = 17;
            // 
            // txtOptEngFcns
            // 
            this.txtOptEngFcns.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptEngFcns.Enabled = false;
            this.txtOptEngFcns.Location = new System.Drawing.Point(230, 57);
            this.txtOptEngFcns.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptEngFcns.Name = "txtOptEngFcns";
            this.txtOptEngFcns.ReadOnly = true;
            this.txtOptEngFcns.Size = new System.Drawing.Size(100, 26);
            this.txtOptEngFcns.TabIndex = 15;
            // 
            // txtOptEngVars
            // 
            this.txtOptEngVars.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptEngVars.Enabled = false;
            this.txtOptEngVars.Location = new System.Drawing.Point(10, 57);
            this.txtOptEngVars.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptEngVars.Name = "txtOptEngVars";
            this.txtOptEngVars.ReadOnly = true;
            this.txtOptEngVars.Size = new System.Drawing.Size(100, 26);
            this.txtOptEngVars.TabIndex = 14;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(334, 32);
            this.label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(64, 20);
            this.label14.TabIndex = 13;
            this.label14.Text = "Bounds";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(225, 32);
            this.label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(90, 20);
            this.label16.TabIndex = 11;
            this.label16.Text = "Constraints";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 32);
            this.label17.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(75, 20);
            this.label17.TabIndex = 10;
            this.label17.Text = "Variables";
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.txtOptRecourse);
            this.groupBox8.Controls.Add(this.label15);
            this.groupBox8.Controls.Add(this.txtOptInts);
            this.groupBox8.Controls.Add(this.label18);
            this.groupBox8.Controls.Add(this.txtOptBounds);
            this.groupBox8.Controls.Add(this.txtOptFcns);
            this.groupBox8.Controls.Add(this.txtOptVars);
            this.groupBox8.Controls.Add(this.label13);
            this.groupBox8.Controls.Add(this.label11);
            this.groupBox8.Controls.Add(this.label10);
            this.groupBox8.Location = new System.Drawing.Point(20, 25);
            this.groupBox8.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox8.Size = new System.Drawing.Size(561, 108);
            this.groupBox8.TabIndex = 8;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Current Optimization Problem";
            // 
            // txtOptRecourse
            // 
            this.txtOptRecourse.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptRecourse.Enabled = false;
            this.txtOptRecourse.Location = new System.Drawing.Point(120, 62);
            this.txtOptRecourse.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptRecourse.Name = "txtOptRecourse";
            this.txtOptRecourse.ReadOnly = true;
            this.txtOptRecourse.Size = new System.Drawing.Size(100, 26);
            this.txtOptRecourse.TabIndex = 13;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(116, 37);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(78, 20);
            this.label15.TabIndex = 12;
            this.label15.Text = "Recourse";
            // 
            // txtOptInts
            // 
            this.txtOptInts.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptInts.Enabled = false;
            this.txtOptInts.Location = new System.Drawing.Point(448, 62);
            this.txtOptInts.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptInts.Name = "txtOptInts";
            this.txtOptInts.ReadOnly = true;
            this.txtOptInts.Size = new System.Drawing.Size(100, 26);
            this.txtOptInts.TabIndex = 11;
            this.txtOptInts.Text = "Unlimited";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(444, 37);
            this.label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(68, 20);
            this.label18.TabIndex = 10;
            this.label18.Text = "Integers";
            // 
            // txtOptBounds
            // 
            this.txtOptBounds.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptBounds.Enabled = false;
            this.txtOptBounds.Location = new System.Drawing.Point(339, 62);
            this.txtOptBounds.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptBounds.Name = "txtOptBounds";
            this.txtOptBounds.ReadOnly = true;
            this.txtOptBounds.Size = new System.Drawing.Size(100, 26);
            this.txtOptBounds.TabIndex = 9;
            // 
            // txtOptFcns
            // 
            this.txtOptFcns.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptFcns.Enabled = false;
            this.txtOptFcns.Location = new System.Drawing.Point(230, 62);
            this.txtOptFcns.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptFcns.Name = "txtOptFcns";
            this.txtOptFcns.ReadOnly = true;
            this.txtOptFcns.Size = new System.Drawing.Size(100, 26);
            this.txtOptFcns.TabIndex = 7;
            // 
            // txtOptVars
            // 
            this.txtOptVars.BackColor = System.Drawing.SystemColors.Window;
            this.txtOptVars.Enabled = false;
            this.txtOptVars.Location = new System.Drawing.Point(10, 62);
            this.txtOptVars.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtOptVars.Name = "txtOptVars";
            this.txtOptVars.ReadOnly = true;
            this.txtOptVars.Size = new System.Drawing.Size(100, 26);
            this.txtOptVars.TabIndex = 6;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(334, 37);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(64, 20);
            this.label13.TabIndex = 5;
            this.label13.Text = "Bounds";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(225, 37);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(90, 20);
            this.label11.TabIndex = 3;
            this.label11.Text = "Constraints";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 37);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(75, 20);
            this.label10.TabIndex = 2;
            this.label10.Text = "Variables";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(340, 861);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(144, 43);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(123, 861);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(144, 43);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // ModelParams
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(659, 930);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tabCtrl);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelParams";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ModelParams";
            this.Load += new System.EventHandler(this.ModelParams_Load);
            this.tabCtrl.ResumeLayout(false);
            this.tabPageRSE.ResumeLayout(false);
            this.grbConvergence.ResumeLayout(false);
            this.grbConvergence.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.gbRandNumGen.ResumeLayout(false);
            this.gbRandNumGen.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudTrialShow)).EndInit();
            this.gbRandomStreams.ResumeLayout(false);
            this.gbRandomStreams.PerformLayout();
            this.gbSamplingMethod.ResumeLayout(false);
            this.gbSamplingMethod.PerformLayout();
            this.gpbSimulations.ResumeLayout(false);
            this.gpbSimulations.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRandomSeed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSims)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTrials)).EndInit();
            this.tabPageOpt.ResumeLayout(false);
            this.groupBox13.ResumeLayout(false);
            this.groupBox13.PerformLayout();
            this.groupBox12.ResumeLayout(false);
            this.groupBox12.PerformLayout();
            this.groupBox11.ResumeLayout(false);
            this.groupBox11.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOpts)).EndInit();
            this.tabGeneral.ResumeLayout(false);
            this.tabCtlServers.ResumeLayout(false);
            this.tbSolveOnServer.ResumeLayout(false);
            this.tbSolveOnCluster.ResumeLayout(false);
            this.grpCluster.ResumeLayout(false);
            this.grpCluster.PerformLayout();
            this.groupBox15.ResumeLayout(false);
            this.groupBox15.PerformLayout();
            this.tabTree.ResumeLayout(false);
            this.groupBox20.ResumeLayout(false);
            this.groupBox20.PerformLayout();
            this.groupBox19.ResumeLayout(false);
            this.groupBox19.PerformLayout();
            this.groupBox18.ResumeLayout(false);
            this.groupBox18.PerformLayout();
            this.tabDefaults.ResumeLayout(false);
            this.groupBox14.ResumeLayout(false);
            this.groupBox14.PerformLayout();
            this.groupBox10.ResumeLayout(false);
            this.groupBox10.PerformLayout();
            this.tabChartOptions.ResumeLayout(false);
            this.grbFunctions.ResumeLayout(false);
            this.grbFunctions.PerformLayout();
            this.grbVariables.ResumeLayout(false);
            this.grbVariables.PerformLayout();
            this.tabLimits.ResumeLayout(false);
            this.groupBox17.ResumeLayout(false);
            this.groupBox17.PerformLayout();
            this.groupBox16.ResumeLayout(false);
            this.groupBox16.PerformLayout();
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.ResumeLayout(false);

    }
    #endregion
  }
}
