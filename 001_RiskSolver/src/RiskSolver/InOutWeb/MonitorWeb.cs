/*
 * Serves the monitor panel: GetList lists the monitored cells grouped by kind together with the
 * optimization parameter grids, and GetData returns one value and one status per optimization for
 * the requested cells. Both walk the monitors through Visit, which rebuilds a
 * MonitorValuesCollection for each kind from the active sheet on every call and replaces parent
 * monitors by their children. The kind index passed to callbacks indexes both Names and Types, so
 * those arrays must stay aligned. nOpt is the largest optimization count seen and bounds the grids
 * and series.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver.RSE;

namespace RiskSolver.InOutWeb
{
    // Monitors - the recorded values of every kind: optimization variables,
    // functions, the objective, monitored optimization values.
    internal static class MonitorWeb
    {
        /// <summary>
        /// Names[t] labels the group for Types[t]; GetList also reads position 2 as the objective
        /// group, so reordering these arrays changes its default selection.
        /// </summary>
        private static readonly string[] Names = new string[] { "Variables", "Functions", "Objective", "Monitored values" };
        private static readonly Observed_Value[] Types = new Observed_Value[] { Observed_Value.Variable, Observed_Value.Function, Observed_Value.Objective, Observed_Value.OptValue };

        private static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Formatting.None);
        }

        /// <summary>
        /// Returns the range's name when it has one without a '$', otherwise a sheet-qualified
        /// absolute address with quotes in the sheet name doubled, so a sheet called Q1's gives
        /// 'Q1''s'!$B$2; on any failure the input string is returned unchanged.
        /// </summary>
        private static string Label(string strRange)
        {
            try
            {
                Excel.Range cell = Global.Application.Range[strRange];
                string withSheet = "'" + cell.Worksheet.Name.Replace("'", "''") + "'!" + cell.Address[true, true, Excel.XlReferenceStyle.xlA1, false];
                string byName = Global.ResourceLocator.GetRangeName(strRange);

                return string.IsNullOrEmpty(byName) || byName.IndexOf('$') >= 0 ? withSheet : byName;
            }
            catch { return strRange; }
        }

        /// <summary>
        /// NaN and infinities become null because JSON has no number for them.
        /// </summary>
        private static JToken Num(double d)
        {
            return double.IsNaN(d) || double.IsInfinity(d) ? JValue.CreateNull() : (JToken)new JValue(d);
        }

        // Visits every monitor of every kind.
        private static void Visit(Action<int, MonitorValues> fn)
        {
            // An exception ends the walk for that kind only; monitors of that kind already passed
            // to fn stay processed, and the remaining kinds are still visited.
            for (int t = 0; t < Types.Length; t++)
            {
                try
                {
                    using (MonitorValuesCollection monitors = new MonitorValuesCollection())
                    {
                        monitors.Init(Global.Application.ActiveSheet, Types[t], false);

                        for (int i = 0; i < monitors.Count; i++)
                        {
                            MonitorValues mv = monitors[i];
                            // A parent with children is not passed itself; only its children are,
                            // so callbacks only see leaf monitors.
                            if (mv.HasChildren)
                            {
                                using (MonitorValuesCollection kids = mv.Children)
                                {
                                    for (int k = 0; k < kids.Count; k++)
                                        fn(t, kids[k]);
                                }
                            }
                            else
                                fn(t, mv);
                        }
                    }
                }
                catch { }
            }
        }

        // GET monitors - the monitored cells, grouped, plus the optimization
        // grids that fill in as the optimization runs.
        public static string GetList(string strJson)
        {
            try
            {
                JArray[] cells = new JArray[Types.Length];
                for (int t = 0; t < cells.Length; t++) cells[t] = new JArray();

                int nOpt = 0;
                HashSet<string> listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                Visit(delegate(int t, MonitorValues mv)
                    {
                        // nOpt is updated before the duplicate check, so a cell listed under an
                        // earlier kind still raises the maximum.
                        nOpt = Math.Max(nOpt, mv.NumOpt);
                        // A cell monitored under several kinds is listed only under the first kind
                        // in Types order.
                        if (!listed.Add(mv.Range)) return;
                        cells[t].Add(new JObject(
                            new JProperty("id", mv.Range),
                            new JProperty("label", Label(mv.Range))));
                    });

                JArray groups = new JArray();
                JArray critical = new JArray();
                for (int t = 0; t < cells.Length; t++)
                {
                    if (cells[t].Count > 0)
                        groups.Add(new JObject(
                            new JProperty("name", Names[t]),
                            new JProperty("cells", cells[t])));
                }

                // Ids are converted to external references before lookup because the marked cells
                // are compared in that form.
                HashSet<string> marked = ParamWeb.CriticalCells();
                if (marked.Count > 0)
                    for (int t = 0; t < cells.Length; t++)
                        foreach (JToken c in cells[t])
                            try
                            {
                                string id = (string)c["id"];
                                if (marked.Contains(ParamWeb.External(Global.Application.Range[id])))
                                    critical.Add(id);
                            }
                            catch { }

                // The objective is the cell a chart plots by default; failing
                // that, the first monitored cell of any kind.
                if (critical.Count == 0 && cells[2].Count > 0)
                    critical.Add(cells[2][0]["id"]);
                else if (critical.Count == 0 && groups.Count > 0)
                    critical.Add(((JArray)groups[0]["cells"])[0]["id"]);

                // Optimization grids, all filled in at once.
                JArray grids = new JArray();
                using (ParamsFinder finder = new ParamsFinder())
                {
                    finder.ParamType = Param_Find_Type.Opt;
                    finder.Workbook = Global.Application.ActiveWorkbook;
                    finder.DoFind();

                    // With nOpt at 0 no grids are produced, since there are no optimizations to
                    // fill them.
                    for (int i = 0; i < finder.Count && nOpt > 0; i++)
                    {
                        foreach (Excel.Range c in Global.Application.Range[finder[i]].Cells)
                        {
                            // The external form includes workbook and sheet, so the id resolves
                            // regardless of which sheet is active.
                            string id = c.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                            JArray data = new JArray();
                            try
                            {
                                using (Parameter pa = new Parameter())
                                {
                                    // NumTicks is set before Init and Parse so the parameter is
                                    // built with one value per optimization.
                                    pa.NumTicks = nOpt;
                                    pa.Init(id);
                                    pa.Parse();
                                    DoubleMatrix values = pa.AllValues;
                                    // Only the first row is sent, capped at nOpt values; if
                                    // parsing throws, the cell is still listed with an empty
                                    // values array.
                                    for (int i2 = 0; i2 < values.Columns && i2 < nOpt; i2++)
                                        data.Add(Num(values[0, i2]));
                                }
                            }
                            catch { }
                            grids.Add(new JObject(
                                new JProperty("id", id),
                                new JProperty("label", Label(id)),
                                new JProperty("values", data)));
                        }
                    }
                }

                JObject result = new JObject();
                result["groups"] = groups;
                result["selected"] = critical;
                result["numOpt"] = nOpt;
                result["params"] = grids;
                // This read is outside any inner catch, so a non-worksheet active sheet turns the
                // whole response into an error.
                result["activeSheet"] = ((Excel.Worksheet)Global.Application.ActiveSheet).Name;
                return result.ToString(Formatting.None);
            }
            catch (Exception ex) { return Error(Global.ErrorMessage(ex)); }
        }

        // POST monitors - the numeric series the client charts, one value
        // per optimization with its status.
        public static string GetData(string strJson)
        {
            try
            {
                JObject req = JObject.Parse(strJson);

                HashSet<string> wanted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // A missing "ids" array leaves wanted empty, so nothing matches and series comes
                // back empty.
                foreach (JToken id in (JArray)req["ids"] ?? new JArray()) wanted.Add((string)id);

                JObject series = new JObject();
                int nOpt = 0;
                Visit(delegate(int t, MonitorValues mv)
                    {
                        string id = mv.Range;
                        // The first leaf found for an id wins; later occurrences under other kinds
                        // are skipped.
                        if (!wanted.Contains(id) || series[id] != null) return;

                        JArray values = new JArray();
                        JArray status = new JArray();
                        int n = mv.NumOpt;
                        // nOpt here is taken only over the requested cells, unlike GetList, which
                        // takes it over every monitor.
                        nOpt = Math.Max(nOpt, n);

                        // OptIndex is 1-based and moves the monitor to each optimization in turn;
                        // with n = 3 the loop reads indices 1, 2 and 3 and adds three values and
                        // three statuses.
                        mv.OptIndex = 1;
                        while (mv.OptIndex <= n)
                        {
                            int s = mv.Status;
                            status.Add(s);
                            // For statuses -10 and 5 the value is sent as null while the status
                            // itself is still recorded.
                            values.Add(s == -10 || s == 5 ? JValue.CreateNull() : Num(mv.Values[0]));
                            mv.OptIndex = mv.OptIndex + 1;
                        }

                        JObject entry = new JObject(
                            new JProperty("values", values),
                            new JProperty("status", status));
                        try
                        {
                            object numberFormat = ((Excel._Application)Global.Application).Range[id].NumberFormat;
                            // A NumberFormat that is not a string is not copied, and the entry is
                            // then sent without numberFormat.
                            if (numberFormat is string)
                                entry["numberFormat"] = (string)numberFormat;
                        }
                        catch { }

                        series[id] = entry;
                    });

                return new JObject(
                    new JProperty("numOpt", nOpt),
                    new JProperty("series", series)).ToString(Formatting.None);
            }
            catch (Exception ex) { return Error(Global.ErrorMessage(ex)); }
        }
    }
}
