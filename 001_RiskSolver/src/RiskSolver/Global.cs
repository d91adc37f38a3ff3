/*
 * A single Global instance, built once by the add-in from the Excel application object, the add-in
 * instance and a resource handle, backs static helpers that the rest of the add-in calls directly.
 * Most static accessors return null before construction or after Dispose, and building a second
 * instance while one exists throws. The helpers read and write cell formulas through Excel
 * interop, build distribution formulas from model objects, and open temporary RSE.Problem
 * instances to ask whether cells hold model inputs, outputs or optimization functions. Dialogs
 * flow through ShowError into Box, which prefers a native message box exported by the add-in's XLL
 * and otherwise uses Windows Forms. Certified distributions are found by scanning worksheets for
 * PsiCertify formulas, installed add-ins first and open workbooks second.
 */
namespace RiskSolver
{
	using Microsoft.CSharp.RuntimeBinder;
	using Microsoft.Office.Interop.Excel;
	using RiskSolver.RSE;
	using RiskSolver.SimModel;
	using RiskSolver.UI;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using Reflection = System.Reflection;
	using Environment = System.Environment;

	/// <summary>
	/// Per-session state lives in instance fields; static members reach it through _thisGlobal.
	/// </summary>
	internal class Global : IDisposable
	{
		/// <summary>
		/// Set by the constructor and cleared by Dispose; the null-checking accessors return null
		/// while it is unset.
		/// </summary>
		private static Global _thisGlobal = null;

		/// <summary>
		/// Formula names and templates; the *_SIGN strings carry the $REF$ and $NAME$ markers, so
		/// PSI_OUT_SIGN is PsiOutput($REF$PsiName("$NAME$")) until those markers are replaced.
		/// </summary>
		internal class Constants
		{
			internal const String PSI_CUBEOUT_NAME = "PsiCubeOutput";
			internal const String PSI_OUT_NAME = "PsiOutput";
			internal const String PSI_IN_NAME = "PsiInput";
			internal const String PSI_OUT_REF = "$REF$";
			internal const String PSI_NAME_REF = "$NAME$";
			internal const String PSI_NAME_SIGN = "PsiName(\"$NAME$\")";
			internal const String PSI_OUT_SIGN = "PsiOutput($REF$PsiName(\"$NAME$\"))";
			internal const String PSI_CUBEOUT_SIGN = "PsiCubeOutput($REF$PsiName(\"$NAME$\"))";
		}

		/// <summary>
		/// Each property reads ResourceLocator on every access, so these need a constructed Global;
		/// before that ResourceLocator is null and the access throws.
		/// </summary>
		internal class AppData
		{
			internal static string Title { get { return ResourceLocator.AppTitle; } }
			internal static string Name { get { return ResourceLocator.AppName; } }
			internal static string HelpFile { get { return ResourceLocator.HelpFile; } }
			internal static string OptExamplesFile { get { return ResourceLocator.OptExamplesFile; } }
			internal static string SimExamplesFile { get { return ResourceLocator.SimExamplesFile; } }
			internal static string OnlineExamples { get { return ResourceLocator.OnlineExamples; } }
			internal static string VideoExamples { get { return ResourceLocator.VideoExamples; } }
			internal static string OnlineTutorial { get { return ResourceLocator.OnlineTutorial; } }
			/// <summary>
			/// CheckSimPerformed shows this as a Yes/No question, and Yes starts a simulation.
			/// </summary>
			internal static string NoSimPerf = "No simulation data is available. "
			            +"This means no simulation has been performed yet, or your worksheet formulas have changed "
			            +"since the last simulation was run. "
			            +"Would you like to run a simulation now?";
			internal static string NoOptPerf = "No optimization has been performed yet. Would you like to run one now?";
		}

		/// <summary>
		/// Integer-typed user32 imports used by the IWin32Window overloads of EnableWindow and
		/// IsWindowEnabled, kept apart from the bool-typed EnableWindow import on Global.
		/// </summary>
		private class WinApi
		{
			[DllImport("user32")]
			public static extern int EnableWindow(IntPtr hWnd, int bEnable);

			[DllImport("user32")]
			public static extern int IsWindowEnabled(IntPtr hWnd);
		}

		/// <summary>
		/// Wraps Excel's main window handle as an IWin32Window so it can own Windows Forms dialogs
		/// and message boxes.
		/// </summary>
		internal class ExcelWindow : IWin32Window
		{
			[DllImport("user32.dll", SetLastError = true)]
			private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, String className, IntPtr windowTitle);

			[DllImport("user32")]
			private static extern IntPtr GetForegroundWindow();

			[DllImport("user32")]
			private static extern IntPtr GetParent(IntPtr hWnd);

			internal ExcelWindow()
			{
				// Throws when the resource locator has no handle, so this wrapper never hands a
				// zero owner to a dialog.
				if (Global.ResourceLocator.ExcelMainHWnd == IntPtr.Zero)
					throw new ApplicationException("An error occurred while initializing Risk Solver: couldn't find Excel window.");
			}

			/// <summary>
			/// Walks up from the foreground window through GetParent; true once the chain reaches
			/// Excel's main window, so a window inside Excel counts as Excel having focus.
			/// </summary>
			internal bool HasExcelFocus
			{
				get
				{
					IntPtr hMain = Global.ResourceLocator.ExcelMainHWnd;
					for (IntPtr h = GetForegroundWindow(); h != IntPtr.Zero; h = GetParent(h))
					{
						if (h == hMain)
							return true;
					}
					return false;
				}
			}

			public IntPtr Handle
			{
				// Read from the resource locator on every call, not cached.
				get { return Global.ResourceLocator.ExcelMainHWnd; }
			}
		}

		private RS.RSInterface _thisAddIn;
		private Microsoft.Office.Interop.Excel.Application _Application;
		private Object _AddInInst;
		private ExcelWindow _xlMain;
		private RiskSolver.RSE.EventListener _EventListener;
		private RiskSolver.RSE.RiskUtils _RiskUtils;
		private ProgramResources _ResourceLocator;
		private Boolean _bSetScreenUpdating;
		/// <summary>
		/// These two lists are filled by InitFuncLists during construction and exposed through
		/// InFunc and OutFunc.
		/// </summary>
		private List<String> _inFunc = new List<String>();
		private List<String> _outFunc = new List<String>();
		/// <summary>
		/// True only while CheckSimPerformed runs a simulation it started itself.
		/// </summary>
		private Boolean _bSimInternal;
		/// <summary>
		/// True while ShowError's box is open; ShowError saves and restores the earlier value so
		/// nested boxes unwind correctly.
		/// </summary>
		static bool _bInErrorBox = false;

		[DllImport("user32")]
		static extern int SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// The bool-typed import used by FocusExcel; an IntPtr first argument selects it, an
		/// IWin32Window selects the wrapper further down.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool EnableWindow(IntPtr hwnd, bool bEnable);

		internal Global(RS.RSInterface thisAddIn, Microsoft.Office.Interop.Excel.Application app, Object addInInst, object pResource)
		{
			// Only one instance may exist at a time; Dispose clears _thisGlobal so a new one can
			// be built later.
			if (_thisGlobal != null)
			{
				throw new NotSupportedException();
			}
			_thisGlobal = this;
			_thisAddIn = thisAddIn;
			_Application = app;
			_AddInInst = addInInst;
			_ResourceLocator = new ProgramResources(pResource);
			_RiskUtils = new RSE.RiskUtils();
			_EventListener = new RSE.EventListener();
			// If shared resources cannot be created, the controls library's shared connection is
			// set to null rather than failing construction.
			try { Teldazo.Controls.Globals._GlobConn = _ResourceLocator.CreateSharedResources(); }
			catch { Teldazo.Controls.Globals._GlobConn = null; }

			// Runs last and fills the lists read through InFunc and OutFunc.
			InitFuncLists();
		}

		internal static void DisposeThisGlobal()
		{
			// Safe to call repeatedly: after the first call _thisGlobal is null and nothing
			// happens.
			if (_thisGlobal != null)
			{
				_thisGlobal.Dispose();
			}
		}

