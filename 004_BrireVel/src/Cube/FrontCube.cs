/*
 * Base model for a data cube: dimensions, dimension values and a sparse table of cell values.
 * FrontCube holds the caption, the dimension collection and the value set. Most of its sizes and
 * accessors throw, so a derived cube has to supply them. FrontCubeData stores values by row and
 * column and checks indices against its cube's DataRowsCount and DataColumnsCount.
 * FrontDimensionCollection keeps an ordered list of FrontDimension objects, and each dimension
 * reaches its cube through the collection.
 */
using System.Collections.Generic;

namespace BrireVel.Cube
{
	public class FrontCube
	{
protected
		FrontDimensionCollection		_Dims;
protected
		FrontDimensionValues			_Values;
		/// <summary>
		/// The caption starts empty; it is the only state of the base cube that can be set from
		/// outside.
		/// </summary>
		string							_strCaption = "";

public
		FrontCube()
		{
		}
public virtual void			Refresh()
{
}
public virtual string			Caption
{
	get { return _strCaption; }
	set { _strCaption = value; }
}
public virtual FrontDimensionCollection	Dimensions
{
	get { return _Dims; }
	// Both setters always throw. _Dims and _Values are protected and stay null until a derived
	// class assigns them.
	set { throw new System.NotSupportedException(); }
}
public virtual FrontDimensionValues Values
{
	get { return _Values; }
	set { throw new System.NotSupportedException(); }
}
public virtual int				DataRowsCount
{
	// In the base class these sizes throw, so FrontCubeData's index checks need a derived cube
	// that overrides them.
	get { throw new System.NotImplementedException(); }
}
public virtual int				DataColumnsCount
{
	get { throw new System.NotImplementedException(); }
}
public
int				ColDepth
{
	get { throw new System.NotImplementedException(); }
}
public
int				RowDepth
{
	get { throw new System.NotImplementedException(); }
}
public FrontCubeData		Data
{
	// The base cube always returns null here.
	get{ return null; }
	set{ throw new System.NotImplementedException(); }
}


	}//public class FrontCube


public class FrontCubeData
{
	internal FrontCube _Cube;
	/// <summary>
	/// Sparse storage: only cells that have been assigned are kept; any other cell reads as
	/// DefaultVal.
	/// </summary>
	private System.Collections.Generic.Dictionary<ulong, object> _Data = new System.Collections.Generic.Dictionary<ulong, object>();
	object _DefaultVal;
public 
	FrontCubeData()
	{
		// _Cube starts null, and both indexers read it, so it must be assigned before any cell is
		// read or written.
		this._Cube = null;
	}
public virtual FrontCube		Cube { get { return _Cube; } }
public virtual object			DefaultVal
{
	get {return this._DefaultVal;}
	set {_DefaultVal = value; }
}
	static ulong MakeKey(int nRow, int nCol)
	{
		// Packs the column into the high 32 bits and the row into the low 32; for example row 5,
		// column 2 gives (2<<32)+5 = 8589934597. Indices are checked to be non-negative first, so
		// the sum fits in a ulong.
		return checked(((ulong)nCol << 32) + (ulong)nRow);
	}
public virtual object			this[int nRow, int nCol]
{
	get
	{
		// Indices outside 0..DataRowsCount-1 or 0..DataColumnsCount-1 throw
		// IndexOutOfRangeException.
		if (nRow < 0 || nRow >= _Cube.DataRowsCount || nCol < 0 || nCol >= _Cube.DataColumnsCount)
		{
			throw new System.IndexOutOfRangeException();
		}
		object val;
		if (_Data.TryGetValue(MakeKey(nRow, nCol), out val))
		{
			return val;
		}
		return _DefaultVal;
	}
	set
	{
		if (nRow < 0 || nRow >= _Cube.DataRowsCount || nCol < 0 || nCol >= _Cube.DataColumnsCount)
		{
			throw new System.IndexOutOfRangeException();
		}
		// Assigning null stores null, and that cell then reads null instead of DefaultVal.
		_Data[MakeKey(nRow, nCol)] = value;
	}
}
public virtual object		this[List<string> arrRows, List<string> arrCols]
{
	// Lookup by row and column name lists always returns null; setting throws.
	get{ return null; }
	set{ throw new System.NotImplementedException(); }
}


	}//public class FrontCubeData


public class FrontDimensionValues
{
protected internal FrontCube				_Cube;

public
	FrontDimensionValues(FrontCube cube)
	{
		_Cube = cube;
	}
/// <summary>
/// Both indexers throw in the base class for reads and writes.
/// </summary>
public virtual object			this[object[] indices]
{
	get { throw new System.NotSupportedException(); }
	set { throw new System.NotSupportedException(); }
}
public virtual object			this[object[] dimensions, object[] indices]
{
	get { throw new System.NotSupportedException(); }
	set { throw new System.NotSupportedException(); }
}

	}// public class FrontDimensionValues


