/*
 * Gives panes a rounded outline and stacks XPTreePane children in a vertically scrolling host.
 * XPOval cuts the control's window region to an octagon with two-pixel corners and draws a gray
 * outline just inside it; both controls call RecalcLayout whenever their size or visibility
 * changes. XPTreeForm keeps its own native vertical scrollbar through OSWnd. Panes report height
 * changes via ResizePanes, which restacks the panes below with a fixed gap, recomputes the scroll
 * range and raises ResizePanesEvent with the content bottom. Scroll messages, the wheel and
 * LineUp/LineDown all end in the ScrollPosition setter, which clamps the position and shifts the
 * window contents.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using OSApi;

namespace RiskSolver.UI.XPPane
{
	class XPOval
	{
		private GraphicsPath _path = null;
		private Control _c;
		const int nOval = 2;

		public XPOval( Control c )
		{
			_c = c;
		}

		/// <summary>
		/// Corner points in client coordinates; for a 100 by 50 control the list starts (2,0),
		/// (98,0), (100,2) and continues round the edge.
		/// </summary>
		public Point[] Polygon()
		{
			Size sz = _c.Size;
			return new Point[] {
								   new Point(nOval, 0),
								   new Point(sz.Width - nOval, 0),
								   new Point(sz.Width, nOval),
								   new Point(sz.Width, sz.Height - nOval),
								   new Point(sz.Width-nOval, sz.Height),
								   new Point(nOval, sz.Height),
								   new Point(0, sz.Height - nOval),
								   new Point(0, nOval)
			                   };
		}

		public void RecalcLayout()
		{
			// Setting Region needs a window handle, so before the handle exists this does nothing
			// and relies on OnVisibleChanged or OnSizeChanged to call again later.
			if( !_c.IsHandleCreated )
				return;
			if( _path != null )
				_path.Dispose();
			_path = new GraphicsPath(FillMode.Alternate);
			_path.StartFigure();
			_path.AddPolygon( Polygon() );
			_path.CloseFigure();

			_c.Region = new Region(_path);
		}

		public void DrawBorder(Graphics gr)
		{
			Size sz = _c.Size;
			Point[] pts = Polygon();
			// Pulls each point one pixel inward so the pen stays inside the clipped region:
			// (100,2) becomes (99,3) for a 100 by 50 control, while points on 0 are already inside
			// and stay put.
			for(int n=pts.Length-1; n>=0; --n)
			{
				if( pts[n].X == sz.Width || pts[n].X == sz.Width - nOval )
					--pts[n].X;
				else if( pts[n].X == nOval )
					++pts[n].X;
				if( pts[n].Y == sz.Height || pts[n].Y == sz.Height - nOval )
					--pts[n].Y;
				else if( pts[n].Y == nOval )
					++pts[n].Y;
			}
			using (Pen pn = new Pen(Color.Gray))
				gr.DrawPolygon( pn, pts );
		}
	}

	class XPTreeForm : System.Windows.Forms.Control
	{
		#region Data Control
		XPOval _xpOval;

        public event ResizePanes ResizePanesEvent;
        #endregion

        #region Param Control
        /// <summary>
        /// Vertical gap in pixels between stacked panes.
        /// </summary>
        const int nHeightBetween = 16;
		#endregion

		/// <summary>
		/// Only Height is used: it is the distance of one line scroll, which each mouse-wheel
		/// message also uses.
		/// </summary>
		Size _sizeScroll = new Size(50, 50);

		#region Constructors and Init
		public XPTreeForm()
		{
			_xpOval = new XPOval(this);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion

		protected override void OnVisibleChanged(EventArgs e)
		{
			if( Visible )
				_xpOval.RecalcLayout();
			base.OnVisibleChanged (e);
		}

		/// <summary>
		/// Event shoor if tree increase
		/// </summary>
		protected virtual void OnResizePanes( int nMaxHeight )
		{
			if( ResizePanesEvent != null )
				ResizePanesEvent.Invoke( this, nMaxHeight );
		}

		/// <summary>
		/// Return closest Panel down from y 
		/// </summary>
		/// <param name="y">point for check</param>
		/// <returns>null if no any XPTreePane</returns>
		private XPTreePane FindNearbyPane( int y )
		{
			// Picks the pane whose Top is strictly below y and nearest to it; ResizePanes calls
			// this with Top+1 of the last pane found, so it walks the panes in vertical order.
			int nDelta = int.MaxValue;
			XPTreePane res = null;
			foreach (Control c in Controls)
			{
				if( c is XPTreePane )
					if( c.Top > y )
					{
						int n = c.Top - y;
						if( n < nDelta )
						{
							res = (XPTreePane)c;
							nDelta = n;
						}
					}
			}
			return res;
		}

		public bool AutoScroll
		{
			set 
			{ 
				// The property reads and sets the visibility of the native vertical scrollbar;
				// changing that visibility resets the view to the top.
				bool b = AutoScroll; 
				OSWnd.Bars.SetVisible( this, OSWnd.Bars.SBTYPE.SB_VERT, value );
				if( b != value )
					ScrollPosition = new Point(0,0); 
			}
			get { return OSWnd.Bars.GetVisible( this, OSWnd.Bars.SBTYPE.SB_VERT ); }
		}

		public Point ScrollPosition
		{
			get { return new Point( 0, OSWnd.Bars.GetPos( this, OSWnd.Bars.SBTYPE.SB_VERT ) ); }
			set
			{
				// Clamps the request to 0..max-1, so with a maximum of 0 every request lands on 0.
				// ScrollWindow moves the painted content and children by the old minus the new
				// position (going from 100 to 150 shifts them up 50) before the thumb is set.
				int nMax = OSWnd.Bars.GetMaxValue( this, OSWnd.Bars.SBTYPE.SB_VERT );
				int nPos = OSWnd.Bars.GetPos( this, OSWnd.Bars.SBTYPE.SB_VERT );
				int nNew = Math.Max( 0, Math.Min( value.Y, nMax-1 ) );

				OSWnd.ScrollWindow( this, 0, nPos - nNew, ClientRectangle );
				OSWnd.Bars.SetPos( this, OSWnd.Bars.SBTYPE.SB_VERT, nNew, true);
			}
		}

		public int ResizePanes()
		{
			return ResizePanes( null );
		}

		/// <summary>
		/// Resize & layout all TreePanes 
		/// </summary>
		/// <param name="sender">Pane from recalculate </param>
		/// <returns>bottom</returns>
		public int ResizePanes( XPTreePane sender )
		{
			// Starting at sender.Top+1 leaves the sender out of the search, so only panes below it
			// are restacked. A null sender restacks from the top and resizes the first pane here,
			// because a pane that calls in has already sized itself.
			int y = (sender == null ? 0 : sender.Top + 1);
			XPTreePane prev = null;
			List<XPTreePane> lst = new List<XPTreePane>();
			if( sender != null )
				lst.Add( sender );
			while( (prev = FindNearbyPane( y )) != null )
			{
				lst.Add( prev );
				y = prev.Top + 1;
			}

			if( lst.Count > 0 && sender == null )
				lst[0].ResizePane();
			
			// Each pane is placed 16 px under the previous one before it resizes; because
			// XPTreePane.ResizePane calls back into this method with itself, the panes below it
			// are laid out again by that nested call.
			for(int n=1; n<lst.Count; ++n)
			{
				lst[n].Top = lst[n-1].Bottom + nHeightBetween;
				lst[n].ResizePane();
			}

			int nMaxBottom = 0;
			// Child positions shift with scrolling, so adding the current position gives content
			// coordinates. For example, a content bottom of 500 in a 300 px client gives a range
			// of 200, and a position of 250 is pulled back to 200.
			int nPos = OSWnd.Bars.GetPos( this, OSWnd.Bars.SBTYPE.SB_VERT );
			foreach (Control c in Controls)
				nMaxBottom = Math.Max(nMaxBottom, nPos+c.Bottom );

			int delta = Math.Max( nMaxBottom - ClientSize.Height, 0 );
			if( nPos > delta )
				ScrollPosition = new Point(0, delta );
			OSWnd.Bars.SetMaxValue( this, OSWnd.Bars.SBTYPE.SB_VERT, delta, true);

			OnResizePanes( nMaxBottom );

			return nMaxBottom;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			_xpOval.RecalcLayout();
			base.OnSizeChanged (e);
		}

		public void LineUp()
		{
			ScrollPosition = new Point( ScrollPosition.X, ScrollPosition.Y - _sizeScroll.Height );
		}

		public void LineDown()
		{
			ScrollPosition = new Point( ScrollPosition.X, ScrollPosition.Y + _sizeScroll.Height );
		}

		protected virtual void OnVScroll( int nRequest, int nPos )
		{
			// Page moves use the client height and line moves use 50 px; BOTTOM asks for the
			// maximum, which the setter lowers to max-1.
			if( nRequest == OSWnd.VScrMsg.BOTTOM )
				ScrollPosition = new Point (0, OSWnd.Bars.GetMaxValue( this, OSWnd.Bars.SBTYPE.SB_VERT ) );
			else if( nRequest == OSWnd.VScrMsg.TOP )
				ScrollPosition = new Point (0, 0 );
			else if( nRequest == OSWnd.VScrMsg.LINEUP )
				LineUp();
			else if( nRequest == OSWnd.VScrMsg.LINEDOWN )
				LineDown();
			else if( nRequest == OSWnd.VScrMsg.PAGEUP )
				ScrollPosition = new Point(0, ScrollPosition.Y - ClientSize.Height);
			else if( nRequest == OSWnd.VScrMsg.PAGEDOWN )
				ScrollPosition = new Point(0, ScrollPosition.Y + ClientSize.Height);
			else if( nRequest == OSWnd.VScrMsg.THUMBPOSITION )
				ScrollPosition = new Point(0, nPos);
			else if( nRequest == OSWnd.VScrMsg.THUMBTRACK )
				ScrollPosition = new Point(0, nPos);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			PerformMouseWheel( e.Delta );
			base.OnMouseWheel (e);
		}


		public void PerformMouseWheel( int nDelta )
		{
			// Only the sign of the delta counts: each wheel message scrolls one line whatever its
			// size.
			if( nDelta < 0 )
				LineDown();
			else
				LineUp();
		}

		protected override void WndProc(ref Message m)
		{
			// WM_VSCROLL is handled here and is still passed on to the base procedure afterwards.
			if( m.Msg == OSWnd.Msg.WM_VSCROLL )
				OnVScroll(
							OSWnd.VScrMsg.ScrollRequest(ref m), 
							OSWnd.VScrMsg.ScrollPos(ref m)
						 );

			base.WndProc (ref m);
		}

		private System.ComponentModel.IContainer components;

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
			this.SuspendLayout();
			// 
			// XPTreeForm
			// 
			this.Name = "XPTreeForm";
			this.Text = "XPTreeForm";
			this.ResumeLayout(false);

		}
		#endregion
    }
}
