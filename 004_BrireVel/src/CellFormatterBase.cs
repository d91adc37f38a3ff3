/*
 * Converts cell values between a stored (internal) form and a displayed or exported (external)
 * form, usually a string, through a TypeConverter. On both sides null, the empty string and a
 * configurable null value count as null. CellHash holds a cell's grid, row and column, which
 * BindToGrid sets and UnBindToGrid clears, and bases equality and hashing on them. CellHeader
 * swaps between two shared visual property sets while a counter of selected cells in its row or
 * column is above zero. That counter only stays right if every IncSelection is matched by one
 * DecSelection.
 */
using System;
using System.Windows.Forms;          // class Control
using System.Drawing;
using System.Diagnostics;
using OSApi;

namespace BrireVel
{
	#region Class CellFormatterBase 
		/// <summary>
		/// Tells a renderer how to display the cell contents.
		/// The way many of the methods are defined  allow for considerable flexibility.
		/// All expected types are declared, so expected types can be changed by defining a new CellFormatter.
		/// </summary>
		public class CellFormatterBase
		{
			/// <summary>
			/// Provided to avoid unnecessary objects creation
			/// </summary>
			private static CellFormatterBase stringFormatter = new CellFormatterBase(typeof(string));
			/// <summary>
			/// Provided to avoid unnecessary objects creation
			/// </summary>
			private static CellFormatterBase intFormatter = new CellFormatterBase(typeof(int));
			/// <summary>
			/// Provided to avoid unnecessary objects creation
			/// </summary>
			private static CellFormatterBase floatFormatter = new CellFormatterBase(typeof(float));
			/// <summary>
			/// Provided to avoid unnecessary objects creation
			/// </summary>
			private static CellFormatterBase doubleFormatter = new CellFormatterBase(typeof(double));
			/// <summary>
			/// Provided to avoid unnecessary objects creation
			/// </summary>
			private static CellFormatterBase boolFormatter = new CellFormatterBase(typeof(bool));
	
			/// <summary>
			/// May be null; then ValueToSet skips its type check and no converter is looked up from
			/// it.
			/// </summary>
			private Type                            m_DataType;
			/// <summary>
			/// Stays null when the constructor gets neither a type nor a converter.
			/// </summary>
			private System.ComponentModel.TypeConverter  m_Converter;
			/// <summary>
			/// An override list passed to the constructor wins; otherwise the converter's standard
			/// values are used if it supports them; otherwise null.
			/// </summary>
			private System.Collections.ICollection  m_StandardValues  = null;
			/// <summary>
			/// Compared with Equals in IsInternalNull, in addition to null and the empty string.
			/// </summary>
			private object                          m_InternalNullValue = null;
			/// <summary>
			/// Compared with Equals in IsExternalNull; when set, it is also what null internal
			/// values turn into on export.
			/// </summary>
			private object                          m_ExternalNullValue = null;
	
			/// <summary>
			/// Intended to be the cell's default CellFormatter when no declared type.
			/// </summary>
			public CellFormatterBase(Type type)
				:	this(type, null, null, null, null)
			{}
	
			/// <summary>
			/// Stores type and standard values collection. The type's converter will be found.
			/// All conversions will be between the given type and string.
			/// Display methods will use the given converter.
			/// Intended for limiting provided lists of values, or supplying a list which a derived type does not provide.
			/// </summary>
			public CellFormatterBase(Type type, System.Collections.ICollection overrideStandardValues)
				:	this(type, null, overrideStandardValues, null, null)
			{}
	
			/// <summary>
			/// Most general constructor. 
			/// Type and converter may be left null, to be forced or determined later.
			/// All conversions will be between the given converter and strings.
			/// Display methods will use the given converter.
			/// The alternate null values, when set, allow Internal/External conversions to be defined in terms of nulls.
			/// </summary>
			public CellFormatterBase(Type type,
				System.ComponentModel.TypeConverter converter, 
				System.Collections.ICollection overrideStandardValues, 
				object internalNullValue, 
				object externalNullValue)
			{
				// The converter must be resolved before the standard values, because the fallback
				// for standard values asks the converter.
				this.m_DataType = type;
	
				// converter
				if (converter != null)
					this.m_Converter = converter;
				else if (this.m_DataType != null)
					this.m_Converter = System.ComponentModel.TypeDescriptor.GetConverter(m_DataType);
	
				// standard values
				if (overrideStandardValues != null)
					this.m_StandardValues = overrideStandardValues;
	