	/// <summary>
	/// Empty description: every query returns "" or 0, and setting Caption does nothing.
	/// </summary>
	public class FrontCubeDimsDesc
	{
		public virtual string Caption
		{
			get {return "";}
			set {}
		}
		public virtual string GetRowDim(int nLevel, int nIndex)
		{
			return "";
		}
		public virtual int GetRowDimCount(int nLevel)
		{
			return 0;
		}
		public virtual string GetColDim(int nLevel, int nIndex)
		{
			return "";
		}
		public virtual int GetColDimCount(int nLevel)
		{
			return 0;
		}

	}//public class FrontCubeDimsDesc


public class FrontDimension
{
protected internal	FrontDimensionCollection _Parent;
	protected string			_strName = "";

public
	FrontDimension(FrontDimensionCollection parent)
	{
		_Parent = parent;
	}

public virtual string		Name
{
	get { return _strName; }
	// The setter always throws, so _strName is only changed by derived classes.
	set { throw new System.NotImplementedException(); }
}

public virtual FrontDimensionCollection Dimensions
{
	get { return _Parent; }
}

public virtual FrontCube		Cube
{
	// Reaches the cube through the parent collection, so a dimension without a parent cannot reach
	// a cube.
	get { return _Parent._Cube; }
}

public virtual int			Count
{
	get { return 0; }
}

public virtual string		this[int Index]
{
	get { throw new System.NotImplementedException(); }
	set { throw new System.NotImplementedException(); }
}

/// <summary>
/// Position in the parent's list by reference; -1 when there is no parent or the dimension is not
/// in the list.
/// </summary>
public virtual int			Index
{
	get
	{
		if (_Parent == null) return -1;
		return _Parent._listDimensions.IndexOf(this);
	}
}

	}//public class FrontDimension


	public class FrontDimensionCollection
	{
protected internal FrontCube								_Cube;
protected internal System.Collections.Generic.List<FrontDimension>	_listDimensions = new System.Collections.Generic.List<FrontDimension>();

public
		FrontDimensionCollection(FrontCube cube)
		{
			_Cube = cube;
		}
public virtual int							Count
{
	get { return _listDimensions.Count; }
}
public virtual FrontDimension this[int Index]
{
	get { return _listDimensions[Index]; }
}
public virtual FrontDimension this[string strName]
{
	get
	{
		// Names are compared without regard to case, searching from the end, so with duplicate
		// names the last one wins. An unknown name throws instead of returning null.
		for (int idx = _listDimensions.Count - 1; idx >= 0; --idx)
		{
			if (string.Compare(_listDimensions[idx].Name, strName, true) == 0)
			{
				return _listDimensions[idx];
			}
		}
		throw new System.ApplicationException("Name not found");
	}
}

/// <summary>
/// Same case-insensitive search as the string indexer, but it returns -1 for an unknown name.
/// </summary>
public virtual int IndexOf(string strName)
{
	for (int idx = _listDimensions.Count - 1; idx >= 0; --idx)
	{
		if (string.Compare(_listDimensions[idx].Name, strName, true) == 0)
		{
			return idx;
		}
	}
	return -1;
}

/// <summary>
/// Matches by reference, not by name.
/// </summary>
public int		IndexOf(FrontDimension dim)
{
	for (int idx = _listDimensions.Count - 1; idx >= 0; --idx)
	{
		if (_listDimensions[idx] == dim)
		{
			return idx;
		}
	}
	return -1;
}

public virtual void							Clear()
{
	this._listDimensions.Clear();
}

public string[]	ToStringArray()
{
	// An empty collection gives null, not an empty array.
	if (this._listDimensions.Count == 0)
	{
		return null;
	}

	string[] val = new string[this._listDimensions.Count];
	for (int idx = (val.Length-1); idx >= 0; --idx)
	{
		val[idx] = this._listDimensions[idx].Name;
	}
	return val;
}
	}//public class FrontDimensionCollection
}// namespace BrireVel.Cube
