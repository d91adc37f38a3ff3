/*
 * Serves the result-cube panel: GetList reports which result cells and dimensions can be charted
 * for a kind of problem, and GetData returns each requested result's values over one or two
 * parametric dimensions. Both normalize the request's "kind" through Kind and split the active
 * workbook's dimensions through Dimensions, which re-reads the workbook on every call, so nothing
 * is kept between requests. GetData resolves the chosen dimensions, clamps the filter indices, and
 * then builds and disposes one SolverCube per result. A failure for one result is recorded under
 * that result, and any other failure becomes an error object from ParamWeb.Error.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver.RSE;

namespace RiskSolver.InOutWeb
{
    // The "Result cubes..." dialog as a service.  A cube charts the values
    // of ONE result cell against one or two parametric dimensions, read
    // through the same machinery the dialog itself uses:
    //
    //   SolverDimensionCollection.Init(workbook)                    (dimensions)
    //   SolverCube.InitFromDimensions + RefreshWithFilter           (values)
    internal static class CubeWeb
    {
        /// <summary>
        /// Any kind other than exactly "opt" or "sen" becomes "sim", including a null object or a
        /// missing property, so later code only sees these three strings; the comparison is
        /// case-sensitive, so {"kind":"OPT"} yields "sim".
        /// </summary>
        private static string Kind(JObject m)
        {
            string strKind = m != null ? (string)m["kind"] : null;

            return strKind == "opt" || strKind == "sen" ? strKind : "sim";
        }

        /// <summary>
        /// Anything that is not "opt" or "sen" falls through to Normal, which matches the "sim"
        /// default chosen by Kind.
        /// </summary>
        private static SolverCube_Type CubeType(string strKind)
        {
            if (strKind == "opt")
                return SolverCube_Type.Optimization;
            if (strKind == "sen")
                return SolverCube_Type.Sensitivity;

            return SolverCube_Type.Normal;
        }

        // ActiveInOpt / ActiveInSen say whether a parametric dimension takes
        // part in that problem - activity applies to parametric dimensions only.
        private static bool Active(SolverDimension d, string strKind)
        {
            if (strKind == "opt")
                return d.ActiveInOpt;
            if (strKind == "sen")
                return d.ActiveInSen;

            return d.ActiveInSim;
        }

        /// <summary>
        /// Lists values in index order 0..ValuesCount-1, the same positions GetData reads from the
        /// cube. Doubles go through ParamWeb.Num and anything else is sent as its string form, so a
        /// dimension mixing numbers and text gives a mixed array.
        /// </summary>
        private static JArray Values(SolverDimension d)
        {
            JArray items = new JArray();
            for (int i = 0; i < d.ValuesCount; i++)
            {
                object val = d.Values[i];
                items.Add(val is double
                    ? ParamWeb.Num((double)val)
                    : (JToken)new JValue(Convert.ToString(val)));
            }
            return items;
        }

        // Splits the workbook's dimensions into those a cube ranges over
        // (values) and those it filters by its current selection (filters).
        private static void Dimensions(string strKind, List<SolverDimension> parametric, List<SolverDimension> structural, SolverDimensionCollection dims)
        {
            // Init fills the caller's collection, which the caller owns and disposes; the
            // SolverDimension objects placed in the lists come from it and are used only inside
            // the caller's using block.
            Excel.Workbook workbook = Global.Application.ActiveWorkbook;
            dims.Init(workbook);

            for (int i = 0; i < dims.Count; i++)
            {
                SolverDimension d = dims[i];
                // Locked dimensions are left out of both lists, so they appear neither as axes nor
                // as filters.
                if (d.Locked)
                    continue;
                // Structural dimensions are kept for every kind; only parametric ones are filtered
                // by activity in the chosen problem.
                if (!d.IsParametric)
                    structural.Add(d);
                else if (Active(d, strKind))
                    parametric.Add(d);
            }
        }

        /// <summary>
        /// Cells are gathered into a scratch array and then added only when their id is new to
        /// seen, which is shared across all groups of one request, so a cell that is both an output
        /// and a cube range appears once, under the group that added it first. If AddCells throws,
        /// the exception is swallowed and whatever it had already added is still used.
        /// </summary>
        private static void AddUnique(JArray a, HashSet<string> seen, string strRange, string strGroup)
        {
            JArray one = new JArray();
            try { ParamWeb.AddCells(one, strRange, strGroup); }
            catch { }

            foreach (JToken r in one)
                if (seen.Add((string)r["id"]))
                    a.Add(r);
        }

        // GET cubes - everything the dialog needs: the result cells a cube can
        // chart and the available dimensions.  Locked dimensions and parametric
        // dimensions not active in the problem are omitted.
        public static string GetList(string strJson)
        {
            try
            {
                // A null or empty body is treated as a simulation request.
                string strKind = Kind(string.IsNullOrEmpty(strJson) ? null : JObject.Parse(strJson));
                Excel.Workbook workbook = Global.Application.ActiveWorkbook;

                JArray results = new JArray();
                JArray dims = new JArray();
                JArray filters = new JArray();
                // Case-insensitive, so ids that differ only in letter case count as the same cell.
                HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                if (strKind == "sim")
                {
                    // A null list of outputs is replaced by an empty array, which leaves the
                    // results empty.
                    foreach (string output in Global.ResourceLocator.GetAllOutpus(workbook.Name) ?? new string[0])
                        AddUnique(results, seen, output, "Outputs");
                }
                else if (strKind == "opt")
                {
                    // Optimization results are already JSON cell entries and are only deduplicated
                    // by id.
                    foreach (JToken c in ParamWeb.OptResults())
                        if (seen.Add((string)c["id"]))
                            results.Add(c);
                }
                else
                {
                    // Sensitivity results are not output cells: taken from the
                    // formula cells the user selected.
                    try
                    {
                        Excel.Range selection = Global.Application.Selection as Excel.Range;
                        // The selection is used only when it lies in the active workbook, compared
                        // by workbook name; otherwise no selected cells are offered.
                        if (selection != null && ((Excel.Workbook)selection.Worksheet.Parent).Name == workbook.Name)
                            foreach (Excel.Range c in selection.Cells)
                                if (c.HasFormula is bool && (bool)c.HasFormula)
                                    AddUnique(results, seen, ParamWeb.External(c), "Selected cells");
                    }
                    catch { }

                    // Cubes already defined in the workbook are offered too.
                    using (CubeCollection cubes = new CubeCollection())
                    {
                        // A cube whose range cannot be converted is skipped without affecting the
                        // others.
                        cubes.Init(workbook);
                        for (int i = 0; i < cubes.Count; i++)
                            try { AddUnique(results, seen, ParamWeb.External(cubes[i].Range), "Cubes"); }
                            catch { }
                    }
                }

                List<SolverDimension> parametric = new List<SolverDimension>();
                List<SolverDimension> structural = new List<SolverDimension>();
                using (SolverDimensionCollection dimensions = new SolverDimensionCollection())
                {
                    // Dimensions are listed in the order the collection holds them, and their
                    // value lists use the same indices GetData expects for filters.
                    Dimensions(strKind, parametric, structural, dimensions);

                    foreach (SolverDimension d in parametric)
                        dims.Add(new JObject(
                            new JProperty("id", d.Name),
                            new JProperty("label", d.Name),
                            new JProperty("values", Values(d))));

                    foreach (SolverDimension d in structural)
                        filters.Add(new JObject(
                            new JProperty("id", d.Name),
                            new JProperty("label", d.Name),
                            new JProperty("values", Values(d))));
                }

                // Stays empty when the active sheet cannot be read as a Worksheet, instead of
                // failing the whole list.
                string activeSheet = "";
                try { activeSheet = ((Excel.Worksheet)Global.Application.ActiveSheet).Name; }
                catch { }

                return new JObject(
                    new JProperty("results", results),
                    new JProperty("dims", dims),
                    new JProperty("filters", filters),
                    new JProperty("activeSheet", activeSheet)).ToString(Formatting.None);
            }
            catch (Exception ex) { return ParamWeb.Error(Global.ErrorMessage(ex)); }
        }

        /// <summary>
        /// A value that is not a double, or a GetValue call that throws, gives null, so one bad
        /// point leaves the rest of the surface intact.
        /// </summary>
        private static JToken Value(SolverCube cube, int[] at)
        {
            try
            {
                object value = cube.GetValue(at);

                return value is double ? ParamWeb.Num((double)value) : JValue.CreateNull();
            }
            catch { return JValue.CreateNull(); }
        }

        // POST cubes - the full surface of each requested result for the
        // given filter selection.
        //
        // {"kind":"sim","req":r,"results":["$A$1"],"dims":["d1"],"filters":[0]}
        public static string GetData(string strJson)
        {
            try
            {
                // An empty or malformed body makes Parse throw, which the outer catch turns into
                // an error object.
                JObject m = JObject.Parse(strJson);
                string strKind = Kind(m);

                List<string> ranges = new List<string>();
                List<string> dimNames = new List<string>();
                // Missing "results" or "dims" arrays count as empty and then fail the check below.
                foreach (JToken t in (JArray)m["results"] ?? new JArray()) ranges.Add((string)t);
                foreach (JToken t in (JArray)m["dims"] ?? new JArray()) dimNames.Add((string)t);

                if (ranges.Count == 0 || dimNames.Count < 1 || dimNames.Count > 2)
                    return ParamWeb.Error("Tick a result cell and one or two parametric dimensions.");

                JObject values = new JObject();
                JObject errors = new JObject();

                using (SolverDimensionCollection dimensions = new SolverDimensionCollection())
                {
                    List<SolverDimension> parametric = new List<SolverDimension>();
                    List<SolverDimension> structural = new List<SolverDimension>();
                    Dimensions(strKind, parametric, structural, dimensions);

                    int[] dims = new int[dimNames.Count];
                    for (int i = 0; i < dimNames.Count; i++)
                    {
                        // Names are matched case-insensitively against the active, unlocked
                        // parametric dimensions only, so a locked or inactive dimension is
                        // reported as missing.
                        SolverDimension d = parametric.Find(x => string.Equals(x.Name, dimNames[i], StringComparison.OrdinalIgnoreCase));
                        if (d == null)
                            return ParamWeb.Error("The model has no parametric dimension " + dimNames[i] + ".");
                        // Holds the number of values on each requested axis; these sizes bound the
                        // loops that read the cube.
                        dims[i] = d.ValuesCount;
                    }

                    // Null when there are no structural dimensions; the same null is passed for
                    // both names and indices.
                    string[] filterNames = structural.Count == 0 ? null : structural.ConvertAll(x => x.Name).ToArray();

                    // Initial filter indices, clamped - a stale selection must
                    // never index past a dimension the user has since shrunk.
                    int[] filterIndices = null;
                    if (filterNames != null)
                    {
                        JArray given = m["filters"] as JArray;
                        filterIndices = new int[filterNames.Length];
                        for (int i = 0; i < filterIndices.Length; i++)
                        {
                            // Trace with three structural dimensions of sizes 4, 3 and 5 and
                            // "filters":[2,"x"]: index 0 keeps 2, index 1 is not an integer so
                            // becomes 0, index 2 is past the array so becomes 0, giving [2,0,0]; a
                            // given 7 for size 4 is out of range and also becomes 0.
                            int idx = given != null && i < given.Count && given[i].Type == JTokenType.Integer ? (int)given[i] : 0;
                            filterIndices[i] = idx < 0 || idx >= structural[i].ValuesCount ? 0 : idx;
                        }
                    }

                    foreach (string strRange in ranges)
                    {
                        try
                        {
                            using (SolverCube cube = new SolverCube())
                            {
                                cube.CubeType = CubeType(strKind);
                                cube.InitFromDimensions(strRange, dimNames.ToArray(), filterNames);
                                // The filter indices are applied after initialization, and values
                                // are read only after this refresh.
                                cube.RefreshWithFilter(filterIndices);

                                // One dimension -> an array holding one row,
                                // two -> an array of arrays indexed
                                // [first][second], as on the chart dialog.
                                JArray data = new JArray();
                                // Example: one axis of 3 values gives [[v0,v1,v2]]; axes of 2 and
                                // 3 values give [[v00,v01,v02],[v10,v11,v12]].
                                if (dims.Length == 1)
                                {
                                    JArray row = new JArray();
                                    for (int i = 0; i < dims[0]; i++)
                                        row.Add(Value(cube, new int[] { i }));
                                    data.Add(row);
                                }
                                else
                                {
                                    for (int i = 0; i < dims[0]; i++)
                                    {
                                        JArray row = new JArray();
                                        for (int j = 0; j < dims[1]; j++)
                                            row.Add(Value(cube, new int[] { i, j }));
                                        data.Add(row);
                                    }
                                }

                                // Keyed by the range string exactly as the client sent it, so the
                                // client can look results up by its own ids.
                                values[strRange] = data;
                            }
                        }
                        catch (Exception ex) { errors[strRange] = Global.ErrorMessage(ex); }
                    }
                }

                // Only when every result failed does the first error become the whole response;
                // otherwise partial values are returned alongside the errors.
                if (values.Count == 0 && errors.Count > 0)
                    return ParamWeb.Error((string)((JProperty)errors.First).Value);

                // The request's "req" value is echoed back unchanged, or null when absent.
                return new JObject(
                    new JProperty("values", values),
                    new JProperty("numberFormats", ParamWeb.NumberFormats(ranges)),
                    new JProperty("errors", errors),
                    new JProperty("req", m["req"] ?? JValue.CreateNull())).ToString(Formatting.None);
            }
            catch (Exception ex) { return ParamWeb.Error(Global.ErrorMessage(ex)); }
        }
    }
}
