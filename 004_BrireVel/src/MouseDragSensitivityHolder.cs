/*
 * How many pixels on each side of a cell's right or bottom edge count as that edge for mouse
 * drag resizing.
 */
namespace BrireVel
{
	public class MouseDragSensitivityHolder
	{
		private int m_nLeftRight = 3;
		private int m_nUpDown = 3;

		public int LeftRight
		{
			get { return m_nLeftRight; }
			set { m_nLeftRight = value; }
		}

		public int UpDown
		{
			get { return m_nUpDown; }
			set { m_nUpDown = value; }
		}
	}
}
