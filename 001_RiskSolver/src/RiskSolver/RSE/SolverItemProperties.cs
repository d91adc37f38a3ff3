/*
 * Wraps the engine's item-properties panel, a window that shows the properties of one model item,
 * such as its formula or its active distribution. Create hands the engine a parent window handle,
 * and the window is then placed through Move, Resize or Repos and zoomed through HandleZoom and
 * DoFontZoom. ItemType and ItemAddress choose the item shown and Refresh reloads it, while the
 * remaining properties toggle buttons and views and carry cutoff and cluster settings. Every
 * member is read, set or invoked by name on the underlying object through the base class.
 */
using System;
using System.Linq;

namespace RiskSolver.RSE
{
	/// <summary> Implements the internal Item Properties Object used by the in-grid navigation </summary>
	internal class SolverItemProperties : RSEObject
	{
		#region [ Creation from Existing Object + Invoke Internal Methods ]
		/// <summary> Wrapper Object corresponding to internal Solver RSE object SolverItemProperties </summary>
		/// <param name="comClass">The original RSE object in COM format</param>
		internal SolverItemProperties(object comClass)
			: base(comClass)
		{
		}
		internal void Create(IntPtr hwnd)
		{
			// The handle is sent as a 64-bit integer, which holds a window handle in both 32-bit
			// and 64-bit processes.
			this.Procedure("Create", hwnd.ToInt64());
		}
		#endregion
		#region [ Object Properties (3 Groups) ]
		#region [ Window UI Related Properties and Methods </summary> Manage the window size and location </summary> ]
		/// <summary> The handle to the underlying Windows Form that holds the Navigation UI </summary>
		internal IntPtr Handle
		{
			get
			{
				// The engine value is unboxed as long, so it must arrive as a 64-bit integer; any
				// other numeric type makes the cast throw InvalidCastException.
				return new IntPtr((long)this.GetProperty("Handle"));
			}
		}

		/// <summary> Set/Query the Visibility of the window. </summary>
		/// <remark> May not be used when Parent or Pane or HostControl properties are set </remark>
		internal bool Visible
		{
			get
			{
				return (bool)this.GetProperty("Visible");
			}
			set
			{
				this.SetProperty("Visible", (bool)value);
			}
		}
		/// <summary> The X Coordinate of the underlying window, in Logical Coordinate </summary>
		internal int X
		{
			get
			{
				return (int)this.GetProperty("X");
			}
		}
		/// <summary> The Y Coordinate of the underlying window, in Logical Coordinate </summary>
		internal int Y
		{
			get
			{
				return (int)this.GetProperty("Y");
			}
		}
		/// <summary> The Width of the underlying window, in Logical Coordinate </summary>
		internal int Width
		{
			get
			{
				return (int)this.GetProperty("Width");
			}
		}
		/// <summary> The Height of the underlying window, in Logical Coordinate </summary>
		internal int Height
		{
			get
			{
				return (int)this.GetProperty("Height");
			}
		}

		/// <summary> Move the control to the give Screen Coordinate </summary>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		internal void Move(int X, int Y)
		{
			// Move, Resize and Repos send their integers unchanged; the wrapper does no clamping
			// or unit conversion.
			this.Procedure("Move", X, Y);
		}
		/// <summary> Resize the control to the given logical size </summary>
		/// <param name="W"></param>
		/// <param name="H"></param>
		internal void Resize(int W, int H)
		{
			this.Procedure("Resize", W, H);
		}
		/// <summary> Move and Resize the control to the given Logical Size and Logical Location </summary>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <param name="W"></param>
		/// <param name="H"></param>
		internal void Repos(int X, int Y, int W, int H)
		{
			this.Procedure("Repos", X, Y, W, H);
		}
		/// <summary> Start/Stop intercepting Zoom requests </summary>
		/// <param name="val"></param>
		internal void HandleZoom(bool val)
		{
			this.Procedure("HandleZoom", val);
		}
		/// <summary> Change the current zoom factor of the font used on this UI </summary>
		/// <param name="delta"> Valid Values:-3,-2,-1,0,1,2,3 </param>
		internal void DoFontZoom(int delta)
		{
			this.Procedure("DoFontZoom", delta);
		}

		#endregion
		#region [ Address Book Item Related Properties and Methods </summary> Manage the Address Book Item that we will work on</summary> ]
		/// <summary> Set the type of the address book. </summary>
		/// <remark> May not be used when Parent or Pane or HostControl properties are set </remark>
		internal ItemPropType ItemType
		{
			get
			{
				// The engine value is unboxed as int first and then converted to ItemPropType; the
				// setter sends the int.
				return (ItemPropType)(int)this.GetProperty("ItemType");
			}
			set
			{
				this.SetProperty("ItemType", (int)value);
			}
		}
		/// <summary> The address/name of the currently selected item in address book </summary>
		internal string ItemAddress
		{
			get
			{
				// ItemAddress and ItemFormula are passed as strings in both directions, and a null
				// from the engine comes back as null through the cast.
				return (string)this.GetProperty("ItemAddress");
			}
			set
			{
				this.SetProperty("ItemAddress", value);
			}
		}
		/// <summary> The currently loaded formula of the currently selected item in address book </summary>
		internal string ItemFormula
		{
			get
			{
				return (string)this.GetProperty("ItemFormula");
			}
			set
			{
				this.SetProperty("ItemFormula", value);
			}
		}
		/// <summary> For distribution parameter only; index to the current active distribution </summary>
		internal int SelectedDist
		{
			get
			{
				return (int)this.GetProperty("SelectedDist");
			}
			set
			{
				this.SetProperty("SelectedDist", value);
			}
		}
		/// <summary> Reload all values from Excel </summary>
		internal void Refresh()
		{
			this.Procedure("Refresh");
		}

