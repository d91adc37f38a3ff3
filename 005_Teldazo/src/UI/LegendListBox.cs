/*
 * Owner-drawn list box that shows a chart legend. Each LegendItem is drawn as a thick coloured
 * line (Continuous) or as a filled, outlined box, followed by its text. LegendItemCollection wraps
 * the base Items and sets each item's _Parent, so item setters can invalidate the list. OnDrawItem
 * casts every entry back to LegendItem. The row height is fixed once in the constructor from the
 * font in effect at that moment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Teldazo.UI
{
	public class LegendItem
	{
		Color _cr;
		string _Text;
		bool _Continuous;		// if true a continuous line is displayed
		/// <summary>
		/// Stays null until the item is added or assigned through LegendItems; until then, its
		/// setters do not repaint anything.
		/// </summary>
		public LegendListBox _Parent;

		public LegendItem(Color cr, string text, bool continuous)
		{
			_cr = cr;
			_Text = text;
			_Continuous = continuous;
		}

		public Color Color
		{
            get => _cr;
            set
            {
                // Returns early when the colour is unchanged, so no repaint is requested.
                if (_cr == value) return;

                _cr = value;
                if (_Parent != null) _Parent.Invalidate();
            }
        }

		public string Text
		{
            get => _Text;
            set
            {
                if (value == _Text) return;

                _Text = value;
                if (_Parent != null) _Parent.Invalidate();
            }
        }

		public bool Continuous
		{
            get => _Continuous;
            set
            {
                _Continuous = value;
                if (_Parent != null) _Parent.Invalidate();
            }
        }

	}
	#region class LengendListBox

	[ToolboxBitmap(typeof(ListBox))]
	public class LegendListBox : System.Windows.Forms.ListBox
	{
		#region LegendItemCollection

		public class LegendItemCollection
		{
			LegendListBox _This;
			
			public LegendItemCollection(LegendListBox _this)
			{
				_This = _this;
			}
		
			
			public LegendItem this[int nIndex]
			{
				get => (LegendItem)_This.Items[nIndex];
				set
				{
					// The parent is set before the entry is stored, so the new item can repaint
					// the list from its setters.
					value._Parent = _This;
					_This.Items[nIndex] = value;
					_This.Invalidate();
				}
			}



			public int Count => _This.Items.Count;


			public void Clear()
			{
				_This.Items.Clear();
			}
			
			public int Add(LegendItem li)
			{
				li._Parent = _This;
				return _This.Items.Add(li);
			}

			public int Add(Color cr, string text, bool continuous)
			{
				return Add(new LegendItem(cr, text, continuous));
			}
		
		}

		#endregion

		// -------------------------
		// Member-variables
		// -------------------------

		LegendItemCollection		_liColl;
		/// <summary>
		/// Colour of the outline drawn around box swatches; continuous-line entries do not use it.
		/// </summary>
		Color						_crRectBorder = Color.Black;
		
		public LegendListBox()
		{
			_liColl = new LegendItemCollection(this);

			DrawMode = DrawMode.OwnerDrawFixed;
			// Row height is the measured text height plus 6 pixels, leaving room for the 2-pixel
			// inset on each side and the 2-pixel text offset. Later Font changes do not recompute
			// it here.
			Single nHeight = CreateGraphics().MeasureString("dummy", this.Font).Height;
			this.ItemHeight = (int)nHeight + 6;
		}

		public Color RectBorder
		{
            get => _crRectBorder;
            set
            {
                _crRectBorder = value;
                this.Invalidate();
            }
        }

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Skips stale or negative indices, which can arrive while the list is changing or when
			// it is empty.
			if (e.Index >= Items.Count || e.Index < 0) return;

			e.DrawBackground();
			// All drawing stays inside the row shrunk by 2 pixels on every side.
			Rectangle rcDraw = System.Drawing.Rectangle.Inflate(e.Bounds, -2, -2);

			LegendItem li = (LegendItem)LegendItems[e.Index];
			// The swatch is twice as wide as it is tall: a 20-pixel row gives a 16-pixel-high
			// rcDraw and therefore a 32×16 swatch.
			Rectangle rcLi = new Rectangle(rcDraw.X, rcDraw.Y, rcDraw.Height * 2, rcDraw.Height);

			if (li.Continuous)
			{
				using(Pen p = new Pen(li.Color, 3))
				{
					// The 3-pixel line is drawn across the vertical middle of the swatch area.
					e.Graphics.DrawLine(p, rcLi.X, rcLi.Y + rcLi.Height / 2, rcLi.Right, rcLi.Y + rcLi.Height / 2);
				}
			}
			else
			{

				using(Pen p = new Pen(_crRectBorder, 1))
				{
					using(Brush br = new SolidBrush(li.Color))
					{
						// The fill is inset by 1 pixel so that the outline drawn next covers the
						// edge cleanly.
						e.Graphics.FillRectangle(br, rcLi.Left + 1, rcLi.Top + 1, rcLi.Width - 1, rcLi.Height - 1);
						e.Graphics.DrawRectangle(p, rcLi.Left, rcLi.Top, rcLi.Width, rcLi.Height);
					}
				}
			}

			Rectangle rcText = new Rectangle(rcLi.Right + 2, rcDraw.Y, rcDraw.Width - (rcLi.Right + 2), rcDraw.Height);
			using(Brush br = new SolidBrush(e.ForeColor))
			{
				using(StringFormat sf = new StringFormat(StringFormatFlags.NoFontFallback | StringFormatFlags.NoWrap))
				{
					// Only the text's location is used. NoWrap keeps the text on one line, and the
					// extra 2 pixels lower it within the row.
					e.Graphics.DrawString(li.Text, this.Font, br, rcText.Location.X, rcText.Location.Y + 2, sf);
				}
			}
	
			
			// The focus rectangle is drawn only while the list itself has keyboard focus.
			if (this.Focused)
				e.DrawFocusRectangle();

		}
		
		public LegendItemCollection LegendItems => _liColl;
    }

	#endregion
}
