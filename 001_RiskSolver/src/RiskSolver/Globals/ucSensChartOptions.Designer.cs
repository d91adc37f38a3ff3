namespace RiskSolver.Globals
{
  partial class ucSensChartOptions
  {
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.txtLower1 = new System.Windows.Forms.TextBox();
      this.chkParam1 = new System.Windows.Forms.CheckBox();
      this.txtUpper1 = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.txtUpper2 = new System.Windows.Forms.TextBox();
      this.chkParam2 = new System.Windows.Forms.CheckBox();
      this.txtLower2 = new System.Windows.Forms.TextBox();
      this.txtUpper3 = new System.Windows.Forms.TextBox();
      this.chkParam3 = new System.Windows.Forms.CheckBox();
      this.txtLower3 = new System.Windows.Forms.TextBox();
      this.txtUpper4 = new System.Windows.Forms.TextBox();
      this.chkParam4 = new System.Windows.Forms.CheckBox();
      this.txtLower4 = new System.Windows.Forms.TextBox();
      this.txtUpper5 = new System.Windows.Forms.TextBox();
      this.chkParam5 = new System.Windows.Forms.CheckBox();
      this.txtLower5 = new System.Windows.Forms.TextBox();
      this.txtUpper6 = new System.Windows.Forms.TextBox();
      this.chkParam6 = new System.Windows.Forms.CheckBox();
      this.txtLower6 = new System.Windows.Forms.TextBox();
      this.txtUpper7 = new System.Windows.Forms.TextBox();
      this.chkParam7 = new System.Windows.Forms.CheckBox();
      this.txtLower7 = new System.Windows.Forms.TextBox();
      this.txtUpper8 = new System.Windows.Forms.TextBox();
      this.chkParam8 = new System.Windows.Forms.CheckBox();
      this.txtLower8 = new System.Windows.Forms.TextBox();
      this.txtUpper9 = new System.Windows.Forms.TextBox();
      this.chkParam9 = new System.Windows.Forms.CheckBox();
      this.txtLower9 = new System.Windows.Forms.TextBox();
      this.txtUpper10 = new System.Windows.Forms.TextBox();
      this.chkParam10 = new System.Windows.Forms.CheckBox();
      this.txtLower10 = new System.Windows.Forms.TextBox();
      this.txtUpper11 = new System.Windows.Forms.TextBox();
      this.chkParam11 = new System.Windows.Forms.CheckBox();
      this.txtLower11 = new System.Windows.Forms.TextBox();
      this.txtUpper12 = new System.Windows.Forms.TextBox();
      this.chkParam12 = new System.Windows.Forms.CheckBox();
      this.txtLower12 = new System.Windows.Forms.TextBox();
      this.txtPercentage = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.cmbSenType = new System.Windows.Forms.ComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label6 = new System.Windows.Forms.Label();
      this.rbParams = new System.Windows.Forms.RadioButton();
      this.rbCandidate = new System.Windows.Forms.RadioButton();
      this.rbBoth = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // txtLower1
      // 
      this.txtLower1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower1.Location = new System.Drawing.Point(52, 89);
      this.txtLower1.Name = "txtLower1";
      this.txtLower1.Size = new System.Drawing.Size(60, 20);
      this.txtLower1.TabIndex = 4;
      // 
      // chkParam1
      // 
      this.chkParam1.Checked = true;
      this.chkParam1.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam1.Location = new System.Drawing.Point(17, 86);
      this.chkParam1.Name = "chkParam1";
      this.chkParam1.Size = new System.Drawing.Size(20, 23);
      this.chkParam1.TabIndex = 3;
      // 
      // txtUpper1
      // 
      this.txtUpper1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper1.Location = new System.Drawing.Point(130, 89);
      this.txtUpper1.Name = "txtUpper1";
      this.txtUpper1.Size = new System.Drawing.Size(60, 20);
      this.txtUpper1.TabIndex = 5;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 70);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(38, 13);
      this.label1.TabIndex = 9;
      this.label1.Text = "Define";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(57, 70);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(36, 13);
      this.label2.TabIndex = 10;
      this.label2.Text = "Lower";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(124, 70);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(36, 13);
      this.label3.TabIndex = 11;
      this.label3.Text = "Upper";
      // 
      // txtUpper2
      // 
      this.txtUpper2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper2.Location = new System.Drawing.Point(130, 113);
      this.txtUpper2.Name = "txtUpper2";
      this.txtUpper2.Size = new System.Drawing.Size(60, 20);
      this.txtUpper2.TabIndex = 8;
      // 
      // chkParam2
      // 
      this.chkParam2.Checked = true;
      this.chkParam2.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam2.Location = new System.Drawing.Point(17, 110);
      this.chkParam2.Name = "chkParam2";
      this.chkParam2.Size = new System.Drawing.Size(20, 23);
      this.chkParam2.TabIndex = 6;
      // 
      // txtLower2
      // 
      this.txtLower2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower2.Location = new System.Drawing.Point(52, 112);
      this.txtLower2.Name = "txtLower2";
      this.txtLower2.Size = new System.Drawing.Size(60, 20);
      this.txtLower2.TabIndex = 7;
      // 
      // txtUpper3
      // 
      this.txtUpper3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper3.Location = new System.Drawing.Point(130, 137);
      this.txtUpper3.Name = "txtUpper3";
      this.txtUpper3.Size = new System.Drawing.Size(60, 20);
      this.txtUpper3.TabIndex = 11;
      // 
      // chkParam3
      // 
      this.chkParam3.Checked = true;
      this.chkParam3.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam3.Location = new System.Drawing.Point(17, 135);
      this.chkParam3.Name = "chkParam3";
      this.chkParam3.Size = new System.Drawing.Size(20, 23);
      this.chkParam3.TabIndex = 9;
      // 
      // txtLower3
      // 
      this.txtLower3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower3.Location = new System.Drawing.Point(52, 136);
      this.txtLower3.Name = "txtLower3";
      this.txtLower3.Size = new System.Drawing.Size(60, 20);
      this.txtLower3.TabIndex = 10;
      // 
      // txtUpper4
      // 
      this.txtUpper4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper4.Location = new System.Drawing.Point(130, 161);
      this.txtUpper4.Name = "txtUpper4";
      this.txtUpper4.Size = new System.Drawing.Size(60, 20);
      this.txtUpper4.TabIndex = 14;
      // 
      // chkParam4
      // 
      this.chkParam4.Checked = true;
      this.chkParam4.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam4.Location = new System.Drawing.Point(17, 159);
      this.chkParam4.Name = "chkParam4";
      this.chkParam4.Size = new System.Drawing.Size(20, 23);
      this.chkParam4.TabIndex = 12;
      // 
      // txtLower4
      // 
      this.txtLower4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower4.Location = new System.Drawing.Point(52, 161);
      this.txtLower4.Name = "txtLower4";
      this.txtLower4.Size = new System.Drawing.Size(60, 20);
      this.txtLower4.TabIndex = 13;
      // 
      // txtUpper5
      // 
      this.txtUpper5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper5.Location = new System.Drawing.Point(130, 185);
      this.txtUpper5.Name = "txtUpper5";
      this.txtUpper5.Size = new System.Drawing.Size(60, 20);
      this.txtUpper5.TabIndex = 17;
      // 
      // chkParam5
      // 
      this.chkParam5.Checked = true;
      this.chkParam5.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam5.Location = new System.Drawing.Point(17, 183);
      this.chkParam5.Name = "chkParam5";
      this.chkParam5.Size = new System.Drawing.Size(20, 23);
      this.chkParam5.TabIndex = 15;
      // 
      // txtLower5
      // 
      this.txtLower5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower5.Location = new System.Drawing.Point(52, 185);
      this.txtLower5.Name = "txtLower5";
      this.txtLower5.Size = new System.Drawing.Size(60, 20);
      this.txtLower5.TabIndex = 16;
      // 
      // txtUpper6
      // 
      this.txtUpper6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper6.Location = new System.Drawing.Point(130, 209);
      this.txtUpper6.Name = "txtUpper6";
      this.txtUpper6.Size = new System.Drawing.Size(60, 20);
      this.txtUpper6.TabIndex = 21;
      // 
      // chkParam6
      // 
      this.chkParam6.Checked = true;
      this.chkParam6.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam6.Location = new System.Drawing.Point(17, 208);
      this.chkParam6.Name = "chkParam6";
      this.chkParam6.Size = new System.Drawing.Size(20, 23);
      this.chkParam6.TabIndex = 18;
      // 
      // txtLower6
      // 
      this.txtLower6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower6.Location = new System.Drawing.Point(52, 209);
      this.txtLower6.Name = "txtLower6";
      this.txtLower6.Size = new System.Drawing.Size(60, 20);
      this.txtLower6.TabIndex = 19;
      // 
      // txtUpper7
      // 
      this.txtUpper7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper7.Location = new System.Drawing.Point(130, 233);
      this.txtUpper7.Name = "txtUpper7";
      this.txtUpper7.Size = new System.Drawing.Size(60, 20);
      this.txtUpper7.TabIndex = 23;
      // 
      // chkParam7
      // 
      this.chkParam7.Checked = true;
      this.chkParam7.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam7.Location = new System.Drawing.Point(17, 231);
      this.chkParam7.Name = "chkParam7";
      this.chkParam7.Size = new System.Drawing.Size(20, 23);
      this.chkParam7.TabIndex = 21;
      // 
      // txtLower7
      // 
      this.txtLower7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower7.Location = new System.Drawing.Point(52, 233);
      this.txtLower7.Name = "txtLower7";
      this.txtLower7.Size = new System.Drawing.Size(60, 20);
      this.txtLower7.TabIndex = 22;
      // 
      // txtUpper8
      // 
      this.txtUpper8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper8.Location = new System.Drawing.Point(130, 257);
      this.txtUpper8.Name = "txtUpper8";
      this.txtUpper8.Size = new System.Drawing.Size(60, 20);
      this.txtUpper8.TabIndex = 26;
      // 
      // chkParam8
      // 
      this.chkParam8.Checked = true;
      this.chkParam8.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam8.Location = new System.Drawing.Point(17, 255);
      this.chkParam8.Name = "chkParam8";
      this.chkParam8.Size = new System.Drawing.Size(20, 23);
      this.chkParam8.TabIndex = 24;
      // 
      // txtLower8
      // 
      this.txtLower8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower8.Location = new System.Drawing.Point(52, 257);
      this.txtLower8.Name = "txtLower8";
      this.txtLower8.Size = new System.Drawing.Size(60, 20);
      this.txtLower8.TabIndex = 25;
      // 
      // txtUpper9
      // 
      this.txtUpper9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper9.Location = new System.Drawing.Point(130, 281);
      this.txtUpper9.Name = "txtUpper9";
      this.txtUpper9.Size = new System.Drawing.Size(60, 20);
      this.txtUpper9.TabIndex = 29;
      // 
      // chkParam9
      // 
      this.chkParam9.Checked = true;
      this.chkParam9.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam9.Location = new System.Drawing.Point(17, 279);
      this.chkParam9.Name = "chkParam9";
      this.chkParam9.Size = new System.Drawing.Size(20, 23);
      this.chkParam9.TabIndex = 27;
      // 
      // txtLower9
      // 
      this.txtLower9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower9.Location = new System.Drawing.Point(52, 281);
      this.txtLower9.Name = "txtLower9";
      this.txtLower9.Size = new System.Drawing.Size(60, 20);
      this.txtLower9.TabIndex = 28;
      // 
      // txtUpper10
      // 
      this.txtUpper10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper10.Location = new System.Drawing.Point(130, 305);
      this.txtUpper10.Name = "txtUpper10";
      this.txtUpper10.Size = new System.Drawing.Size(60, 20);
      this.txtUpper10.TabIndex = 32;
      // 
      // chkParam10
      // 
      this.chkParam10.Checked = true;
      this.chkParam10.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam10.Location = new System.Drawing.Point(17, 303);
      this.chkParam10.Name = "chkParam10";
      this.chkParam10.Size = new System.Drawing.Size(20, 23);
      this.chkParam10.TabIndex = 30;
      // 
      // txtLower10
      // 
      this.txtLower10.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower10.Location = new System.Drawing.Point(52, 305);
      this.txtLower10.Name = "txtLower10";
      this.txtLower10.Size = new System.Drawing.Size(60, 20);
      this.txtLower10.TabIndex = 31;
      // 
      // txtUpper11
      // 
      this.txtUpper11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper11.Location = new System.Drawing.Point(130, 329);
      this.txtUpper11.Name = "txtUpper11";
      this.txtUpper11.Size = new System.Drawing.Size(60, 20);
      this.txtUpper11.TabIndex = 35;
      // 
      // chkParam11
      // 
      this.chkParam11.Checked = true;
      this.chkParam11.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam11.Location = new System.Drawing.Point(17, 327);
      this.chkParam11.Name = "chkParam11";
      this.chkParam11.Size = new System.Drawing.Size(20, 23);
      this.chkParam11.TabIndex = 33;
      // 
      // txtLower11
      // 
      this.txtLower11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower11.Location = new System.Drawing.Point(52, 329);
      this.txtLower11.Name = "txtLower11";
      this.txtLower11.Size = new System.Drawing.Size(60, 20);
      this.txtLower11.TabIndex = 34;
      // 
      // txtUpper12
      // 
      this.txtUpper12.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtUpper12.Location = new System.Drawing.Point(130, 353);
      this.txtUpper12.Name = "txtUpper12";
      this.txtUpper12.Size = new System.Drawing.Size(60, 20);
      this.txtUpper12.TabIndex = 8;
      // 
      // chkParam12
      // 
      this.chkParam12.Checked = true;
      this.chkParam12.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkParam12.Location = new System.Drawing.Point(17, 351);
      this.chkParam12.Name = "chkParam12";
      this.chkParam12.Size = new System.Drawing.Size(20, 23);
      this.chkParam12.TabIndex = 36;
      // 
      // txtLower12
      // 
      this.txtLower12.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtLower12.Location = new System.Drawing.Point(52, 353);
      this.txtLower12.Name = "txtLower12";
      this.txtLower12.Size = new System.Drawing.Size(60, 20);
      this.txtLower12.TabIndex = 3;
      // 
      // txtPercentage
      // 
      this.txtPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.txtPercentage.Location = new System.Drawing.Point(129, 397);
      this.txtPercentage.Name = "txtPercentage";
      this.txtPercentage.Size = new System.Drawing.Size(52, 20);
      this.txtPercentage.TabIndex = 37;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(14, 400);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(109, 13);
      this.label4.TabIndex = 38;
      this.label4.Text = "Candidate % Change:";
      // 
      // cmbSenType
      // 
      this.cmbSenType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbSenType.FormattingEnabled = true;
      this.cmbSenType.Location = new System.Drawing.Point(105, 426);
      this.cmbSenType.Name = "cmbSenType";
      this.cmbSenType.Size = new System.Drawing.Size(80, 21);
      this.cmbSenType.TabIndex = 39;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(14, 429);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(85, 13);
      this.label5.TabIndex = 40;
      this.label5.Text = "Parameter Type:";
      // 
      // panel1
      // 
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panel1.Location = new System.Drawing.Point(17, 383);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(170, 2);
      this.panel1.TabIndex = 41;
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(183, 400);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(15, 13);
      this.label6.TabIndex = 42;
      this.label6.Text = "%";
      // 
      // rbParams
      // 
      this.rbParams.AutoSize = true;
      this.rbParams.Location = new System.Drawing.Point(17, 7);
      this.rbParams.Name = "rbParams";
      this.rbParams.Size = new System.Drawing.Size(145, 17);
      this.rbParams.TabIndex = 43;
      this.rbParams.Text = "Show Current Parameters";
      this.rbParams.UseVisualStyleBackColor = true;
      // 
      // rbCandidate
      // 
      this.rbCandidate.AutoSize = true;
      this.rbCandidate.Location = new System.Drawing.Point(17, 27);
      this.rbCandidate.Name = "rbCandidate";
      this.rbCandidate.Size = new System.Drawing.Size(128, 17);
      this.rbCandidate.TabIndex = 44;
      this.rbCandidate.Text = "Show Candidate Cells";
      this.rbCandidate.UseVisualStyleBackColor = true;
      // 
      // rbBoth
      // 
      this.rbBoth.AutoSize = true;
      this.rbBoth.Checked = true;
      this.rbBoth.Location = new System.Drawing.Point(17, 47);
      this.rbBoth.Name = "rbBoth";
      this.rbBoth.Size = new System.Drawing.Size(77, 17);
      this.rbBoth.TabIndex = 45;
      this.rbBoth.TabStop = true;
      this.rbBoth.Text = "Show Both";
      this.rbBoth.UseVisualStyleBackColor = true;
      // 
      // ucSensChartOptions
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScroll = true;
      this.Controls.Add(this.rbBoth);
      this.Controls.Add(this.rbCandidate);
      this.Controls.Add(this.rbParams);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.cmbSenType);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.txtPercentage);
      this.Controls.Add(this.txtUpper12);
      this.Controls.Add(this.chkParam12);
      this.Controls.Add(this.txtLower12);
      this.Controls.Add(this.txtUpper11);
      this.Controls.Add(this.chkParam11);
      this.Controls.Add(this.txtLower11);
      this.Controls.Add(this.txtUpper10);
      this.Controls.Add(this.chkParam10);
      this.Controls.Add(this.txtLower10);
      this.Controls.Add(this.txtUpper9);
      this.Controls.Add(this.chkParam9);
      this.Controls.Add(this.txtLower9);
      this.Controls.Add(this.txtUpper8);
      this.Controls.Add(this.chkParam8);
      this.Controls.Add(this.txtLower8);
      this.Controls.Add(this.txtUpper7);
      this.Controls.Add(this.chkParam7);
      this.Controls.Add(this.txtLower7);
      this.Controls.Add(this.txtUpper6);
      this.Controls.Add(this.chkParam6);
      this.Controls.Add(this.txtLower6);
      this.Controls.Add(this.txtUpper5);
      this.Controls.Add(this.chkParam5);
      this.Controls.Add(this.txtLower5);
      this.Controls.Add(this.txtUpper4);
      this.Controls.Add(this.chkParam4);
      this.Controls.Add(this.txtLower4);
      this.Controls.Add(this.txtUpper3);
      this.Controls.Add(this.chkParam3);
      this.Controls.Add(this.txtLower3);
      this.Controls.Add(this.txtUpper2);
      this.Controls.Add(this.chkParam2);
      this.Controls.Add(this.txtLower2);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.txtUpper1);
      this.Controls.Add(this.chkParam1);
      this.Controls.Add(this.txtLower1);
      this.Name = "ucSensChartOptions";
      this.Size = new System.Drawing.Size(213, 457);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    public System.Windows.Forms.TextBox txtLower1;
    public System.Windows.Forms.CheckBox chkParam1;
    public System.Windows.Forms.TextBox txtUpper1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    public System.Windows.Forms.TextBox txtUpper2;
    public System.Windows.Forms.CheckBox chkParam2;
    public System.Windows.Forms.TextBox txtLower2;
    public System.Windows.Forms.TextBox txtUpper3;
    public System.Windows.Forms.CheckBox chkParam3;
    public System.Windows.Forms.TextBox txtLower3;
    public System.Windows.Forms.TextBox txtUpper4;
    public System.Windows.Forms.CheckBox chkParam4;
    public System.Windows.Forms.TextBox txtLower4;
    public System.Windows.Forms.TextBox txtUpper5;
    public System.Windows.Forms.CheckBox chkParam5;
    public System.Windows.Forms.TextBox txtLower5;
    public System.Windows.Forms.TextBox txtUpper6;
    public System.Windows.Forms.CheckBox chkParam6;
    public System.Windows.Forms.TextBox txtLower6;
    public System.Windows.Forms.TextBox txtUpper7;
    public System.Windows.Forms.CheckBox chkParam7;
    public System.Windows.Forms.TextBox txtLower7;
    public System.Windows.Forms.TextBox txtUpper8;
    public System.Windows.Forms.CheckBox chkParam8;
    public System.Windows.Forms.TextBox txtLower8;
    public System.Windows.Forms.TextBox txtUpper9;
    public System.Windows.Forms.CheckBox chkParam9;
    public System.Windows.Forms.TextBox txtLower9;
    public System.Windows.Forms.TextBox txtUpper10;
    public System.Windows.Forms.CheckBox chkParam10;
    public System.Windows.Forms.TextBox txtLower10;
    public System.Windows.Forms.TextBox txtUpper11;
    public System.Windows.Forms.CheckBox chkParam11;
    public System.Windows.Forms.TextBox txtLower11;
    public System.Windows.Forms.TextBox txtUpper12;
    public System.Windows.Forms.CheckBox chkParam12;
    public System.Windows.Forms.TextBox txtLower12;
    public System.Windows.Forms.TextBox txtPercentage;
    private System.Windows.Forms.Label label4;
    public System.Windows.Forms.ComboBox cmbSenType;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label label6;
    public System.Windows.Forms.RadioButton rbParams;
    public System.Windows.Forms.RadioButton rbCandidate;
    public System.Windows.Forms.RadioButton rbBoth;
  }
}