		internal static void DisableScreenUpdating()
		{
			// The flag makes calls non-nesting: two Disable calls followed by one Restore turn
			// updating back on. Requires a constructed Global, as _thisGlobal is not null-checked.
			if (_thisGlobal._bSetScreenUpdating) return;
			_thisGlobal._bSetScreenUpdating = true;
			Application.ScreenUpdating = false;
		}

		internal static void RestoreScreenUpdating()
		{
			// Re-enables updating only when DisableScreenUpdating turned it off, leaving alone a
			// state set elsewhere.
			if (_thisGlobal._bSetScreenUpdating)
			{
				Application.ScreenUpdating = true;
				_thisGlobal._bSetScreenUpdating = false;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static RS.RSInterface ThisAddin
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._thisAddIn;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean SimInternal
		{
			// No null check here: reading or writing needs a constructed Global.
			get { return _thisGlobal._bSimInternal; }
			set { _thisGlobal._bSimInternal = value; }
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Microsoft.Office.Interop.Excel.Application Application
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._Application;
			}
		}

		// This routine exists because w.Activate() always brings the containing Excel
		// workbook window into Normal (unmaximized), even if the workbook window is
		// currently maximized. So for now we want to avoid that, if it has the focus
		// already, and of course other uses of "Activate" if possible.
		[Reflection.Obfuscation(Exclude = true)]
		internal static void ActivateWorkbook(Microsoft.Office.Interop.Excel.Workbook w)
		{
			// Compares names rather than COM references, because two wrappers for the same
			// workbook are different objects.
			if (w.Name != Global.Application.ActiveWorkbook.Name)
        		w.Activate();
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Object AddInInst
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._AddInInst;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static RSE.EventListener EventListener
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._EventListener;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static RSE.RiskUtils RiskUtils
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._RiskUtils;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static ProgramResources ResourceLocator
		{
			get
			{
				if (_thisGlobal == null) return null;
				return _thisGlobal._ResourceLocator;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		Double _fExcelAppVer = Double.NaN;
		[Reflection.Obfuscation(Exclude = true)]
		internal static double ExcelVersion
		{
			get
			{
				if (_thisGlobal == null)
					return Double.NaN;
				// NaN marks "not read yet"; the version string is parsed on first use and cached,
				// so "16.0" becomes 16.
				if (Double.IsNaN(_thisGlobal._fExcelAppVer))
					_thisGlobal._fExcelAppVer = Double.Parse(Application.Version, System.Globalization.CultureInfo.InvariantCulture);
				return _thisGlobal._fExcelAppVer; 	
			}
		}

		// This is a dummy object that implements IWin32Window by returning
		// the Excel main window's handle.
		[Reflection.Obfuscation(Exclude = true)]
		internal static IWin32Window ExcelMainWindow
		{
			get
			{
				if (_thisGlobal == null) return null;
				// Created lazily; the ExcelWindow constructor throws if Excel's handle is unknown,
				// so this getter can throw too.
				if (_thisGlobal._xlMain == null)
					_thisGlobal._xlMain = new ExcelWindow();
				return _thisGlobal._xlMain;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void FocusExcel()
		{
			// Does nothing while the solver dialog is open; otherwise Excel's main window is
			// enabled and then brought to the foreground.
			if (!ResourceLocator.IsInSolverDialog)
			{
				if (Global.ExcelMainWindow != null)
				{
					EnableWindow(Global.ExcelMainWindow.Handle, true);
					SetForegroundWindow(Global.ExcelMainWindow.Handle);
				}
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void FocusWindow(System.Windows.Forms.Control c)
		{
			SetForegroundWindow(c.Handle);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static List<String> InFunc
		{
			// Returns the live list, so changes made by a caller are seen everywhere; needs a
			// constructed Global.
			get { return _thisGlobal._inFunc; }
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static List<String> OutFunc
		{
			get { return _thisGlobal._outFunc; }
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void CopyToClipboard(System.Windows.Forms.DataGridView dgv)
		{
			// Builds tab-separated text: one header line from the column header texts, then one
			// CRLF-prefixed line per row.
			String strData = "";
			for (int i = 0; i < dgv.Columns.Count; i++)
			{
				if (strData != "")
					strData += "\t";
				strData += dgv.Columns[i].HeaderText;
			}

			for (int j = 0; j < dgv.Rows.Count; j++)
			{
				String strLine = "";
				for (int i = 0; i < dgv.Columns.Count; i++)
				{
					if (strLine != "")
						strLine += "\t";
					// Every cell's Value must be non-null, since ToString is called on it
					// directly.
					String strVal = dgv[i, j].Value.ToString();
					// Any value containing "infinity" in any case is wrapped in single quotes, so
					// -Infinity is copied as '-Infinity'.
					if (strVal.ToLower().IndexOf("infinity") >= 0)
						strVal = "'" + strVal + "'";
					strLine += strVal;
				}
				strData += "\r\n" + strLine;
			}

			// Every '.' in the text, headers included, becomes Excel's decimal separator; with ","
			// the value 1.5 is copied as 1,5.
			String strDec = Application.get_International(Microsoft.Office.Interop.Excel.XlApplicationInternational.xlDecimalSeparator).ToString();
			if (strDec != ".")
				strData = strData.Replace(".", strDec);

			System.Windows.Forms.Clipboard.Clear();
			System.Windows.Forms.Clipboard.SetText(strData);
		}

		// When printing a grid/datagridview control, first we create a corresponding BrireVel control with the
		// same number of rows and columns and column widths, then we call the .Print() function in the BrireVel.
		// We also have to add a first row and column to hold the column and row header text.
		[Reflection.Obfuscation(Exclude = true)]
		internal static void Print(System.Windows.Forms.DataGridView dgv, PrinterSettings printerSettings, PageSettings pageSettings, bool bPrintPreview, String strDocument)
		{
			BrireVel.HeaderScroller hs = new BrireVel.HeaderScroller();
			BrireVel.Grid grid = new BrireVel.Grid();
			grid.BackColor = System.Drawing.Color.White;
			grid.Rows.DefaultRowHeight = 20;
			grid.Columns.DefaultColWidth = 50;
			grid.Location = new System.Drawing.Point(0, 0);
			grid.Name = "grid";
			grid.Size = new System.Drawing.Size(360, 309);
			grid.TabIndex = 0;
			grid.ToolTipActive = true;

			hs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			hs.Location = new System.Drawing.Point(8, 40);
			hs.Name = "header";
			hs.Size = new System.Drawing.Size(600, 537);
			hs.TabIndex = 1;
			hs.BackColor = System.Drawing.Color.White;
			hs.Dock = DockStyle.Fill;
			hs.AddControl(grid, new System.Drawing.Point(0, 0));
			// One extra row holds the headers: a grid with 3 data rows becomes 4 rows, row 0 for
			// header cells and row y for data row y-1.
			grid.Rows.Count = dgv.Rows.Count + 1;
			grid.Columns.Count = dgv.Columns.Count;
			grid.Rows.FixedRows = 1;
			grid.Columns.FixedColumns = 1;
			grid.Rows[0].Height = 20;
			// Data row heights are copied with that one-row offset; the header row keeps its fixed
			// height of 20.
			for (int y = 1; y < grid.Rows.Count; y++)
				grid.Rows[y].Height = dgv.Rows[y-1].Height;
			for (int x = 0; x < grid.Columns.Count; x++)
				grid.Columns[x].Width = dgv.Columns[x].Width;
			for (int y = 0; y < grid.Rows.Count; y++)
			{
				for (int x = 0; x < grid.Columns.Count; x++)
				{
					// BrireVel is indexed [row, column] while the DataGridView indexer is
					// [column, row], hence dgv[x, y-1].
					if (y == 0)
					{
						grid[y, x] = new BrireVel.CellHeader();
						grid[y, x].Value = dgv.Columns[x].HeaderText;
					}
					else
					{
						grid[y, x] = new BrireVel.Cell();
						grid[y, x].Value = dgv[x, y-1].Value.ToString();
					}
				}
			}
			hs.DocumentName = strDocument;
			// The caller's PageSettings is cloned so assigning the printer below leaves the
			// caller's object unchanged.
			PageSettings ps;
			if (pageSettings != null)
				ps = (PageSettings)pageSettings.Clone();
			else
				ps = new PageSettings();
			if (printerSettings != null)
				ps.PrinterSettings = printerSettings;
			hs.Print(grid.ParentForm, bPrintPreview, new BrireVel.PageSettingsEx(ps));
			hs.Dispose();
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void EnableWindow(IWin32Window wnd, bool bEnable)
		{
			// Turns the bool into the 0 or 1 that the WinApi import takes.
			Global.WinApi.EnableWindow(wnd.Handle, bEnable == true ? 1 : 0);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static bool IsWindowEnabled(IWin32Window wnd)
		{
			// Any nonzero result counts as enabled.
			return Global.WinApi.IsWindowEnabled(wnd.Handle) == 0 ? false : true;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String FormatValue(Double val, String numFormat)
		{
			// Infinities and NaN get fixed text before Excel's TEXT function sees them; a null or
			// empty format uses .NET's default ToString, otherwise Excel formats the value, so
			// 0.25 with "0%" gives "25%".
			if (val == Double.NegativeInfinity) return "-Infinity";
			if (val == Double.PositiveInfinity) return "Infinity";
			if (Double.IsNaN(val)) return "NaN";	// could be either -NaN or +NaN
			if (numFormat == null || numFormat == "") return val.ToString();
			return Application.WorksheetFunction.Text(val, numFormat);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Image GetImage(String strName)
		{
			// Looks up a PNG resource by name and decodes it from an in-memory stream.
			return System.Drawing.Image.FromStream(
				new MemoryStream((Byte[])_thisGlobal._ResourceLocator.BinaryResource("PNG", strName)));
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String GetWorksheetAddress(String strRange)
		{
			try
			{
				// Takes the external address and removes the bracketed workbook part, so
				// "[Book1.xlsx]Sheet1!$A$1" becomes "Sheet1!$A$1"; any leftover "[]" goes too.
				// Text that does not resolve is returned unchanged.
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(strRange);
				String sRef = r.get_Address(true, true,
				  Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
				return sRef.Replace("[" + ((Microsoft.Office.Interop.Excel.Workbook)(r.Worksheet.Parent)).Name + "]", "").Replace("[]", "");
			}
			catch
			{
				return strRange;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String EvaluateFormula(String strFormula)
		{
			// Appending " + 0" makes Excel return a value rather than a range for a bare
			// reference: "A1" is evaluated as "A1 + 0".
			strFormula = strFormula + " + 0";
			try
			{
				Object result = Application.Evaluate(strFormula);
				// An error code returned as an int is reported as NaN's text; every other result
				// uses its own ToString.
				if (result is int && IsOLEError((int)result))
				{
					Double err = Double.NaN;
					return err.ToString();
				}
				return result.ToString();
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
				// On failure the text with " + 0" already appended is returned, not the caller's
				// original.
				return strFormula;
			}
		}

		/// <summary>
		/// Works like EvaluateFormula but reports failure: false with a null res when Evaluate
		/// throws or returns an int that IsOLEError flags.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean TryEvaluateFormula(String formula, out Object res)
		{
			bool b = true;
			formula += " + 0";
			res = null;
			try
			{
				res = Application.Evaluate(formula);
				if (res is int && IsOLEError((int)res))
				{
					b = false;
					res = null;
				}
			}
			catch (Exception x)
			{
				Trace.WriteLine(x.Message);
				b = false;
			}
			return b;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean IsOLEError(int e)
		{
			// True when the top 12 bits equal 0x800, or when a positive value is 4096 or more; so
			// 5000 counts as an error and 42 does not.
			return (e & 0xfff00000) == 0x80000000 || (e > 0 && (e & 0xfffff000) != 0);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean IsOLEError(Object o)
		{
			// Only boxed ints can count as errors; doubles and strings never do.
			return (o is int) && IsOLEError((int)o);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static List<String> GetCellValuesInRange(String range, Boolean eval, Boolean skipEmpty)
		{
			Microsoft.Office.Interop.Excel.Range r = null;
			try
			{
				// The text is converted from the current reference style to A1 so R1C1 input still
				// resolves; if conversion or lookup fails the result is null, not an empty list.
				range = Application.ConvertFormula(range, Application.ReferenceStyle, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
				r = Application.get_Range(range);
			}
			catch { return null; }
			List<String> sRL = new List<String>();
			try
			{   // check for a non-linear range, e.g. "B3:C8,E10:F12"
				for (int ri = 1; ri <= r.Areas.Count; ri++)
				{
					Microsoft.Office.Interop.Excel.Range a = r.Areas[ri];
					// Cells are read row by row inside each area, so A1:B2 yields A1, B1, A2, B2.
					for (int j = 1; j <= a.Cells.Rows.Count; j++)
						for (int i = 1; i <= a.Cells.Columns.Count; i++)
						{
							// Formula gives the formula text, the constant's text for a value
							// cell, or the empty string for a blank cell.
							String sV = a.Cells[j, i].Formula.ToString();
							if (skipEmpty && sV == String.Empty) continue;
							if (eval)
							{
								object o = null;
								// Cells whose evaluation fails are dropped, so with eval set the
								// list can be shorter than the cell count.
								if (TryEvaluateFormula(sV, out o))
									sRL.Add(o.ToString());
							}
							else
								sRL.Add(sV);
						}
				}
			}
			catch (Exception ex)
			{
				// An exception part-way through returns the values gathered so far.
				Trace.WriteLine(ex.Message);
			}
			return sRL;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean DoesContainInput(RSE.Problem p, String cellRef, out String strTarget)
		{
			strTarget = "";
			Variable v = null;
			try
			{
				// Each cell's external address is looked up among the model's variables, first
				// cell to last; a lookup that throws counts as no match for that cell.
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(cellRef);
				for (int i = 1; i <= r.Cells.Count; i++)
				{
					String strName = ((Microsoft.Office.Interop.Excel.Range)r.Cells[i]).
						get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					try
					{
						v = p.Model.NameVariable[strName];
						if (v != null)
						{
							strTarget = strName;
							return true;
						}
					}
					catch { }
				}
				return false;
			}
			catch { return false; }
			finally
			{
				// The matched variable is disposed once the answer is known.
				if (v != null)
					v.Dispose();
				v = null;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean DoesContainOutput(RSE.Problem p, String cellRef, out String strTarget)
		{
			strTarget = "";
			RSE.Function f = null;
			try
			{
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(cellRef);
				// Scanning from the last cell back means that in a range with several output
				// cells, the last one is reported.
				for (int i = r.Cells.Count; i > 0; i--) // start from the end for console use
				{
					String strName = ((Microsoft.Office.Interop.Excel.Range)r.Cells[i]).
						get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					try
					{
						f = p.Model.NameFunction[strName];
						if (f != null)
						{
							strTarget = strName;
							return true;
						}
					}
					catch { }
				}
				return false;
			}
			catch { return false; }
			finally
			{
				if (f != null)
					f.Dispose();
				f = null;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean DoesContainOutput(Microsoft.Office.Interop.Excel.Workbook w, String cellRef, out String strTarget, out Boolean bError)
		{
			strTarget = "";
			bError = false;
			RSE.Problem p = null;
			try
			{
				// A temporary problem is built for the workbook just for this check; bError
				// separates a failed check, already shown to the user, from a range that simply
				// has no output.
				p = new RSE.Problem();
				p.RSInit(w, Type.Missing); //should init with this workbook
				return DoesContainOutput(p, cellRef, out strTarget);
			}
			catch (Exception e)
			{
				ShowError(e);
				bError = true;
				return false;
			}
			finally
			{
				if (p != null)
					p.Dispose();
				p = null;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void DoesContainOptOutput(Microsoft.Office.Interop.Excel.Worksheet w, String cellRef, out Boolean isRecourse, out Boolean isChance, out Boolean isConstraintOrObj, out Boolean isRecourseCon, out String strTarget, out Boolean bHasTrials)
		{
			bHasTrials = isConstraintOrObj = isChance = isRecourse = isRecourseCon = false;
			strTarget = "";
			RSE.Problem p = null;
			try
			{
				p = new RSE.Problem();
				p.RSInit(w); //init with this worksheet
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(cellRef);
				// Cells are checked from the last back, and the first classified cell ends the
				// search; a recourse variable wins over a function on the same cell because it is
				// checked first.
				for (int i = r.Cells.Count; i > 0; i--) // start from the end for console use
				{
					String strName = ((Microsoft.Office.Interop.Excel.Range)r.Cells[i]).
						get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					try
					{
						Variable v = p.Model.NameVariable[strName];
						if (v != null)
						{
							if (v.VariableType == Variable_Type.Recourse)
							{
								v.Dispose();
								strTarget = strName;
								isRecourse = true;
								return;
							}
						}
					}
					catch { }
					try
					{
						Function f = p.Model.NameFunction[strName];
						if (f != null)
						{
							// A chance constraint sets isChance, a recourse function sets
							// isRecourseCon, and a constraint or objective sets isConstraintOrObj
							// plus bHasTrials when it holds trial data; other function types set
							// nothing and the scan moves on.
							if (f.FunctionType == Function_Type.SoftConst)
								isChance = true;
							else if (f.FunctionType == Function_Type.Recourse)
								isRecourseCon = true;
							else if (f.FunctionType == Function_Type.Constraint || f.FunctionType == Function_Type.Objective)
							{
                                 isConstraintOrObj = true;
                                 bHasTrials = !f.AllTrials.IsEmpty;
							}
							
							f.Dispose();
							if (isChance || isConstraintOrObj || isRecourseCon)
							{
								strTarget = strName;
								return;
							}
						}
					}
					catch { }
				}
				return;
			}
			catch (Exception e)
			{
                // Initialization failures are shown to the user, and the outputs keep their
                // cleared defaults.
                ShowError(e);
                return;
			}
			finally
			{
				if (p != null)
					p.Dispose();
				p = null;
			}
		}

		/// <summary>
		/// The return value only says the check ran; isIn and isOut carry the answers, and one
		/// problem instance serves both lookups.
		/// </summary>
		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean DoesContainInputOutput(Microsoft.Office.Interop.Excel.Workbook w, String cellRef, out Boolean isIn, out Boolean isOut, out String strInTarget, out String strOutTarget)
		{
			strInTarget = strOutTarget = "";
			isIn = isOut = false;
			RSE.Problem p = null;
			try
			{
				p = new RSE.Problem();
				p.RSInit(w); //should init with this workbook
				isIn = DoesContainInput(p, cellRef, out strInTarget);
				isOut = DoesContainOutput(p, cellRef, out strOutTarget);
				return true;
			}
			catch (Exception e)
			{
				ShowError(e);
                return false;
			}
			finally
			{
				if (p != null)
					p.Dispose();
				p = null;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String GetFormula(RSE.Distribution d)
		{
			// The distribution's type is copied into a property object to get its function name
			// and, for Metalog types, its parameter count and control parameter names.
			RSE.DistributionProperty dp = new RSE.DistributionProperty();
			dp.DistType = d.DistType;
			String strFormula = dp.FcnName + "(";
			if (dp.DistType != RSE.Distribution_Type.Metalog && dp.DistType != Distribution_Type.Metalog2)
			{
				dp.Dispose();
				// Standard path: parameters joined by commas, then control parameters by position,
				// 1 and 2 being truncation bounds and 0 the shift; params 10 and 2 with controls
				// 0, -1E+30, 100 give "=Name(10,2, PsiTruncate(-1E+30,100))".
				for (int i = 0; i < d.NumParams; i++)
				{
					if (i == 0)
						strFormula += d.Params[i].ToString();
					else
						strFormula = strFormula + "," + d.Params[i].ToString();
				}
				// ±1e30 means no bound, so PsiTruncate is written when either side lies inside it,
				// with the other side written as ±1E+30.
				if (d.ControlParams[1] > -1e30 || d.ControlParams[2] < 1e30)
					strFormula = strFormula + ", PsiTruncate(" + d.ControlParams[1].ToString() + "," + d.ControlParams[2].ToString() + ")";
				if (d.ControlParams[0] != 0)
					strFormula = strFormula + ", PsiShift(" + d.ControlParams[0].ToString() + ")";
			}
			else // a Metalog distribution has lower bound and upper bound, but a different syntax
			{
				// When the distribution carries more parameters than the property lists, the last
				// listed slot and all after it move into a bounds array: 3 listed and 5 carried
				// give n = 2, so params 0 and 1 go inline and 2 to 4 into braces.
				int n = dp.NumParams < d.NumParams ? dp.NumParams - 1 : dp.NumParams;
				for (int i = 0; i < n; i++)
				{
					// A NaN parameter leaves an empty slot, so 1, NaN, 3 gives "1,, 3".
					if (i == 0)
						strFormula += !Double.IsNaN(d.Params[i]) ? d.Params[i].ToString() : "";
					else
						strFormula = strFormula + "," + (!Double.IsNaN(d.Params[i]) ? " " + d.Params[i].ToString() : "");
				}
				String strMetaBnds = "";
				for (int i = n; i < d.NumParams; i++)
				{
					if (i == n)
						strMetaBnds = "{ " + d.Params[i].ToString();
					else
						strMetaBnds = strMetaBnds + ", " + d.Params[i].ToString();
				}
				// For Metalog2 the braces follow with no added comma; for Metalog they follow ",
				// ".
				if (strMetaBnds != "")
				{
					strMetaBnds += " }";
					if (d.DistType == Distribution_Type.Metalog2)
						strFormula = strFormula + strMetaBnds;
					else
						strFormula = strFormula + ", " + strMetaBnds;
				}
				// tc gathers truncation and tk censoring bounds; each is created at the first
				// bound found and keeps ±1e30 for a side not given, so an upper cutoff of 50 alone
				// gives PsiTruncate(-1E+30, 50).
				Double[] tc = null, tk = null;
				for (int i = 0; i < d.NumControlParams; i++)
				{
					// Here control parameters are matched by the names the property object
					// reports, not by position as in the standard path.
					if (dp.ControlParamNames[i] == "Shift")
					{
						if (d.ControlParams[i] != 0)
							strFormula = strFormula + ", PsiShift(" + d.ControlParams[i].ToString() + ")";
					}
					else if (dp.ControlParamNames[i] == "Lower Cutoff")
					{
						if (d.ControlParams[i] > -1e30)
						{
							if (tc == null)
								tc = new Double[] { -1e30, 1e30 };
							tc[0] = d.ControlParams[i];
						}
					}
					else if (dp.ControlParamNames[i] == "Upper Cutoff")
					{
						if (d.ControlParams[i] < 1e30)
						{
							if (tc == null)
								tc = new Double[] { -1e30, 1e30 };
							tc[1] = d.ControlParams[i];
						}
					}
					else if (dp.ControlParamNames[i] == "Seed")
					{
						if (d.ControlParams[i] != 0)
							strFormula = strFormula + ", PsiSeed(" + d.ControlParams[i].ToString() + ")";
					}
					else if (dp.ControlParamNames[i] == "Lower Censor")
					{
						if (d.ControlParams[i] > -1e30)
						{
							if (tk == null)
								tk = new Double[] { -1e30, 1e30 };
							tk[0] = d.ControlParams[i];
						}
					}
					else if (dp.ControlParamNames[i] == "Upper Censor")
					{
						if (d.ControlParams[i] < 1e30)
						{
							if (tk == null)
								tk = new Double[] { -1e30, 1e30 };
							tk[1] = d.ControlParams[i];
						}
					}
					else if (dp.ControlParamNames[i] == "BaseCase Value")
					{
						// The base case is written unless it is NaN, so a base case of 0 still
						// appears.
						if (!Double.IsNaN(d.ControlParams[i]))
							strFormula = strFormula + ", PsiBaseCase(" + d.ControlParams[i].ToString() + ")";
					}
				}
				// Truncation and censoring are written once, after shift, seed and base case,
				// whatever their order in the list.
				if (tc != null)
					strFormula = strFormula + ", PsiTruncate(" + tc[0].ToString() + ", " + tc[1].ToString() + ")";
				if (tk != null)
					strFormula = strFormula + ", PsiCensor(" + tk[0].ToString() + ", " + tk[1].ToString() + ")";
			}
			// The closing parenthesis and the leading "=" turn the text into a cell formula.
			strFormula += ")";
			return "=" + strFormula;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean ShowRVFormRng(String lr, String formula, bool expand, String resetvalue)
		{
			// -1 is passed as the position and clamped to 0 in the overload below.
			return ShowRVFormRng(lr, formula, expand, resetvalue, -1);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean ShowRVFormRng(String lr, String formula, bool expand, String resetvalue, int nDistPos)
		{
			// A null formula or range gives false with nothing shown; otherwise the range's sheet
			// is activated first and the input page's own result is returned.
			if (formula == null)
				return false;
			Boolean bRet = false;
			if (lr != null)
				ActivateSheetOf(lr);
			if (lr != null && ResourceLocator.ShowInputPage(lr, formula, Math.Max(0, nDistPos)))
				bRet = true;
			return bRet;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void ShowRVFormDist(RSE.Distribution_Type dt, Boolean expand, String resetvalue)
		{
			String strFormula = "";
			// The active cell is captured before the parser runs, so the page targets the cell
			// active at the time of the call.
			String curCell = Application.ActiveCell.get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
			try
			{
				using (SimModel.DistributionParser dp = new DistributionParser(dt))
				{
					if (dp != null)
						strFormula = dp.Formula;
				}
			}
			catch
			{
				// if the user presses Cancel, leave strFormula empty
			}
			// An empty formula, including one left by a parser that threw, means no input page is
			// shown.
			if (strFormula != "")
			{
				ResourceLocator.ShowInputPage(curCell, strFormula, 0);
			}
		}

		internal static String DefaultExamplesFolder()
		{
			// A fixed folder under the all-users application data folder, used when no registered
			// folder is found.
			return System.IO.Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Teldazo Systems", "Examples");
		}

		internal static String ExamplesFolder()
		{
			// Returns the first registry view whose ExamplesDir value, with environment variables
			// expanded, names an existing directory, minus any trailing backslash; errors move on
			// to the next view and then to the default folder.
			String strDir = MachineSetting("ExamplesDir", s => Directory.Exists(Environment.ExpandEnvironmentVariables(s)));
			return strDir != null ? Environment.ExpandEnvironmentVariables(strDir).TrimEnd('\\') : DefaultExamplesFolder();
		}

		/// <summary>
		/// A value of the add-in's machine settings key, from the first registry view holding a
		/// non-empty one that the check accepts; null when none does.
		/// </summary>
		internal static String MachineSetting(String strName, Func<String, Boolean> accept = null)
		{
			// check the 64-bit and the 32-bit registry views, no matter what DLL bitness we are
			Microsoft.Win32.RegistryView[] libraryViews = new Microsoft.Win32.RegistryView[]
			{
				Microsoft.Win32.RegistryView.Registry64,
				Microsoft.Win32.RegistryView.Registry32,
			};

			foreach (var libView in libraryViews)
			{
				try
				{
					using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(
						Microsoft.Win32.RegistryHive.LocalMachine, libView))
					using (var key = hklm.OpenSubKey(
						@"SOFTWARE\TeldazoSystems\AnalyticSolverPlatform\17.0"))
					{
						String strValue = key == null ? null : (key.GetValue(strName) as String);
						if (!String.IsNullOrEmpty(strValue) && (accept == null || accept(strValue)))
							return strValue;
					}
				}
				catch { }
			}
			return null;
		}

		// Returns the candidate paths of an example file: first under the registered examples folder,
		// then, if that differs, under the default examples folder.
		internal static List<String> ExampleCandidates(String strFile)
		{
			var paths = new List<String>();
			String exDir = ExamplesFolder();
			String defDir = DefaultExamplesFolder();
			paths.Add(Path.Combine(exDir, strFile));
			// Compared ignoring case and trailing backslashes, so "C:\X\" and "c:\x" are the same
			// folder and the path is listed once.
			if (!String.Equals(exDir.TrimEnd('\\'), defDir.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
				paths.Add(Path.Combine(defDir, strFile));
			return paths;
		}

		/// <summary>
		/// Maps IDs handed out by BeginModalState to their modal state objects; IDs start at the
		/// value below and go up by one per call.
		/// </summary>
		static Dictionary<Int32, RSPModalState> _arrOutputs = new Dictionary<Int32, RSPModalState>();
		static Int32 nIDModState = 1966;

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean CheckSimPerformed(String output)
		{
			Microsoft.Office.Interop.Excel.Workbook w;
			try
			{
				// Returns true at once when results exist; if the cell's workbook cannot be found
				// or the query throws, it also returns true and the caller goes ahead.
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(output);
				w = ((Microsoft.Office.Interop.Excel.Workbook)r.Worksheet.Parent);
				if (ResourceLocator.SimPerformed(w))
					return true;
			}
			catch
			{
				return true;
			}
			// ShowError doubles as the Yes/No prompt here; any answer but Yes returns false.
			DialogResult dlgres = ShowError(AppData.NoSimPerf,
			   MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dlgres != DialogResult.Yes)
				return false;
			try
			{
				// A temporary problem for the output's workbook runs the simulation with
				// SimInternal true; finally resets the flag even when Simulate throws.
				using (RSE.Problem p = new RSE.Problem())
				{
					p.RSInit(w);
					SimInternal = true;
					p.Solver.Simulate();
				}
				return true;
			}
			catch (Exception ex)
			{
				// The resource locator's last error, when set, is shown instead of the exception's
				// message.
				if (ResourceLocator.LastError == "")
					ShowError(ex);
				else
					ShowError(ResourceLocator.LastError);
				return false;
			}
			finally
			{
				SimInternal = false;
			}
		}

		internal static String UrlEncode(String s)
		{
			// Percent-encodes every UTF-8 byte except letters, digits and -_.~, so "Sheet1!$A$1"
			// becomes "Sheet1%21%24A%241"; bytes of non-ASCII characters are always encoded, and
			// null gives the empty string.
			var sb = new System.Text.StringBuilder();
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(s ?? ""))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') ||
					c == '-' || c == '_' || c == '.' || c == '~')
					sb.Append(c);
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		private static void ActivateSheetOf(String strAddress)
		{
			try
			{
				Microsoft.Office.Interop.Excel.Range r = Global.Application.get_Range(strAddress);
				Microsoft.Office.Interop.Excel.Worksheet s = (Microsoft.Office.Interop.Excel.Worksheet)r.Worksheet;
				Microsoft.Office.Interop.Excel.Workbook w = (Microsoft.Office.Interop.Excel.Workbook)s.Parent;
				// The active sheet is read before the workbook is activated, since activation
				// changes it; the as-cast gives null when the active sheet is not a worksheet,
				// which forces the sheet activation below.
				Microsoft.Office.Interop.Excel.Worksheet saveSheet = Global.Application.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
				ActivateWorkbook(w);
				// Using Name instead of simply the references, as they belong to two separate references to the instance.
				if (object.ReferenceEquals(saveSheet, null) || saveSheet.Name != s.Name || ((Microsoft.Office.Interop.Excel.Workbook)saveSheet.Parent).Name != w.Name)
					s.Activate();
			}
			catch
			{ }
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void ShowOutForm(String output, bool bOptimization)
		{
			Global.ActivateSheetOf(output);

			// Optimization results open the web page for the cell with no simulation check;
			// simulation output first needs CheckSimPerformed to succeed.
			if (bOptimization)
			{
				Global.ResourceLocator.ShowWebPage(
					"UncertainOutput.html?cell=" + UrlEncode(output) + "&opt=1",
					1100, 720);
				return;
			}

			if (!CheckSimPerformed(output))
				return;
			Global.ResourceLocator.ShowOutputPage(output);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static List<String> GetCellsInRange(String range)
		{
			Microsoft.Office.Interop.Excel.Range r = Application.get_Range(range);
			List<String> sRL = new List<String>();
			try
			{
				// Unlike GetCellValuesInRange, cells are listed column by column within each area,
				// so A1:B2 gives A1, A2, B1, B2, each as an external absolute address; a bad range
				// throws from get_Range, which sits outside the try.
				for (int ri = 1; ri <= r.Areas.Count; ri++)
				{
					Microsoft.Office.Interop.Excel.Range a = r.Areas[ri];
					String rangeName = a.get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					for (int i = 1; i <= a.Cells.Columns.Count; i++)
						for (int j = 1; j <= a.Cells.Rows.Count; j++)
						{
							String sV = ((Microsoft.Office.Interop.Excel.Range)a.Cells[j, i]).
								get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
							sRL.Add(sV);
						}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}
			return sRL;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String GetCellFormula(String cell)
		{
			try
			{
				// Errors are logged and give the empty string, the same result as a blank cell.
				return Application.get_Range(cell).Formula.ToString();
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
				return "";
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void SetCellFormula(String cell, String strFormula)
		{
			try
			{
				// Writes only when the text differs, so cells already holding the formula are not
				// rewritten.
				if (Application.get_Range(cell).Formula.ToString() != strFormula)
					SetFormula(Application.get_Range(cell), strFormula);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}
		}

		internal static void SetFormula(Microsoft.Office.Interop.Excel.Range r, String strFormula)
		{
			try
			{
				// Formula2 is set by late binding because the interop type may not declare it;
				// when the host does not support it the call throws and the Formula property is
				// set instead.
				r.GetType().InvokeMember("Formula2", BindingFlags.SetProperty,
					null, r, new object[] { strFormula });
			}
			catch
			{
				r.Formula = strFormula;
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String GetSuggestedName(String strRange)
		{
			try
			{
				Microsoft.Office.Interop.Excel.Range r = Application.get_Range(strRange);
				Microsoft.Office.Interop.Excel.Worksheet ws = (Microsoft.Office.Interop.Excel.Worksheet)r.Worksheet;
				try
				{
					String rangeName = "";
					// A visible defined name on the range wins; r.Name throws when there is none,
					// and the inner catch moves on to the labels below.
					if (r.Name.Visible)
						rangeName = r.Name.Name;
					if (rangeName != "")
						return rangeName;
				}
				catch { }
				// Otherwise the nearest text cell above in the same column and the nearest to the
				// left in the same row are joined, the one above first: "Revenue" above and "Q1"
				// to the left give "Revenue Q1". Numbers and blanks are passed over.
				int row = r.Row;
				int col = r.Column;
				String strLeft = "";
				for (int up = row - 1; up > 0; up--)
				{
					Object o = ws.Cells[up, col].Value2;
					if (o is String)
					{
						strLeft = (String)o;
						break;
					}
				}
				String strRight = "";
				for (int left = col - 1; left > 0; left--)
				{
					Object o = ws.Cells[row, left].Value2;
					if (o is String)
					{
						strRight = (String)o;
						break;
					}
				}
				// A leading "=" is removed from each label.
				if (strLeft != "" && strLeft[0] == '=')
					strLeft = strLeft.Substring(1);
				if (strRight != "" && strRight[0] == '=')
					strRight = strRight.Substring(1);
				if (strLeft == "" || strRight == "")
					return strLeft + strRight;
				else
					return strLeft + " " + strRight;
			}
			catch
			{
				return "";
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Releases the COM wrappers for Excel and the add-in instance, disposes the resource
			// locator and clears _thisGlobal, so the static accessors return null and a new Global
			// can be built.
			if (_Application != null)
				if (Marshal.IsComObject(_Application)) Marshal.ReleaseComObject(_Application);
			_Application = null;
			if (_AddInInst != null)
				if (Marshal.IsComObject(_AddInInst)) Marshal.ReleaseComObject(_AddInInst);
			_AddInInst = null;
			if (_ResourceLocator != null)
				_ResourceLocator.Dispose();
			_ResourceLocator = null;
			_thisGlobal = null;
		}
		#endregion

		#region Error Reporting Methods

		[Reflection.Obfuscation(Exclude = true)]
		internal static String GetLastError(Exception ex)
		{
			String error = "";
			// Returns the innermost exception's message; an outer message is returned only when
			// there is no inner exception.
			for (Exception lex = ex; lex != null; lex = lex.InnerException)
				error = lex.Message;
			return error;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void AddError(Exception ex, ref String strError)
		{
			// Appends each message in the chain on its own line to whatever strError holds; the
			// reflection wrapper's message is dropped when it is all that has been gathered, so a
			// TargetInvocationException around ApplicationException("Bad") yields just "Bad".
			for (Exception lex = ex; lex != null; lex = lex.InnerException)
			{
				if (strError == "Exception has been thrown by the target of an invocation.")
					strError = "";
				if (strError != "")
					strError = strError + "\n" + lex.Message;
				else
					strError = lex.Message;
			}
		}

		internal static String ErrorMessage(Exception ex)
		{
			String error = "";
			AddError(ex, ref error);
			return error;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean ToDoubleTryParse(String s, out Double f)
		{
			f = 0;
			s = s.Trim();
			// A trailing percent sign divides by 100, so " 12.5% " gives 0.125; without it the
			// text is parsed as is. Null input throws on Trim.
			if (s.Length > 0 && s[s.Length - 1] == '%')
			{
				s = s.Substring(0, s.Length - 1);
				Boolean b = Double.TryParse(s, out f); ;
				if (b) f /= 100;
				return b;
			}
			else
				return Double.TryParse(s, out f);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Double ToDouble(String s)
		{
			s = s.Trim();
			if (s.Length > 0 && s[s.Length - 1] == '%')
			{
				s = s.Substring(0, s.Length - 1);
				return Double.Parse(s) / 100;
			}
			else
				return Double.Parse(s);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void ShowError(Exception ex)
		{
			// An out-of-memory exception anywhere in the chain replaces all messages with a fixed
			// memory warning.
			for (Exception o = ex; o != null; o = o.InnerException)
				if (o is OutOfMemoryException)
				{
					Global.ShowError(
						"There is not enough memory for this operation." +
						"\n\nClose other workbooks or programs, then try again.");
					return;
				}
	
			String strError = "";
			AddError(ex, ref strError);
			ShowError(strError);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static DialogResult ShowError(String strError)
		{
			// Error text is shown with OK and the Hand icon.
			return ShowError(strError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static DialogResult ShowFeatureNotSupportedNet20()
		{
			return Global.ShowError(
				"This feature needs .NET Framework 4.0 or later." +
				"\n\nInstall a newer .NET Framework from Microsoft, then try again.");
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static int BeginModalState()
		{
			// Returns a new ID for a fresh RSPModalState; passing it to EndModalState disposes
			// that state.
			var res = nIDModState;
			nIDModState++;
			_arrOutputs[res] = new RSPModalState();
			return res;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void EndModalState(Int32 nID)
		{
			// An unknown ID throws KeyNotFoundException before anything is removed.
			var t = _arrOutputs[nID];
			_arrOutputs.Remove(nID);
			t.Dispose();
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static DialogResult ShowError(String strError, MessageBoxButtons nButtons, MessageBoxIcon nIcon)
		{
			// The box is owned by Excel's main window and shown inside an RSPModalState scope that
			// is disposed when it closes; _bInErrorBox goes back to its earlier value rather than
			// false, so nested calls unwind correctly.
			bool saveInErrorBox = _bInErrorBox;
			using (new RSPModalState())
			{
				try
				{
					_bInErrorBox = true;
					return Global.Box(Global.ExcelMainWindow, strError, Global.AppData.Title, nButtons, nIcon);
				}
				finally
				{
					_bInErrorBox = saveInErrorBox;
				}
			}
		}
        #endregion

        #region MessageBox (TeldazoMessageBoxW with system fallback)
        //--------------------------------------------------------------------------------------------
        // Routes modal message boxes through TeldazoMessageBoxW in RSPAddin.xll.
        // Falls back to System.Windows.Forms.MessageBox when the XLL is absent.
        //--------------------------------------------------------------------------------------------
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        delegate int TeldazoMessageBoxW(IntPtr hOwner, String lpszText, String lpszCaption, uint nType);

        /// <summary>
        /// Cached delegate for the native box; the flag below makes the lookup run once, even when
        /// it fails.
        /// </summary>
        static TeldazoMessageBoxW _teldazoBox;
        static Boolean _teldazoBoxLooked;
        /// <summary>
        /// Win32 task-modal style, added when there is no owner window.
        /// </summary>
        const uint MB_TASKMODAL = 0x00002000;

        static TeldazoMessageBoxW TeldazoBox
        {
            get
            {
                if (!_teldazoBoxLooked)
                {
                    // The flag is set before trying so a missing module or export is not searched
                    // for again; GetModuleHandle only finds a module already loaded in the process
                    // and never loads one.
                    _teldazoBoxLooked = true;
                    try
                    {
                        IntPtr mod = GetModuleHandle("RSPAddin.xll");
                        IntPtr proc = mod != IntPtr.Zero
                            ? GetProcAddress(mod, "TeldazoMessageBoxW")
                            : IntPtr.Zero;
                        if (proc != IntPtr.Zero)
                            _teldazoBox = (TeldazoMessageBoxW)Marshal.GetDelegateForFunctionPointer(
                                proc, typeof(TeldazoMessageBoxW));
                    }
                    catch { }
                }
                return _teldazoBox;
            }
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern IntPtr GetModuleHandle(String lpModuleName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, BestFitMapping = false)]
        static extern IntPtr GetProcAddress(IntPtr hModule, String lpProcName);

        /// <summary>
        /// Modal message box with optional owner. Uses the themed box when
        /// RSPAddin.xll exports TeldazoMessageBoxW; otherwise the system dialog.
        /// </summary>
        [Reflection.Obfuscation(Exclude = true)]
        internal static DialogResult Box(
            IWin32Window owner,
            String text,
            String caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // A null or empty caption falls back to the application title.
            if (String.IsNullOrEmpty(caption))
                caption = Global.AppData.Title;

            TeldazoMessageBoxW bcgp = TeldazoBox;
            if (bcgp != null)
            {
                try
                {
                    IntPtr hOwner = owner != null ? owner.Handle : IntPtr.Zero;
                    // Windows Forms button, icon and default-button values equal the Win32 MB_
                    // flags, so OR-ing them gives the native style, e.g. YesNo | Question = 0x4 |
                    // 0x20 = 0x24, and the returned ID maps straight onto DialogResult.
                    uint fl = (uint)buttons | (uint)icon | (uint)defaultButton;
                    if (hOwner == IntPtr.Zero)
                        fl |= MB_TASKMODAL;      // process-modal when callers pass no owner
                    int id = bcgp(hOwner, text ?? "", caption, fl);
                    return (DialogResult)id;
                }
                catch { /* fall through */ }
            }

            // Reached when no native box exists or its call threw; the owner is passed only when
            // one was given.
            if (owner != null)
                return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
            return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        /// <summary>Modal message box without an owner window.</summary>
        [Reflection.Obfuscation(Exclude = true)]
        internal static DialogResult Box(
            String text,
            String caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return Box(null, text, caption, buttons, icon, defaultButton);
        }
        #endregion

		private void InitFuncLists()
		{
			// Gathers the function name of every distribution type except None; types whose
			// property setter throws are skipped, so only names the property object accepts are
			// listed.
			RSE.Distribution_Type[] dists = (RSE.Distribution_Type[])Enum.GetValues(typeof(RSE.Distribution_Type));
			RSE.DistributionProperty dp = new RSE.DistributionProperty();

			RSE.Statistics_Type[] stats = (RSE.Statistics_Type[])Enum.GetValues(typeof(RSE.Statistics_Type));
			RSE.StatisticsProperty sp = new RSE.StatisticsProperty();

			// Cleared first so a repeat call rebuilds the lists rather than doubling them.
			if (_inFunc.Count > 0)
				_inFunc.Clear();
			if (_outFunc.Count > 0)
				_outFunc.Clear();
			for (int i = 0; i < dists.Length; i++)
			{
				if (dists[i] == RSE.Distribution_Type.None)
					continue;
				try
				{
					dp.DistType = dists[i];
				}
				catch
				{
					continue;
				}
				_inFunc.Add(dp.FcnName);
			}
			// Statistic function names are gathered the same way, and PsiOutput is appended last.
			for (int i = 0; i < stats.Length; i++)
			{
				if (stats[i] == RSE.Statistics_Type.None)
					continue;
				try
				{
					sp.StatType = stats[i];
					_outFunc.Add(sp.FcnName);
				}
				catch { }
			}
			_outFunc.Add("PsiOutput");
		}

		static String FindCertDist(Microsoft.Office.Interop.Excel.Workbook w, String strName)
		{
			// The requested name is trimmed and compared, ignoring case, with the first argument
			// of each PsiCertify call, sheet by sheet.
			strName = strName.Trim();
			Parser p = new Parser();
			foreach (Microsoft.Office.Interop.Excel._Worksheet ws in w.Worksheets)
			{
				// Find starts after the first cell and wraps around, so the loop stops when it
				// returns to the first address it found.
				Microsoft.Office.Interop.Excel.Range firstFind = ws.Cells.Find(
					"*PsiCertify*", ws.Cells[1], Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas,
					Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
					Type.Missing, Type.Missing, Type.Missing);
				Microsoft.Office.Interop.Excel.Range r = firstFind;
				String firstAddress = "";
				while (r != null)
				{
					String strAddr = r.get_Address(true, true,
						Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					if (strAddr == firstAddress)
						break;
					if (firstAddress == "")
						firstAddress = strAddr;
					if (r.HasFormula)
					{
						String strFormula = (String)r.Formula;
						strFormula = strFormula.ToLower();
						// The lowercase copy only locates the call; the original text is parsed
						// from that index so the arguments keep their case.
						int nFunc = strFormula.IndexOf("psicertify");
						if (nFunc >= 0)
						{
							strFormula =	(String)r.Formula;
							String strRest;
							List<String> L = new List<String>();
							List<Boolean> Q = new List<Boolean>();
							List<int> S = new List<int>();
							List<int> E = new List<int>();
							// The parser fills L with the call's argument texts, and L[0] is used
							// as the distribution name.
							p.ParseFunctionFromCurIndex(strFormula, out strRest, nFunc, L, Q, S, E);
							if (L.Count >= 1)
							{
								String strCDName = L[0];
								try
								{
									// The name argument may be a quoted literal or a cell
									// reference; GetCertParamValue resolves either, and errors
									// just skip the cell.
									strCDName = GetCertParamValue(strCDName, ws).Trim();
									if (String.Compare(strCDName, strName, true) == 0)
										return strAddr;
								}
								catch
								{ }
							}
						}
					}
					r = ws.Cells.FindNext(r);
				}
			}
			// The empty string means no sheet held a match.
			return "";
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static String FindCertDist(String strName)
		{
			// Installed add-ins are searched before open workbooks and the first match wins; each
			// add-in's workbook is fetched by name from Workbooks, and any failure moves on to the
			// next.
			foreach (Microsoft.Office.Interop.Excel.AddIn a in Application.AddIns)
			{
				try
				{
					if (!a.Installed)
						continue;
					String s = null;
					s = FindCertDist((Microsoft.Office.Interop.Excel.Workbook)Application.Workbooks[a.Name], strName);
					if (s != "")
						return s;
				}
				catch { }
			}
			foreach (Microsoft.Office.Interop.Excel.Workbook w in Application.Workbooks)
			{
				try
				{
					String s = null;
					s = FindCertDist(w, strName);
					if (s != "")
						return s;
				}
				catch { }
			}
			return "";
		}

		private static String GetCertParamValue(String strParam, Microsoft.Office.Interop.Excel._Worksheet wks)
		{
			// Quoted text loses its first and last characters, so "\"Sales\"" gives Sales; other
			// text is read as a reference on wks, and if that fails the text itself is returned.
			// Empty input stays empty.
			if (strParam.Length == 0)
				return "";
			else if (strParam[0] == '\"')
				return strParam.Substring(1, strParam.Length - 2);
			else
			{
				try
				{
					return Convert.ToString(wks[strParam].Value2);
				}
				catch { }
			}
			return strParam;
		}

		/// <summary>
		/// Same worksheet scan as FindCertDist, but every PsiCertify call found becomes a CertDist
		/// in the map.
		/// </summary>
		private static void FindAllCertDists(Microsoft.Office.Interop.Excel.Workbook w, Dictionary<String, CertDist> mapCertDists)
		{
			Parser p = new Parser();
			foreach (Microsoft.Office.Interop.Excel._Worksheet ws in w.Worksheets)
			{
				Microsoft.Office.Interop.Excel.Range firstFind = ws.Cells.Find(
					"*PsiCertify*", ws.Cells[1], Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas,
					Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
					Type.Missing, Type.Missing, Type.Missing);
				Microsoft.Office.Interop.Excel.Range r = firstFind;
				String firstAddress = "";
				while (r != null)
				{
					String strAddr = r.get_Address(true, true,
						Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
					if (strAddr == firstAddress)
						break;
					if (firstAddress == "")
						firstAddress = strAddr;
					if (r.HasFormula)
					{
						String strFormula = (String)r.Formula;
						strFormula = strFormula.ToLower();
						int nFunc = strFormula.IndexOf("psicertify");
						if (nFunc >= 0)
						{
							strFormula = (String)r.Formula;
							String strRest;
							List<String> L = new List<String>();
							List<Boolean> Q = new List<Boolean>();
							List<int> S = new List<int>();
							List<int> E = new List<int>();
							p.ParseFunctionFromCurIndex(strFormula, out strRest, nFunc, L, Q, S, E);
							if (L.Count >= 1)
							{
								String strCDName = L[0];
								try
								{
									// Arguments fill fields by position, name first and history
									// last; missing trailing arguments leave the defaults, and an
									// unparsable default value becomes 0 through TryParse.
									CertDist cd = new CertDist();
									if (L.Count > 0)
										cd.strCDName = GetCertParamValue(L[0], ws).Trim();
									if (L.Count > 1)
										Double.TryParse(GetCertParamValue(L[1], ws), out cd.fDefaultVal);
									if (L.Count > 2)
										cd.strShortDesc = GetCertParamValue(L[2], ws).Trim();
									if (L.Count > 3)
										cd.strFullDesc = GetCertParamValue(L[3], ws).Trim();
									if (L.Count > 4)
										cd.strVersion = GetCertParamValue(L[4], ws).Trim();
									if (L.Count > 5)
										cd.strAuthor = GetCertParamValue(L[5], ws).Trim();
									if (L.Count > 6)
										cd.strCopyright = GetCertParamValue(L[6], ws).Trim();
									if (L.Count > 7)
										cd.strTrademark = GetCertParamValue(L[7], ws).Trim();
									if (L.Count > 8)
										cd.strHistory = GetCertParamValue(L[8], ws).Trim();
									// Calls with an empty name are skipped; the key is the
									// lowercased name, so a later definition replaces an earlier
									// one that differs only in case.
									if (cd.strCDName != "")
									{
										mapCertDists[cd.strCDName.ToLower()] = cd;
									}
								}
								catch
								{ }
							}
						}
					}
					r = ws.Cells.FindNext(r);
				}
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static List<CertDist> FindAllCertDists()
		{
			// Add-ins are scanned first and open workbooks second into one map, so a workbook
			// definition replaces an add-in one of the same name; the list is built from the map's
			// values.
			List<CertDist> L = new List<CertDist>();
			Dictionary<String, CertDist> M = new Dictionary<string, CertDist>();
			foreach (Microsoft.Office.Interop.Excel.AddIn a in Application.AddIns)
			{
				try
				{
					if (!a.Installed)
						continue;
					FindAllCertDists((Microsoft.Office.Interop.Excel.Workbook)Application.Workbooks[a.Name], M);
				}
				catch { }
			}
			foreach (Microsoft.Office.Interop.Excel.Workbook w in Application.Workbooks)
			{
				try
				{
					FindAllCertDists(w, M);
				}
				catch { }
			}
			foreach (CertDist cd in M.Values)
				L.Add(cd);
			return L;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean ShowDoc(String strDoc)
		{
			try
			{
				// Returns false only when the file is missing; an open workbook with the same file
				// name is activated, and when none is open Workbooks[name] throws and the file is
				// opened instead. Other errors appear in a box and still return true.
				if (!System.IO.File.Exists(strDoc))
					return false;
				String strName = System.IO.Path.GetFileName(strDoc);
				try
				{
					Global.ActivateWorkbook(Application.Workbooks[strName]);
				}
				catch
				{
					Global.Application.Workbooks.Open(strDoc,
						Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
						Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
						Type.Missing, Type.Missing);
				}
			}
			catch (Exception e)
			{
				Box(e.Message);
			}
			return true;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean ShowHelp(System.Windows.Forms.Control parent, String strHelpFolder)
		{
			try
			{
				// False when the file is missing or Help.ShowHelp throws.
				if (!System.IO.File.Exists(strHelpFolder))
					return false;
				System.Windows.Forms.Help.ShowHelp(parent, strHelpFolder);
			}
			catch
			{
				return false;
			}
			return true;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void ShowHelp(System.Windows.Forms.Control parent)
		{
			// The guide is opened through the shell from a Help folder beside the assembly's own
			// folder.
			String asmPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			asmPath = System.IO.Path.GetDirectoryName(asmPath);
			System.Diagnostics.Process.Start(asmPath + "\\..\\Help\\TeldazoSolversUserGuide.pdf");
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void ShowHelp()
		{
			ShowHelp(null);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean CloseAll(Boolean bTrySave)
		{
			return CloseAll(bTrySave, null);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean CloseAll(Boolean bTrySave, Microsoft.Office.Interop.Excel.Workbook wkb)
		{
			Microsoft.Office.Interop.Excel.Window winSave = null;
			try
			{
				// Always returns true; on version 15 or later the active window is saved and
				// reactivated in finally.
				if (ExcelVersion >= 15)
					winSave = Application.ActiveWindow;
				return true;
			}
			catch
			{
				return true;
			}
			finally
			{
				if (winSave != null)
				{
					try
					{
						winSave.Activate();
					}
					catch { }
				}
			}
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static void CloseAllByWorksheet(String Workbook, String Worksheet)
		{
		}

        /// <summary>
        /// This routine exists in place of an InputBox: it asks the user to select a range of cells
        /// on the worksheet and returns it, or null if an error occurred.
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Range InputBoxRange(String strPrompt, String strDefault, String strFormula="")
        {
            try
            {
                // Errors from the range selection form are shown to the user and turned into null.
                return FrmSelectRange.Ask(strPrompt, strDefault, strFormula);
            }
            catch (Exception e)
            {
                ShowError(e);
                return null;
            }
        }

		// This is the InputBox for cell references, no support for shapes.
		// It asks the user to select a range and returns the range's address, or "" if none was selected.
		internal static String SelectRangeInputBox(String strMessage)
		{
			Microsoft.Office.Interop.Excel.Range r = InputBoxRange(strMessage, "", "");
			if (r == null)
				return "";
			// The address includes workbook and sheet, since it is asked for in external form.
			return r.get_Address(true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true);
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean TryStatDouble(IWin32Window parent, String strName, String strValue, double fMin, double fMax, Boolean bAllowEmpty)
		{
			double f = 0;
			// Bounds are exclusive: with fMin 0 and fMax 1, "0" and "1" are rejected and "0.5"
			// passes. Empty text passes only with bAllowEmpty, and each failure shows a box owned
			// by parent.
			if (bAllowEmpty && strValue == "")
				return true;
			if (!Double.TryParse(strValue, out f))
			{
				Box(parent, strName + " must be floating point value.");
				return false;
			}
			if (f <= fMin || f >= fMax)
			{
				Box(parent, strName + " must be greater than " + fMin.ToString() + " and less than " + fMax.ToString() + ".");
				return false;
			}
			return true;
		}

		[Reflection.Obfuscation(Exclude = true)]
		internal static Boolean TryStatInteger(IWin32Window parent, String strName, String strValue, int nMin, int nMax)
		{
			double f = 0;
			int n = 0;
			// Parses as a double and accepts only whole values, so "3.0" passes as 3 and "3.5"
			// gets the integer message; the bounds are exclusive as in TryStatDouble.
			if (Double.TryParse(strValue, out f))
			{
				n = (int)f;
				if (f == n)
				{
					if (n <= nMin || n >= nMax)
					{
						Box(parent, strName + " must be greater than " + nMin.ToString() + " and less than " + nMax.ToString() + ".");
						return false;
					}
					return true;
				}
			}
			Box(parent, strName + " must be an integer value.");
			return false;
		}
	}
}
