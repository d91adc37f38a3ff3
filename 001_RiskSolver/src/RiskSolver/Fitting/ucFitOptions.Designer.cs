using System;
using System.Windows.Forms;
using Teldazo.Controls;
using Teldazo.UI;

using RiskSolver.Validation;
using RiskSolver.Globals;
using RiskSolver.RSE;

namespace RiskSolver.Fitting
{
    partial class ucFitOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucFitOptions));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.refEditData = new Teldazo.UI.ucRefEditEx();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rbDiscr = new System.Windows.Forms.RadioButton();
            this.rbCont = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbSampleTest = new System.Windows.Forms.CheckBox();
            this.cbApplyShift = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbAICBIC = new System.Windows.Forms.RadioButton();
            this.rbAICc = new System.Windows.Forms.RadioButton();
            this.rbML = new System.Windows.Forms.RadioButton();
            this.rbAD = new System.Windows.Forms.RadioButton();
            this.rbBIC = new System.Windows.Forms.RadioButton();
            this.rbBICc = new System.Windows.Forms.RadioButton();
            this.rbKS = new System.Windows.Forms.RadioButton();
            this.rbChiSquare = new System.Windows.Forms.RadioButton();
            this.reqSigLevel = new RiskSolver.Validation.RequiredFieldValidator();
            this.rangeSigLevel = new RiskSolver.Validation.RangeValidator();
            this.custRange = new RiskSolver.Validation.CustomValidator();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reqSigLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rangeSigLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.custRange)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.refEditData);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.rbDiscr);
            this.groupBox1.Controls.Add(this.rbCont);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(347, 117);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sample data";
            // 
            // refEditData
            // 
            this.refEditData.ActiveWorksheet = null;
            this.refEditData.Address = "";
            this.refEditData.DefaultText = "";
            this.refEditData.EditingControlDataGridView = null;
            this.refEditData.EditingControlFormattedValue = "";
            this.refEditData.EditingControlRowIndex = 0;
            this.refEditData.EditingControlValueChanged = false;
            this.refEditData.Location = new System.Drawing.Point(97, 25);
            this.refEditData.MaximumSize = new System.Drawing.Size(32000, 34);
            this.refEditData.MinimumSize = new System.Drawing.Size(30, 34);
            this.refEditData.ModalState = Teldazo.UI.RECModalState.None;
            this.refEditData.Modified = false;
            this.refEditData.Name = "refEditData";
            this.refEditData.RefStyle = Teldazo.UI.RefStyle.Normal;
            this.refEditData.Size = new System.Drawing.Size(244, 34);
            this.refEditData.TabIndex = 1;
            this.refEditData.AddressChanged += new System.EventHandler(this.refEditData_AddressChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Type";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(7, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Location";
            // 
            // rbDiscr
            // 
            this.rbDiscr.Location = new System.Drawing.Point(220, 75);
            this.rbDiscr.Name = "rbDiscr";
            this.rbDiscr.Size = new System.Drawing.Size(100, 24);
            this.rbDiscr.TabIndex = 4;
            this.rbDiscr.Text = "&Discrete";
            this.rbDiscr.UseVisualStyleBackColor = true;
            this.rbDiscr.CheckedChanged += new System.EventHandler(this.rbDiscr_CheckedChanged);
            // 
            // rbCont
            // 
            this.rbCont.Location = new System.Drawing.Point(70, 75);
            this.rbCont.Name = "rbCont";
            this.rbCont.Size = new System.Drawing.Size(122, 24);
            this.rbCont.TabIndex = 3;
            this.rbCont.Text = "&Continuous";
            this.rbCont.UseVisualStyleBackColor = true;
            this.rbCont.CheckedChanged += new System.EventHandler(this.rbCont_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbSampleTest);
            this.groupBox2.Controls.Add(this.cbApplyShift);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Location = new System.Drawing.Point(3, 126);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(347, 332);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Fitting";
            // 
            // cbSampleTest
            // 
            this.cbSampleTest.Checked = true;
            this.cbSampleTest.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSampleTest.Location = new System.Drawing.Point(11, 65);
            this.cbSampleTest.Name = "cbSampleTest";
            this.cbSampleTest.Size = new System.Drawing.Size(285, 24);
            this.cbSampleTest.TabIndex = 4;
            this.cbSampleTest.Text = "Run Sample Independence Test";
            this.cbSampleTest.UseVisualStyleBackColor = true;
            // 
            // cbApplyShift
            // 
            this.cbApplyShift.Location = new System.Drawing.Point(11, 35);
            this.cbApplyShift.Name = "cbApplyShift";
            this.cbApplyShift.Size = new System.Drawing.Size(230, 24);
            this.cbApplyShift.TabIndex = 3;
            this.cbApplyShift.Text = "&Allow Shifted Distributions";
            this.cbApplyShift.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbAICBIC);
            this.groupBox3.Controls.Add(this.rbAICc);
            this.groupBox3.Controls.Add(this.rbML);
            this.groupBox3.Controls.Add(this.rbAD);
            this.groupBox3.Controls.Add(this.rbKS);
            this.groupBox3.Controls.Add(this.rbChiSquare);
            this.groupBox3.Controls.Add(this.rbBIC);
            this.groupBox3.Controls.Add(this.rbBICc);
            this.groupBox3.Location = new System.Drawing.Point(11, 111);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(302, 190);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Goodness of Fit Test";
            // 
            // rbAICBIC
            // 
            this.rbAICBIC.Checked = true;
            this.rbAICBIC.Location = new System.Drawing.Point(20, 34);
            this.rbAICBIC.Name = "rbAICBIC";
            this.rbAICBIC.Size = new System.Drawing.Size(158, 24);
            this.rbAICBIC.TabIndex = 3;
            this.rbAICBIC.TabStop = true;
            this.rbAICBIC.Text = "AIC/BIC statistics";
            this.rbAICBIC.UseVisualStyleBackColor = true;
            // 
            // rbAICc
            // 
            this.rbAICc.Checked = false;
            this.rbAICc.Location = new System.Drawing.Point(20, 34);
            this.rbAICc.Name = "rbAICc";
            this.rbAICc.Size = new System.Drawing.Size(158, 24);
            this.rbAICc.TabIndex = 3;
            this.rbAICc.TabStop = true;
            this.rbAICc.Text = "AICc statistics";
            this.rbAICc.UseVisualStyleBackColor = true;
            // 
            // rbAD
            // 
            this.rbAD.Location = new System.Drawing.Point(20, 155);
            this.rbAD.Name = "rbAD";
            this.rbAD.Size = new System.Drawing.Size(234, 24);
            this.rbAD.TabIndex = 2;
            this.rbAD.Text = "Anderson-&Darling statistics";
            this.rbAD.UseVisualStyleBackColor = true;
            // 
            // rbBIC
            // 
            this.rbBIC.Location = new System.Drawing.Point(20, 155);
            this.rbBIC.Name = "rbBIC";
            this.rbBIC.Size = new System.Drawing.Size(234, 24);
            this.rbBIC.TabIndex = 2;
            this.rbBIC.Text = "BIC statistics";
            this.rbBIC.UseVisualStyleBackColor = true;
            // 
            // rbBICc
            // 
            this.rbBICc.Location = new System.Drawing.Point(20, 155);
            this.rbBICc.Name = "rbBICc";
            this.rbBICc.Size = new System.Drawing.Size(234, 24);
            this.rbBICc.TabIndex = 2;
            this.rbBICc.Text = "BICc statistics";
            this.rbBICc.UseVisualStyleBackColor = true;
            // 
            // rbKS
            // 
            this.rbKS.Location = new System.Drawing.Point(20, 115);
            this.rbKS.Name = "rbKS";
            this.rbKS.Size = new System.Drawing.Size(255, 24);
            this.rbKS.TabIndex = 1;
            this.rbKS.Text = "&Kolmogorov-Smirnov statistics";
            this.rbKS.UseVisualStyleBackColor = true;
            // 
            // rbChiSquare
            // 
            this.rbChiSquare.Location = new System.Drawing.Point(20, 74);
            this.rbChiSquare.Name = "rbChiSquare";
            this.rbChiSquare.Size = new System.Drawing.Size(180, 24);
            this.rbChiSquare.TabIndex = 0;
            this.rbChiSquare.Text = "Chi-&Square statistics";
            this.rbChiSquare.UseVisualStyleBackColor = true;
            // 
            // reqSigLevel
            // 
            this.reqSigLevel.ErrorMessage = "Enter the desired significance level (0.0 - 1.0)";
            this.reqSigLevel.Icon = ((System.Drawing.Icon)(resources.GetObject("reqSigLevel.Icon")));
            // 
            // rangeSigLevel
            // 
            this.rangeSigLevel.ErrorMessage = "Valid range is 0.0 - 1.0";
            this.rangeSigLevel.Icon = ((System.Drawing.Icon)(resources.GetObject("rangeSigLevel.Icon")));
            this.rangeSigLevel.MaximumValue = "1.0";
            this.rangeSigLevel.MinimumValue = "0.0";
            this.rangeSigLevel.Type = RiskSolver.Validation.ValidationDataType.Double;
            // 
            // custRange
            // 
            this.custRange.ControlToValidate = this.refEditData;
            this.custRange.ErrorMessage = "Enter a valid range";
            this.custRange.Icon = ((System.Drawing.Icon)(resources.GetObject("custRange.Icon")));
            this.custRange.Validating += new RiskSolver.Validation.CustomValidator.ValidatingEventHandler(this.custRange_Validating);
            // 
            // ucFitOptions
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ucFitOptions";
            this.Size = new System.Drawing.Size(401, 479);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.reqSigLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rangeSigLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.custRange)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private GroupBox groupBox1;
        // Public: the fitting dialog sets its ModalState and focuses it.
        public Teldazo.UI.ucRefEditEx refEditData;
        private RadioButton rbDiscr;
        private RadioButton rbCont;
        private GroupBox groupBox2;
        private RequiredFieldValidator reqSigLevel;
        private RangeValidator rangeSigLevel;
        private CustomValidator custRange;
        private Label label1;
        private Label label3;
        private GroupBox groupBox3;
        private RadioButton rbChiSquare;
        private RadioButton rbKS;
        private RadioButton rbAD;
        private RadioButton rbBIC;
        private RadioButton rbBICc;
        private CheckBox cbApplyShift;
        private CheckBox cbSampleTest;
        private RadioButton rbAICBIC;
        private RadioButton rbAICc;
        private RadioButton rbML;
    }
}
