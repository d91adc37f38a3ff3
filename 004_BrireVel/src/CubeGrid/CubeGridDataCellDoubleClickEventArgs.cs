/*
 * Event data that carries the CubeDataCell that was double-clicked; the constructor is internal,
 * so only this assembly creates it.
 */
using System;

namespace BrireVel.CubeGrid
{
public class CubeGridDataCellDoubleClickEventArgs : EventArgs
{
	CubeDataCell			_cell;

	internal CubeGridDataCellDoubleClickEventArgs(CubeDataCell cell)
	{ 
		_cell = cell; 
	}
	public CubeDataCell		Cell {get{return _cell;}}
}
}
