/*
 * Alignment tests for a ContentAlignment value and for a StringFormat, image copying, and drawing
 * a rectangle whose outer edge, pen width included, lies on the given bounds. For a StringFormat
 * LineAlignment gives the vertical part and Alignment the horizontal one: Near is top or left, Far
 * is bottom or right, Center is middle or center.
 */
using System.Drawing;

namespace BrireVel
{
	public class Utility
	{
		internal Utility() {}

		public static bool IsTop(ContentAlignment a)
		{
			return a == ContentAlignment.TopLeft || a == ContentAlignment.TopCenter || a == ContentAlignment.TopRight;
		}

		public static bool IsMiddle(ContentAlignment a)
		{
			return a == ContentAlignment.MiddleLeft || a == ContentAlignment.MiddleCenter || a == ContentAlignment.MiddleRight;
		}

		public static bool IsBottom(ContentAlignment a)
		{
			return a == ContentAlignment.BottomLeft || a == ContentAlignment.BottomCenter || a == ContentAlignment.BottomRight;
		}

		public static bool IsLeft(ContentAlignment a)
		{
			return a == ContentAlignment.TopLeft || a == ContentAlignment.MiddleLeft || a == ContentAlignment.BottomLeft;
		}

		public static bool IsCenter(ContentAlignment a)
		{
			return a == ContentAlignment.TopCenter || a == ContentAlignment.MiddleCenter || a == ContentAlignment.BottomCenter;
		}

		public static bool IsRight(ContentAlignment a)
		{
			return a == ContentAlignment.TopRight || a == ContentAlignment.MiddleRight || a == ContentAlignment.BottomRight;
		}

		public static bool IsTop(StringFormat sf)
		{
			return sf.LineAlignment == StringAlignment.Near;
		}

		public static bool IsMiddle(StringFormat sf)
		{
			return sf.LineAlignment == StringAlignment.Center;
		}

		public static bool IsBottom(StringFormat sf)
		{
			return sf.LineAlignment == StringAlignment.Far;
		}

		public static bool IsLeft(StringFormat sf)
		{
			return sf.Alignment == StringAlignment.Near;
		}

		public static bool IsCenter(StringFormat sf)
		{
			return sf.Alignment == StringAlignment.Center;
		}

		public static bool IsRight(StringFormat sf)
		{
			return sf.Alignment == StringAlignment.Far;
		}

		public static Image ImageClone(Image image)
		{
			return (Image)image.Clone();
		}

		/// <summary>
		/// The pen is centred on its line, so the line is drawn half a pen width inside the bounds:
		/// a 3-pixel pen around (0,0,100,20) draws the rectangle (1.5,1.5,97,17).
		/// </summary>
		public static void DrawRectangleWithExternBound(Graphics g, Pen pen, Rectangle rc)
		{
			float fHalf = pen.Width / 2f;
			g.DrawRectangle(pen, rc.X + fHalf, rc.Y + fHalf, rc.Width - pen.Width, rc.Height - pen.Width);
		}
	}
}