		#endregion
		#region [ Miscellaneous Peoperties </summary> Directly from the original SOLVER UI Object as of Solver 2013 </summary> ]

		/// <summary>
		/// Each BtnVisible property reads or writes the flag of the same name on the engine object
		/// and keeps no copy, so every read asks the engine again.
		/// </summary>
		internal bool GraphBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("GraphBtnVisible");
			}
			set
			{
				this.SetProperty("GraphBtnVisible", value);
			}
		}
		internal bool CorrBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("CorrBtnVisible");
			}
			set
			{
				this.SetProperty("CorrBtnVisible", value);
			}
		}
		internal bool FitBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("FitBtnVisible");
			}
			set
			{
				this.SetProperty("FitBtnVisible", value);
			}
		}
		internal bool CopyBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("CopyBtnVisible");
			}
			set
			{
				this.SetProperty("CopyBtnVisible", value);
			}
		}
		internal bool PasteBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("PasteBtnVisible");
			}
			set
			{
				this.SetProperty("PasteBtnVisible", value);
			}
		}
		internal bool HierBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("HierBtnVisible");
			}
			set
			{
				this.SetProperty("HierBtnVisible", value);
			}
		}
		internal bool ABCBtnVisible
		{
			get
			{
				return (bool)this.GetProperty("ABCBtnVisible");
			}
			set
			{
				this.SetProperty("ABCBtnVisible", value);
			}
		}
		/// <summary> Remove the Statistics view </summary>
		internal bool ShowStats
		{
			get
			{
				return (bool)this.GetProperty("ShowStats");
			}
			set
			{
				this.SetProperty("ShowStats", value);
			}
		}
		/// <summary> Report Event Handler? </summary>
		internal object EventHandler
		{
			// Passed through untyped in both directions; the wrapper does not check what object is
			// stored.
			get
			{
				return this.GetProperty("EventHandler");
			}
			set
			{
				this.SetProperty("EventHandler", value);
			}
		}
		/// <summary> If set to true, the underlying Excel cell formula will be set to '=DefnXXX(...);</summary>
		internal bool WriteFormula
		{
			get
			{
				return (bool)this.GetProperty("WriteFormula");
			}
			set
			{
				this.SetProperty("WriteFormula", value);
			}
		}
		/// <summary> This public property controls the width of the dimension </summary>
		internal int FirstColumnWidth
		{
			get
			{
				return (int)this.GetProperty("FirstColumnWidth");
			}
			set
			{
				this.SetProperty("FirstColumnWidth", value);
			}
		}
		/// <summary>
		/// Left Cutoff. +/-INF for No Cutoff
		/// </summary>
		internal double LowerCutoff
		{
			get
			{
				return (double)this.GetProperty("LowerCutoff");
			}
			set
			{
				this.SetProperty("LowerCutoff", value);
			}
		}
		/// <summary>
		/// Liklihood Cutoff
		/// </summary>
		internal double Likelihood
		{
			get
			{
				// The cutoff and likelihood values are unboxed directly as double, so the engine
				// must return them as double.
				return (double)this.GetProperty("Likelihood");
			}
			set
			{
				this.SetProperty("Likelihood", value);
			}
		}
		/// <summary>
		/// Right Cutoff
		/// </summary>
		internal double UpperCutoff
		{
			get
			{
				return (double)this.GetProperty("UpperCutoff");
			}
			set
			{
				this.SetProperty("UpperCutoff", value);
			}
		}
		internal int ShowClusters
		{
			get
			{
				// ShowClusters, NumClusters and WhichCluster are plain ints passed to and from the
				// engine, with no range checks here.
				return (int)this.GetProperty("ShowClusters");
			}
			set
			{
				this.SetProperty("ShowClusters", value);
			}
		}
		internal int NumClusters
		{
			get
			{
				return (int)this.GetProperty("NumClusters");
			}
			set
			{
				this.SetProperty("NumClusters", value);
			}
		}
		internal int WhichCluster
		{
			get
			{
				return (int)this.GetProperty("WhichCluster");
			}
			set
			{
				this.SetProperty("WhichCluster", value);
			}
		}
		internal void RefreshCutofParams()
		{
			// The string must match the engine member's name exactly, because the call is resolved
			// by name at run time.
			this.Procedure("RefreshCutofParams");
		}
		internal int GetControlParamCount()
		{
			// GetControlParamCount gives the number of control parameters, which GetControlParam
			// and SetControlParam then address by Index; GetControlParam unboxes its result as
			// double, so the engine must return that type.
			return (int)this.Function("GetControlParamCount");
		}
		internal double GetControlParam(int Index)
		{
			return (double)this.Function("GetControlParam", Index);
		}
		internal void SetControlParam(int Index, double value)
		{
			this.Procedure("SetControlParam", Index, value);
		}
		internal bool NeedSilent
		{
			get
			{
				return (bool)this.GetProperty("NeedSilent");
			}
		}
		internal bool IsInEditMode
		{
			get
			{
				// IsInEditMode and EndEdit let callers ask whether an edit is in progress and
				// close it through the engine; both go to the engine on every call.
				return (bool)this.GetProperty("IsInEditMode");
			}
		}
		internal void EndEdit()
		{
			this.Procedure("EndEdit");
		}
		internal int Zoom
		{
			get
			{
				return (int)this.GetProperty("Zoom");
			}
			set
			{
				this.SetProperty("Zoom", (int)value);
			}
		}

		#endregion
		#endregion
	}
}
