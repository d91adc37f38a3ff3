/*
 * Serves a spreadsheet web panel through three JSON-string entry points. Get scans a formula cell
 * for the input cells that drive it and returns one row per input. Apply writes the user's
 * parameter choices back, and Select moves to a cell. Get and Apply share one static scan object,
 * so Apply works on the rows from the latest Get and refuses until a Get has succeeded. Get and
 * Apply catch every exception and answer with an "error" object, while Select ignores failures.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver.RSE;
using System;
using System.Collections.Generic;

namespace RiskSolver.InOutWeb
{
    static class IdentifyWeb
    {
        /// <summary>
        /// Holds the scan from the last Get, which disposes and replaces it. Apply addresses its
        /// rows by the index "i" that Get sent out.
        /// </summary>
        static RiskSolver.RSE.ScanParams _sp;

        static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Formatting.None);
        }
        static JToken Num(double d)
        {
            // JSON has no NaN or Infinity, so those values are sent as null instead.
            return (double.IsNaN(d) || double.IsInfinity(d)) ? (JToken)JValue.CreateNull() : new JValue(d);
        }
        static string SheetAddress(Range c)
        {
            // Doubling an apostrophe escapes it inside the quoted sheet name, e.g. sheet Q'1 gives
            // 'Q''1'!$B$2.
            return "'" + c.Worksheet.Name.Replace("'", "''") + "'!" + c.get_Address(true, true, XlReferenceStyle.xlA1, false);
        }
        // Defined name if it points here, else the absolute address.
        static string Label(Range c)
        {
            try
            {
                string strName = Global.ResourceLocator.GetRangeName(c.get_Address(true, true, XlReferenceStyle.xlA1, true));
                // An empty result or a name containing '$' counts as no name, and the address is
                // used instead.
                return string.IsNullOrEmpty(strName) || strName.IndexOf('$') >= 0 ? SheetAddress(c) : strName;
            }
            catch { return SheetAddress(c); }
        }
        static void Describe(JObject o, Range c)
        {
            o["addr"] = SheetAddress(c);
            o["label"] = Label(c);
            // Only numeric values are reported, so text, errors and blanks leave "value" absent.
            try { object v = c.Value2; if (v is double) o["value"] = Num((double)v); } catch { }
            // A non-string format is skipped, leaving "numberFormat" absent.
            try { object f = c.NumberFormat; if (f is string) o["numberFormat"] = (string)f; } catch { }
        }

        // Array element without the IndexOutOfRange throw. NaN when the array is missing or too short.
        static double At(double[] a, int i)
        {
            return a == null || i >= a.Length ? double.NaN : a[i];
        }

        public static string Get(string strJson)
        {
            try
            {
                JObject args = JObject.Parse(strJson);
                // Accepts the address with or without a leading '='. A multi-cell range is
                // narrowed to its top-left cell.
                Range cell = VarPlotWeb.Cells(((string)args["cell"] ?? "").TrimStart('='));
                if (cell.Cells.Count > 1) cell = (Range)cell.Cells[1, 1];
                string strNoFormula = VarPlotWeb.NoFormula(cell);
                if (strNoFormula != null) return Error(strNoFormula + " has no formula, so no other cells drive it. Pick a cell with a formula.");

                // When the request omits them, kind defaults to 3 and percent to 10.
                ParamKind kind = (ParamKind)((int?)args["kind"] ?? 3);
                double dPercent = (double?)args["percent"] ?? 10;
                if (_sp != null) _sp.Dispose();
                _sp = new ScanParams();
                _sp.Range = cell;
                _sp.Percent = dPercent;
                try { _sp.PerformSensitivity(kind); }
                catch (Exception e) { return Error(Global.ErrorMessage(e)); }

                // Row order comes from the All filter, and the bound arrays are read at the same
                // index. At turns any missing entry into NaN, which is then sent as null.
                string[] straAll = _sp.FilterAddresses(FilterParam.All) ?? new string[0];
                double[] a_dLB = _sp.FilterLB(FilterParam.All);
                double[] a_dUB = _sp.FilterUB(FilterParam.All);
                // A row is marked as a parameter when its address also appears in the Formula
                // filter, compared without regard to case.
                HashSet<string> setParams = new HashSet<string>(_sp.FilterAddresses(FilterParam.Formula) ?? new string[0], StringComparer.OrdinalIgnoreCase);
                double[] a_dParamLB = _sp.FilterParamLB(FilterParam.All);
                double[] a_dParamUB = _sp.FilterParamUB(FilterParam.All);
                JArray arr = new JArray();
                for (int i = 0; i < straAll.Length; i++)
                {
                    JObject o = new JObject();
                    o["i"] = i;
                    o["id"] = straAll[i];
                    try { Describe(o, Global.Application.get_Range(straAll[i])); }
                    catch { o["addr"] = straAll[i]; o["label"] = straAll[i]; }
                    // Describe stores the cell value as "value", and it is renamed to "base" here.
                    o["base"] = o["value"];
                    o.Remove("value");
                    o["isParam"] = setParams.Contains(straAll[i]);
                    o["lower"] = Num(At(a_dParamLB, i));
                    o["upper"] = Num(At(a_dParamUB, i));
                    o["low"] = Num(At(a_dLB, i));
                    o["high"] = Num(At(a_dUB, i));
                    arr.Add(o);
                }

                // Target = the cell Identify scanned.
                JObject jTarget = new JObject();
                Describe(jTarget, cell);

                return new JObject
                {
                    ["target"] = jTarget,
                    ["mean"] = Num(_sp.Mean),
                    ["rows"] = arr
                }.ToString(Formatting.None);
            }
            catch (Exception e)
            {
                return Error(Global.ErrorMessage(e));
            }
        }

        // Checkbox on/off plus the grid's current min and max for each row.
        public static string Apply(string strJson)
        {
            try
            {
                if (_sp == null) return Error("Run the analysis first.");
                JObject jDoc = JObject.Parse(strJson);
                foreach (JToken j in (JArray)jDoc["rows"] ?? new JArray())
                {
                    // A missing or null bound becomes 0, and a missing "on" means off.
                    double dLB = j["lower"] != null && j["lower"].Type != JTokenType.Null ? (double)j["lower"] : 0;
                    double dUB = j["upper"] != null && j["upper"].Type != JTokenType.Null ? (double)j["upper"] : 0;
                    _sp.SetDefinedParam((int)j["i"], (bool?)j["on"] ?? false, dLB, dUB);
                }
                // Changes are saved once, after every row has been set.
                _sp.SaveChanges();
                return new JObject(new JProperty("ok", true)).ToString(Formatting.None);
            }
            catch (Exception e)
            {
                return Error(Global.ErrorMessage(e));
            }
        }

        // Navigate only. No live refresh.
        public static string Select(string strJson)
        {
            try
            {
                JObject args = JObject.Parse(strJson);
                Range c = Global.Application.get_Range((string)args["address"]);
                // The sheet is activated first because a range on an inactive sheet cannot be
                // selected.
                c.Worksheet.Activate();
                c.Select();
            }
            catch { /* not selectable (hidden, off-sheet) — ignore, keep the web */ }
            // Always returns an empty object, whether or not the jump worked.
            return "{}";
        }
    }
}
