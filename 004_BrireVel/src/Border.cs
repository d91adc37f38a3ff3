/*
 * One side of a cell border: a colour and a pen width. SetColor and SetWidth change the object in
 * place, so every holder of the same instance sees the change; the copy constructor gives an
 * independent one.
 */
using System.Drawing;

namespace BrireVel
{
	public class Border
	{
		private Color m_Color;
		private float m_Width;

		public Border(Color color, float width)
		{
			m_Color = color;
			m_Width = width;
		}

		public Border(Border border)
		{
			m_Color = border.m_Color;
			m_Width = border.m_Width;
		}

		public Color Color
		{
			get { return m_Color; }
		}

		public float Width
		{
			get { return m_Width; }
		}

		public Border SetColor(Color color)
		{
			m_Color = color;
			return this;
		}

		public Border SetWidth(float width)
		{
			m_Width = width;
			return this;
		}
	}
}
