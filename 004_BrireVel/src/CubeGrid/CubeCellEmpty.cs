/*
 * Placeholder cell bound to a grid position that always shows an empty string, with a shared
 * bordered whitesmoke look.
 */
using System.Drawing;

namespace BrireVel.CubeGrid
{
	internal class CubeCellEmpty : CellAbstract
	{
		private CellVisualProperties m_vpCell;

		/// <summary>
		/// Every instance starts with a reference to this one shared object; assigning
		/// VisualProperties replaces the reference for that cell only.
		/// </summary>
		private static CellVisualProperties m_vp = CellVisualProperties.Default.Clone()
			.SetFont(new Font(FontFamily.GenericSerif, 10, FontStyle.Regular))
			.SetBackColor(Color.WhiteSmoke)
			.SetAllBorderWidth(1)
			.SetAllBorderColor(Color.Black)
			.SetMouseDragResize(true);

		internal CubeCellEmpty()
		{
			this.m_vpCell = m_vp;
		}

		public override CellVisualProperties VisualProperties
		{
			get {return m_vpCell;}
			set {m_vpCell = value;}
		}
		protected override object GetValue()
		{
			return "";
		}
		/// <summary>
		/// Sets the grid and position directly, so one instance can be bound again at another
		/// position.
		/// </summary>
		internal void Bind(GridAbstract grid, int nRow, int nCol)
		{
			m_Grid = grid;
			m_nRow = nRow;
			m_nCol = nCol;
		}
	}
}