				else if (this.m_Converter != null && this.m_Converter.GetStandardValuesSupported())
					this.m_StandardValues = m_Converter.GetStandardValues();
	
				this.m_InternalNullValue = internalNullValue;
				this.m_ExternalNullValue = externalNullValue;
			}
	
			/// <summary>
			/// DataType is the type for all values normalized by this formatter.
			/// </summary>
			public virtual Type DataType {
				get { return m_DataType; }
				// The setter always throws, so the type is fixed at construction; only an override
				// of the property can change what DataType reports.
				set { throw new Exception("Formatters are Immutable"); }
			}
	
			/// <summary>
			/// Null-equivalent values are replaced by InternalNullValue; any other value must
			/// already be an instance of DataType. For an int formatter, "" gives
			/// InternalNullValue, while a boxed 3.5 double throws.
			/// </summary>
			internal object ValueToSet(object val) {
				if (IsInternalNull(val))
					return InternalNullValue;
				// IsInstanceOfType does no numeric widening: a boxed int fails against
				// typeof(double).
				if (DataType != null  &&  ! DataType.IsInstanceOfType(val)) {
					throw new Exception("Cannot assign " + val + " " + val.GetType() + " to a " + DataType);
				}
				return val;
			}
	
			/// <summary>
			/// Called by cell when it is validating.
			/// </summary>
			/// <param name="cell"></param>
			/// <param name="ev"></param>
			protected internal void OnValidating(CellAbstract cell, ValidateEventArgs ev) {
			}
	
			/// <summary>
			/// Called by cell when it has validated.
			/// </summary>
			/// <param name="cell"></param>
			/// <param name="ev"></param>
			protected internal void OnValidated(CellAbstract cell, ValidateEventArgs ev) {
			}
	
			/// <summary>
			/// Collection of all values, if available.
			/// </summary>
			public virtual System.Collections.ICollection GetStandardValues() {
				return this.m_StandardValues;
			}
	
			/// <summary>
			/// Converts an external representation to an internal data value.
			/// </summary>
			public virtual object ExternalToInternal(object external) {
				// Null-equivalent external values never reach the converter; they map straight to
				// InternalNullValue.
				if (IsExternalNull(external))
					return InternalNullValue;
				return NonNullToInternal(external);
			}
	
			/// <summary>
			/// Override to customize handling null values. 
			/// To avoid this overhead, combine everything into a single override of ExternalInternal conversion.
			/// </summary>
			protected virtual object NonNullToInternal(object external) {
				// Non-string input for these primitive types goes through Convert. For example, an
				// int 3 with DataType double returns the double 3.0. Strings skip this block and
				// are parsed by the converter.
				if (! (external is string)) { 
					if      (DataType == typeof(double)) return Convert.ToDouble(external);
					else if (DataType == typeof(int))    return Convert.ToInt32(external);
					else if (DataType == typeof(float))  return Convert.ToSingle(external);
					else if (DataType == typeof(DateTime))   return Convert.ToDateTime(external);
					else if (DataType == typeof(bool))   return Convert.ToBoolean(external);
				}
				// A bool headed for a string type becomes "True" or "False" by bool.ToString.
				if (external is bool  &&  DataType == typeof(string))
					return external.ToString();
				// All remaining cases go to the converter, including non-string values for types
				// not listed above.
				return m_Converter.ConvertFrom(external);
			}
	
			/// <summary>
			/// Converts internal data value to an external representation.
			/// This version of the method may be called during the export process.
			/// </summary>
			public virtual object    InternalToExternal(object internalValue, Type type) {
				// The null result is cast to string whatever type is requested, so
				// ExternalNullValue has to be a string or null here.
				if (IsInternalNull(internalValue))
					return (string)ExternalNullValue;
				return NonNullInternalToExternal(internalValue, type);
			}
	
			/// <summary>
			/// Converts internal data value to an external representation.
			/// </summary>
			public virtual string    InternalToExternal(object internalValue) {
				// The result of converting to typeof(string) is cast back to string.
				return (string)InternalToExternal(internalValue, typeof(string));
			}
			
			/// <summary>
			/// Called by normalized internal-to-external conversions
			/// if supported to activate type conversion. 
			/// </summary>
			protected virtual object NonNullInternalToExternal(object internalValue, Type type) {
				// Calls ConvertTo without a context or culture argument.
				return m_Converter.ConvertTo(internalValue, type);
			}
	
