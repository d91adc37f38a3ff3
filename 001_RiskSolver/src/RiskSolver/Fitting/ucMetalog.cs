/*
 * The metalog inputs of the fitting dialog: an optional range of cumulative probabilities for the
 * sample, optional lower and upper bounds and the number of terms. Each box takes a number or a
 * cell reference; frmFitOptions reads the four texts when it fits and checks them there, so the
 * control keeps no state of its own.
 */
using System;
using System.Windows.Forms;

namespace RiskSolver.Fitting
{
    internal class ucMetalog : UserControl
    {
        /// <summary>
        /// The group is anchored left and right, so it widens with the control while the 200-pixel
        /// boxes keep their width.
        /// </summary>
        private GroupBox groupBox1;
        private Label lblY;
        private Label lblLB;
        private Label lblUB;
        private Label lblRank;
        // Public: frmFitOptions reads their text.
        public Teldazo.UI.ucRefEditEx refEditY;
        public Teldazo.UI.ucRefEditEx refEditLB;
        public Teldazo.UI.ucRefEditEx refEditUB;
        public Teldazo.UI.ucRefEditEx refEditRank;

        public ucMetalog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows sit 45 pixels apart, each label at x 7 and its box at x 140. Tab indexes alternate
        /// label then box, so a label's &amp; access key moves focus to the box after it.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblY = new System.Windows.Forms.Label();
            this.refEditY = new Teldazo.UI.ucRefEditEx();
            this.lblLB = new System.Windows.Forms.Label();
            this.refEditLB = new Teldazo.UI.ucRefEditEx();
            this.lblUB = new System.Windows.Forms.Label();
            this.refEditUB = new Teldazo.UI.ucRefEditEx();
            this.lblRank = new System.Windows.Forms.Label();
            this.refEditRank = new Teldazo.UI.ucRefEditEx();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.lblY);
            this.groupBox1.Controls.Add(this.refEditY);
            this.groupBox1.Controls.Add(this.lblLB);
            this.groupBox1.Controls.Add(this.refEditLB);
            this.groupBox1.Controls.Add(this.lblUB);
            this.groupBox1.Controls.Add(this.refEditUB);
            this.groupBox1.Controls.Add(this.lblRank);
            this.groupBox1.Controls.Add(this.refEditRank);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(347, 210);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Metalog";
            // 
            // lblY
            // 
            this.lblY.Location = new System.Drawing.Point(7, 30);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(130, 20);
            this.lblY.TabIndex = 0;
            this.lblY.Text = "&Probabilities";
            // 
            // refEditY
            // 
            this.refEditY.Address = "";
            this.refEditY.Location = new System.Drawing.Point(140, 25);
            this.refEditY.MaximumSize = new System.Drawing.Size(32000, 34);
            this.refEditY.MinimumSize = new System.Drawing.Size(30, 34);
            this.refEditY.Name = "refEditY";
            this.refEditY.RefStyle = Teldazo.UI.RefStyle.Normal;
            this.refEditY.Size = new System.Drawing.Size(200, 34);
            this.refEditY.TabIndex = 1;
            // 
            // lblLB
            // 
            this.lblLB.Location = new System.Drawing.Point(7, 75);
            this.lblLB.Name = "lblLB";
            this.lblLB.Size = new System.Drawing.Size(130, 20);
            this.lblLB.TabIndex = 2;
            this.lblLB.Text = "&Lower bound";
            // 
            // refEditLB
            // 
            this.refEditLB.Address = "";
            this.refEditLB.Location = new System.Drawing.Point(140, 70);
            this.refEditLB.MaximumSize = new System.Drawing.Size(32000, 34);
            this.refEditLB.MinimumSize = new System.Drawing.Size(30, 34);
            this.refEditLB.Name = "refEditLB";
            this.refEditLB.RefStyle = Teldazo.UI.RefStyle.Normal;
            this.refEditLB.Size = new System.Drawing.Size(200, 34);
            this.refEditLB.TabIndex = 3;
            // 
            // lblUB
            // 
            this.lblUB.Location = new System.Drawing.Point(7, 120);
            this.lblUB.Name = "lblUB";
            this.lblUB.Size = new System.Drawing.Size(130, 20);
            this.lblUB.TabIndex = 4;
            this.lblUB.Text = "&Upper bound";
            // 
            // refEditUB
            // 
            this.refEditUB.Address = "";
            this.refEditUB.Location = new System.Drawing.Point(140, 115);
            this.refEditUB.MaximumSize = new System.Drawing.Size(32000, 34);
            this.refEditUB.MinimumSize = new System.Drawing.Size(30, 34);
            this.refEditUB.Name = "refEditUB";
            this.refEditUB.RefStyle = Teldazo.UI.RefStyle.Normal;
            this.refEditUB.Size = new System.Drawing.Size(200, 34);
            this.refEditUB.TabIndex = 5;
            // 
            // lblRank
            // 
            this.lblRank.Location = new System.Drawing.Point(7, 165);
            this.lblRank.Name = "lblRank";
            this.lblRank.Size = new System.Drawing.Size(130, 20);
            this.lblRank.TabIndex = 6;
            this.lblRank.Text = "&Terms (2 - 16)";
            // 
            // refEditRank
            // 
            this.refEditRank.Address = "";
            this.refEditRank.Location = new System.Drawing.Point(140, 160);
            this.refEditRank.MaximumSize = new System.Drawing.Size(32000, 34);
            this.refEditRank.MinimumSize = new System.Drawing.Size(30, 34);
            this.refEditRank.Name = "refEditRank";
            this.refEditRank.RefStyle = Teldazo.UI.RefStyle.Normal;
            this.refEditRank.Size = new System.Drawing.Size(200, 34);
            this.refEditRank.TabIndex = 7;
            // 
            // ucMetalog
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "ucMetalog";
            this.Size = new System.Drawing.Size(369, 439);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
