/*
 * Holds one fit session in static fields and serves it to a web results window through string-in,
 * string-out JSON handlers. Show copies the ranked distributions and their context into the fields
 * and opens the page. Get then builds chart data, statistics and percentiles for every fit.
 * UseForInput, ShowOnOutput and Save turn the integer indices the page sends back into the stored
 * distributions and pass them to the consumer or the sheet, and Closed ends the session. Every
 * closing path goes through Release, which clears the open flag and closes the options dialog;
 * Finish also notifies the consumer. Problems come back as JSON with an "error" or "status" key,
 * never as exceptions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using RiskSolver.Fitting;
using RiskSolver.RSE;

namespace RiskSolver.InOutWeb
{
    internal static class FitResultsWeb
    {
        /// <summary>
        /// Caps the rows of chart data at 1,000; the same value is also passed to ShowWebPage when
        /// the window opens.
        /// </summary>
        private const int MaxSample = 1000;

        /// <summary>
        /// Kept in the order of the collection given to Show, so an index from the page is a
        /// position in this list. Release does not clear it, so the last fit stays here after the
        /// window closes.
        /// </summary>
        private static List<Distribution> _dists;
        /// <summary>
        /// The raw sample in its original order; ChartSample only ever sorts a copy, and Get
        /// reports this array's full length as the sample size.
        /// </summary>
        private static double[] _sample;
        /// <summary>
        /// The statistic the ranking used; it picks the code from SortCode and, for AIC, suppresses
        /// the fit limit in both Get and Row.
        /// </summary>
        private static DistFit_SortType _sort;
        /// <summary>
        /// Receives the chosen fit; its IsInput flag decides whether Get describes an input cell or
        /// an output cell.
        /// </summary>
        private static IFitConsumer _consumer;

        /// <summary>
        /// The options dialog the fitting came from, kept so it can be
        /// closed when the window is.
        /// </summary>
        private static frmFitOptions _fo;

        /// <summary>
        /// The bound flags and bounds are passed to the page unchanged, with null written as an
        /// empty string.
        /// </summary>
        private static string _strFlags;
        private static string _strLower;
        private static string _strUpper;

        /// <summary>True while the fit window is open.</summary>
        internal static bool Showing;

        /// <summary>
        /// Opens the fitted distributions in the web results window.
        /// </summary>
        /// <param name="fo">The options dialog the fit came from.</param>
        /// <param name="col">The fitted distributions, best first.</param>
        /// <param name="strFlags">The distribution type line of the sample.</param>
        /// <param name="strLower">The explicit lower bound, if the fit was bounded.</param>
        /// <param name="strUpper">The explicit upper bound, if the fit was bounded.</param>
        internal static bool Show(frmFitOptions fo, DistributionCollection col,
            double[] sample, DistFit_SortType sort, IFitConsumer consumer,
            string strFlags, string strLower, string strUpper)
        {
            // Closes any dialog left from an earlier session before the fields are overwritten.
            Release();
            _dists = new List<Distribution>();
            // Copied into a List so positions stay fixed for IndexOf in Get and for lookups in At.
            for (int l = 0; l < col.Count; l++)
            {
                _dists.Add(col[l]);
            }
            _sample = sample;
            _sort = sort;
            _consumer = consumer;
            _fo = fo;
            _strFlags = strFlags;
            _strLower = strLower;
            _strUpper = strUpper;

            Showing = Global.ResourceLocator.ShowWebPage("FitResults.html", MaxSample, 690);
            // If the page cannot be opened, the session is released at once and false tells the
            // caller.
            if (!Showing)
            {
                Release();
            }
            return Showing;
        }

        /// <summary>
        /// Lets go of the fit and takes the options dialog down with it.
        /// </summary>
        private static void Release()
        {
            Showing = false;
            // The dialog is closed only while it still exists, and any exception from ForceClose
            // is swallowed, so releasing never fails.
            if (_fo != null && !_fo.IsDisposed)
            {
                try
                {
                    _fo.ForceClose();
                }
                catch { }
            }
            // Cleared so a later Release does not try to close the same dialog again.
            _fo = null;
        }

        /// <summary>
        /// A compact object with a single "error" key; every handler except Save reports problems
        /// in this form.
        /// </summary>
        private static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(
                Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// NaN and Infinity are not representable in JSON, so they are written
        /// out as null.
        /// </summary>
        private static JToken Num(double d)
        {
            return (double.IsNaN(d) || double.IsInfinity(d)) ?
                (JToken)JValue.CreateNull() : new JValue(d);
        }

        /// <summary>
        /// The code the page ranks a fit by. AIC and any other statistic not
        /// named here are 1.
        /// </summary>
        private static int SortCode(DistFit_SortType t)
        {
            // For example, a ranking by KS gives 3 and a ranking by BIC gives 5.
            switch (t)
            {
                case DistFit_SortType.CS:
                    return 2;
                case DistFit_SortType.KS:
                    return 3;
                case DistFit_SortType.AD:
                    return 4;
                case DistFit_SortType.BIC:
                    return 5;
                case DistFit_SortType.AICc:
                    return 6;
                case DistFit_SortType.BICc:
                    return 7;
                case DistFit_SortType.ML:
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The prefix comes from which bounds are infinite. Both infinite gives "Metalog"; only the
        /// upper infinite gives "Log Metalog"; only the lower infinite gives "Neg. Log Metalog";
        /// both finite gives "Logit Metalog". The unbounded test must come first, because
        /// lowerBounded is also true when both bounds are infinite.
        /// </summary>
        private static string MetalogType(Distribution d)
        {
            if (d.Name == "Metalog2")
            {
                return "Metalog2";
            }
            bool unbounded = double.IsInfinity(d.UpperBound) && double.IsInfinity(d.LowerBound);
            bool lowerBounded = double.IsInfinity(d.UpperBound);
            bool upperBounded = double.IsInfinity(d.LowerBound);
            return unbounded ? "Metalog" :
                (lowerBounded ? "Log Metalog" :
                (upperBounded ? "Neg. Log Metalog" : "Logit Metalog"));
        }

        /// <summary>
        /// Zero marks a distribution that is not a metalog. For "Metalog" two parameters are not
        /// terms, so five parameters give three terms; "Metalog2" counts every parameter.
        /// </summary>
        private static int Terms(Distribution d)
        {
            if (d.Name == "Metalog")
            {
                return d.NumParams - 2;
            }
            if (d.Name == "Metalog2")
            {
                return d.NumParams;
            }
            return 0;
        }

        private static string Title(Distribution d)
        {
            // For example "Metalog (3 Terms)".
            int l = Terms(d);
            // Any distribution other than a metalog keeps its plain name.
            return l > 0 ? (MetalogType(d) + " (" + l + " Terms)") : d.Name;
        }

        /// <summary>
        /// The sample the chart needs, sorted and clamped: at most 1,000 rows,
        /// equally spaced through the sorted sample.
        /// </summary>
        private static double[] ChartSample()
        {
            // Cloned so sorting never reorders the stored sample.
            double[] d = (double[])_sample.Clone();
            Array.Sort(d);
            if (d.Length <= MaxSample)
            {
                return d;
            }
            double[] d2 = new double[MaxSample];
            for (int l = 0; l < MaxSample; l++)
            {
                // Picks evenly spaced positions and always keeps both ends. With 2,500 values, row
                // l takes index round(2499 * l / 999): row 0 takes 0, row 1 takes round(2.5015) =
                // 3, and row 999 takes 2499.
                d2[l] = d[(int)Math.Round((d.Length - 1) * (l / (double)(MaxSample - 1)))];
            }
            return d2;
        }

        /// <summary>
        /// Hands over everything the window needs: the chart data of every
        /// fitted distribution and the original sample.
        /// </summary>
        public static string Get(string strJson)
        {
            // Any exception below becomes an error reply instead of reaching the page.
            try
            {
                // Null only before the first Show, since Release leaves the list in place.
                if (_dists == null)
                {
                    return Error("There are no fit results.");
                }

                double[] d = ChartSample();
                // num is at most 1,000. At 1,000 rows the tolerance is 1.36 / 31.62 - 0.0005,
                // about 0.0425.
                int num = d.Length;
                // The 1.36/sqrt(n) - 1/(2n) tolerance of the Q-Q bounds.
                double d2 = (1.36 / Math.Sqrt(num)) - (1.0 / (2.0 * num));

                // The probabilities for each fit's percentile table.
                double[] arrayPercentiles = new double[]
                {
                    0.01, 0.05, 0.1, 0.25, 0.5, 0.75, 0.9, 0.95, 0.99
                };
                JObject jObject = new JObject();
                // Counts only the fits actually drawn, so the keys "distribution0",
                // "distribution1" and so on stay consecutive when one is skipped; "index" keeps
                // the position in _dists.
                int num2 = 0;
                foreach (Distribution d3 in _dists)
                {
                    JObject jObject2;
                    try
                    {
                        // The sorted chart sample's minimum and maximum are given as the range to
                        // draw over.
                        jObject2 = FitWeb.FitJson(d3, d[0], d[num - 1]);
                    }
                    catch
                    {
                        // A distribution that cannot be drawn is left out rather
                        // than failing the whole comparison.
                        continue;
                    }
                    // The P-P and Q-Q data below take the place of the CDF points.
                    jObject2.Remove("cdf");
                    // Every quantile below adds this shift, and every CDF call subtracts it first,
                    // so the distribution is evaluated unshifted and the results land on the
                    // sample's scale.
                    double num3 = (double)jObject2["shift"];

                    jObject2["title"] = Title(d3);
                    jObject2["terms"] = Terms(d3);
                    if (Terms(d3) > 0)
                    {
                        // Only metalogs carry a separate type name.
                        jObject2["metaType"] = MetalogType(d3);
                    }
                    jObject2["fitsort"] = SortCode(_sort);
                    jObject2["fitstatistic"] = Num(d3.FitStatistic);
                    // There is no critical value for AIC.
                    jObject2["fitlimit"] = (_sort == DistFit_SortType.AIC) ?
                        (JToken)JValue.CreateNull() : Num(d3.FitLimit);
                    jObject2["minimum"] = Num(d3.LowerBound);
                    jObject2["maximum"] = Num(d3.UpperBound);
                    jObject2["mean"] = Num(d3.Mean);
                    jObject2["mode"] = Num(d3.Mode);
                    jObject2["median"] = Num(d3.Median);
                    jObject2["variance"] = Num(d3.Variance);
                    jObject2["skewness"] = Num(d3.Skewness);
                    jObject2["kurtosis"] = Num(d3.Kurtosis);
                    jObject2["indeptest"] = Num(d3.IndepTest);

                    JObject jObject3 = new JObject();
                    foreach (double d4 in arrayPercentiles)
                    {
                        // Keyed 1, 5, 10, 25, 50, 75, 90, 95 and 99.
                        jObject3[((int)Math.Round(d4 * 100.0)).ToString()] = Num(num3 + d3.CDFInv(d4));
                    }
                    jObject2["percentiles"] = jObject3;

                    JArray jArray = new JArray();
                    JArray jArray2 = new JArray();
                    JArray jArray3 = new JArray();
                    JArray jArray4 = new JArray();
                    // For each sorted point: pp is the model CDF at that point, and qq is the
                    // model quantile at the plotting position (l + 0.5) / num, which is 0.0005 for
                    // row 0 of 1,000.
                    for (int l = 0; l < num; l++)
                    {
                        double d5 = d3.CDF(d[l] - num3);
                        jArray.Add(Num(d5));
                        jArray2.Add(Num(num3 + d3.CDFInv((l + 0.5) / num)));
                        // The lower and upper Q-Q bounds are the quantiles at the point's CDF
                        // minus or plus the tolerance, and null where that probability falls
                        // outside the open interval (0, 1).
                        jArray3.Add((d5 - d2 > 0.0 && d5 - d2 < 1.0) ?
                            Num(num3 + d3.CDFInv(d5 - d2)) : (JToken)JValue.CreateNull());
                        jArray4.Add((d5 + d2 > 0.0 && d5 + d2 < 1.0) ?
                            Num(num3 + d3.CDFInv(d5 + d2)) : (JToken)JValue.CreateNull());
                    }
                    jObject2["pp"] = jArray;
                    jObject2["qq"] = jArray2;
                    jObject2["qqlb"] = jArray3;
                    jObject2["qqub"] = jArray4;
                    // "Use For Input" hands the distribution back as an index,
                    // so the round trip never has to rebuild one from its JSON.
                    jObject2["index"] = _dists.IndexOf(d3);
                    jObject["distribution" + num2++] = jObject2;
                }

                // Every fit was skipped, so there is nothing to chart.
                if (num2 == 0)
                {
                    return Error("None of the fitted distributions could be drawn.");
                }

                JObject jObject4 = new JObject();
                jObject4["data"] = jObject;
                // A one-row array of arrays holding the thinned, sorted chart sample, not the raw
                // sample.
                jObject4["sampleData"] = new JArray((object)new JArray((Array)d));
                jObject4["sampleSize"] = _sample.Length;
                jObject4["boundsFlags"] = _strFlags ?? "";
                jObject4["lowerBound"] = _strLower ?? "";
                jObject4["upperBound"] = _strUpper ?? "";
                // Only an input that takes a single distribution has a cell to
                // attach the fit to.
                if (_consumer.IsInput && !_consumer.SupportsMultipleDistributions)
                {
                    jObject4["targetCell"] = new JObject(new JProperty("cell", _consumer.CellAddress));
                }
                // Exactly one of targetCell or outputCell appears, apart from an input that takes
                // several distributions, which gets neither.
                jObject4["isOutput"] = !_consumer.IsInput;
                if (!_consumer.IsInput)
                {
                    jObject4["outputCell"] = _consumer.CellAddress;
                }
                // True only when the consumer is a FitWeb.WebFitConsumer.
                jObject4["fromDialog"] = _consumer is FitWeb.WebFitConsumer;
                return jObject4.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        /// <summary>
        /// The distribution a row refers to, however it is written.
        /// </summary>
        private static Distribution At(JToken t)
        {
            // A missing or null token gives -1, which fails the range check. A token that cannot
            // convert to an int throws, and each caller's catch turns that into an error reply.
            int l = (t == null || t.Type == JTokenType.Null) ? -1 : (int)t;
            return (_dists != null && l >= 0 && l < _dists.Count) ? _dists[l] : null;
        }

        /// <summary>
        /// The fitted distribution as the row the fit and copy actions are
        /// built from: its Excel formula and the formatted names and values.
        /// </summary>
        private static FitResultRow Row(Distribution d)
        {
            // FitLimit is an object so that an AIC ranking can show the text "N/A" in place of a
            // number.
            return new FitResultRow()
            {
                Formula = Global.GetFormula(d),
                DistributionType = Title(d),
                FitLimit = (_sort == DistFit_SortType.AIC) ? (object)"N/A" : d.FitLimit,
                FitStatistic = d.FitStatistic,
                Distribution = d
            };
        }

        private static List<FitResultRow> Rows(JToken indices)
        {
            List<FitResultRow> list = new List<FitResultRow>();
            // A missing list is read as empty, indices that resolve to nothing are dropped, and a
            // repeated index gives a repeated row.
            foreach (JToken t in (JArray)indices ?? new JArray())
            {
                Distribution d = At(t);
                if (d != null)
                {
                    list.Add(Row(d));
                }
            }
            return list;
        }

        /// <summary>
        /// The reply that tells the window to close itself.
        /// </summary>
        private static string Closing()
        {
            return new JObject(new JProperty("close", true)).ToString(
                Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Lets go of the fit and tells the consumer the window is gone.
        /// </summary>
        private static void Finish()
        {
            IFitConsumer c = _consumer;
            // Releases first, so the dialog is down and Showing is false by the time the consumer
            // hears of it.
            Release();
            if (c != null)
            {
                c.OnFitClosed();
            }
        }

        public static string UseForInput(string strJson)
        {
            try
            {
                // The page sends the position from the "index" field that Get wrote.
                Distribution d = At(JObject.Parse(strJson)["index"]);
                if (d == null || _consumer == null)
                {
                    return Error("The fit is no longer available.");
                }
                // The distribution is handed over before the session ends, and only then does the
                // page get the close reply.
                _consumer.OnFitSetDist(d);
                Finish();
                return Closing();
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        public static string ShowOnOutput(string strJson)
        {
            try
            {
                // An empty list or one with no valid indices gives the message instead of an empty
                // table.
                List<FitResultRow> list = Rows(JObject.Parse(strJson)["indices"]);
                if (list.Count == 0 || _consumer == null)
                {
                    return Error("Tick the fits to show.");
                }
                _consumer.OnFitSetDistTable(list);
                Finish();
                return Closing();
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        /// <summary>
        /// Writes the ticked fits to a worksheet range, asking before data
        /// there is overwritten.
        /// </summary>
        public static string Save(string strJson)
        {
            try
            {
                JObject jObject = JObject.Parse(strJson);
                List<FitResultRow> list = Rows(jObject["indices"]);
                if (list.Count == 0)
                {
                    // Save replies with "status" objects, not Error, because each reply carries a
                    // state the page acts on.
                    return Status("error", "Tick at least one distribution.", null);
                }
                Range range;
                try
                {
                    // Only the top-left cell of the given text is used, so "B2:D9" anchors at B2.
                    // Text Excel cannot resolve, including an empty string, throws and becomes the
                    // "That is not a cell" reply.
                    range = Global.Application.Range[((string)jObject["range"] ?? "").Trim(), Type.Missing].Cells[1, 1];
                }
                catch
                {
                    return Status("error", "That is not a cell.", null);
                }
                // The area is sized from the number of ticked rows.
                Range targetRng = FitTable.Area(range, list.Count);
                // Stops with a "confirm" status unless the request already has overwrite set to
                // true, so a second request with that flag writes over the data.
                if ((bool?)jObject["overwrite"] != true && !FitTable.IsEmpty(targetRng))
                {
                    return Status("confirm", "The area already contains data. Overwrite it?", null);
                }
                // strBest is used below only when it is not null; null means no input dialog
                // follows.
                string strBest = FitTable.Write(targetRng, list);
                // The absolute A1 address with its external reference, which is reported back to
                // the page.
                string s = targetRng.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing);
                bool flag = (bool?)jObject["keepOpen"] == true;
                if (!flag)
                {
                    // Read before the session is released; the ticked rows, not the stored state,
                    // supply the formula for the input dialog.
                    string strFormula = list[0].Formula;
                    IFitConsumer consumer = _consumer;
                    Release();
                    if (consumer != null)
                    {
                        consumer.OnFitClosed();
                    }
                    // Show the input dialog once the window has gone.
                    if (!Global.ResourceLocator.IsInSolverDialog && strBest != null)
                    {
                        // A one-shot timer on the UI thread waits 50 ms, then stops and disposes
                        // itself on its first tick and opens the input dialog, swallowing any
                        // error.
                        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                        timer.Interval = 50;
                        timer.Tick += delegate(object o, EventArgs a)
                        {
                            timer.Stop();
                            timer.Dispose();
                            try
                            {
                                Global.ShowRVFormRng(strBest, strFormula, false, strFormula);
                            }
                            catch { }
                        };
                        timer.Start();
                    }
                }
                // "close" tells the page to shut itself unless it asked to stay open.
                return new JObject
                {
                    ["status"] = "done",
                    ["range"] = s,
                    ["close"] = !flag
                }.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Status("error", Global.ErrorMessage(ex), null);
            }
        }

        /// <summary>
        /// The range is added only when one is given; every call here passes null.
        /// </summary>
        private static string Status(string strStatus, string strMessage, string strRange)
        {
            JObject jObject = new JObject();
            jObject["status"] = strStatus;
            jObject["message"] = strMessage;
            if (strRange != null)
            {
                jObject["range"] = strRange;
            }
            return jObject.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Always answers with the close reply, even if ending the session throws.
        /// </summary>
        public static string Closed(string strJson)
        {
            try
            {
                Finish();
            }
            catch { }
            return Closing();
        }
    }
}
