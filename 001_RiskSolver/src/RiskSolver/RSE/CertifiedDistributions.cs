/*
 * Wraps the engine's certified distribution collection and its items. The parameterless
 * constructor asks Global.ResourceLocator for a new COM collection, while the other constructor
 * wraps one already obtained. Each distribution exposes read-only text fields and a default value,
 * read from the COM object on every access.
 */
using System;
using Microsoft.Win32;


namespace RiskSolver.RSE
{
	class CertifiedDistCollection : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal CertifiedDistCollection() : base(Global.ResourceLocator.CreateCertifiedDistCollectionObject()) {}
		internal CertifiedDistCollection(object comClass) : base(comClass) {}
		// ------------------- Properties ------------------------------
		internal int Count { get { return (int)this.GetProperty(strName:"Count"); } }
		/// <summary>
		/// A new CertifiedDistribution wrapper is made on each indexer read; nothing is cached or
		/// disposed here, unlike CaseCollection.
		/// </summary>
		internal CertifiedDistribution this[object Index] { get { return new CertifiedDistribution(this.GetProperty(strName:"Item", param1:Index)); } }
		// ------------------- Methods -----------------------------
		internal void Remove(object Index) { this.Procedure(strName:"Remove", Index); }
		internal void Clear() { this.Procedure(strName:"Clear"); }
		/// <summary>
		/// All nine values go to the engine's Add as positional arguments, in this order.
		/// </summary>
		internal void Add(string Name, double DefaultVal, string ShortDesc, string FullDesc, string Version, string Author, string Copyright, string Trademark, string History) 
		{ this.Procedure(strName:"Add", Name, DefaultVal, ShortDesc, FullDesc, Version, Author, Copyright, Trademark, History); }
		/// <summary>
		/// The application object is passed straight to the engine's Refresh.
		/// </summary>
		internal void Refresh(object Application) { this.Procedure(strName:"Refresh", Application); }
	}
	class CertifiedDistribution : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal CertifiedDistribution(object comClass) : base(comClass) {}
		// ------------------- Properties ------------------------------
		internal string	Name		{ get { return (string)this.GetProperty(strName:"Name"); } }
		/// <summary>
		/// The value is unboxed to double, so a non-double COM value throws InvalidCastException.
		/// </summary>
		internal double	DefaultVal	{ get { return (double)this.GetProperty(strName:"DefaultVal"); } }
		internal string	ShortDesc	{ get { return (string)this.GetProperty(strName:"ShortDesc"); } }
		internal string	FullDesc	{ get { return (string)this.GetProperty(strName:"FullDesc"); } }
		internal string	Version		{ get { return (string)this.GetProperty(strName:"Version"); } }
		internal string	Author		{ get { return (string)this.GetProperty(strName:"Author"); } }
		internal string	Copyright	{ get { return (string)this.GetProperty(strName:"Copyright"); } }
		internal string	Trademark	{ get { return (string)this.GetProperty(strName:"Trademark"); } }
		internal string	History		{ get { return (string)this.GetProperty(strName:"History"); } }
	}
}
