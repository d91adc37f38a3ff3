/*
 * Holds the look and editing settings of grid cells and paints a cell from them. Instances are
 * built read-only; Clone yields a writable deep copy, and every setter, including the chainable
 * Set* methods that return the same instance, throws while read-only. Text alignment, wrapping and
 * direction live as flags of one StringFormat, which both the alignment properties and the
 * painting code read. PaintCell drives painting: it fills the background, optionally narrows the
 * rectangle so text stays in the visible client area, then calls PaintImageAndText, which either
 * measures or draws, and finally PaintBorders.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace BrireVel
{
	/// <summary>
	/// Defines colors and settings of cells.
	/// </summary>
	[ Serializable ]
	public class CellVisualProperties : IDisposable
	{
		/// <summary>Defines the visible fixation of the cell.</summary>
		[ Flags ]
		public enum VisibleAlignmentFlags
		{
			/// <summary>The text visible fixation is disabled.</summary>
			VANone = 0,
			/// <summary>Fixes the text to be always visible horizontally.</summary>
			VAHorizontal = 1,
			/// <summary>Fixes the text to be always visible vertically.</summary>
			VAVertical = 2,
			/// <summary>Apply both horizontal and vertical fixation.</summary>
			VABoth = VAHorizontal | VAVertical,
			/// <summary>Same as VAVertical: the text shifts down from the cell's origin to stay visible.</summary>
			ShiftVertFromOrigin = VAVertical
		}

		/// <summary>
		/// Zero (VANone) by default, so PaintCell skips the keep-visible adjustment until a flag is
		/// set.
		/// </summary>
		private VisibleAlignmentFlags m_vaDoVisibleAlignment;

		/// <summary>
		/// One StringFormat holds text alignment, line alignment, wrapping and direction flags.
		/// Starting with NoWrap means WordWrap reads false until the flag is cleared.
		/// TextAlignment, WordWrap and the direction properties all edit this object in place.
		/// </summary>
		private StringFormat				m_StringFormat = new StringFormat( StringFormatFlags.NoFontFallback |
																				StringFormatFlags.NoWrap );
		/// <summary>
		/// Null means PaintCell falls back to the grid's font.
		/// </summary>
		private Font						m_Font = null;
		private AcceptsReturnFlags			m_AcceptsReturn = AcceptsReturnFlags.AltEnter;
		private Color						m_BackColor = Color.FromKnownColor( KnownColor.Window ),
											m_ForeColor = Color.FromKnownColor( KnownColor.WindowText ),
											m_SelectionForeColor = Color.FromKnownColor( KnownColor.HighlightText ),
											m_SelectionBackColor = Color.FromKnownColor( KnownColor.Highlight );
		/// <summary>
		/// Shared, not copied, by Clone, since the shallow copy keeps the same reference.
		/// </summary>
		private System.Windows.Forms.Cursor	m_Cursor = null;
		private System.Drawing.Image		m_Image = null;
		private bool						m_imgStretch = false;
		private bool						m_AlignTextToImage = true;
		/// <summary>
		/// Used only when ImageStretch is false; the setter turns any undefined value into
		/// MiddleLeft.
		/// </summary>
		private ContentAlignment			m_ImageAlignment =	ContentAlignment.MiddleLeft;
		/// <summary>
		/// Each side starts with its own Border instance, so SetAllBorderColor and
		/// SetAllBorderWidth, which mutate borders in place, touch only the four sides of this
		/// object unless SetAllBorder made them share one. The painting code reads Width from all
		/// four without null checks, and the setters keep them non-null by ignoring null.
		/// </summary>
		private Border						m_FocusBorder = new Border( Color.FromKnownColor( KnownColor.Highlight ), 3f ),
											m_FocusBorderInactive = new Border( Color.FromKnownColor( KnownColor.Gray ), 3f ),
											m_TopBorder = new Border( Color.LightGray, 1f ),
											m_BottomBorder = new Border( Color.LightGray, 1f ),
											m_LeftBorder = new Border( Color.LightGray, 1f ),
											m_RightBorder = new Border( Color.LightGray, 1f );
		private EditableMode				m_EditableMode = EditableMode.F2Key | EditableMode.DoubleClick |
																EditableMode.SingleClickOverFocusedCell;
		private bool						m_bKeepEditorOnLeave = false;
		private bool						m_bMouseDragResize = false;

		/// <summary>
		/// Static, so one holder is shared by every instance, including Default and all clones;
		/// setting MouseDragSensitivity on any writable instance changes it for all.
		/// </summary>
		public static MouseDragSensitivityHolder m_MouseDragSensitivity = new MouseDragSensitivityHolder();
		/// <summary>
		/// Starts true, so every instance from the constructor, Default included, is read-only;
		/// only Clone clears it.
		/// </summary>
		private bool m_bIsReadOnly = true;

		public CellVisualProperties()
		{
		}

		public void Dispose()
		{
			// Only drops the references; none of these objects gets its own Dispose call here.
			m_StringFormat				= null;
			m_Font						= null;
			m_Cursor					= null;
			m_Image						= null;
			m_FocusBorder				= null;
			m_FocusBorderInactive		= null;
			m_TopBorder					= null;
			m_BottomBorder				= null;
			m_LeftBorder				= null;
			m_RightBorder				= null;
		}

		/// <summary>Default cell visual properties instance. Use Clone method to make a copy of it.</summary>
		public static readonly CellVisualProperties Default = new CellVisualProperties();

		/// <summary>Defines wether the cell visualization property can be changed.</summary>
		[ System.ComponentModel.Browsable( false ) ]
		public virtual bool IsReadOnly
		{
			get { return m_bIsReadOnly; }
			set
			{
				// Freezing is one-way: false is rejected, so a writable clone can be made
				// read-only but never reopened.
				if ( value == false ) throw new ArgumentException("Can only set true");
				m_bIsReadOnly = value;
			}
		}

		/// <summary>Clones a new read-write CellVisualProperties instance.</summary>
		public virtual CellVisualProperties Clone()
		{
			// shallow copy
			CellVisualProperties s = (CellVisualProperties) MemberwiseClone();
			// Deep
			s.m_bIsReadOnly				= false;
			// StringFormat is copied because TextAlignment, WordWrap and the direction setters
			// change it in place; sharing it would let a clone alter the source, Default included.
			s.m_StringFormat			= new StringFormat( this.m_StringFormat );
			// Image and font are copied only when set; null stays null.
			if ( this.m_Image != null )
				s.m_Image				= Utility.ImageClone( m_Image );
			if ( this.m_Font != null )
				s.m_Font				= (Font) this.m_Font.Clone();

			// Borders are copied because SetAllBorderColor and SetAllBorderWidth mutate Border
			// objects in place. The cursor and the static MouseDragSensitivity remain shared with
			// the source.
			s.m_FocusBorder				= new Border( this.m_FocusBorder );
			s.m_FocusBorderInactive		= new Border( this.m_FocusBorderInactive );
			s.m_TopBorder				= new Border( this.m_TopBorder );
			s.m_BottomBorder			= new Border( this.m_BottomBorder );
			s.m_LeftBorder				= new Border( this.m_LeftBorder );
			s.m_RightBorder				= new Border( this.m_RightBorder );

			return s;
		}

		/// <summary>Gets or sets the StringFormat used to print the cell text.</summary>
		[ System.ComponentModel.Browsable( false ) ]
		public virtual StringFormat StringFormat
		{
			get { return m_StringFormat; }
			set
			{
				// Same guard as every setter below: a read-only instance throws
				// ObjectIsReadOnlyException before any change is made.
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_StringFormat = value;
			}
		}

		/// <summary>Gets or sets the text alignment.</summary>
		public virtual ContentAlignment TextAlignment
		{
			get
			{
				// Reads the combined vertical and horizontal alignment back from the StringFormat
				// through the Utility tests; any combination not matched below ends at
				// MiddleCenter.
				if ( Utility.IsBottom( this.StringFormat ) && Utility.IsLeft( this.StringFormat ) )
					return ContentAlignment.BottomLeft;
				else if ( Utility.IsBottom( this.StringFormat ) && Utility.IsRight( this.StringFormat ) )
					return ContentAlignment.BottomRight;
				else if ( Utility.IsBottom( this.StringFormat ) && Utility.IsCenter( this.StringFormat ) )
					return ContentAlignment.BottomCenter;
				else if ( Utility.IsTop( this.StringFormat ) && Utility.IsLeft( this.StringFormat ) )
					return ContentAlignment.TopLeft;
				else if ( Utility.IsTop( this.StringFormat ) && Utility.IsRight( this.StringFormat ) )
					return ContentAlignment.TopRight;
				else if ( Utility.IsTop( this.StringFormat ) && Utility.IsCenter( this.StringFormat ) )
					return ContentAlignment.TopCenter;
				else if ( Utility.IsMiddle( this.StringFormat ) && Utility.IsLeft( this.StringFormat ) )
					return ContentAlignment.MiddleLeft;
				else if ( Utility.IsMiddle( this.StringFormat ) && Utility.IsRight( this.StringFormat ) )
					return ContentAlignment.MiddleRight;
				return ContentAlignment.MiddleCenter;
			}
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");

				// Vertical part goes to LineAlignment: Far for bottom, Near for top, Center
				// otherwise. Example: BottomRight gives LineAlignment Far and Alignment Far.
				if ( Utility.IsBottom( value ) )
					this.StringFormat.LineAlignment = StringAlignment.Far; // bottom
				else if( Utility.IsTop( value ) )
					this.StringFormat.LineAlignment = StringAlignment.Near; // top
				else
					this.StringFormat.LineAlignment = StringAlignment.Center; // center

				// Horizontal part goes to Alignment with the same Near, Center, Far mapping.
				if ( Utility.IsLeft( value ) )
					this.StringFormat.Alignment = StringAlignment.Near; // left
				else if ( Utility.IsRight( value ) )
					this.StringFormat.Alignment = StringAlignment.Far; // right
				else
					this.StringFormat.Alignment = StringAlignment.Center; // center
			}
		}

		/// <summary>Sets the text alignment.</summary>
		public CellVisualProperties SetTextAlignment( ContentAlignment textAlignment )
		{
			// Goes through the property, so it throws on a read-only instance, and returns this so
			// calls can be strung together, as all Set* methods do.
			this.TextAlignment = textAlignment;
			return this;
		}

		/// <summary>Gets or sets whether the text can be break to the next line when it is wider than width of the cell.</summary>
		public virtual bool WordWrap
		{
			// True when the NoWrap flag is clear; PaintImageAndText passes this StringFormat to
			// MeasureString and DrawString, so wrapping follows it.
			get { return ( this.StringFormat.FormatFlags & StringFormatFlags.NoWrap ) == 0; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");

				// Toggles only NoWrap, keeping the other format flags such as NoFontFallback.
				if ( value == true )
					this.StringFormat.FormatFlags &= ~StringFormatFlags.NoWrap;
				else
					this.StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
			}
		}

		/// <summary>Sets whether the text can be break to the next line when it is wider than width of the cell.</summary>
		public CellVisualProperties SetWordWrap( bool bWordWrap )
		{
			this.WordWrap = bWordWrap;
			return this;
		}

		/// <summary>Determines if the cell accepts a multi-line edition..</summary>
		public virtual AcceptsReturnFlags AcceptsReturn
		{
			get { return m_AcceptsReturn; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_AcceptsReturn = value;
			}
		}

		/// <summary>Determines if the cell accepts a multi-line edition.</summary>
		public CellVisualProperties SetAcceptsReturn( AcceptsReturnFlags flAcceptsReturn )
		{
			this.AcceptsReturn = flAcceptsReturn;
			return this;
		}

		/// <summary>Determines a visible fixation type.</summary>
		public virtual VisibleAlignmentFlags DoVisibleAlignment
		{
			get
			{
				return m_vaDoVisibleAlignment;
			}
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_vaDoVisibleAlignment = value;
			}
		}

		/// <summary>Determines a visible fixation type.</summary>
		public CellVisualProperties SetDoVisibleAlignment( VisibleAlignmentFlags vaDoVisibleAlignment )
		{
			this.DoVisibleAlignment = vaDoVisibleAlignment;
			return this;
		}

		/// <summary>Determines whether the text direction must be vertical.</summary>
		public virtual bool DirectionVertical
		{
			get { return ( this.m_StringFormat.FormatFlags & StringFormatFlags.DirectionVertical ) != 0; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");

				// Edits m_StringFormat directly and changes only the DirectionVertical bit.
				if ( value == false )
					this.m_StringFormat.FormatFlags &= ~StringFormatFlags.DirectionVertical;
				else
					this.m_StringFormat.FormatFlags |= StringFormatFlags.DirectionVertical;
			}
		}

		/// <summary>Determines whether the text direction must be vertical.</summary>
		public CellVisualProperties SetDirectionVertical( bool bVerticalDirection )
		{
			this.DirectionVertical = bVerticalDirection;
			return this;
		}

		/// <summary>Determines whether the text direction is right to left.</summary>
		public virtual bool RightToLeftDirection
		{
			get { return ( this.m_StringFormat.FormatFlags & StringFormatFlags.DirectionRightToLeft ) != 0; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");

				// Changes only the DirectionRightToLeft bit of the shared format flags.
				if ( value == false )
					this.m_StringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
				else
					this.m_StringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
		}

		/// <summary>Determines whether the text direction is right to left.</summary>
		public CellVisualProperties SetRightToLeftDirection( bool bRightToLeftDirection )
		{
			this.RightToLeftDirection = bRightToLeftDirection;
			return this;
		}

		/// <summary>Font of the cell text.</summary>
		public virtual Font Font
		{
			get { return m_Font; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_Font = value;
			}
		}

		/// <summary>Font of the cell text.</summary>
		public CellVisualProperties SetFont( Font font )
		{
			this.Font = font;
			return this;
		}

		/// <summary>Background color.</summary>
		public virtual Color BackColor
		{
			get { return m_BackColor; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_BackColor = value;
			}
		}

		/// <summary>Background color.</summary>
		public CellVisualProperties SetBackColor( Color backColor )
		{
			this.BackColor = backColor;
			return this;
		}

		/// <summary>Foreground color (the text color).</summary>
		public virtual Color ForeColor
		{
			get { return m_ForeColor; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_ForeColor = value;
			}
		}

		/// <summary>Foreground color (the text color).</summary>
		public CellVisualProperties SetForeColor( Color foreColor )
		{
			this.ForeColor = foreColor;
			return this;
		}

		/// <summary>Foreground color (the text color) when the cell is selected.</summary>
		public virtual Color SelectionForeColor
		{
			get { return m_SelectionForeColor; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_SelectionForeColor = value;
			}
		}

		/// <summary>Foreground color (the text color) when the cell is selected.</summary>
		public CellVisualProperties SetSelectionForeColor( Color foreColor )
		{
			this.SelectionForeColor = foreColor;
			return this;
		}

		/// <summary>Background color when the cell is selected.</summary>
		public virtual Color SelectionBackColor
		{
			get { return m_SelectionBackColor; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_SelectionBackColor = value;
			}
		}

		/// <summary>Background color when the cell is selected.</summary>
		public CellVisualProperties SetSelectionBackColor( Color backColor )
		{
			this.SelectionBackColor = backColor;
			return this;
		}

		/// <summary>Cursor when the mouse is over the cell.</summary>
		public virtual Cursor Cursor
		{
			get { return m_Cursor; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_Cursor = value;
			}
		}

		/// <summary>Cursor when the mouse is over the cell.</summary>
		public CellVisualProperties SetCursor( Cursor cursor )
		{
			this.Cursor = cursor;
			return this;
		}

		/// <summary>Image visible in the background of the cell.</summary>
		public virtual Image Image
		{
			get { return m_Image; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_Image = value;
			}
		}

		/// <summary>Image visible in the background of the cell.</summary>
		public CellVisualProperties SetImage( Image image )
		{
			this.Image = image;
			return this;
		}

		/// <summary>Determines if the Image is stretched to fill the cell.</summary>
		public virtual bool ImageStretch
		{
			get { return m_imgStretch; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_imgStretch = value;
			}
		}

		/// <summary>Sets the Image to fill the cell.</summary>
		public CellVisualProperties SetImageStretch( bool stretch )
		{
			this.ImageStretch = stretch;
			return this;
		}

		/// <summary>Determines whether the text is aligned according of the position of the image.</summary>
		public virtual bool AlignTextToImage
		{
			get { return m_AlignTextToImage; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_AlignTextToImage = value;
			}
		}

		/// <summary>Determines the alignment of the image in the cell.</summary>
		public virtual ContentAlignment ImageAlignment
		{
			get { return m_ImageAlignment; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				// Enum.IsDefined rejects combined or unknown values; such input is stored as
				// MiddleLeft instead of throwing, so painting sees a named value.
				if ( Enum.IsDefined( typeof(ContentAlignment), value ) == false )
					m_ImageAlignment = ContentAlignment.MiddleLeft;
				else
					m_ImageAlignment = value;
			}
		}

		/// <summary>Determines the alignment of the image in the cell.</summary>
		public CellVisualProperties SetImageAlignment( ContentAlignment imageAlignment )
		{
			this.ImageAlignment = imageAlignment;
			return this;
		}

		/// <summary>Board border when a cell is focused.</summary>
		public virtual Border FocusBorder
		{
			get { return m_FocusBorder; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				// A null border is ignored, keeping the field non-null for the painting code.
				if ( value != null )
					m_FocusBorder = value;
			}
		}

		/// <summary>Border of the cell when a cell is focused.</summary>
		public CellVisualProperties SetFocusBorder( Border border )
		{
			this.FocusBorder = border;
			return this;
		}

		/// <summary>Board border when a cell is focused but without focus.</summary>
		public virtual Border FocusBorderInactive
		{
			get { return m_FocusBorderInactive; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				if ( value != null )
					m_FocusBorderInactive = value;
			}
		}

		/// <summary>Board border when a cell is focused but without focus.</summary>
		public CellVisualProperties SetFocusBorderInactive( Border border )
		{
			this.FocusBorderInactive = border;
			return this;
		}

		/// <summary>Border in the top of a cell.</summary>
		public virtual Border TopBorder
		{
			get { return m_TopBorder; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				if ( value != null )
					m_TopBorder = value;
			}
		}

		/// <summary>Border in the top of a cell.</summary>
		public CellVisualProperties SetTopBorder( Border border )
		{
			this.TopBorder = border;
			return this;
		}

		/// <summary>Border in the bottom of a cell.</summary>
		public virtual Border BottomBorder
		{
			get { return m_BottomBorder; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				if ( value != null )
					m_BottomBorder = value;
			}
		}

		/// <summary>Border in the bottom of a cell.</summary>
		public CellVisualProperties SetBottomBorder( Border border )
		{
			this.BottomBorder = border;
			return this;
		}

		/// <summary>Border in the left of a cell.</summary>
		public virtual Border LeftBorder
		{
			get { return m_LeftBorder; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				if ( value != null )
					m_LeftBorder = value;
			}
		}

		/// <summary>Border in the left of a cell.</summary>
		public CellVisualProperties SetLeftBorder( Border border )
		{
			this.LeftBorder = border;
			return this;
		}

		/// <summary>Border in the right of a cell.</summary>
		public virtual Border RightBorder
		{
			get { return m_RightBorder; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				if ( value != null )
					m_RightBorder = value;
			}
		}

		/// <summary>Border in the right of a cell.</summary>
		public CellVisualProperties SetRightBorder( Border border )
		{
			this.RightBorder = border;
			return this;
		}

		/// <summary>Defines all borders to the same value.</summary>
		public CellVisualProperties SetAllBorder( Border border )
		{
			// All four sides receive the same Border instance, so a later SetColor or SetWidth
			// through one side shows on all four.
			this.TopBorder		= border;
			this.BottomBorder	= border;
			this.LeftBorder		= border;
			this.RightBorder	= border;
			return this;
		}

		/// <summary>Defines the all borders (Left, Top, etc.) to the same color.</summary>
		public CellVisualProperties SetAllBorderColor( Color color )
		{
			// The explicit check is needed because SetColor acts on the Border objects themselves
			// and bypasses this class's setters.
			if ( IsReadOnly )
				throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
			// Mutates the existing Border objects in place; after SetAllBorder these are one
			// shared instance, which then gets the same value four times.
			this.TopBorder.SetColor	( color );
			this.BottomBorder.SetColor( color );
			this.LeftBorder.SetColor( color );
			this.RightBorder.SetColor( color );
			return this;
		}

		/// <summary>Defines the all borders (Left, Top, etc.) to the same width.</summary>
		public CellVisualProperties SetAllBorderWidth( float width )
		{
			// Widths change on the existing Border objects; PaintImageAndText insets content by
			// these widths and PaintBorders skips sides whose width truncates to 0.
			if ( IsReadOnly )
				throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
			this.TopBorder.SetWidth( width );
			this.BottomBorder.SetWidth( width );
			this.LeftBorder.SetWidth( width );
			this.RightBorder.SetWidth( width );
			return this;
		}
    
		/// <summary>Configures borders to look shadowed (3D borders).</summary>
		public CellVisualProperties FormatCommonBorderStyles( CommonBorderStyle p_Style, float p_width, Color p_ShadowColor, Color p_LightColor )
		{
			//
			// few tests to fill custom borders to common styles.
			//
			if ( p_Style == CommonBorderStyle.Inset )
			{
				// Inset puts shadow on top and left and light on bottom and right. Each side gets
				// a new Border, and on a read-only instance the first assignment throws before
				// anything changes.
				this.TopBorder		= new Border( p_ShadowColor, p_width );
				this.LeftBorder		= new Border( p_ShadowColor, p_width );
				this.BottomBorder	= new Border( p_LightColor, p_width );
				this.RightBorder	= new Border( p_LightColor, p_width );
			}
			else if ( p_Style == CommonBorderStyle.Raised )
			{
				// Raised is the mirror of Inset: light on top and left, shadow on bottom and
				// right.
				this.TopBorder		= new Border( p_LightColor, p_width );
				this.LeftBorder		= new Border( p_LightColor, p_width );
				this.BottomBorder	= new Border( p_ShadowColor, p_width );
				this.RightBorder	= new Border( p_ShadowColor, p_width );
			}
			else
			{
				// Any other style draws all four sides in the shadow colour and ignores the light
				// colour.
				this.TopBorder		= new Border( p_ShadowColor, p_width );
				this.LeftBorder		= new Border( p_ShadowColor, p_width );
				this.BottomBorder	= new Border( p_ShadowColor, p_width );
				this.RightBorder	= new Border( p_ShadowColor, p_width );
			}

			return this;
		}

		/// <summary>Defines the different way to edit the cell.</summary>
		public virtual EditableMode EditableMode
		{
			get { return m_EditableMode; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_EditableMode = value;
			}
		}

		/// <summary>Defines the different way to edit the cell.</summary>
		public CellVisualProperties SetEditableMode( EditableMode editableMode )
		{
			this.EditableMode = editableMode;
			return this;
		}

		/// <summary>Defines if the edition is finalized when the focus is moved out of a cell.</summary>
		public bool KeepEditorOnLeave
		{
			get { return m_bKeepEditorOnLeave; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_bKeepEditorOnLeave = value;
			}
		}

		/// <summary>Defines if the edition is finalized when the focus is moved out of a cell.</summary>
		public CellVisualProperties SetKeepEditorOnLeave( bool bKeepEditorOnLeave )
		{
			this.KeepEditorOnLeave = bKeepEditorOnLeave;
			return this;
		}

		/// <summary>Determines if the borders of the cell can be resized using the mouse.</summary>
		public virtual bool MouseDragResize
		{
			get { return m_bMouseDragResize; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				m_bMouseDragResize = value;
			}
		}

		/// <summary>Determines if the borders of the cell can be resized using the mouse.</summary>
		public CellVisualProperties SetMouseDragResize( bool bMouseDragResize )
		{
			this.MouseDragResize = bMouseDragResize;
			return this;
		}

		/// <summary>Defines the sensibility of the mouse when using the drag-resize mode.</summary>
		public virtual MouseDragSensitivityHolder MouseDragSensitivity
		{
			get { return m_MouseDragSensitivity; }
			set
			{
				if ( m_bIsReadOnly )
					throw new ObjectIsReadOnlyException("CellVisualProperties is readonly.");
				// Only a non-null holder replaces the static one; because the field is static, the
				// change applies to every instance.
				if ( value != null && (object) value != null )
					m_MouseDragSensitivity = value;
			}
		}

		/// <summary>
		/// Paints one cell taken from the grid indexer at ptCell, X being the column and Y the row.
		/// Order matters: background first, then image and text, then borders, so borders end up on
		/// top. When PaintCellsBackground is false the background is white and text and borders are
		/// black.
		/// </summary>
		internal void PaintCell( Point ptCell, GridAbstract grid, PaintEventArgsEx e )
		{
			// Get Rectangle
			Rectangle	rcDisplay	= grid[ptCell].DisplayRectangle;

			// Background is left alone while the cell is being edited.
			if ( grid[ptCell].IsEditing == false )
			{
				// Paint Background
				if ( grid[ptCell].Select == true && grid[ptCell].Focused == false )
				{
					// A selected but unfocused cell uses the selection back colour; a focused cell
					// keeps BackColor even when selected.
					using( SolidBrush brush = new SolidBrush( e.PaintCellsBackground ? this.SelectionBackColor : Color.White ) )
						grid[ptCell].Cell_PaintBackground( e, rcDisplay, brush );
				}
				else
				{
					using( SolidBrush brush = new SolidBrush( e.PaintCellsBackground ? this.BackColor : Color.White ) )
						grid[ptCell].Cell_PaintBackground( e, rcDisplay, brush );
				}
			}
	
	
			// Get Font & Text
			Color	crText	= e.PaintCellsBackground ? (grid[ptCell].Select && grid[ptCell].Focused == false ? this.SelectionForeColor : this.ForeColor ) : Color.Black;
			// Falls back to the grid's font when none is set here. The text colour just above
			// follows the background rule: selection fore colour only for a selected, unfocused
			// cell.
			Font	fntText	= this.Font == null ? grid.Font : this.Font;

			// Do the Visible alignment
			if ( ( this.DoVisibleAlignment & VisibleAlignmentFlags.VABoth ) != VisibleAlignmentFlags.VANone 
				&& e.InPrinting == false )
			{
				// Measure-only call (last argument true): draws nothing and returns the
				// image-and-text size, used to decide whether the visible part of the cell is too
				// small. The adjustment is skipped while printing.
				Size	sizeText	= this.PaintImageAndText( e, rcDisplay, grid[ptCell].DisplayText, crText, fntText, true );
				Rectangle	rcClient	= grid.ClientRectangle;
				// For a cell past the frozen columns, the frozen area is cut off the left of the
				// client rectangle so the text is kept visible in the scrolling part only.
				// Example: one fixed column whose Right is 49 gives 50, moving the client's left
				// edge to 50. Cells inside the frozen columns keep the full client rectangle.
				int		FixedColWidth = ptCell.X >= grid.Columns.FixedColumns && grid.Columns.FixedColumns > 0
											? grid.Columns[ grid.Columns.FixedColumns - 1 ].Right + 1
											: 0;
				rcClient.X		+= FixedColWidth;
				rcClient.Width	-= FixedColWidth;
				// Same treatment for frozen rows at the top.
				int		FixedRowHeight	= ptCell.Y >= grid.Rows.FixedRows && grid.Rows.FixedRows > 0
											? grid.Rows[ grid.Rows.FixedRows - 1 ].Bottom + 1
											: 0;
				rcClient.Y		+= FixedRowHeight;
				rcClient.Height	-= FixedRowHeight;

				// Visible part of the cell; empty when the cell lies wholly outside the client
				// area.
				Rectangle	rcDisplayReal	= Rectangle.Intersect( rcDisplay, rcClient );
				if ( ( DoVisibleAlignment & VisibleAlignmentFlags.VAHorizontal ) != VisibleAlignmentFlags.VANone )
				{
					// Only when the visible part is narrower than the text is it widened to the
					// text width plus the right border width and a 3-pixel margin.
					if ( rcDisplayReal.Width < sizeText.Width )
					{
						// A cell starting left of the control's origin has its text anchored at
						// the right end of what is visible. Example: cell X -100 and Right 80,
						// client Right 500, text width 60, right border 1: X = 80 - 60 - 1 - 3 =
						// 16, width 64.
						if( rcDisplay.X < 0 )
							rcDisplayReal.X = Math.Min( rcDisplay.Right, rcClient.Right ) - sizeText.Width - (int) RightBorder.Width - 3;
						rcDisplayReal.Width = sizeText.Width + (int) RightBorder.Width + 3;
					}
					// The rectangle used below for image, text and borders becomes this visible
					// rectangle, so the borders are drawn around the shifted area rather than the
					// full cell.
					rcDisplay.X			= rcDisplayReal.X;
					rcDisplay.Width		= rcDisplayReal.Width;
				}

				if ( ( DoVisibleAlignment & VisibleAlignmentFlags.VAVertical ) != VisibleAlignmentFlags.VANone )
				{
					// Vertical counterpart, using the bottom border width and the same 3-pixel
					// margin.
					if ( rcDisplayReal.Height < sizeText.Height )
					{
						if( rcDisplay.Y < 0 )
							rcDisplayReal.Y = Math.Min( rcDisplay.Bottom, rcClient.Bottom ) - sizeText.Height - (int) BottomBorder.Width - 3;
						rcDisplayReal.Height = sizeText.Height + (int) BottomBorder.Width + 3;
					}
					rcDisplay.Y			= rcDisplayReal.Y;
					rcDisplay.Height	= rcDisplayReal.Height;
				}
			}

			// Paint Image & Text
			CellAbstract cell = grid[ptCell];
			// Owner-drawn cells get the adjusted rectangle, colour and font and paint themselves;
			// otherwise the routine used for measuring now draws.
			if ( cell.OwnerDrawn == false )
				this.PaintImageAndText( e, rcDisplay, cell.DisplayText, crText, fntText, false );
			else
				cell.On_OwnerDraw( e, rcDisplay, crText, fntText );
	
			// Paint Borders
			this.PaintBorders( e, rcDisplay, ptCell.X == grid.Columns.Count - 1, ptCell.Y == grid.Rows.Count - 1 );
		}

		// Paint Focus Border
		internal static void PaintDraggingFocusBorder( Graphics	gr,
														Border	borderFocus,
														Color	crBack,
														Rectangle	rcBorder )
		{
			// Hatched pen mixing the back colour and the focus border colour; the helper draws
			// rcBorder with it, and pen and brush are disposed right after.
			HatchBrush	hatch = new HatchBrush( HatchStyle.DarkDownwardDiagonal, crBack, borderFocus.Color );
			Pen			pen = new Pen( hatch, borderFocus.Width );
			Utility.DrawRectangleWithExternBound( gr, pen, rcBorder );
			pen.Dispose();
			hatch.Dispose();
		}

		// Paint Focus Border
		internal static void PaintFocusBorder( PaintEventArgsEx e,
												Border	borderFocus,
												Rectangle	rcBorder )
		{
			// Outline of rcBorder in the focus border's colour and width, or black when
			// PaintCellsBackground is false; the pen is disposed after the draw.
			Pen		pen = new Pen( e.PaintCellsBackground ? borderFocus.Color : Color.Black , borderFocus.Width );
			Utility.DrawRectangleWithExternBound( e.Graphics, pen, rcBorder );
			pen.Dispose();
		}

		// Paints text and image of a cell and return the size taken by theses objects.
		internal Size PaintImageAndText( PaintEventArgsEx e,
								Rectangle	rcDisplay,
								string		strText,
								Color		crText,
								Font		fntText,
								bool		bMeasureSize )
		{
			// Two modes chosen by bMeasureSize: true returns the size of image plus text without
			// drawing, false draws them and returns an empty size. Content sits inside the
			// borders, so the area is inset by each border width. Example: a 100x20 cell with all
			// borders 1 gives a 98x18 area starting at (1,1).
			RectangleF	rectBounds	= (RectangleF) rcDisplay;
			rectBounds.Y		+= this.TopBorder.Width;
			rectBounds.X		+= this.LeftBorder.Width;
			rectBounds.Width	-= this.LeftBorder.Width;
			rectBounds.Width	-= this.RightBorder.Width;
			rectBounds.Height	-= this.TopBorder.Width;
			rectBounds.Height	-= this.BottomBorder.Width;

			Size		sizeTaken	= new Size(0,0);
			// The image is handled first so its size can be combined with the text size below.
			if ( Image != null )
			{
				// A stretched image fills the whole inner area, so its measured size is that area.
				if ( ImageStretch == true )
				{
					if ( bMeasureSize == false )
					{
						e.Graphics.DrawImage( Image, rectBounds );
					}
					else
					{
						sizeTaken.Width		= (int) rectBounds.Width;
						sizeTaken.Height	= (int) rectBounds.Height;
					}
				}
				else
				{
					if ( bMeasureSize == false )
					{
						RectangleF	rectTo	= rectBounds;
						// Without text alignment, or with empty text, the image goes where
						// ImageAlignment puts it; the target is clipped to the inner area and only
						// its top-left is used for drawing.
						if ( this.AlignTextToImage == false || strText == "" )
						{
							PointF ptImageAlignTo = GetObjAlignment( this.ImageAlignment, (int) rectBounds.Left, (int) rectBounds.Top,
								(int) rectBounds.Width, (int) rectBounds.Height, Image.Width, Image.Height );
							rectTo.Intersect( new RectangleF( ptImageAlignTo, Image.PhysicalDimension ) );
						}
						else
						{
							// Otherwise the image is placed where the text block starts. A
							// recursive measure over a practically unbounded 32000 square gives
							// the size of image and text together, and that block is positioned by
							// TextAlignment. Example: area height 40, block height 14, middle
							// alignment: Y moves down by 13.
							Size sizeText = this.PaintImageAndText( e, new Rectangle(0,0,32000,32000), strText, crText, fntText, true );
							if ( Utility.IsTop( this.TextAlignment ) )
								rectTo.Y = rectTo.Y;
							else if ( Utility.IsBottom( this.TextAlignment ) )
								rectTo.Y = rectTo.Bottom - sizeText.Height;
							else
								rectTo.Y += (rectTo.Height - sizeText.Height) / 2;

							// Horizontal placement by the same rule: left keeps X, right puts it
							// at Right minus block width, centre splits the spare width.
							if ( Utility.IsLeft( this.TextAlignment ) )
								rectTo.X = rectTo.X;
							else if ( Utility.IsRight( this.TextAlignment ) )
								rectTo.X = rectTo.Right - sizeText.Width;
							else
								rectTo.X += (rectTo.Width - sizeText.Width) / 2;
						}
						// Drawn at a point, so the image keeps its own size and is not scaled to
						// the cell.
						e.Graphics.DrawImage( Image, Rectangle.Truncate( rectTo ).Location );
					}
					else
					{
						// The measured size of an unstretched image is its own width and height.
						sizeTaken.Width		= Image.Width;
						sizeTaken.Height	= Image.Height;
					}
				}
			}

			// With null or empty text, only the image size, or zero, is returned.
			if ( strText == null || strText.Length == 0 )
				return sizeTaken;

			// Compute areas to place text
			RectangleF rectText = rectBounds;
			// With text aligned to an unstretched image, the text area loses the image's strip on
			// the side ImageAlignment names. Example: a 16-pixel-wide image aligned left moves the
			// text 16 to the right and narrows it by 16.
			if ( Image != null && ImageStretch == false && AlignTextToImage == true )
			{
				if ( Utility.IsBottom( ImageAlignment ) )
					rectText.Height -= Image.Height;
				if ( Utility.IsTop( ImageAlignment ) )
				{
					rectText.Y += Image.Height;
					rectText.Height -= Image.Height;
				}
				if ( Utility.IsLeft( ImageAlignment ) )
				{
					rectText.X += Image.Width;
					rectText.Width -= Image.Width;
				}
				if ( Utility.IsRight( ImageAlignment ) )
					rectText.Width -= Image.Width;
			}

			// Paint or measure the area taken by the text.
			if ( bMeasureSize == true )
			{
				// Width is capped at the text area, so with wrapping on, long text is measured
				// over several lines.
				SizeF	size = e.Graphics.MeasureString( strText, fntText, (int) rectText.Width, this.StringFormat );
				if ( Image != null && ImageStretch == false && AlignTextToImage == true )
				{
					// Image above or below: heights add and the wider one wins. Image beside:
					// widths add and the taller one wins. Example: a 16x16 image on the left with
					// 40x13 text gives 56x16.
					if ( Utility.IsBottom( ImageAlignment ) || Utility.IsTop( ImageAlignment ) )
					{
						sizeTaken.Width		= Math.Max( sizeTaken.Width, (int) size.Width );
						sizeTaken.Height	+= (int) size.Height;
					}
					else if ( Utility.IsLeft( ImageAlignment ) || Utility.IsRight( ImageAlignment ) )
					{
						sizeTaken.Height	= Math.Max( sizeTaken.Height, (int) size.Height );
						sizeTaken.Width		+= (int) size.Width;
					}
				}
				else
				{
					// Plain text, or text over a stretched or independently placed image, replaces
					// any image size with the text size alone.
					sizeTaken.Width		= (int) size.Width;
					sizeTaken.Height	= (int) size.Height;
				}
			}
			else
			{
				// Nothing is drawn when the inner area has no width or height left after the
				// border insets.
				if ( rectBounds.Width > 0 && rectBounds.Height > 0 )
				{
					using( SolidBrush brush = new SolidBrush( crText ) )
					{
						// While printing, a temporary font scaled by the page scale is built and
						// disposed after the draw; the caller's font is not touched.
						if ( e.InPrinting )
							fntText = new Font( fntText.FontFamily, fntText.Size * e.Graphics.PageScale,
								fntText.Style, fntText.Unit, fntText.GdiCharSet, fntText.GdiVerticalFont );
						e.Graphics.DrawString( strText, fntText, brush, rectText, this.StringFormat );
						if ( e.InPrinting )
							fntText.Dispose();
					}
				}
			}
			return sizeTaken;
		}

		// Paints several border types around an cell.
		private void PaintBorders( PaintEventArgsEx e,
			Rectangle	displayRectangle,
			bool		bMostRight,
			bool		bMostBottom )
		{
			// One pen is reused for all sides and changed only when a side's colour or width
			// differs; it is disposed at the end. Sides whose width truncates to 0 are skipped, so
			// 0.5 draws nothing. Lines sit on the cell's edge, offset by half the width so the pen
			// falls inside. Example: width 1 puts the left line at Left + 0.5 - 0.5 = Left.
			Pen		borderPen = new Pen( e.PaintCellsBackground ? this.LeftBorder.Color : Color.Black, this.LeftBorder.Width );

			// LEFT
			if ( (int) this.LeftBorder.Width > 0 )
				e.Graphics.DrawLine( borderPen, displayRectangle.Left + LeftBorder.Width/2f - 0.5f, displayRectangle.Top,
																displayRectangle.Left + LeftBorder.Width/2f - 0.5f, displayRectangle.Bottom );

			// Right
			if ( (int) this.RightBorder.Width > 0 )
			{
				if ( borderPen.Color != this.RightBorder.Color || borderPen.Width != this.RightBorder.Width )
				{
					borderPen.Color = e.PaintCellsBackground ? this.RightBorder.Color : Color.Black ;
					borderPen.Width = this.RightBorder.Width;
				}

				// Right edge line, at Right for a width of 1; for the last column a second line
				// one pixel further in is added.
				e.Graphics.DrawLine( borderPen, displayRectangle.Right - LeftBorder.Width/2f + 0.5f, displayRectangle.Top,
																displayRectangle.Right - LeftBorder.Width/2f + 0.5f, displayRectangle.Bottom );
				if ( bMostRight )
					e.Graphics.DrawLine( borderPen, displayRectangle.Right - LeftBorder.Width/2f - 0.5f, displayRectangle.Top,
																	displayRectangle.Right - LeftBorder.Width/2f - 0.5f, displayRectangle.Bottom );
			}

			// Top
			if ( (int) this.TopBorder.Width > 0 )
			{
				if ( borderPen.Color != this.TopBorder.Color || borderPen.Width != this.TopBorder.Width )
				{
					borderPen.Color = e.PaintCellsBackground	? this.TopBorder.Color : Color.Black;
					borderPen.Width = this.TopBorder.Width;
				}

				// Top line, offset by half its width in the same way as the left one.
				e.Graphics.DrawLine( borderPen, displayRectangle.Left, displayRectangle.Top + TopBorder.Width/2f - 0.5f,
																displayRectangle.Right, displayRectangle.Top + TopBorder.Width/2f - 0.5f );
			}

			// Bottom
			if ( (int) this.BottomBorder.Width > 0 )
			{
				if ( borderPen.Color != this.BottomBorder.Color || borderPen.Width != this.BottomBorder.Width )
				{
					borderPen.Width = this.BottomBorder.Width;
					borderPen.Color = e.PaintCellsBackground	? this.BottomBorder.Color : Color.Black;
				}

				// Bottom line, and for the last row a second line one pixel further up, mirroring
				// the right side.
				e.Graphics.DrawLine( borderPen, displayRectangle.Left, displayRectangle.Bottom - BottomBorder.Width/2f + 0.5f,
																displayRectangle.Right, displayRectangle.Bottom - BottomBorder.Width/2f + 0.5f );
				if ( bMostBottom )
					e.Graphics.DrawLine( borderPen, displayRectangle.Left, displayRectangle.Bottom - BottomBorder.Width/2f - 0.5f,
																	displayRectangle.Right, displayRectangle.Bottom - BottomBorder.Width/2f - 0.5f );
			}
			borderPen.Dispose();
			borderPen = null;
		}

		#region Get alignment
		// self explained
		protected static PointF GetObjAlignment( ContentAlignment p_Align,
			int		p_ClientLeft,
			int		p_ClientTop,
			int		p_ClientWidth,
			int		p_ClientHeight,
			float	p_ObjWidth,
			float	p_ObjHeight )
		{
			// Starts at the client's top-left, so left alignments keep X and only centre and right
			// move it. Top keeps ClientTop, bottom puts the object's bottom on the client's
			// bottom, anything else centres vertically. Example: MiddleRight in (0,0,100,20) with
			// a 16x16 object gives (84, 2).
			PointF	ret = new PointF( p_ClientLeft, p_ClientTop );

			if ( p_Align == ContentAlignment.TopCenter || p_Align == ContentAlignment.TopLeft || p_Align == ContentAlignment.TopRight )
				ret.Y = p_ClientTop;
			else if ( p_Align == ContentAlignment.BottomCenter || p_Align == ContentAlignment.BottomLeft || p_Align == ContentAlignment.BottomRight )
				ret.Y = p_ClientTop + p_ClientHeight - p_ObjHeight;
			else
				ret.Y = p_ClientTop + (float)p_ClientHeight/2 - (float)p_ObjHeight/2;

			if ( p_Align == ContentAlignment.BottomCenter || p_Align == ContentAlignment.MiddleCenter || p_Align == ContentAlignment.TopCenter )
				ret.X = p_ClientLeft + (float)p_ClientWidth/2 - (float)p_ObjWidth/2;
			else if ( p_Align == ContentAlignment.BottomRight || p_Align == ContentAlignment.MiddleRight || p_Align == ContentAlignment.TopRight )
				ret.X = p_ClientLeft + p_ClientWidth - p_ObjWidth;

			return ret;
		}
		#endregion
	}
}
