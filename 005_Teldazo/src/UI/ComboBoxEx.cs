/*
 * Owner-drawn combo box whose entries each carry an image index, a text colour, an indent level
 * and a tag. ComboboxExItem objects go into the base Items list through the ItemsEx wrapper, which
 * gives each item its owning control. Item setters use that owner to call Invalidate and force a
 * repaint. OnDrawItem draws every entry: an optional image from ImageList, then the text in the
 * item's colour, both shifted right by Indent times 10 pixels. Any entry added straight to Items
 * must also be a ComboboxExItem, because drawing casts every entry to that type.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Teldazo.UI
{
	#region class ComboboxItemEx

	public class ComboboxExItem
	{
		string _text = "";
		object _tag;
		/// <summary>
		/// A value of -1 means no image. Drawing also skips the image when the index is not below
		/// the ImageList's image count.
		/// </summary>
		int    _imageIndex = -1;
		/// <summary>
		/// Black is read at draw time as "use the control's ForeColor", so an item left at the
		/// default follows the control's text colour.
		/// </summary>
		Color  _cr = Color.Black;
		/// <summary>
		/// Indent is counted in levels of _nIndent pixels, not in pixels.
		/// </summary>
		int    _Indent;
		ComboboxEx _Parent;

		/// <summary>
		/// An item built with a null parent never triggers a repaint from its setters.
		/// </summary>
		public ComboboxExItem(ComboboxEx parent)
		{
			this._Parent = parent;
		}
		
		public ComboboxExItem(ComboboxEx parent, string text)
		{
			this._Parent = parent;
			this._text = text;
		}
		
		public ComboboxExItem(ComboboxEx parent, string text, int imageIndex)
		{
			this._Parent = parent;
			this._text = text;
			this._imageIndex = imageIndex;
		}
		
		public ComboboxExItem(ComboboxEx parent, string text, int imageIndex, object tag)
		{
			this._Parent = parent;
			this._text = text;
			this._imageIndex = imageIndex;
			this._tag = tag;
		}

		public string Text
		{
			get => _text;
			set
			{
				_text = value;
				if (_Parent != null) _Parent.Invalidate();	// if this item has a parent control, let it know that settings change
			}
		}

		/// <summary>
		/// Setting Tag does not invalidate, because the tag is never drawn.
		/// </summary>
		public object Tag
		{
            get => _tag;
            set => _tag = value;
        }

		public int ImageIndex
		{
			get => _imageIndex;
			set
			{
				_imageIndex = value;
				if (_Parent != null) _Parent.Invalidate();	// if this item has a parent control, let it know that settings change
			}
		}

		public Color Color
		{
			get => _cr;
			set
			{
				_cr = value;
				if (_Parent != null) _Parent.Invalidate();	// if this item has a parent control, let it know that settings change
			}
		}

		public int Indent
		{
			get => _Indent;
			set
			{
				_Indent = value;
				if (_Parent != null) _Parent.Invalidate();	// if this item has a parent control, let it know that settings change
			}
		}

		/// <summary>
		/// ComboBox shows an item's ToString result in its edit portion when no DisplayMember is
		/// set, so this keeps that text equal to the drawn text.
		/// </summary>
		public override String ToString()
		{
			return _text;
		}
	}

	#endregion

	#region class ComboboxEx

	public class ComboboxEx : System.Windows.Forms.ComboBox
	{
		#region ComboboxItemExCollection

		/// <summary>
		/// Holds no list of its own; every operation goes straight to the parent's Items, so both
		/// views always match.
		/// </summary>
		public class ComboboxItemExCollection
		{
			ComboboxEx _Parent;
			
			public ComboboxItemExCollection(ComboboxEx parent)
			{
				_Parent = parent;
			}

			public int Add(string text)
			{
				// Returns the index from the base Items.Add, which is the sorted position when
				// Sorted is true.
				return _Parent.Items.Add(new ComboboxExItem(_Parent, text));
			}

			public int Add(string text, int nImg)
			{
				return _Parent.Items.Add(new ComboboxExItem(_Parent, text, nImg));
			}

			public int Add(string text, int nImg, object tag)
			{
				return _Parent.Items.Add(new ComboboxExItem(_Parent, text, nImg, tag));
			}

			public void Insert(int index, string text)
			{
				_Parent.Items.Insert(index, new ComboboxExItem(_Parent, text));
			}
			
			public void Insert(int index, string text, int nImg)
			{
				_Parent.Items.Insert(index, new ComboboxExItem(_Parent, text, nImg));
			}

			public void Insert(int index, string text, int nImg, object tag)
			{
				_Parent.Items.Insert(index, new ComboboxExItem(_Parent, text, nImg, tag));
			}

			/// <summary>
			/// The cast throws InvalidCastException if an entry of another type was added through
			/// Items directly.
			/// </summary>
			public ComboboxExItem this[int Index] => (ComboboxExItem)_Parent.Items[Index];



            public int Count => _Parent.Items.Count;



            public void Clear()
			{
				_Parent.Items.Clear();
			}

			public void RemoveAt(int nIndex)
			{
				_Parent.Items.RemoveAt(nIndex);
			}
		}
		#endregion

		const int _nIndent = 10;

		ImageList imageList;
		ComboboxItemExCollection			_ItemsEx;


		public ComboboxEx()
		{

			InitializeComponent();
			// OwnerDrawFixed makes the base call OnDrawItem for every entry, with all rows at the
			// same ItemHeight.
			this.DrawMode = DrawMode.OwnerDrawFixed;
			_ItemsEx = new ComboboxItemExCollection(this);
		}

		public ImageList ImageList
		{
            get => imageList;
            set => imageList = value;
        }

		public ComboboxItemExCollection ItemsEx => _ItemsEx;

        protected override void OnDrawItem(DrawItemEventArgs ea)
		{
			ea.DrawBackground();
			ea.DrawFocusRectangle();

			// An index of -1 arrives when the edit area is drawn with nothing selected. Only the
			// background and focus rectangle are painted then.
			if (ea.Index < 0) return;

			ComboboxExItem cbItem = (ComboboxExItem)Items[ea.Index];
	        
			Size szImage = imageList != null? imageList.ImageSize : new Size(0,0);
			Rectangle rcItem = ea.Bounds;	// item rectangle


			Color cr = cbItem.Color;
			// Color equality also compares whether a colour is a named colour, so only Color.Black
			// matches here; a black built with FromArgb(0,0,0) is drawn as that black.
			if (cr == Color.Black)			// if color is black, use ForeColor instead
				cr = ea.ForeColor;

			
			// Example: with 3 images, index 3 falls to the else branch, so the text is drawn at
			// the indent alone with no gap left for an image.
			if (cbItem.ImageIndex != -1 && imageList != null && imageList.Images.Count > cbItem.ImageIndex)
			{

				imageList.Draw(ea.Graphics, rcItem.Left + cbItem.Indent * _nIndent, rcItem.Top, cbItem.ImageIndex);

				using (Brush br = new SolidBrush(cr))
				{
					// Example: Indent 2 with 16-pixel images puts the image at Left+20 and the
					// text at Left+36.
					ea.Graphics.DrawString(cbItem.Text, ea.Font, br , rcItem.Left + szImage.Width + cbItem.Indent * _nIndent, rcItem.Top);
				}
			}
			else 
			{
				using (Brush br = new SolidBrush(cr))
				{
					ea.Graphics.DrawString(cbItem.Text, ea.Font, br, rcItem.Left + cbItem.Indent * _nIndent, rcItem.Top);
				}
			}
			// The base call raises the DrawItem event, so subscribers can draw on top of this
			// output.
			base.OnDrawItem(ea);
		}




		#region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
		#endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
	#endregion
}
