/*
 * Base dialog that restyles its controls after load and draws a footer band under its own button
 * row. OnLoad walks the control tree once: buttons get owner painting driven by hover and press
 * state kept in _buttons, group boxes and top tabs get paint handlers, and other controls get font
 * and colour tweaks. PlaceFooter then finds the row from AcceptButton and CancelButton,
 * right-aligns it under the content and records _footerTop, which OnPaint and PaintButton read. A
 * resize clears and recomputes it, and handle creation asks DWM to colour the title bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RiskSolver.UI {
	// Base class for the solver's dialogs, in a blue-and-white look:
	//   - Segoe UI, and a themed title bar;
	//   - buttons drawn flat with a thin border and slightly rounded corners, coloured on hover;
	//   - the form's own button row (its OK and Cancel buttons at the bottom) is separated
	//     from the content above by a hairline and a filled band behind it.
	public class TeldazoForm : Form {
		internal static readonly Color Fg = ColorTranslator.FromHtml("#1d2530");
		internal static readonly Color Muted = ColorTranslator.FromHtml("#5b6676");
		internal static readonly Color Line = ColorTranslator.FromHtml("#d8dde5");
		internal static readonly Color Panel = ColorTranslator.FromHtml("#f6f8fb");
		internal static readonly Color Hover = ColorTranslator.FromHtml("#eef1f5");
		internal static readonly Color Accent = ColorTranslator.FromHtml("#2f6db5");
		internal static readonly Color AccentDark = ColorTranslator.FromHtml("#285d9b");
		internal static readonly Color AccentSoft = ColorTranslator.FromHtml("#e0e9f4");

		private const string FontFamilyName = "Segoe UI";
		private const int Radius = 3;
		private const int DWMWA_BORDER_COLOR = 34;
		private const int DWMWA_CAPTION_COLOR = 35;
		private const int DWMWA_TEXT_COLOR = 36;

		/// <summary>
		/// -1 means no footer layout was recognised; otherwise it holds the client y of the
		/// hairline above the band.
		/// </summary>
		private int _footerTop = -1;
		/// <summary>
		/// Only buttons that get owner painting are added, so the lookup in PaintButton always
		/// finds its sender.
		/// </summary>
		private readonly Dictionary<Button, ButtonState> _buttons = new Dictionary<Button, ButtonState>();

		private sealed class ButtonState {
			public bool Over;
			public bool Down;
		}

		public TeldazoForm() {
			BackColor = Color.White;
			ForeColor = Fg;
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			if(DesignMode)
				return;
			Restyle(this);
			PlaceFooter();
		}

		// The designed controls, recursively.
		private void Restyle(Control parent) {
			// Each child is styled before its own children, so the pages and controls inside a tab
			// control are reached after it.
			foreach(Control c in parent.Controls) {
				Style(c);
				Restyle(c);
			}
		}

		private static Font Segoe(Font f) {
			// Returns the same font object when it is already Segoe UI, otherwise a new font with
			// the same size, style, unit and character set.
			if(f.FontFamily.Name == FontFamilyName)
				return f;
			return new Font(FontFamilyName, f.Size, f.Style, f.Unit, f.GdiCharSet);
		}

		private void Style(Control c) {
			// Containers keep their own fonts; anything with its own text is set to Segoe.
			if(!(c is ContainerControl))
				c.Font = Segoe(c.Font);
			// The type checks run in order and each match returns, so the colour rule at the end
			// applies only to labels, check boxes and radio buttons.
			Button b = c as Button;
			if(b != null) {
				StyleButton(b);
				return;
			}
			GroupBox gb = c as GroupBox;
			if(gb != null) {
				StyleGroup(gb);
				return;
			}
			TabControl tc = c as TabControl;
			if(tc != null) {
				StyleTabs(tc);
				return;
			}
			TabPage tp = c as TabPage;
			if(tp != null) {
				// Pages would otherwise keep the system face colour.
				tp.UseVisualStyleBackColor = false;
				tp.BackColor = Color.White;
				return;
			}
			TextBox tb = c as TextBox;
			if(tb != null) {
				if(tb.BorderStyle == BorderStyle.Fixed3D)
					tb.BorderStyle = BorderStyle.FixedSingle;
				return;
			}
			// Text left at the system colour takes the theme colour.
			if(c is Label || c is CheckBox || c is RadioButton) {
				// Only the system default is replaced; a colour set in the designer is kept.
				if(c.ForeColor == SystemColors.ControlText)
					c.ForeColor = Fg;
			}
		}

		// A rounded rectangle path.
		private static GraphicsPath Rounded(RectangleF r, float rad) {
			// Builds four arcs of diameter 2 × rad, clockwise from the top-left corner, and
			// CloseFigure adds the straight edges between them. With rad 3, each corner is a 6 × 6
			// arc.
			GraphicsPath p = new GraphicsPath();
			float d = rad * 2f;
			p.AddArc(r.X, r.Y, d, d, 180f, 90f);
			p.AddArc(r.Right - d, r.Y, d, d, 270f, 90f);
			p.AddArc(r.Right - d, r.Bottom - d, d, d, 0f, 90f);
			p.AddArc(r.X, r.Bottom - d, d, d, 90f, 90f);
			p.CloseFigure();
			return p;
		}

		// Buttons are drawn flat with a thin border and a hover fill.
		private void StyleButton(Button b) {
			// These flat colours also cover image buttons, which return below without custom
			// painting.
			b.FlatStyle = FlatStyle.Flat;
			b.UseVisualStyleBackColor = false;
			b.FlatAppearance.BorderColor = Line;
			b.FlatAppearance.MouseOverBackColor = Hover;
			b.FlatAppearance.MouseDownBackColor = AccentSoft;
			b.BackColor = Panel;
			// A button with an image is left as the designer made it.
			if(b.Image != null || b.BackgroundImage != null)
				return;
			// The handlers share this state object, and each change invalidates the button so
			// PaintButton redraws it with the new colours.
			ButtonState st = new ButtonState();
			_buttons[b] = st;
			b.MouseEnter += (s, e) => { st.Over = true; b.Invalidate(); };
			b.MouseLeave += (s, e) => { st.Over = false; st.Down = false; b.Invalidate(); };
			b.MouseDown += (s, e) => { if(e.Button == MouseButtons.Left) { st.Down = true; b.Invalidate(); } };
			b.MouseUp += (s, e) => { st.Down = false; b.Invalidate(); };
			b.GotFocus += (s, e) => b.Invalidate();
			b.LostFocus += (s, e) => b.Invalidate();
			b.EnabledChanged += (s, e) => b.Invalidate();
			b.Paint += PaintButton;
		}

		private void PaintButton(object sender, PaintEventArgs e) {
			Button b = (Button) sender;
			ButtonState st = _buttons[b];
			bool isDefault = AcceptButton == b;
			Graphics g = e.Graphics;
			// The colour behind the button: the footer band's colour for buttons in the
			// form's button row, otherwise the parent's colour.
			Color band = b.Parent != null ? b.Parent.BackColor : BackColor;
			// Direct children at or below the footer sit on the band that OnPaint fills, so their
			// corners are cleared to Panel to match.
			if(b.Parent == this && _footerTop >= 0 && b.Top >= _footerTop)
				band = Panel;
			Color fill, border, text;
			// The disabled look wins over the default one. The AcceptButton is solid accent,
			// darker while hovered or pressed, and other buttons get an accent border on hover,
			// press or focus.
			if(!b.Enabled) {
				fill = Panel;
				border = Line;
				text = Color.FromArgb(160, 168, 178);
			} else if(isDefault) {
				fill = st.Down || st.Over ? AccentDark : Accent;
				border = AccentDark;
				text = Color.White;
			} else {
				fill = st.Down ? AccentSoft : (st.Over ? Hover : Panel);
				border = st.Over || st.Down || b.Focused ? Accent : Line;
				text = st.Down ? AccentDark : Fg;
			}
			g.Clear(band);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// Insetting by 0.5 and shrinking by 1.5 keeps the one-pixel border on pixel centres
			// inside the client area.
			using(GraphicsPath p = Rounded(new RectangleF(0.5f, 0.5f, b.Width - 1.5f, b.Height - 1.5f), Radius)) {
				using(SolidBrush fb = new SolidBrush(fill))
					g.FillPath(fb, p);
				using(Pen bp = new Pen(border))
					g.DrawPath(bp, p);
			}
			// Focus on the default button shows as a half-transparent white ring 2 px inside the
			// edge, since its border is already accent-coloured.
			if(b.Focused && isDefault && b.Enabled) {
				using(GraphicsPath fp = Rounded(new RectangleF(2.5f, 2.5f, b.Width - 5.5f, b.Height - 5.5f), Radius - 1))
				using(Pen fp2 = new Pen(Color.FromArgb(150, Color.White)))
					g.DrawPath(fp2, fp);
			}
			g.SmoothingMode = SmoothingMode.Default;
			// Mnemonic prefixes follow the button's UseMnemonic and the form's keyboard cue
			// setting.
			TextRenderer.DrawText(g, b.Text, b.Font, b.ClientRectangle, text,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | (b.UseMnemonic ? 0 : TextFormatFlags.NoPrefix) | (ShowKeyboardCues ? 0 : TextFormatFlags.HidePrefix));
		}

		// Windows paints a group box's caption in its own grey, so draw it ourselves in the
		// theme colours.
		private void StyleGroup(GroupBox gb) {
			gb.ForeColor = Fg;
			gb.Paint += PaintGroup;
		}

		private static void PaintGroup(object sender, PaintEventArgs e) {
			GroupBox gb = (GroupBox) sender;
			Graphics g = e.Graphics;
			Color bg = gb.BackColor;
			g.Clear(bg);
			using(Font f = new Font("Segoe UI Semibold", gb.Font.Size, FontStyle.Regular, gb.Font.Unit)) {
				Size sz = string.IsNullOrEmpty(gb.Text)
					? Size.Empty
					: TextRenderer.MeasureText(g, gb.Text, f, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding);
				// The border starts half the caption height down, so its top edge runs through the
				// middle of the caption. An empty caption measures as Size.Empty, giving top 0 and
				// a full box.
				float top = sz.Height / 2f;
				g.SmoothingMode = SmoothingMode.AntiAlias;
				using(GraphicsPath p = Rounded(new RectangleF(0.5f, top, gb.Width - 1.5f, gb.Height - top - 1f), Radius))
				using(Pen bp = new Pen(Line))
					g.DrawPath(bp, p);
				g.SmoothingMode = SmoothingMode.Default;
				if(sz.Width > 0) {
					// The background patch spans x 8 to 14 + width while the text is drawn from x
					// 11, leaving 3 px of gap on each side of the text where the border line is
					// hidden.
					Rectangle r = new Rectangle(8, 0, sz.Width + 6, sz.Height);
					using(SolidBrush fb = new SolidBrush(bg))
						g.FillRectangle(fb, r);
					TextRenderer.DrawText(g, gb.Text, f, new Point(11, 0), gb.Enabled ? Fg : Muted,
						TextFormatFlags.NoPadding);
				}
			}
		}

		// A tab strip: the selected tab is lifted by an accent rule, the rest read as a bar.
		// Only top-aligned tabs with the normal appearance are handled.
		private void StyleTabs(TabControl tc) {
			if(tc.Alignment != TabAlignment.Top || tc.Appearance != TabAppearance.Normal)
				return;
			// Owner drawing covers only the tab headers, which DrawTab paints one at a time.
			tc.DrawMode = TabDrawMode.OwnerDrawFixed;
			tc.DrawItem += DrawTab;
		}

		private static void DrawTab(object sender, DrawItemEventArgs e) {
			TabControl tc = (TabControl) sender;
			bool sel = e.Index == tc.SelectedIndex;
			Rectangle r = e.Bounds;
			Graphics g = e.Graphics;
			using(SolidBrush fill = new SolidBrush(sel ? Color.White : Panel))
				g.FillRectangle(fill, r);
			// A 2 px accent strip runs across the top of the selected tab, inset 1 px from its
			// sides.
			if(sel)
				using(SolidBrush acc = new SolidBrush(Accent))
					g.FillRectangle(acc, r.X + 1, r.Y + 1, r.Width - 2, 2);
			TextRenderer.DrawText(g, tc.TabPages[e.Index].Text, tc.Font, r, sel ? Fg : Muted,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
		}

		// The form's own button row, found from its OK and Cancel buttons; everything else
		// must sit above it. The row gets a filled band across the full width with a
		// hairline above it.
		private void PlaceFooter() {
			// The row's top is the highest visible AcceptButton or CancelButton that sits directly
			// on the form. Without one there is no footer and _footerTop stays -1.
			int barTop = int.MaxValue;
			foreach(IButtonControl d in new IButtonControl[] { AcceptButton, CancelButton }) {
				Control c = d as Control;
				if(c != null && c.Parent == this && c.Visible)
					barTop = Math.Min(barTop, c.Top);
			}
			if(barTop == int.MaxValue)
				return;
			// The band begins 10 px above the buttons.
			int footerTop = barTop - 10;
			List<Button> row = new List<Button>();
			int contentRight = -1;
			foreach(Control c in Controls) {
				if(!c.Visible)
					continue;
				// Buttons reaching into the band join the row, and other controls starting above
				// the buttons set contentRight. Non-button controls at or below barTop are
				// ignored.
				if(c is Button && c.Top >= footerTop) {
					row.Add((Button) c);
				} else if(c.Top < barTop) {
					if(c.Bottom > footerTop)
						return; // content extends past the row's top edge: not this layout
					contentRight = Math.Max(contentRight, c.Right);
				}
			}
			AlignRow(row, contentRight);
			_footerTop = footerTop;
			Invalidate();
		}

		// Lay the row's buttons out to the right side of the column of content above it.
		private void AlignRow(List<Button> row, int right) {
			// Example at 96 DPI with FrmSelectRange: gap is 6, right is 416 and need is 88 + 6 +
			// 88 = 182. Cancel moves to 416 - 88 = 328 and OK to 328 - 6 - 88 = 234.
			// The form's screen resolution, read through its Graphics (Mono has no DeviceDpi).
			int gap;
			using(Graphics g = CreateGraphics())
				gap = (int) Math.Round(6 * g.DpiX / 96.0);
			// When there is no content above, or the content passes the client edge, the row ends
			// two gaps in from the right.
			if(right <= 0 || right > ClientSize.Width)
				right = ClientSize.Width - 2 * gap;
			// Sorting by Left keeps the designed left-to-right order of the buttons.
			row.Sort((a, b) => a.Left.CompareTo(b.Left));
			int need = -gap;
			foreach(Button b in row)
				need += b.Width + gap;
			// A row that does not fit is left where it was.
			if(row.Count == 0 || need > right)
				return;
			int x = right;
			for(int i = row.Count - 1; i >= 0; i--) {
				x -= row[i].Width;
				row[i].Left = x;
				// Anchoring right keeps the row against the right edge as the form resizes.
				row[i].Anchor = (row[i].Anchor & ~AnchorStyles.Left) | AnchorStyles.Right;
				x -= gap;
			}
		}

		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			// A second attempt once the form is on screen, for when the load-time pass found no
			// footer.
			if(_footerTop < 0 && !DesignMode)
				PlaceFooter();
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(_footerTop < 0)
				return;
			// The band runs from _footerTop to the bottom of the client area across the full
			// width.
			using(SolidBrush fill = new SolidBrush(Panel))
				e.Graphics.FillRectangle(fill, 0, _footerTop, ClientSize.Width, ClientSize.Height - _footerTop);
			using(Pen pen = new Pen(Line))
				e.Graphics.DrawLine(pen, 0, _footerTop, ClientSize.Width, _footerTop);
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			if(_footerTop >= 0) {
				// Cleared first, so a layout that no longer matches after resizing stops drawing
				// the band.
				_footerTop = -1;
				PlaceFooter();
			}
		}

		[DllImport("dwmapi.dll")]
		private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

		private static int ColorRef(Color c) {
			// COLORREF order has red in the low byte, so Panel #f6f8fb becomes 0xFBF8F6.
			return c.R | (c.G << 8) | (c.B << 16);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			if(DesignMode)
				return;
			try {
				// Themed caption bar, caption text and border (Windows 11).
				int caption = ColorRef(Panel);
				int text = ColorRef(Fg);
				int border = ColorRef(Line);
				// The last argument is the size of an int. Return codes are ignored and exceptions
				// swallowed, so a failed call just leaves the default title bar.
				DwmSetWindowAttribute(Handle, DWMWA_CAPTION_COLOR, ref caption, 4);
				DwmSetWindowAttribute(Handle, DWMWA_TEXT_COLOR, ref text, 4);
				DwmSetWindowAttribute(Handle, DWMWA_BORDER_COLOR, ref border, 4);
			}
			catch { }
		}
	}
}