			/// <summary>
			/// Exports a value to world format
			/// </summary>
			public virtual string ExportValue(object p_ObjValue) {
				// Export is routed through InternalToExternal, so overriding that conversion also
				// changes exports.
				return this.InternalToExternal(p_ObjValue);
			}
	
			/// <summary>
			/// Imports a value to internal object
			/// </summary>
			public virtual object ImportValue(string p_strImport) {
				// Import is routed through ExternalToInternal, so the same null rules apply to
				// imported strings.
				return this.ExternalToInternal(p_strImport);
			}
	
			/// <summary>
			/// Convenience method for formatters that operate on a cell's value.
			/// </summary>
			public virtual object CellToInternal(CellAbstract cell) {
				object val = cell.Value;
				if (cell.CellFormatter.IsInternalNull(val))
					return this.InternalNullValue;
				else
					return NonNullToInternal(val);
			}
	
			/// <summary>
			/// Determines if the formatter can make a conversion 
			/// to and from string that will allow a formatter
			/// without a converter to display strings.
			/// </summary>
			public virtual bool SupportsStringConversion() {
				// && binds tighter than ||, so bool always counts as supported; any other type
				// needs a converter that works in both directions.
				return (m_Converter != null && m_Converter.CanConvertFrom(typeof(string)) && m_Converter.CanConvertTo(typeof(string)) || DataType == typeof(bool));
			}
		
			/// <summary>
			/// Convenience method calls InternalToExternal(...) when SupportsStringConversion is true.
			/// Otherwise it returns val.ToString().
			/// </summary>
			public virtual string DisplayString(object val) {
				// With a supporting converter, a null-equivalent value yields ExternalNullValue,
				// which may itself be null rather than ""; only the fallback path guarantees ""
				// for null.
				if (SupportsStringConversion()) {
					return this.InternalToExternal(val);
				} else if (val != null) {
					return val.ToString();					
				}
				return "";
			}
		
			/// <summary>
			/// When this value is used then the formatter should treat the value as a null value.
			/// </summary>
			public virtual object InternalNullValue {
				get { return m_InternalNullValue; }
			}
		
			/// <summary>
			/// Detect a "null-equivalent" value in internal value format.
			/// </summary>
			/// <param name="intern">Value to check</param>
			public virtual bool IsInternalNull(object intern) {
				// The null test comes first so Equals is never called on null; when
				// InternalNullValue is null the last test is intern.Equals(null), which is false
				// for ordinary types.
				return intern==null || "".Equals(intern) || intern.Equals(this.InternalNullValue);
			}
		
			/// <summary>
			/// When this value is used then the formatter should treat the value as a null value.
			/// </summary>
			public virtual object ExternalNullValue {
				get { return m_ExternalNullValue; }
			}
		
			/// <summary>
			/// Detect a "null-equivalent" value in external value format.
			/// </summary>
			/// <param name="external">Value to check</param>
			public virtual bool IsExternalNull(object external) {
				// Same order as IsInternalNull, applied to the external null value.
				return external==null || "".Equals(external) || external.Equals(this.ExternalNullValue);
			}
		
			/// <summary>
			/// Accessor for provided CellFormatters.
			/// </summary>
			public static CellFormatterBase FormatterFor(Type type) {
				// The five listed types get shared instances; any other type, DateTime included,
				// gets a new formatter on every call.
				if (type == null) return null;
				if (type.Equals(typeof(string))) return stringFormatter;
				if (type.Equals(typeof(int)))    return intFormatter;
				if (type.Equals(typeof(float)))  return floatFormatter;
				if (type.Equals(typeof(double))) return doubleFormatter;
				if (type.Equals(typeof(bool)))   return boolFormatter;
				return new CellFormatterBase(type);
			}
	
			/// <summary>
			/// Convenience method for development.
			/// </summary>
			public override string ToString() {
				return "{CellFormatterBase " + DataType + ": " + m_Converter + "}";
			}		
		} // class CellFormatter
	#endregion Class CellFormatterBase 
	
	#region Class CellHash
		/// <summary>
		/// Base for cells: holds the cell's grid, row and column and provides equality and hashing on them.
		/// </summary>
		public class CellHash : IDisposable   {
			/// <summary>
			/// This combination is just good practice.
			/// </summary>
			public long GetCellHashCode() {
				// The column goes into the high bits and the row into the low ones. For Col 1, Row
				// 2: 16777216 + 0 + 2 = 16777218. Col >> 20 adds nothing until Col reaches
				// 1048576.
				return ((((long)Col) << 24)  +  (((long)Col) >> 20) + Row);
			}
	
