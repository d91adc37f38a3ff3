/*
 * Wraps one sparse data cube object of the engine and adapts it to the BrireVel cube model, so
 * grid code can read dimensions, titles and cell values through FrontDimensionCollection and
 * FrontDimensionValues. Every engine member is reached late-bound by name through the GetProperty,
 * SetProperty, Procedure and Function helpers, which call InvokeMember on the held object. The
 * dimension list and the value accessor are built lazily and cached. Invalidate drops them so the
 * next access rebuilds them from the engine, and Refresh does this before asking the engine to
 * refresh. Dispose, Attach and Detach decide who owns the held object.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using System.Reflection;

namespace RiskSolver.RSE
{
	/// <remarks>Implements Microsoft Excel style cube reference functions based on Irregular Data (Sparse Data) stored in Named Ranges</remarks>
	internal class SolverCube : BrireVel.Cube.FrontCube, IDisposable
	{
		/// <summary>
		/// The engine object that every helper below calls into; it is null after Dispose or
		/// Detach, and then any member call throws NullReferenceException until Attach supplies a
		/// new object.
		/// </summary>
		protected object _comClass;

		public override string Caption
		{
			// Computes the caption on every read from the cube's current range: its A1 address is
			// mapped to a range name by the resource locator, and a cube with no range shows
			// "Cube". The getter does not read back the value stored by the setter.
			get
			{
				if (this.Range == null)
				{
					return "Cube";
				}
				else
				{
					return Global.ResourceLocator.GetRangeName(this.Range.get_Address(Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
				}
			}
			set
			{
				base.Caption = value;
			}
		}
		/// <summary>
		/// Lazily built caches over the engine's dimension data; Invalidate clears all three
		/// together.
		/// </summary>
		private SolverCubeDims _dims;
		private SolverDimTitles _dimTitles;
		private SolverDimValue _dimValue;

		/// <summary> Wrapper Object corresponding to internal Solver RSE object SolverCube </summary>
		/// <param name="comClass">The original RSE object in COM format</param>
		internal SolverCube(object comClass)
		{
			// Takes over the given object without creating one, while the parameterless
			// constructor asks the resource locator for a new cube object.
			_comClass = comClass;
		}

		internal SolverCube() :
			this(Global.ResourceLocator.CreateSolverCubeObject())
		{
		}

		public override BrireVel.Cube.FrontDimensionCollection Dimensions
		{
			get
			{
				// The collection reads every dimension name and all of its titles from the engine
				// when it is constructed, so it stays a snapshot until Invalidate or Refresh
				// clears it.
				if (this._dims == null)
				{
					this._dims = new SolverCubeDims(this);
				}
				return this._dims;
			}
		}

		public override BrireVel.Cube.FrontDimensionValues Values
		{
			get
			{
				// Created once and reused; it holds no data itself and forwards each lookup to the
				// engine.
				if (this._dimValue == null)
				{
					this._dimValue = new SolverDimValue(this);
				}
				return this._dimValue;
			}
		}

		/// <summary>
		/// Only clears the cached wrappers and makes no engine call, so the data the engine holds
		/// is unchanged.
		/// </summary>
		internal void Invalidate()
		{
			this._dims = null;
			this._dimTitles = null;
			this._dimValue = null;
		}

		public override void Refresh()
		{
			// Clearing the caches makes the next Dimensions or Values read rebuild from the
			// engine's refreshed state instead of the old snapshot.
			Invalidate();
			this.Procedure("Refresh");
		}

		internal Workbook Workbook
		{
			get
			{
				return (Workbook)this.GetProperty("Workbook");
			}
		}

		internal string Name
		{
			get
			{
				return (string)this.GetProperty("Name");
			}
		}

		internal Range Range
		{
			get
			{
				return (Range)this.GetProperty("Range");
			}
		}

		/// <summary>
		/// Returns the name of the dimension at a zero-based position; SolverCubeDims walks
		/// positions 0 through GetItemCount minus one.
		/// </summary>
		internal string GetItem(int nIndex)
		{
			return (string)this.GetProperty("Item", nIndex);
		}

		internal int GetItemCount()
		{
			return (int)this.GetProperty("Count");
		}

		internal SolverDimTitles DimTitles
		{
			get
			{
				if (this._dimTitles == null)
					this._dimTitles = new SolverDimTitles(this);
				return this._dimTitles;
			}
		}

		/// <summary>
		/// SolverCubeDim passes the dimension name as dim and positions 0 through
		/// GetTitleCount(dim) minus one as Index.
		/// </summary>
		internal string GetTitle(object dim, int Index)
		{
			return (string)this.GetProperty("Title", dim, Index);
		}

		internal int GetTitleCount(object dim)
		{
			return (int)this.GetProperty("TitleCount", dim);
		}

		/// <summary>
		/// Returns the cached value accessor without creating it, so the result is null until
		/// Values has been read, and null again after Invalidate.
		/// </summary>
		internal SolverDimValue Value
		{
			get
			{
				return this._dimValue;
			}
		}

		/// <summary>
		/// Both value lookups read the engine's Value property: the one-argument form takes only
		/// the indices, and the two-argument form takes a dimension list followed by the values for
		/// those dimensions.
		/// </summary>
		internal object GetValue(object dims)
		{
			return this.GetProperty("Value", dims);
		}

		internal object GetValue2(object dims, object dimvals)
		{
			return this.GetProperty("Value", dims, dimvals);
		}

		internal int Index
		{
			get
			{
				return (int)this.GetProperty("Index");
			}
		}

		internal void InitFromDimensions(object Cube, object dims, object dimFilters)
		{
			this.Procedure("InitFromDimensions", Cube, dims, dimFilters);
		}

		internal void RefreshWithFilter(object dimFilterVals)
		{
			this.Procedure("RefreshWithFilter", dimFilterVals);
		}

		internal SolverCube_Type CubeType
		{
			get
			{
				// The engine value is unboxed straight into SolverCube_Type, which works only if
				// it arrives boxed as the enum's underlying type; the setter sends a plain int.
				return (SolverCube_Type)this.GetProperty("CubeType");
			}
			set
			{
				this.SetProperty("CubeType", (int)value);
			}
		}

		internal bool NeedAction
		{
			get
			{
				return (bool)this.GetProperty("NeedAction");
			}
		}

		private void Clear()
		{
			this.Procedure("Clear");
		}

		/// <summary>
		/// Reads the range address on each call, so the text follows the range's current position.
		/// </summary>
		public override string ToString()
		{
			return this.Range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
		}

		//IDisposable
		public void Dispose()
		{
			// The null check lets Dispose run more than once. ReleaseComObject decrements the
			// runtime callable wrapper's reference count, which can leave the object unusable for
			// any other managed reference to it.
			if (_comClass != null)
			{
				if (Marshal.IsComObject(_comClass)) Marshal.ReleaseComObject(_comClass);
			}
			_comClass = null;
		}

		/// <summary> Attaches the underlying Solver object to an existing COM object </summary>
		/// <param name="comClass">The existing COM object that need to be associated with this object</param>
		internal void Attach(object comClass)
		{
			// Releases the previously held object first, so it is not left referenced once the new
			// one replaces it.
			Dispose();
			_comClass = comClass;
		}

		/// <summary> Detaches current object from external objects. The Wrapper class will re-create its internal object when needed </summary>
		/// <returns> original COM object, which is returned to external caller </returns>
		internal object Detach()
		{
			// Hands the held object to the caller without releasing it, so the caller becomes
			// responsible for releasing it. This wrapper cannot be used again until Attach is
			// called.
			object orgClass = _comClass;
			_comClass = null;
			return orgClass;
		}
		internal object ComClass
		{
			get
			{
				return _comClass;
			}
		}
		/// <summary>
		/// Every GetProperty overload resolves the member by name at run time through the held
		/// object's type, passes the given arguments in order as indices, and returns the raw
		/// result, which callers cast to the type they expect.
		/// </summary>
		protected object GetProperty(string strName)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[0]);
		} //GetProperty
		protected object GetProperty(string strName, object param1)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[1] { param1 });
		} //GetProperty
		protected object GetProperty(string strName, object param1, object param2)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[2] { param1, param2 });
		} //GetProperty
		protected object GetProperty(string strName, object param1, object param2, object param3)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[3] { param1, param2, param3 });
		} //GetProperty
		protected object GetProperty(string strName, object param1, object param2, object param3, object param4)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[4] { param1, param2, param3, param4 });
		} //GetProperty
		protected object GetProperty(string strName, object param1, object param2, object param3, object param4, object param5)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.GetProperty,
				null,
				_comClass,
				new object[5] { param1, param2, param3, param4, param5 });
		} //GetProperty
		/// <summary>
		/// In every SetProperty overload the new value goes last in the argument array, after any
		/// index arguments, which is the order InvokeMember expects for a property set.
		/// </summary>
		protected void SetProperty(string strName, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[1] { value });
		} //SetProperty
		protected void SetProperty(string strName, object param1, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[2] { param1, value });
		} //SetProperty
		protected void SetProperty(string strName, object param1, object param2, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[3] { param1, param2, value });
		} //SetProperty
		protected void SetProperty(string strName, object param1, object param2, object param3, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[4] { param1, param2, param3, value });
		} //SetProperty
		protected void SetProperty(string strName, object param1, object param2, object param3, object param4, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[5] { param1, param2, param3, param4, value });
		} //SetProperty
		protected void SetProperty(string strName, object param1, object param2, object param3, object param4, object param5, object value)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.SetProperty,
				null,
				_comClass,
				new object[6] { param1, param2, param3, param4, param5, value });
		} //SetProperty
		/// <summary>
		/// Procedure and Function overloads both call the named member as a method; Procedure
		/// discards the result and Function returns it uncast.
		/// </summary>
		protected void Procedure(string strName)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[0]);
		} //Procedure
		protected void Procedure(string strName, object p1)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[1] { p1 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[2] { p1, p2 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[3] { p1, p2, p3 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[4] { p1, p2, p3, p4 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[5] { p1, p2, p3, p4, p5 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[6] { p1, p2, p3, p4, p5, p6 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[7] { p1, p2, p3, p4, p5, p6, p7 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[8] { p1, p2, p3, p4, p5, p6, p7, p8 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[9] { p1, p2, p3, p4, p5, p6, p7, p8, p9 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[10] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
		} //Procedure
		protected void Procedure(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10, object p11, object p12)
		{
			_comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				new object[12] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12 });
		} //Procedure

		protected object Function(string strName)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[0]);
		} //Function
		protected object Function(string strName, object p1)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[1] { p1 });
		} //Function
		protected object Function(string strName, object p1, object p2)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[2] { p1, p2 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[3] { p1, p2, p3 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[4] { p1, p2, p3, p4 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[5] { p1, p2, p3, p4, p5 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[6] { p1, p2, p3, p4, p5, p6 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[7] { p1, p2, p3, p4, p5, p6, p7 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[8] { p1, p2, p3, p4, p5, p6, p7, p8 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[9] { p1, p2, p3, p4, p5, p6, p7, p8, p9 });
		} //Function
		protected object Function(string strName, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8, object p9, object p10)
		{
			return _comClass.GetType().InvokeMember(
				strName,
				BindingFlags.InvokeMethod,
				null,
				_comClass,
				/*args = */new object[10] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
		} //Function

		/// <summary>
		/// Snapshot of one dimension: its name and the full list of its titles, copied from the
		/// engine when it is constructed.
		/// </summary>
		internal class SolverCubeDim : BrireVel.Cube.FrontDimension
		{
			private string[] _arrTitles = null;

			internal SolverCubeDim(string strName, SolverCubeDims cubeDims)
				: base(cubeDims)
			{
				_strName = strName;
				// Reads the title count once and then each title by zero-based position. For a
				// dimension reporting 3 titles, GetTitle is called with 0, 1 and 2 to fill a
				// three-slot array, and later engine changes are not seen by this instance.
				int iLim = ((SolverCube)Cube).GetTitleCount(strName);
				_arrTitles = new string[iLim];
				for (int i = 0; i < iLim; i++)
				{
					_arrTitles[i] = ((SolverCube)Cube).GetTitle(strName, i);
				}
			}
			public override int Count
			{
				get
				{
					return _arrTitles.Length;
				}
			}
			/// <summary>
			/// Indexes the snapshot array, so an index outside 0 to Count minus one throws
			/// IndexOutOfRangeException.
			/// </summary>
			public override string this[int index]
			{
				get
				{
					return _arrTitles[index];
				}
			}
		}
		internal class SolverCubeDims : BrireVel.Cube.FrontDimensionCollection
		{
			internal SolverCubeDims(SolverCube cube)
				: base(cube)
			{
				// _Cube is assigned here before Init runs, because Init casts it back to
				// SolverCube to query the engine.
				_Cube = cube;
				Init();
			}
			private void Init()
			{
				int iLim = ((SolverCube)_Cube).GetItemCount();
				for (int i = 0; i < iLim; i++)
				{
					// Adds one SolverCubeDim per engine dimension in the engine's position order,
					// so list position i matches GetItem(i).
					_listDimensions.Add(new SolverCubeDim(((SolverCube)_Cube).GetItem(i), this));
				}
			}
		}
		/// <summary>
		/// Thin indexer over the cube's title calls; unlike SolverCubeDim it keeps no copy and asks
		/// the engine on every access.
		/// </summary>
		internal class SolverDimTitles
		{
			SolverCube _cube;
			internal SolverDimTitles(SolverCube cube)
			{
				_cube = cube;
			}
			internal string this[object dim, int Index]
			{
				get
				{
					return _cube.GetTitle(dim, Index);
				}
			}
			internal int Count(object dim)
			{
				return _cube.GetTitleCount(dim);
			}
		}
		internal class SolverDimValue : BrireVel.Cube.FrontDimensionValues
		{
			internal SolverDimValue(SolverCube cube)
				: base(cube)
			{
			}
			public override object this[object[] indices]
			{
				get
				{
					// Passes the indices array straight to the engine as the single argument of
					// Value.
					return ((SolverCube)_Cube).GetValue(indices);
				}
			}
			public override object this[object[] dimensions, object[] indices]
			{
				get
				{
					// The first pass only decides whether any entry is a SolverCubeDim wrapper; if
					// none is, the array goes to the engine as given.
					bool useComDim = false;
					int j;
					for (j = dimensions.Length - 1; j >= 0; j--)
					{
						if (dimensions[j] is SolverCubeDim)
						{
							useComDim = true;
						}
					}
					if (useComDim == false)
					{
						return ((SolverCube)_Cube).GetValue2(dimensions, indices);
					}
					else
					{
						// Builds a copy in which each SolverCubeDim is replaced by its Name and
						// every other entry is kept, so the engine receives names or the caller's
						// own keys. For example, {regionDim, "Year"} with regionDim named "Region"
						// becomes {"Region", "Year"}.
						object[] dims = new object[dimensions.Length];
						for (j = dimensions.Length - 1; j >= 0; j--)
						{
							if (dimensions[j] is SolverCubeDim)
							{
								dims[j] = ((SolverCubeDim)dimensions[j]).Name;
							}
							else
							{
								dims[j] = dimensions[j];
							}
						}
						return ((SolverCube)_Cube).GetValue2(dims, indices);
					}
				}
			}
			/// <summary>
			/// Untyped form that hands both arguments to the engine without converting any
			/// SolverCubeDim entries.
			/// </summary>
			internal object this[object dims, object dimvals]
			{
				get
				{
					return ((SolverCube)_Cube).GetValue2(dims, dimvals);
				}
			}
		}
	}
}
