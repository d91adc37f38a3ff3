/*
 * Wraps an engine case and the collection of cases. Case reads its related objects (problem,
 * model, engine, variables, parameters, functions) lazily, caches each wrapper on first access,
 * and releases the ones it holds in Dispose. CaseCollection keeps a list of Case wrappers sized to
 * the engine's count and fills slots as cases are fetched. A fetched case replaces and disposes
 * any earlier wrapper for the same index.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;


namespace RiskSolver.RSE
{
	class Case : RSEObject
	{
		#region Data Members
		private Problem							_Problem;
		private Model							_Model;
		private Engine							_Engine;
		private VariableCollection				_Variables;
		private ParameterCollection				_Parameters;
		private FunctionCollection				_Functions;
		#endregion

		// ------------------- Construction ----------------------------
		internal Case(object comClass) : base(comClass) { }
		// ------------------- Properties ------------------------------
		internal Problem Problem { get { if (this._Problem == null) this._Problem = new Problem(this.GetProperty(strName:"Problem")); return _Problem;} }
		//
		internal string				Name		{ get { return (string)this.GetProperty(strName:"Name"); } set { this.SetProperty(strName:"Name", value:value); } }
		internal int				Index		{ get { return (int)this.GetProperty(strName:"Index"); } }
		internal Model				Model		{ get { if (this._Model == null)		this._Model = new Model(this.GetProperty(strName:"Model")); return _Model;} }
		internal Engine				Engine		{ get { if (this._Engine == null)		this._Engine = new Engine(this.GetProperty(strName:"Engine")); return _Engine;} }
		internal VariableCollection Variables	{ get { if (this._Variables == null)	this._Variables = new VariableCollection(this.GetProperty(strName:"Variables")); return _Variables;} }
		internal ParameterCollection Parameters	{ get { if (this._Parameters == null)	this._Parameters = new ParameterCollection(this.GetProperty(strName:"Parameters")); return _Parameters;} }
		internal FunctionCollection Functions	{ get { if (this._Functions == null)	this._Functions = new FunctionCollection(this.GetProperty(strName:"Functions")); return _Functions;} }
		//
		// --------------------------- Methods -------------------------
		internal void MakeCurrent() { this.Procedure("MakeCurrent"); }
		//
		// --------------------------- Methods -------------------------
		public override void Dispose()
		{
			// Clean up all object collections in the correct order...
			//
			if (this._Problem != null)
				this._Problem.Dispose();
			// Each field is set to null after disposal, so a later property read builds a fresh
			// wrapper instead of returning a disposed one.
			this._Problem = null;
			if (this._Model != null)
				this._Model.Dispose();
			this._Model = null;
			if (this._Engine != null)
				this._Engine.Dispose();
			this._Engine = null;
			if (this._Variables != null)
				this._Variables.Dispose();
			this._Variables = null;
			if (this._Functions != null)
				this._Functions.Dispose();
			this._Functions = null;
			base.Dispose();
		}
	}

	class CaseCollection : RSEObject
	{
		#region Data Members
		private List<Case>				_Cases = new List<Case>();
		#endregion

		// ------------------- Construction ----------------------------
		internal CaseCollection(object comClass) : base(comClass) {}
		// ------------------- Properties ------------------------------
		internal int Count { get { return (int)this.GetProperty(strName:"Count"); } }
		//
		private void Refresh()
		{
			int	i;
			// Pads the list with nulls when the engine reports more cases. When it reports fewer,
			// entries are dropped from the end and each is disposed; a list of 5 with a count of
			// 3 loses its last two entries.
			int	nCount = this.Count;
			//
			for (i=this._Cases.Count; i<nCount; i++)
				this._Cases.Add(null);
			//
			for (i=this._Cases.Count; i>nCount; i--)
			{
				if (this._Cases[i-1] != null)
					this._Cases[i-1].Dispose();
				this._Cases.RemoveAt(i-1);
			}
		}
		// ------------------- Methods -----------------------------
		internal Case this[object Index]
		{
			// Ensure the container stays up to date
			get {
				this.Refresh();

				// A new wrapper is created on every read, and its Index picks the slot, so Refresh
				// must run first for that slot to exist.
				Case	r = new Case(this.GetProperty(strName:"Item", param1:Index));
				int		i = r.Index;
				if (this._Cases[i] != null)
					this._Cases[i].Dispose();
				this._Cases[i] = r;
				return this._Cases[i]; 
			}
		}
		/// <summary>
		/// Passes the case's underlying COM object and returns the engine's result, cast to int.
		/// </summary>
		internal int Add(Case c)	{ return (int)this.Function(strName:"Add", p1:c.ComClass); }
		internal void Insert(int nIndex, Case c)	{ this.Procedure(strName:"Insert", nIndex, c.ComClass); }
		internal void Clear()		{ this.Procedure(strName:"Clear"); }
		internal void Remove(object Index) { this.Procedure(strName:"Remove", Index); }
		//
		public override void Dispose()
		{
			// Recursively dispose of the coolection
			//
			for (int i=this._Cases.Count-1; i>=0; i--)
				if (this._Cases[i] != null)
					this._Cases[i].Dispose();
			this._Cases.Clear();
			base.Dispose();
		}
	}
}