			/// <summary>
			/// Two cells are equal if they have same Grid, column and row.
			/// </summary>
			public override bool Equals(object obj) {
				// The runtime types must match exactly, so a header and a plain cell at the same
				// position are never equal; Grid is compared with ==.
				return obj != null
					&& obj.GetType().Equals(this.GetType())  
					&& ((CellHash)obj).Grid == this.Grid
					&& ((CellHash)obj).Col  == this.Col
					&& ((CellHash)obj).Row  == this.Row;
			}
	
			/// <summary>
			/// This combination is just good practice but it is not clear its valid for Hashtable hash because it's not always unique.
			/// </summary>
			public override int GetHashCode() {
				// The same formula is truncated to int; unchecked lets it wrap, so Col 128 already
				// gives a negative hash. Equal cells hash alike, but distinct cells can collide:
				// Col 0, Row 16777216 and Col 1, Row 0 both give 16777216.
				return unchecked((int)((((long)Col) << 24)  +  (((long)Col) >> 20) + Row));
			}
	
			/// <summary>
			/// Gets the cell's partent grid.
			/// </summary>
			public virtual GridAbstract Grid {
				get {return m_Grid;}
			}
	
			/// <summary>
			/// Used by a grid to initialize a cell when being added to the grid.
			/// Every Cell addition to a Grid must come only through a BindToGrid.
			/// Attempt to create a cell and add it to a grid by New Cell(..) and grid.Cell = newCell will result in no grid binding of the cell.
			/// This is done to be sure that the necessary grid bind has happened.
			/// </summary>
			public CellHash BindToGrid(GridAbstract grid, int nRow, int nCol) {
				// Fields are set before OnAddToGrid so an override already sees the new grid and
				// position; returning this allows chaining.
				this.m_Grid = grid;
				this.m_nRow = nRow;
				this.m_nCol = nCol;
				this.OnAddToGrid(EventArgs.Empty);
				return this;
			}
	
			internal void UnBindToGrid() {
				// OnRemoveFromGrid runs only if the cell is bound, and before the fields are
				// cleared, so an override still sees the old grid and position; afterwards Row and
				// Col are -1, matching NullPosition.
				if (m_Grid != null) OnRemoveFromGrid(EventArgs.Empty);
				m_Grid = null;
				m_nRow = -1;
				m_nCol = -1;
			}
			
			/// <summary>
			/// A cell is not necessarily in a grid. The returned position may be gibberish.
			/// </summary>
			public int Row { 
				get {return m_nRow;} 
			}
			
			/// <summary>
			/// A cell is not necessarily in a grid. The returned position may be gibberish.
			/// </summary>
			public int Col { 
				get {return m_nCol;} 
			}
			
			/// <summary>
			/// A cell is not necessarily in a grid. The returned position may be gibberish.
			/// </summary>
			public System.Drawing.Point Position {
				// X is the column and Y the row.
				get {return new System.Drawing.Point(this.m_nCol, this.m_nRow);}
			}
			
			/// <summary>
			/// Position of a cell that is not in a grid.
			/// </summary>
			public static System.Drawing.Point NullPosition {
				get {return new System.Drawing.Point(-1, -1);}
			}
	
			#region State Fields
				/// <summary>Grid.</summary>
				protected internal GridAbstract m_Grid;

				/// <summary>Row.</summary>
				protected internal int m_nRow = -1;
	
				/// <summary>Col.</summary>
				protected internal int m_nCol = -1;
            #endregion //State Fields
	
			#region Trace
				/// <summary>
				/// Is trace enabled?
				/// </summary>
				public bool EnableTrace {
					// False whenever the cell has no grid.
					get { return this.Grid != null && this.Grid.EnableTrace; }
				}
			#endregion Trace
	
			#region Grid event handlers

				/// <summary>
				/// Called by BindToGrid(...) after a cell had been added to its grid.
				/// </summary>
				protected virtual void OnAddToGrid(EventArgs e) {}
	
				/// <summary>
				/// Called by UnBindToGrid(...) before a cell has been removed from its grid.
				/// </summary>
				protected virtual void OnRemoveFromGrid(EventArgs e) {}
	
			#endregion Grid event handlers

			#region IDisposable members

