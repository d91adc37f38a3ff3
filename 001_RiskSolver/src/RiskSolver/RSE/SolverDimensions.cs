/*
 * Wraps the engine's model dimensions. SolverDimension exposes one dimension's name, address,
 * formula, selection and values, while SolverDimensionCollection creates the engine collection,
 * loads it from a workbook through Init, and hands out cached SolverDimension wrappers by position
 * or key.
 */
using System;
using System.Collections.Generic;

namespace RiskSolver.RSE
{
	internal class SolverDimension : RSEObject
	{
		private SolverParamDimValuesCollection _Values = null;

		internal SolverDimension(object comClass) : base(comClass)
		{
			// The values collection is created once per dimension and reads through this wrapper
			// on every access, so it always sees the engine's current values.
			_Values = new SolverDimension.SolverParamDimValuesCollection(this);
		}

		internal string Address
		{
			get
			{
				return this.GetProperty("Address").ToString();
			}
		}

		internal string Formula
		{
			get
			{
				return this.GetProperty("Formula").ToString();
			}
		}

		internal string Name
		{
			get
			{
				return this.GetProperty("Name").ToString();
			}
		}

		internal object SelectedValue
		{
			get
			{
				return this.GetProperty("SelectedValue");
			}
		}

		internal int SelectedIndex
		{
			get
			{
				return (int)this.GetProperty("SelectedIndex");
			}
			set
			{
				this.SetProperty("SelectedIndex", value);
			}
		}

		internal int ValuesCount
		{
			get
			{
				return (int)this.GetProperty("ValuesCount");
			}
		}

		internal object this[int Index]
		{
			get
			{
				return this.GetProperty("Values", Index);
			}
		}

		internal bool ActiveInOpt
		{
			get
			{
				return (bool)this.GetProperty("ActiveInOpt");
			}
		}

		internal bool ActiveInSim
		{
			get
			{
				return (bool)this.GetProperty("ActiveInSim");
			}
		}

		internal bool ActiveInSen
		{
			get
			{
				return (bool)this.GetProperty("ActiveInSen");
			}
		}

		internal int Position
		{
			get
			{
				return (int)this.GetProperty("Position");
			}
		}

		internal bool IsParametric
		{
			get
			{
				return (bool)this.GetProperty("IsParametric");
			}
		}

		internal bool Locked
		{
			get
			{
				return (bool)this.GetProperty("Locked");
			}
		}

		internal SolverParamDimValuesCollection Values
		{
			get
			{
				return _Values;
			}
		}

		internal class SolverParamDimValuesCollection
		{
			SolverDimension _parent;

			internal SolverParamDimValuesCollection(SolverDimension parent)
			{
				_parent = parent;
			}

			internal object this[int Index]
			{
				get
				{
					return _parent.GetProperty("Values", Index);
				}
			}
			internal int Count
			{
				get
				{
					return _parent.ValuesCount;
				}
			}
		}
	}
	internal class SolverDimensionCollection : RSEObject
	{
		private List<SolverDimension> _arrParamDim = new List<SolverDimension>();

		internal SolverDimensionCollection()
			:
			base(Global.ResourceLocator.CreateSolverDimCollectionObject())
		{
		}

		internal int Count
		{
			get
			{
				return (int)this.GetProperty("Count");
			}
		}

		internal void Init(object wkb)
		{
			this.Procedure("Init", wkb);
		}

		internal SolverDimension this[object Index]
		{
			get
			{
				// An int key returns the cached wrapper only when one is stored at that slot; any
				// other key, or a miss, fetches the item from the engine.
				int index = -1;
				if (Index is int)
				{
					index = (int)Index;
					if (_arrParamDim.Count > index && _arrParamDim[index] != null)
					{
						return _arrParamDim[index];
					}
				}

				SolverDimension sc = new SolverDimension(this.GetProperty("Item", Index));
				// Wrappers are stored at the Position the engine reports, with nulls padded in as
				// needed. A first lookup returning Position 3 grows the empty list to four slots,
				// with the new wrapper in the last one. A lookup by a non-int key always fetches
				// again and replaces that slot.
				index = sc.Position;

				while (_arrParamDim.Count < index + 1)
				{
					_arrParamDim.Add(null);
				}
				_arrParamDim[index] = sc;
				return sc;
			}
		}
	}
}
