/*
 * Draws a small white page preview with a black frame and the lines and bands for page margins,
 * header and footer, and highlights the one selected by ActiveMargin. The owner sets MarginPos,
 * HeaderFooterPos and HeaderFooterGap, and each setter repaints. OnPaint calls DrawMargin once for
 * each margin. DrawMargin asks GetMarginRect for that margin's geometry in client coordinates and
 * then draws either a thin line or a band. The four main margins are lines; Header, Footer and the
 * two gaps are horizontal bands. The active margin is painted again at the end so its highlight
 * lies on top.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace BrireVel.Printing
{
	// ---------------------------------------------------------------------------------
	// === Class PrintPageMarginsCtrl =============================================
	// ---------------------------------------------------------------------------------
	// Desc: Displays margins. 
	// 	Margin positions are read from the public properties:
	// 		MarginPos
	// 		HeaderFooterPos
	// 		HeaderFooterGap
	// The ctrls owner determines these properties.
	// ---------------------------------------------------------------------------------
	public class PrintPageMarginsCtrl : UserControl
	{
		private System.ComponentModel.Container components = null;

		// ---------------------------------------------------------------------------------
		// === Enum PageMargin =============================================
		// ---------------------------------------------------------------------------------
		// Desc: Provides a list of margins.  
		// ---------------------------------------------------------------------------------
		[Flags]
		public enum PageMargin 
		{
			/// <summary>
			/// The values are consecutive numbers that pick one margin at a time in GetMarginRect
			/// and DrawMargin; None means no margin is highlighted.
			/// </summary>
			Left = 0, Top = 1, Right = 2, Bottom = 3, Header = 4, Footer = 5, 
			HeaderGap = 6, FooterGap = 7, None = 8
		};

		/// <summary>
		/// Starts as None, so a new control shows every margin in light gray.
		/// </summary>
		private PageMargin m_nPageMargin = PageMargin.None;
		/// <summary>
		/// Distance in pixels from each client edge to the main margin line; the right and bottom
		/// lines are measured back from the far edge.
		/// </summary>
		private int m_nMarginPos = 16;
		/// <summary>
		/// Distance from the top and bottom edges to the outer line of the header and footer bands.
		/// </summary>
		public int m_nHeaderFooterPos = 4;
		/// <summary>
		/// Inner line of the header and footer bands; with the defaults 4 and 12 each band is 8
		/// pixels tall, and the gap band runs from 12 to MarginPos 16.
		/// </summary>
		public int m_nHeaderFooterGap = 12;

		public PrintPageMarginsCtrl()
		{
			//setflags to disable background painting, which is called after OnPaint() & causes "spikes" in the view area
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			// Painting goes to an off-screen buffer first, so the full white fill and redraw in
			// OnPaint do not flicker.
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);

			InitializeComponent();

			// Set through base because this class's own AutoScroll setter does nothing.
			base.AutoScroll = false;
			this.TabStop = false;
		}

		/// <summary>
		/// Always reports false and ignores assignments, so the preview never shows scroll bars.
		/// </summary>
		public override bool AutoScroll
		{
			get {return false;}
			set {}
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PrintPageMarginsCtrl";
			this.Size = new System.Drawing.Size(136, 160);
		}
		#endregion

		/// <summary>
		/// Each setter calls Invalidate(true), so the control and any child controls repaint with
		/// the new value.
		/// </summary>
		public PageMargin ActiveMargin{get{return m_nPageMargin;}set{m_nPageMargin=value;Invalidate(true);}}
		public int MarginPos{get{return m_nMarginPos;}set{m_nMarginPos=value;Invalidate(true);}}
		public int HeaderFooterPos{get{return m_nHeaderFooterPos;}set{m_nHeaderFooterPos=value;Invalidate(true);}}
		public int HeaderFooterGap{get{return m_nHeaderFooterGap;}set{m_nHeaderFooterGap=value;Invalidate(true);}}

		// ======================================================
		//	Function:		Rectangle GetMarginRect
		//	Purpose:	returns a rectangle that adequately describes the
		//				position of the supplied margin.
		//	Input:		PageMargin nMargin: margin to get rect for
		//	Returns:		Rectangle marginsposition 
		// ======================================================
		private Rectangle GetMarginRect( PageMargin nMargin )
		{
			// Lines come back as rectangles of zero width or height; for example, with a 136x160
			// client and MarginPos 16, Right gives x=120 from y=0 to y=159.
			switch (nMargin)
			{
				case PageMargin.Left:
					return new Rectangle(MarginPos, 0, 0, ClientSize.Height - 1);
				case PageMargin.Top:
					return new Rectangle(0, MarginPos, ClientSize.Width - 1, 0);
				case PageMargin.Right:
					return new Rectangle(ClientSize.Width - MarginPos, 0, 0, ClientSize.Height - 1);
				case PageMargin.Bottom:
					return new Rectangle(0, ClientSize.Height - MarginPos, ClientSize.Width - 1, 0);
				case PageMargin.Header:
					// The header band covers y from HeaderFooterPos to HeaderFooterGap. The footer
					// mirrors it: with height 160 and the defaults it starts at 148 and ends at
					// 156, which is Height minus HeaderFooterPos.
					return new Rectangle(0, HeaderFooterPos, ClientSize.Width - 1, HeaderFooterGap - HeaderFooterPos);
				case PageMargin.Footer:
					return new Rectangle(0, ClientSize.Height - HeaderFooterGap, ClientSize.Width - 1, HeaderFooterGap - HeaderFooterPos);
				case PageMargin.HeaderGap:
					// The gap bands lie between the header or footer band and the main margin: 12
					// to 16 at the top, and 144 to 148 at the bottom for height 160.
					return new Rectangle(0, HeaderFooterGap, ClientSize.Width - 1, MarginPos - HeaderFooterGap);
				case PageMargin.FooterGap:
					return new Rectangle(0, ClientSize.Height - MarginPos, ClientSize.Width - 1, MarginPos - HeaderFooterGap);
				default:
					// None, or any other value, gives an empty rectangle at the origin.
					return new Rectangle(0, 0, 0, 0);
			}
		}

		// ======================================================
		//	Function:		DrawMargin
		//	Purpose:	Draws a margin
		//	Input:		Graphics g: painting surface
		//					PageMargin nMargin: margin to paint
		//	Returns:		nothing 
		// ======================================================
		private void DrawMargin(Graphics g, PageMargin nMargin)
		{
			Rectangle rc = GetMarginRect( nMargin );
			// Header, Footer and the two gap bands are filled areas; every other margin is a
			// single line.
			if ( nMargin==PageMargin.FooterGap || nMargin==PageMargin.HeaderGap || nMargin==PageMargin.Footer || nMargin==PageMargin.Header)
			{
				// The active band gets a blue and white checker fill and light gray lines along
				// its top and bottom.
				if ( ActiveMargin==nMargin )
				{
					using(Brush b = new System.Drawing.Drawing2D.HatchBrush( System.Drawing.Drawing2D.HatchStyle.SmallCheckerBoard, System.Drawing.Color.Blue, System.Drawing.Color.White))
					{
						g.FillRectangle( b, rc );
					}
					g.DrawLine( Pens.LightGray, rc.Left, rc.Top, rc.Right, rc.Top );
					g.DrawLine( Pens.LightGray, rc.Left, rc.Bottom, rc.Right, rc.Bottom );
				}
				else if ( nMargin==PageMargin.HeaderGap || nMargin==PageMargin.Header )
				{
					// An inactive header-side band draws only its top edge, so Header marks
					// HeaderFooterPos and HeaderGap marks HeaderFooterGap.
					g.DrawLine( Pens.LightGray, rc.Left, rc.Top, rc.Right, rc.Top );
				}
				else if ( nMargin==PageMargin.FooterGap || nMargin==PageMargin.Footer )
				{
					// An inactive footer-side band draws only its bottom edge, which gives the
					// lines at Height minus HeaderFooterPos and Height minus HeaderFooterGap.
					g.DrawLine( Pens.LightGray, rc.Left, rc.Bottom, rc.Right, rc.Bottom );
				}
			}
			else
			{
				// The rectangle has zero width or height, so drawing from its top-left to its
				// bottom-right corner gives a straight vertical or horizontal line.
				g.DrawLine( ActiveMargin==nMargin ? Pens.Blue : Pens.LightGray, rc.Left, rc.Top, rc.Right, rc.Bottom );
				// The active line also gets small blue tick shapes at both ends: near top and
				// bottom for a vertical line (Width 0), near left and right otherwise.
				if ( ActiveMargin==nMargin )
				{
					//draw an arrow at the open end of the margin
					if ( rc.Width==0 )
					{
						g.DrawLine( Pens.Blue, rc.Left-2, rc.Top+1, rc.Left+2, rc.Top+1 );
						g.DrawLine( Pens.Blue, rc.Left-1, rc.Top+2, rc.Left+1, rc.Top+2 );
						g.DrawLine( Pens.Blue, rc.Left-1, rc.Bottom-2, rc.Left+1, rc.Bottom-2 );
						g.DrawLine( Pens.Blue, rc.Left-2, rc.Bottom-1, rc.Left+2, rc.Bottom-1 );
					}
					else
					{
						g.DrawLine( Pens.Blue, rc.Left+1, rc.Top-2, rc.Left+1, rc.Top+2 );
						g.DrawLine( Pens.Blue, rc.Left+2, rc.Top-1, rc.Left+2, rc.Top+1 );
						g.DrawLine( Pens.Blue, rc.Right-1, rc.Bottom-2, rc.Right-1, rc.Bottom+2 );
						g.DrawLine( Pens.Blue, rc.Right-2, rc.Bottom-1, rc.Right-2, rc.Bottom+1 );
					}
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Background erase is turned off in the constructor, so this fill is what clears the
			// previous picture.
			e.Graphics.FillRectangle( Brushes.White, ClientRectangle );

			DrawMargin( e.Graphics, PageMargin.Left );
			DrawMargin( e.Graphics, PageMargin.Top );
			DrawMargin( e.Graphics, PageMargin.Right );
			DrawMargin( e.Graphics, PageMargin.Bottom );
			DrawMargin( e.Graphics, PageMargin.Header );
			DrawMargin( e.Graphics, PageMargin.Footer );
			DrawMargin( e.Graphics, PageMargin.HeaderGap );
			DrawMargin( e.Graphics, PageMargin.FooterGap );
			// The active margin is drawn a second time so that later margins whose lines overlap
			// it cannot hide its highlight.
			if ( ActiveMargin!=PageMargin.None )
				DrawMargin( e.Graphics, ActiveMargin );

			// Black frame along the four client edges, drawn last so it stays on top.
			e.Graphics.DrawLine( Pens.Black, 0,0, ClientSize.Width-1, 0 );
			e.Graphics.DrawLine( Pens.Black, 0,0, 0, ClientSize.Height-1 );
			e.Graphics.DrawLine( Pens.Black, ClientSize.Width-1, ClientSize.Height-1, ClientSize.Width-1, 0 );
			e.Graphics.DrawLine( Pens.Black, ClientSize.Width-1, ClientSize.Height-1, 0, ClientSize.Height-1 );
		}

	} // === class PrintPageMarginsCtrl ====================================
} // === End of namespace BrireVel.Printing ===========================================