				/// <summary>
				/// Called by Grid.Dispose(bool).
				/// Every derived Cell deriving from CellHash or CellAbstract 
				/// must override Dispose(bool) to delete native resources and call base.Dispose(bool).
				/// </summary>
				public virtual void Dispose(bool disposing) {
					// Only the disposing path drops the grid reference and suppresses
					// finalization.
					if(disposing) {
						m_Grid = null;
						GC.SuppressFinalize(this);
					}
				}
	
				/// <summary>Implements IDisposable interface</summary>
				public void Dispose() { this.Dispose(true); }
			#endregion IDisposable members
			
			/// <summary>Default constructor.</summary>
			public CellHash(){}
		} // class CellHash
	#endregion Class CellHash

	#region class CellHeader
	/// <summary>
	/// A header cell is a cell with some addtional VisualProperties
	/// </summary>
	public class CellHeader : Cell {
		/// <summary>
		/// Counter for number of selected cells in its row or column
		/// </summary>
		private int m_nSelCounter = 0;
		/// <summary>
		/// standard values for visual properties
		/// </summary>
		protected static CellVisualProperties m_sharedVP = 
			CellVisualProperties.Default.
				Clone().SetBackColor(Color.FromKnownColor(KnownColor.Control)).
				        FormatCommonBorderStyles(
				            CommonBorderStyle.Raised, 2, 
				            Color.FromKnownColor(KnownColor.ControlDark), 
				            Color.FromKnownColor(KnownColor.ControlLight)).
				        SetMouseDragResize(true).
				        SetTextAlignment(ContentAlignment.MiddleCenter);
		/// <summary>
		/// standard values for visual properties
		/// </summary>
		protected static CellVisualProperties m_sharedVPHiLite = 
			CellVisualProperties.Default.
				Clone().SetBackColor(Color.FromKnownColor(KnownColor.Control)).
				        FormatCommonBorderStyles(
				            CommonBorderStyle.Raised, 2, 
				            Color.FromKnownColor(KnownColor.ControlDark), 
				            Color.FromKnownColor(KnownColor.ControlLightLight)).
				        SetFont(new Font(FontFamily.GenericSerif, 10, FontStyle.Bold | FontStyle.Underline)).
				        SetMouseDragResize(true).
				        SetTextAlignment(ContentAlignment.MiddleCenter);
		/// <summary>
		/// constructor
		/// </summary>
		public CellHeader(string p_Value) : base(p_Value) {
			// Every header points at the same static instance, so changing that object changes all
			// headers at once.
			this.VisualProperties = m_sharedVP;
		}
		/// <summary>
		/// constructor
		/// </summary>
		public CellHeader() {
			// Same shared instance as the other constructor; no value is passed to the base.
			this.VisualProperties = m_sharedVP;
		}
		/// <summary>
		/// Convenience method to increment selection count in the row or column
		/// </summary>
		/// <returns>selected cells in the row or column before calling this method</returns>
		public int IncSelection() {
			// The highlight is applied only on the step from 0 to 1. The return value is the count
			// before the increment, so a first call returns 0 and leaves the counter at 1.
			if(this.m_nSelCounter==0) {
				this.VisualProperties = m_sharedVPHiLite;
			}
			return m_nSelCounter++;
		}
		/// <summary>
		/// Convenience method to decrement selection count in the row or column
		/// </summary>
		/// <returns>selected cells in the row or column</returns>
		public int DecSelection() {
			// Decrementing first means a drop to 0 restores the normal look. An unmatched call at
			// 0 goes to -1, skips the reset, and is clamped back to 0 by the check below.
			this.m_nSelCounter--;
			if(this.m_nSelCounter==0) {
				this.VisualProperties = m_sharedVP;
			}
			if(this.m_nSelCounter<0) this.m_nSelCounter = 0;
			// Returns the count after the decrement, unlike IncSelection, which returns the count
			// before.
			return this.m_nSelCounter;
		}

		/// <summary>
		/// draw the focus rect
		/// </summary>
		/// <param name="e">PaintEventArgs</param>
		protected override void OnPaint(PaintEventArgsEx e) {
			// The base paints first so the focus border is drawn on top of the cell contents.
			base.OnPaint (e);

			if (Focused) {
				// The border style depends on whether the grid holds focus, so a focused header
				// must have a grid bound.
				CellVisualProperties.PaintFocusBorder(e, (this.Grid.ContainsFocus?VisualProperties.FocusBorder:VisualProperties.FocusBorderInactive), DisplayRectangle);
			}
		}
	}
	#endregion class CellHeader
}
