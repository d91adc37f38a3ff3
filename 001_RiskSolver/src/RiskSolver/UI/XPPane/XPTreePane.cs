/*
 * Builds one collapsible pane. It has a title row with an icon, a caption and an expand button,
 * and below it a TreeView that never scrolls itself but grows to show every visible row.
 * ResizePane sizes the tree to its row count and sets the pane to tree plus title height, or to
 * the title alone when collapsed. It then asks a parent XPTreeForm to restack the panes below.
 * Expanding or collapsing a tree node and toggling the button both lead there.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RiskSolver.UI.XPPane
{
	class XPTreePane : UserControl
	{
		#region Data Control
		int _nTitleHeight;
		const int _nTreeMinHeight = 0;

		XPOval _xpOval;
		TreeView treeInit = null;


		// Parametrs
		bool _bExpanded = true;

		#endregion
        /// <summary>
        /// Screen DPI divided by 96. Field initializers run before the constructor body, so the
        /// title height set there can use it; at 144 DPI the factor is 1.5 and the title is 30 px.
        /// </summary>
        double dpiFactor = GetDpi()[0] * 100f / 96 / 100;

        #region ctor and init

        /// <summary>
        /// Constructor for Designer
        /// </summary>
        public XPTreePane()
		{
            _nTitleHeight = (int)(20 * dpiFactor);
			_xpOval = new XPOval(this);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// recalculate for default tree view
			int nTreeHeight = CalculateTreeHeight();

			tree.Bounds = new Rectangle(0, _nTitleHeight, this.Width, nTreeHeight);
			this.Size = new Size(this.Width, nTreeHeight+_nTitleHeight);

			btnExpando.ImageIndex = _bExpanded ? 1 : 0;
		}

		/// <summary>
		/// TreePane with TreeView tree
		/// </summary>
		/// <param name="tree">tree to contain tree</param>
		public XPTreePane(TreeView tree)
		{
            _nTitleHeight = (int)(20 * dpiFactor);
            // Must be set before InitializeComponent, which then uses the supplied tree instead of
            // creating one and gives it the pane's styling and expand/collapse handlers.
            treeInit = tree;
			_xpOval = new XPOval(this);

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// recalculate for default tree view
			int nTreeHeight = CalculateTreeHeight();

			tree.Bounds = new Rectangle(0, _nTitleHeight, this.Width, nTreeHeight);

			this.Size = new Size(this.Width, nTreeHeight+_nTitleHeight);
		}

        public static float[] GetDpi()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                return new float[2] { g.DpiX, g.DpiY };
        }
        #endregion

        protected override void OnVisibleChanged(EventArgs e)
		{
			if( this.Visible )
				_xpOval.RecalcLayout();
			base.OnVisibleChanged (e);
		}

		#region External properties
		public TreeView TreeView
		{
			get { return tree; }
		}

		public string Caption
		{
			set { labelCaption.Text = value; }
			get { return labelCaption.Text; }
		}

		public System.Windows.Forms.ImageList TitleImageList
		{
			set { labelPict.ImageList = value; }
			get { return labelPict.ImageList; }
		}

		public int TitleImageIndex
		{
			set { labelPict.ImageIndex = value; }
			get { return labelPict.ImageIndex; }
		}

		#endregion

		#region Internal functions

		private void CalculateTreeHeight( TreeNode tn, ref int h )
		{
			foreach (TreeNode node in tn.Nodes)
			{
				h += tree.ItemHeight;
				if( node.IsExpanded )
					CalculateTreeHeight(node, ref h);
			}
		}

		/// <summary>
		/// Counts the rows a user can see, meaning top-level nodes plus the children of expanded
		/// nodes at any depth, and multiplies by ItemHeight. Four roots with one expanded holding
		/// four children give 8 rows; an empty tree gives 0.
		/// </summary>
		private int CalculateTreeHeight()
		{
			int nh = 0;
			foreach (TreeNode node in tree.Nodes)
			{
				nh += tree.ItemHeight;
				if( node.IsExpanded )
					CalculateTreeHeight(node, ref nh);
			}
			return Math.Max(nh, _nTreeMinHeight );
		}

		/// <summary>
		/// The parent may be any control; only inside an XPTreeForm do the panes below move.
		/// </summary>
		public void ResizePane()
		{
			if( _bExpanded )
			{
				int nTreeHeight = CalculateTreeHeight();

				tree.Size = new Size(this.Width, nTreeHeight);

				this.Size = new Size(this.Width, nTreeHeight + _nTitleHeight);
			}
			else
				this.Size = new Size(this.Width, _nTitleHeight);

			if( Parent is XPTreeForm )
				((XPTreeForm)Parent).ResizePanes(this);
		}

		private void tree_AfterExpand(object sender, TreeViewEventArgs e)
		{
			ResizePane();
		}

		private void tree_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			ResizePane();
		}

		private void btnExpando_Click(object sender, System.EventArgs e)
		{
			this.Expanded = !this.Expanded;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			_xpOval.RecalcLayout();
			base.OnSizeChanged (e);
			// Keeps the expand button pinned to the right edge after every resize.
			btnExpando.Left = this.Width - btnExpando.Width;
		}

		public bool Expanded
		{
			set 
			{
				// Returning on an unchanged value avoids a needless relayout of the whole pane
				// stack.
				if( _bExpanded == value )
					return;
				_bExpanded = value;

				btnExpando.ImageIndex = value ? 1 : 0;
				ResizePane();
			}
			get { return _bExpanded; }
		}


		private System.ComponentModel.IContainer components;
		TreeView tree;
		System.Windows.Forms.ImageList imgListExpando;
		System.Windows.Forms.Button btnExpando;
		Label labelCaption;
		Label labelPict;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XPTreePane));
			this.tree = treeInit != null ? treeInit : new System.Windows.Forms.TreeView();
			this.imgListExpando = new System.Windows.Forms.ImageList(this.components);
			this.btnExpando = new Button();
			this.labelCaption = new Label();
			this.labelPict = new Label();
			this.SuspendLayout();
			// 
			// tree
			// 
			this.tree.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(216)), ((System.Byte)(228)), ((System.Byte)(243)));
			this.tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tree.Cursor = System.Windows.Forms.Cursors.Hand;
			this.tree.HotTracking = true;
			this.tree.Location = new System.Drawing.Point(0, 25);
			this.tree.Name = "tree";
			this.tree.Scrollable = false;
			this.tree.Size = new System.Drawing.Size(229, 168);
			this.tree.TabIndex = 0;
			this.tree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterCollapse);
			this.tree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterExpand);
			// 
			// imgListExpando
			// 
			this.imgListExpando.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListExpando.ImageStream")));
			this.imgListExpando.TransparentColor = System.Drawing.Color.Magenta;
			this.imgListExpando.Images.SetKeyName(0, "ExpandoClose.bmp");
			this.imgListExpando.Images.SetKeyName(1, "ExpandoOpen.bmp");
			// 
			// btnExpando
			// 
			this.btnExpando.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnExpando.FlatAppearance.BorderSize = 0;
			this.btnExpando.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnExpando.ImageIndex = 0;
			this.btnExpando.ImageList = this.imgListExpando;
			this.btnExpando.Location = new System.Drawing.Point(207, 0);
			this.btnExpando.Name = "btnExpando";
			this.btnExpando.Size = new System.Drawing.Size(19, 19);
			this.btnExpando.TabIndex = 1;
			this.btnExpando.UseVisualStyleBackColor = false;
			this.btnExpando.Click += new System.EventHandler(this.btnExpando_Click);
			// 
			// labelCaption
			// 
			this.labelCaption.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelCaption.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(62)), ((System.Byte)(106)), ((System.Byte)(170)));
			this.labelCaption.Location = new System.Drawing.Point(23, 2);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(144, 15);
			this.labelCaption.TabIndex = 2;
			this.labelCaption.Text = "Caption";
			// 
			// labelPict
			// 
			this.labelPict.Location = new System.Drawing.Point(3, 3);
			this.labelPict.Name = "labelPict";
			this.labelPict.Size = new System.Drawing.Size(17, 17);
			this.labelPict.TabIndex = 3;

			
			// 
			// XPTreePane
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this.Controls.Add(this.labelPict);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.btnExpando);
			this.Controls.Add(this.tree);
			this.Name = "XPTreePane";
			this.Size = new System.Drawing.Size(229, 193);
			this.ResumeLayout(false);

		}
		#endregion
        #endregion
    }
}
