/*
 * Shows simulation-trial navigation as a tree. Its top-level rows are plain captions, and its
 * child rows are drawn as small push buttons. A left click on a button row selects it and repaints
 * it sunken. A 300 ms timer then restores the raised look and raises TrialButtonClicked, so
 * listeners hear of the click only after the pressed state has been shown. The event carries the
 * parent row's index as the trial type and the clicked row's own index as the direction.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RiskSolver.SimModel;
using RiskSolver;
using RiskSolver.UI;

namespace RiskSolver.UI
{
	/// <summary>
	/// Read-only pair passed with TrialButtonClicked; both values come straight from tree node
	/// indices.
	/// </summary>
	class TrialButtonEventArgs
	{
		private RSTrialType _trialType;
		private RSTrialDirection _trialDirection;

		public TrialButtonEventArgs( RSTrialType trialType, RSTrialDirection trialDirection )
		{
			_trialType = trialType;
			_trialDirection = trialDirection;
		}

		public RSTrialType TrialType
		{
			get { return _trialType; }
		}

		public RSTrialDirection Direction
		{
			get { return _trialDirection; }
		}
	}

	class TrialsTreeControl : TreeView
	{
		#region Data Control

		public event TrialButtonClickedEvent TrialButtonClicked; 

		/// <summary>
		/// True from a button press until the timer tick; OnDrawNode draws the selected node sunken
		/// only while this is set.
		/// </summary>
		private bool _bPressed;
		private ResourcesHolder _resHolder = new ResourcesHolder();
		#endregion

		System.Windows.Forms.Timer _tm = new System.Windows.Forms.Timer();

		#region Constructors and Init
		public TrialsTreeControl() : base()
		{
			this.DrawMode = TreeViewDrawMode.OwnerDrawText;
			this.ImageList = _resHolder.ImgListTrilas;

			// Row order matters: the tick handler casts node indices to RSTrialType and
			// RSTrialDirection, so moving or inserting a row changes the values reported.
			Nodes.Add("All Trials", "All Trials", 1, 1);
			Nodes.Add("Normal Trials", "Normal Trials", 1, 1);
			Nodes.Add("Error Trials", "Error Trials", 1, 1);
			Nodes.Add("Mean Value", "Mean Value", 1, 1);

			// Starts at Count-2 so every row except the last gets the four navigation buttons; the
			// last row gets only the single Mean button added below.
			for( int n=Nodes.Count-2; n>=0; n-- )
			{
				FillNode(Nodes[n]);
			}
			Nodes[Nodes.Count-1].Nodes.Add("Mean", "Mean", 4, 4);

			_tm.Interval = 300;
			_tm.Tick += _tm_Tick;
		}

		private void FillNode( TreeNode tn )
		{
			tn.Nodes.Add("First", "First", 4, 4);
			tn.Nodes.Add("Previous", "Previous", 4, 4);
			tn.Nodes.Add("Next", "Next", 4, 4);
			tn.Nodes.Add("Last", "Last", 4, 4);
		}
		#endregion

		#region Event Processing
		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			SizeF szf = e.Graphics.MeasureString(e.Node.Text, this.Font);

			if( e.Node.Parent == null )
			{
				using (Brush br = new SolidBrush( (e.State & TreeNodeStates.Selected) != 0 ? Color.White : this.ForeColor ))
					e.Graphics.DrawString(e.Node.Text, this.Font, br,
						e.Bounds.Left,
						e.Bounds.Top+(e.Bounds.Height-(int)szf.Height)/2 );
				return;
			}

			// Child rows are painted as buttons in order: clear the row, limit the button to at
			// most 75 px and 5 px short of the right edge, draw a white top-left and dark gray
			// bottom-right edge, then fill, icon and text. When pressed, the white edge is
			// dropped, the fill is 20 darker per channel and the face moves up one pixel.
			bool bPress = _bPressed && e.Node == this.SelectedNode;
			Rectangle r = e.Bounds;
			++r.Width;
			using (Brush b = new SolidBrush ( this.BackColor ) )
				e.Graphics.FillRectangle( b, r );
			r.Width = Math.Min(ClientRectangle.Width - r.X - 5, 75);
			--r.Height;

			// draw border
			if( !bPress )
			{
				e.Graphics.DrawLine( Pens.White, r.Left, r.Top, r.Left, r.Bottom-1 );
				e.Graphics.DrawLine( Pens.White, r.Left, r.Top, r.Right-1, r.Top );
			}
			e.Graphics.DrawLine( Pens.DarkGray, r.Right, r.Bottom, r.Left+1, r.Bottom );
			e.Graphics.DrawLine( Pens.DarkGray, r.Right, r.Bottom, r.Right, r.Top+1 );

			// fill button
			r.Inflate(-1,-1);
			Color clr = this.BackColor;
			if( bPress )
			{
				clr = Color.FromArgb(clr.R - 20, clr.G - 20, clr.B - 20);
				--r.Y;
			}
			using (Brush br = new SolidBrush( clr ))
				e.Graphics.FillRectangle (br, r);

			// The icon follows the row index (0 to 3), but a parent with a single child, such as
			// Mean Value, uses icon 4 even though Mean has index 0.
			int n = e.Node.Index;
			if( e.Node.Parent.Nodes.Count == 1 )
				n = 4;
			Size szImg = _resHolder.ImgListNavigation.ImageSize;
			_resHolder.ImgListNavigation.Draw( e.Graphics, new Point(r.X + 3, r.Y + (r.Height-szImg.Height)/2 ), n);
			e.Graphics.DrawString( e.Node.Text, this.Font, Brushes.Black,
				r.Left+szImg.Width+3, r.Top+(r.Height-(int)szf.Height)/2 );
		}

		private void _tm_Tick(object sender, EventArgs e)
		{
			_bPressed = false;
			// Invalidates from the node's left to the client edge because the painted button can
			// be wider than the node's own text bounds.
			Rectangle r = SelectedNode.Bounds;
			r.Width = ClientSize.Width - r.Left;
			Invalidate( r );
			_tm.Enabled = false;
			OnTrialButtonClickedEvent( this, new TrialButtonEventArgs((RSTrialType)SelectedNode.Parent.Index, (RSTrialDirection)SelectedNode.Index) );
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left )
			{
				TreeNode tn = GetNodeAt(e.X, e.Y);
				// Empty space and top-level rows keep the default TreeView behaviour; button rows
				// bypass it and set the selection themselves.
				if( tn == null || tn.Parent == null )
				{
					base.OnMouseDown (e);
					return;
				}

				_bPressed = true;
				this.SelectedNode = tn;

				Rectangle r = tn.Bounds;
				r.Width = this.ClientSize.Width - r.Left;
				this.Invalidate(r);
				_tm.Enabled = true;
			}
			else
				base.OnMouseDown(e);
		}

		protected void OnTrialButtonClickedEvent( object sender, TrialButtonEventArgs e )
		{
			if( TrialButtonClicked != null )
				TrialButtonClicked( this, e );
		}
		#endregion
	}

}
