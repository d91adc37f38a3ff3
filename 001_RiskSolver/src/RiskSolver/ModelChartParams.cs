/*
 * Stores chart display settings as hidden Excel names at workbook, worksheet or range scope, and
 * reads them back with a fallback from range to worksheet to workbook. SetParam only records a
 * value in two pending dictionaries and tells this instance's listeners, so readers see it at once
 * through the cache. Apply writes every pending value to Excel through ChangedParam.Store, then
 * tells every live instance's listeners, while Revert drops the pending values. Values are kept as
 * "TypeFullName:payload" text, and the static parsers and formatters below turn drawing types to
 * and from colon-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Reflection;

namespace RiskSolver
{
	/// <summary>
	/// One instance serves one workbook for either the input or the output chart, and the
	/// _bInputChart flag picks the name prefix used in ExcelNameName.
	/// </summary>
	class ModelChartParams : IDisposable
	{
		internal delegate void ChartParamChangedEvent(object sender, string strParam);
		private bool _bStopEvents = false;
		/// <summary>
		/// Registry of live instances, filled by the constructor and emptied by Dispose; the
		/// non-local notifications loop over it so every instance's listeners hear of an applied
		/// change.
		/// </summary>
		protected static List<ModelChartParams> _chartParams = new List<ModelChartParams>();
		private Workbook _Workbook;
		/// <summary>
		/// Set only while a range-scoped get or set runs, so _SetParam can scope the pending entry
		/// and _GetParam can pass the range to a string-plus-context constructor.
		/// </summary>
		private Range _curRange;
		/// <summary>
		/// Set only while SetParam(Worksheet, ...) runs, to tell _SetParam the entry is
		/// worksheet-scoped.
		/// </summary>
		private Worksheet _curWks;
		private string _strName;
		private bool _bInputChart;
		/// <summary>
		/// One pending change: the unscoped name, the value and the objects naming its scope, kept
		/// until Apply writes it out.
		/// </summary>
		protected class ChangedParam
		{
			public Workbook _Workbook;
			public Worksheet _Worksheet;
			public Range _Range;
			public object _Object;
			public string _strName;

			public ChangedParam(Workbook wkb, Worksheet wks, Range r, string strName, object obj)
			{
				_Workbook = wkb;
				_Worksheet = wks;
				_Range = r;
				_Object = obj;
				_strName = strName;
			}
			/// <summary>
			/// Turns the value into "TypeFullName:payload" text, deletes any name it would clash
			/// with, adds the Excel name at the chosen level and returns the scoped name it used;
			/// failed deletes or adds are ignored.
			/// </summary>
			public string Store(ParamsLevel level, ModelChartParams p)
			{
				Type t = _Object.GetType();
				string s = "";
				string sname;
				// Drawing types use the colon formatters below, so a Size of 40 by 20 becomes
				// "40:20".
				if (typeof(Color) == t)
					s = ModelChartParams.ToString((Color)_Object);
				else if (typeof(Size) == t)
					s = ModelChartParams.ToString((Size)_Object);
				else if (typeof(System.Drawing.Point) == t)
					s = ModelChartParams.ToString((System.Drawing.Point)_Object);
				else if (typeof(System.Drawing.Rectangle) == t)
					s = ModelChartParams.ToString((System.Drawing.Rectangle)_Object);
				else if (typeof(System.Drawing.Font) == t)
					s = ModelChartParams.ToString((System.Drawing.Font)_Object);
				else if (t.IsGenericType)
				{
					// Generic types are written with ToString alone and get no StoreParams call.
					s = _Object.ToString();
				}
				else
				{
					// Any other type is written with its ToString, and if it has a member named
					// StoreParams, that member is also called with this instance and the scope
					// object for the level.
					MemberInfo[] mi = t.GetMember("StoreParams");
					s = _Object.ToString();
					if (mi != null && mi.Length > 0)
					{
						switch (level)
						{
							case ParamsLevel.Worksheet:
								t.InvokeMember("StoreParams", BindingFlags.InvokeMethod, null, _Object, new object[] { p, _Worksheet });
								break;
							case ParamsLevel.Range:
								t.InvokeMember("StoreParams", BindingFlags.InvokeMethod, null, _Object, new object[] { p, _Range });
								break;
							default:
								t.InvokeMember("StoreParams", BindingFlags.InvokeMethod, null, _Object, new object[] { p, _Workbook });
								break;
						}
					}
				}

				// The type name comes first so _GetParam can choose a parser, for example
				// "System.Drawing.Size:40:20".
				s = t.FullName + ":" + s;
				sname = _strName;
				switch (level)
				{
					// The range and worksheet copies are deleted first because reads check those
					// scopes before the workbook, and a leftover copy would hide the new workbook
					// value.
					case ParamsLevel.Workbook:
						Workbook wkb = _Range != null ? (Workbook)_Range.Worksheet.Parent : p._Workbook;
						if (_Range != null)
							p.DeleteParam(_Range, _strName);
						if (_Worksheet != null)
							p.DeleteParam(_Worksheet, _strName);
						try
						{
							wkb.Names.Item(p.ExcelNameName(_strName), Type.Missing, Type.Missing).Delete();
						}
						catch
						{
							;
						}
						try
						{
							wkb.Names.Add(p.ExcelNameName(_strName), s, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
						}
						catch
						{
							;
						}
						break;
					// The value is written under the "W<index>_" name, and both that name and the
					// plain name are removed from the sheet first.
					case ParamsLevel.Worksheet:
						if (_Range != null)
							p.DeleteParam(_Range, _strName);
						sname = p.NameFromWorksheet(_Worksheet, _strName);
						try
						{
							_Worksheet.Names.Item(p.ExcelNameName(_strName), Type.Missing, Type.Missing).Delete();
						}
						catch
						{
							;
						}
						try
						{
							_Worksheet.Names.Item(p.ExcelNameName(sname), Type.Missing, Type.Missing).Delete();
						}
						catch
						{
							;
						}
						try
						{
							_Worksheet.Names.Add(p.ExcelNameName(sname), s, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
						}
						catch
						{
							;
						}
						break;
					// Range values live in the range's worksheet Names under a name that carries
					// the range address, such as "Color_B2C5".
					case ParamsLevel.Range:
						sname = p.NameFromRange(_Range, _strName);
						try
						{
							_Range.Worksheet.Names.Item(p.ExcelNameName(sname), Type.Missing, Type.Missing).Delete();
						}
						catch
						{
							;
						}
						try
						{
							_Range.Worksheet.Names.Add(p.ExcelNameName(sname), s, false, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
						}
						catch
						{
							;
						}
						break;
				}

				// Apply ignores this result.
				return sname;
			}
		}
		/// <summary>
		/// Pending writes keyed by the name passed to SetParam; a second set of the same name
		/// replaces the first entry.
		/// </summary>
		protected Dictionary<string, ChangedParam> _chartChangedParams = new Dictionary<string, ChangedParam>();
		/// <summary>
		/// Read cache keyed by the decoded base name, so a pending value is returned before Excel
		/// is consulted.
		/// </summary>
		protected Dictionary<string, object> _chartChangedCachedParams = new Dictionary<string, object>();

		public ModelChartParams(Workbook workbook, bool bInputChart)
		{
			_Workbook = workbook;
			_strName = _Workbook.Name;
			_bInputChart = bInputChart;
			_chartParams.Add(this);
		}

		public Workbook Workbook
		{
			get
			{
				return _Workbook;
			}
		}


		/// <summary>
		/// Reads one scoped name from the worksheet Names (or the workbook Names when wks is null)
		/// and parses it by its type prefix; any exception, including a type name that cannot be
		/// resolved, ends in the catch and returns Default.
		/// </summary>
		private object _GetParam(Worksheet wks, string strName, object Default, out bool bDefined)
		{
			object o;
			bDefined = false;

			// The cache key is the base name without its scope suffix, so a pending value under
			// that base name answers every read of it.
			if (_chartChangedCachedParams.TryGetValue(DecodeParamName(strName), out o))
			{
				bDefined = true;
				return o;
			}
			try
			{
				string s;
				if (wks != null)
					s = wks.Names.Item(ExcelNameName(strName), Type.Missing, Type.Missing).RefersTo.ToString();
				else
					s = Workbook.Names.Item(ExcelNameName(strName), Type.Missing, Type.Missing).RefersTo.ToString();
				// The RefersTo text is cleaned of a leading '=' and all double quotes before
				// parsing.
				if (s.Length > 0 && s[0] == '=')
					s = s.Substring(1);
				s = s.Replace("\"", "");
				// bDefined is set before parsing, so a value that then fails to parse returns
				// Default while still reported as defined.
				bDefined = true;
				// Text with no colon carries no type prefix and is returned as a plain string.
				int i = s.IndexOf(':');
				if (i < 0)
					return s;
				string type = s.Substring(0, i);
				s = s.Substring(i + 1);
				if (typeof(Color).FullName == type)
					return ColorFromString(s);
				if (typeof(Size).FullName == type)
					return SizeFromString(s);
				if (typeof(System.Drawing.Point).FullName == type)
					return PointFromString(s);
				if (typeof(System.Drawing.Rectangle).FullName == type)
					return RectangleFromString(s);
				if (typeof(System.Drawing.Font).FullName == type)
					return FontFromString(s);
				if (typeof(double).FullName == type)
				{
					if (s == "-Infinity")
						return Double.NegativeInfinity;
					if (s == "Infinity" || s == "+Infinity")
						return Double.PositiveInfinity;
					if (s == "NaN")
						return Double.NaN;
					return Double.Parse(s);
				}
				// Enum values match case-insensitively by name; other types try Convert.ChangeType
				// first.
				Type t = Type.GetType(type);
				if (t.BaseType.FullName == "System.Enum")
				{
					foreach (object o2 in Enum.GetValues(t))
						if (String.Compare(o2.ToString(), s, true) == 0)
							return o2;
				}
				try
				{
					return Convert.ChangeType(s, t);
				}
				catch { }
				// Only types from this assembly may be built through a constructor; other
				// unconvertible types give null.
				if (t.Assembly != typeof(ModelChartParams).Assembly)
					return null;
				o = null;
				ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(string) });
				if (ci != null)
					o = ci.Invoke(new object[] { s });
				else
				{
					// The three-argument form gets the current scope (range, then worksheet, then
					// workbook) plus this instance, matching the arguments Store passes to
					// StoreParams.
					ci = t.GetConstructor(new Type[] { typeof(string), typeof(object), typeof(object) });
					if (ci == null)
						return null;
					if (_curRange != null)
						o = ci.Invoke(new object[] { s, _curRange, this });
					else if (wks != null)
						o = ci.Invoke(new object[] { s, wks, this });
					else
						o = ci.Invoke(new object[] { s, _Workbook, this });
				}
				return o;
			}
			catch
			{
			}
			// Reached only when the lookup or the parse threw.
			return Default;
		}
		public object GetParam(Range range, string strName, object Default, bool bOnlyInRanges)
		{
			bool b = false;
			return GetParam(range, strName, Default, out b, bOnlyInRanges);
		}
		/// <summary>
		/// The lookup goes range, then worksheet, then workbook; with bOnlyInRanges it stops after
		/// the range and returns Default.
		/// </summary>
		public object GetParam(Range range, string strName, object Default, out bool bDefined, bool bOnlyInRanges)
		{
			string s = NameFromRange(range, strName);
			// The range is exposed only during this read so a constructor-built value can bind to
			// it.
			_curRange = range;
			object o = _GetParam(range.Worksheet, s, Default, out bDefined);
			_curRange = null;
			if (bDefined)
				return o;
			if (bOnlyInRanges)
				return Default;
			return GetParam(range.Worksheet, strName, Default, out bDefined);
		}
		public object GetParam(Range range, string strName, object Default, out bool bDefined)
		{
			string s = NameFromRange(range, strName);
			_curRange = range;
			object o = _GetParam(range.Worksheet, s, Default, out bDefined);
			_curRange = null;
			if (bDefined)
			{
				// Unlike the bOnlyInRanges overload, a defined null result is replaced with
				// Default here.
				if (o == null)
					return Default;
				return o;
			}
			return GetParam(range.Worksheet, strName, Default, out bDefined);
		}
		public object GetParam(Range range, string strName, object Default)
		{
			bool b;
			return GetParam(range, strName, Default, out b);
		}
		public object GetParam(Range range, string strName)
		{
			bool b;
			return GetParam(range, strName, ChartProps.GetDefault(strName), out b);
		}

		public object GetParam(Worksheet wks, string strName, object Default, bool bOnlyInWks)
		{
			bool b = false;
			return GetParam(wks, strName, Default, out b, bOnlyInWks);
		}
		/// <summary>
		/// Reads the "W&lt;index&gt;_" name first; with bOnlyInWks set, the workbook level is never
		/// tried.
		/// </summary>
		public object GetParam(Worksheet wks, string strName, object Default, out bool bDefined, bool bOnlyInWks)
		{
			string s = NameFromWorksheet(wks, strName);
			object o = _GetParam(wks, s, Default, out bDefined);
			if (bDefined || bOnlyInWks)
				return o;
			return GetParam(strName, Default, out bDefined);
		}
		public object GetParam(Worksheet wks, string strName, object Default, out bool bDefined)
		{
			return GetParam(wks, strName, Default, out bDefined, false);
		}
		public object GetParam(Worksheet wks, string strName, object Default)
		{
			bool b;
			return GetParam(wks, strName, Default, out b);
		}
		public object GetParam(Worksheet wks, string strName)
		{
			bool b;
			return GetParam(wks, strName, ChartProps.GetDefault(strName), out b);
		}
		/// <summary>
		/// Workbook-level lookup, which uses the name exactly as given.
		/// </summary>
		public object GetParam(string strName, object Default, out bool bDefined)
		{
			return _GetParam(null, strName, Default, out bDefined);
		}
		public object GetParam(string strName, object Default)
		{
			bool b;
			return GetParam(strName, Default, out b);
		}
		public object GetParam(string strName)
		{
			bool b;
			return GetParam(strName, ChartProps.GetDefault(strName), out b);
		}

		public bool CanApply
		{
			get
			{
				return _chartChangedParams.Count > 0;
			}
		}
		/// <summary>
		/// Writes every pending change at the given level and returns false if any Store threw,
		/// after showing its message; true with nothing pending.
		/// </summary>
		public bool Apply(ParamsLevel level)
		{
			if (_chartChangedParams.Count == 0)
				return true;

			bool b = true;
			// The calculation mode is saved so both exits can restore it after manual calculation
			// and no screen updating during the writes.
			XlCalculation xlc = _Workbook.Application.Calculation;
			try
			{
				_Workbook.Application.ScreenUpdating = false;
				_Workbook.Application.Calculation = XlCalculation.xlCalculationManual;
				List<string> l = new List<string>();

				{
					// Keys are copied each pass because Store can delete entries from the
					// dictionary; the loop runs until no pending entries remain, picking up any
					// that appear while storing.
					do
					{
						List<string> ll = new List<string>();
						foreach (string s in _chartChangedParams.Keys)
							ll.Add(s);
						foreach (string s in ll)
						{
							try
							{
								_chartChangedParams[s].Store(level, this);
								_chartChangedParams.Remove(s);
								l.Add(s);
							}
							catch (Exception ex)
							{
								Global.Box(ex.Message, Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
								b = false;
								// A failed entry is dropped as well, so the loop ends.
								_chartChangedParams.Remove(s);
							}
						}
					} while (_chartChangedParams.Count > 0);
				}
				// Stored names are broadcast to every registered instance, and broadcasts are
				// skipped, not buffered, while StopEvents is set.
				if (!StopEvents)
				{
					foreach (string t in l)
						ProcessChartparamChanged(t, false);
				}
				// Both dictionaries are emptied only after the notifications, which happen while
				// the pending values are still cached.
				_chartChangedCachedParams.Clear();
				_chartChangedParams.Clear();
			}
			catch
			{
				// Settings are restored before the exception goes on, so a failed Store still
				// leaves Excel as it was found.
				_Workbook.Application.ScreenUpdating = true;
				_Workbook.Application.Calculation = xlc;
				throw;
			}
			_Workbook.Application.ScreenUpdating = true;
			_Workbook.Application.Calculation = xlc;

			OnParamsChangesApplied(false);
			return b;
		}
		public void Revert()
		{
			// The cache is cleared first so listeners that reread on notice get the stored values,
			// not the discarded ones.
			_chartChangedCachedParams.Clear();
			List<string> l = new List<string>();
			foreach (string s in _chartChangedParams.Keys)
				l.Add(s);
			foreach (string s in l)
				OnChartParamChanged(DecodeParamName(s), true);
			_chartChangedParams.Clear();
			OnParamsChangesApplied(true);
		}

		private void _SetParam(string strName, object o)
		{
			// The scope comes from _curRange or _curWks as set by the public overload; neither set
			// means workbook scope.
			_chartChangedCachedParams[DecodeParamName(strName)] = o;
			if (_curRange != null)
				_chartChangedParams[strName] = new ChangedParam((Workbook)_curRange.Worksheet.Parent, _curRange.Worksheet, _curRange, strName, o);
			else if (_curWks != null)
				_chartChangedParams[strName] = new ChangedParam((Workbook)_curWks.Parent, _curWks, null, strName, o);
			else
				_chartChangedParams[strName] = new ChangedParam(_Workbook, null, null, strName, o);
			// Only this instance's listeners hear of an unapplied change; others hear after Apply.
			OnChartParamChanged(DecodeParamName(strName), true);
		}
		public void SetParam(Worksheet wks, string strName, object o)
		{
			_curWks = wks;
			_SetParam(strName, o);
			_curWks = null;
		}
		public void SetParam(Range range, string strName, object o)
		{
			_curRange = range;
			_SetParam(strName, o);
			_curRange = null;
		}
		public void SetParam(string strName, object o)
		{
			_SetParam(strName, o);
		}
		public void DeleteParam(Range range, string strName)
		{
			_DeleteParam(range.Worksheet, NameFromRange(range, strName));
		}
		public void DeleteParam(Worksheet wks, string strName)
		{
			_DeleteParam(wks, NameFromWorksheet(wks, strName));
		}
		public void DeleteParam(string strName)
		{
			_DeleteParam(null, strName);
		}
		/// <summary>
		/// Drops the name from both pending dictionaries and then deletes the Excel name, ignoring
		/// a name that does not exist.
		/// </summary>
		private void _DeleteParam(Worksheet wks, string strName)
		{
			_chartChangedParams.Remove(strName);
			_chartChangedCachedParams.Remove(DecodeParamName(strName));
			try
			{
				if (wks == null)
					Workbook.Names.Item(ExcelNameName(strName), Type.Missing, Type.Missing).Delete();
				else
					wks.Names.Item(ExcelNameName(strName), Type.Missing, Type.Missing).Delete();
			}
			catch
			{
				;
			}
		}

		public event ChartParamChangedEvent ChartParamChanged;

		/// <summary>
		/// Local notices go to this instance's listeners; non-local ones go to every registered
		/// instance, with this instance as sender.
		/// </summary>
		private void ProcessChartparamChanged(string strParam, bool bLocal)
		{
			if (bLocal)
			{
				if (ChartParamChanged != null)
					ChartParamChanged(this, DecodeParamName(strParam));
			}
			else
			{
				foreach (ModelChartParams cp in _chartParams)
					if (cp.ChartParamChanged != null)
						cp.ChartParamChanged(this, DecodeParamName(strParam));
			}
		}
		protected virtual void OnChartParamChanged(string strParam, bool bLocal)
		{
			// While events are stopped, the last bLocal flag per name is kept for replay.
			if (_bStopEvents)
				_chartTransactionChangedParams[strParam] = bLocal;
			else
				ProcessChartparamChanged(strParam, bLocal);
		}

		protected Dictionary<string, bool> _chartTransactionChangedParams = new Dictionary<string, bool>();

		internal delegate void ParamsChangesAppliedEvent(object sender);
		public bool StopEvents
		{
			get
			{
				return _bStopEvents;
			}
			set
			{
				if (_bStopEvents == value)
					return;
				// Switching StopEvents off replays each buffered notice, and local ones are also
				// broadcast when a workbook is set and no range read is running.
				if (_bStopEvents)
				{
					foreach (string s in _chartTransactionChangedParams.Keys)
					{
						ProcessChartparamChanged(s, _chartTransactionChangedParams[s]);
						if (_chartTransactionChangedParams[s] && _Workbook != null && _curRange == null)
							ProcessChartparamChanged(s, false);
					}
				}
				_chartTransactionChangedParams.Clear();
				_bStopEvents = value;
			}
		}
		public event ParamsChangesAppliedEvent ParamsChangesApplied;
		protected virtual void OnParamsChangesApplied(bool bLocal)
		{
			if (bLocal)
			{
				if (ParamsChangesApplied != null)
					ParamsChangesApplied(this);
			}
			else
			{
				foreach (ModelChartParams cp in _chartParams)
					if (cp.ParamsChangesApplied != null)
						cp.ParamsChangesApplied(this);
			}
		}
		/// <summary>
		/// Keeps the text before the first underscore, so "Color_B2C5" gives "Color"; a name with
		/// no underscore, or one at position 0, is returned whole. A worksheet name carries its
		/// "W&lt;index&gt;_" scope first, so "W3_Color" gives "Color" too.
		/// </summary>
		private string DecodeParamName(string strName)
		{
			int i = strName.IndexOf('_');
			if (i <= 0)
				return strName;
			if (strName[0] == 'W' && int.TryParse(strName.Substring(1, i - 1), out _))
				return DecodeParamName(strName.Substring(i + 1));
			return strName.Substring(0, i);
		}

		private string HashKey(Worksheet wks, string s)
		{
			if (wks == null)
				return _strName + s + (_bInputChart ? "I" : "O");
			else
				return _strName + s + wks.Name + (_bInputChart ? "I" : "O");
		}
		/// <summary>
		/// Drops every non-alphanumeric character from the absolute address without sheet name, so
		/// "$B$2:$C$5" becomes "Color_B2C5" for strName "Color"; i is stepped back because Replace
		/// shortens the string.
		/// </summary>
		private string NameFromRange(Range range, string strName)
		{
			string s = range.get_Address(true, true, XlReferenceStyle.xlA1, false, false);
			for (int i = 0; i < s.Length; i++)
			{
				if (!Char.IsLetter(s[i]) && !Char.IsDigit(s[i]))
				{
					s = s.Replace(s[i].ToString(), "");
					i--;
				}
			}
			return strName + "_" + s;
		}
		/// <summary>
		/// The sheet's index, not its name, makes the worksheet scope, for example "W3_Color".
		/// </summary>
		private string NameFromWorksheet(Worksheet wks, string strName)
		{
			return "W" + wks.Index.ToString() + "_" + strName;
		}
		/// <summary>
		/// The prefix keeps input-chart and output-chart settings apart in the same Names
		/// collections.
		/// </summary>
		private string ExcelNameName(string strName)
		{
			return (_bInputChart ? "solveri_" : "solvero_") + strName;
		}
		/// <summary>
		/// Takes the field before the first colon and leaves the rest in s; with no colon left it
		/// takes all of it and leaves s empty, so later calls get "".
		/// </summary>
		private static string NextString(ref string s)
		{
			int i = s.IndexOf(':');
			if (i < 0)
			{
				string ss = s;
				s = "";
				return ss;
			}
			string s2 = s.Substring(0, i);
			s = s.Substring(i + 1);
			return s2;
		}
		private static System.Drawing.Color ColorFromString(string s)
		{
			string s1 = NextString(ref s);
			string s2 = NextString(ref s);
			string s3 = NextString(ref s);
			// Fields are read in stored order R:G:B:A, so "255:0:0:128" gives FromArgb(128, 255,
			// 0, 0).
			return System.Drawing.Color.FromArgb(int.Parse(NextString(ref s)), int.Parse(s1), int.Parse(s2), int.Parse(s3));
		}
		private static string ToString(System.Drawing.Color c)
		{
			return
				c.R.ToString() + ":" +
				c.G.ToString() + ":" +
				c.B.ToString() + ":" +
				c.A.ToString();
		}
		private static System.Drawing.Size SizeFromString(string s)
		{
			string s1 = NextString(ref s);
			string s2 = NextString(ref s);
			return new System.Drawing.Size(int.Parse(s1), int.Parse(s2));
		}
		private static string ToString(System.Drawing.Size s)
		{
			return s.Width.ToString() + ":" +
				s.Height.ToString();
		}
		private static System.Drawing.Point PointFromString(string s)
		{
			string s1 = NextString(ref s);
			string s2 = NextString(ref s);
			return new System.Drawing.Point(int.Parse(s1), int.Parse(s2));
		}
		private static string ToString(System.Drawing.Point p)
		{
			return p.X.ToString() + ":" +
				p.Y.ToString();
		}
		private static System.Drawing.Rectangle RectangleFromString(string s)
		{
			string s1 = NextString(ref s);
			string s2 = NextString(ref s);
			string s3 = NextString(ref s);
			string s4 = NextString(ref s);
			return new System.Drawing.Rectangle(int.Parse(s1), int.Parse(s2), int.Parse(s3), int.Parse(s4));
		}
		private static string ToString(System.Drawing.Rectangle r)
		{
			return r.X.ToString() + ":" +
				r.Y.ToString() + ":" +
				r.Width.ToString() + ":" +
				r.Height.ToString();
		}
		private static System.Drawing.Font FontFromString(string s)
		{
			string s1 = NextString(ref s);
			string s2 = NextString(ref s);
			string s3 = NextString(ref s);
			string s4 = NextString(ref s);
			string s5 = NextString(ref s);
			string s6 = NextString(ref s);
			// Fields are name, size, style, unit, charset and vertical flag, matching the
			// ToString(Font) order below.
			return new System.Drawing.Font(s1, float.Parse(s2), (System.Drawing.FontStyle)int.Parse(s3), (System.Drawing.GraphicsUnit)int.Parse(s4), (byte)int.Parse(s5), int.Parse(s6) != 0);
		}
		private static string ToString(System.Drawing.Font f)
		{
			return
				f.Name + ":" +
				f.Size.ToString() + ":" +
				((int)f.Style).ToString() + ":" +
				((int)f.Unit).ToString() + ":" +
				f.GdiCharSet.ToString() + ":" +
				(f.GdiVerticalFont ? 1 : 0).ToString();
		}

		#region IDisposable

		public void Dispose()
		{
			// Only removes the instance from the registry so it stops receiving broadcasts.
			_chartParams.Remove(this);
		}
		#endregion

	}
}
