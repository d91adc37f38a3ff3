/*
 * Builds the JSON job description for a latent semantic analysis text-mining run from a workflow
 * step's settings, and adds helpers for spreadsheet column letters and range addresses. CreateLSI
 * reads "flowid" and a "params" object from its input, then links one dataset, one estimator, a
 * fit action and a transform action by names made from flowid. The column helpers convert between
 * letters and 1-based numbers. StripFirstCol and StripHeaderRow use these to move an address one
 * column right or one row down.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {


        /// <summary>
        /// Every option lookup indexes into input["params"], so the input must carry a "params"
        /// object as well as "flowid".
        /// </summary>
        public static JObject CreateLSI(JToken input)
        {
            JObject retval = new JObject();

            JObject inputParam = new JObject();
            JObject myDataParam = new JObject();
            // The dataset name is built from flowid, so flowid "f2" gives
            // "f2.termDocMatrix.transformation".
            myDataParam.Add("value", input["flowid"].ToString() + ".termDocMatrix.transformation");
            myDataParam.Add("type", "dataset");
            inputParam.Add("myData", myDataParam);

            retval.Add("inputParameters", inputParam);

            JObject estimatorParams = new JObject();
            JObject estimator = new JObject();
            JObject estimator1 = new JObject();

            if (input["params"]["screePlotMaxConcepts"] != null)
            {
                estimatorParams.Add("maxNumConcepts", input["params"]["screePlotMaxConcepts"]);
            }

            // A present but empty value is left out rather than sent as an empty parameter.
            if (input["params"]["minPctExplained"] != null
                && !String.IsNullOrEmpty(input["params"]["minPctExplained"].ToString()))
            {
                estimatorParams.Add("minPercentExplained", input["params"]["minPctExplained"]);
            }

            estimator1.Add("type", "textMining");
            estimator1.Add("algorithm", "latentSemanticAnalysis");
            estimator1.Add("parameters", estimatorParams);

            // The estimator key is flowid plus "1" ("f21" for "f2"), and the fit action must refer
            // to exactly this key.
            estimator.Add(input["flowid"].ToString() + "1", estimator1);

            retval.Add("estimator", estimator);

            JObject evaluations1 = new JObject();
            JArray evaluations = new JArray();
            // Vocabulary is always requested, and each other evaluation is added only when its
            // flag is present and true.
            evaluations.Add("vocabulary");
            if (input["params"]["outputConceptImportanceMatrix"] != null
                && input["params"]["outputConceptImportanceMatrix"].ToObject<bool>())
            {
                evaluations.Add("conceptImportance");
            }
            if (input["params"]["outputScreePlot"] != null
                && input["params"]["outputScreePlot"].ToObject<bool>())
            {
                evaluations.Add("screePlot");
            }


            JObject model = new JObject();
            model.Add("trainData", "myData");
            model.Add("estimator", input["flowid"].ToString() + "1");
            model.Add("action", "fit");
            model.Add("evaluations", evaluations);

            // The fit action is keyed flowid plus "1Model", which the transform action below names
            // as its fittedModel.
            evaluations1.Add(input["flowid"].ToString() + "1Model", model);

            JArray evaluations2 = new JArray();
            if (input["params"]["outputCDM"] != null
                && input["params"]["outputCDM"].ToObject<bool>())
            {
                evaluations2.Add("transformation");
            }
            if (input["params"]["outputTCM"] != null
                && input["params"]["outputTCM"].ToObject<bool>())
            {
                evaluations2.Add("termConceptMatrix");
            }
            if (input["params"]["outputTermsScatterPlot"] != null
                && input["params"]["outputTermsScatterPlot"].ToObject<bool>())
            {
                evaluations2.Add("termConceptPlot");
            }
            if (input["params"]["outputDocsScatterPlot"] != null
                && input["params"]["outputDocsScatterPlot"].ToObject<bool>())
            {
                evaluations2.Add("documentConceptPlot");
            }
            if (input["params"]["outputTermsImportanceMatrix"] != null
                && input["params"]["outputTermsImportanceMatrix"].ToObject<bool>())
            {
                evaluations2.Add("termImportance");
            }

            JObject model2 = new JObject();
            model2.Add("data", "myData");
            model2.Add("fittedModel", input["flowid"].ToString() + "1Model");
            model2.Add("action", "transform");
            // When no transform outputs are chosen, the evaluations key is left out entirely
            // rather than sent as an empty array.
            if (evaluations2.Count > 0)
            {
                model2.Add("evaluations", evaluations2);
            }

            evaluations1.Add("tf" + input["flowid"].ToString() + "1", model2);

            retval.Add("actions", evaluations1);

            return retval;
        }


        /// <summary>
        /// Reads the letters as a base-26 number with no zero digit: "AB" gives 0*26+1 = 1, then
        /// 1*26+2 = 28. Characters outside A to Z are clamped, and an empty string gives 0.
        /// </summary>
        public static int ColumnNameToNumber(string col_name)
        {
            int sum = 0;
            for (int i = 0; i < col_name.Length; i++)
            {
                sum *= 26;
                char c = col_name[i];
                if (c < 'A') c = 'A';
                if (c > 'Z') c = 'Z';
                sum += (int)(c - 'A' + 1);
            }
            return sum;
        }

        // Convert the column number into its name.
        public static string ColumnNumberToName(int col_num)
        {
            // Check for out of bounds.
            if (col_num < 1) return "A";

            string result = "";
            for (; col_num > 0; col_num /= 26)
            {
                // Subtracting 1 before taking the remainder makes up for the missing zero digit:
                // 28 becomes 27, 27 % 26 = 1 gives 'B', then 27 / 26 = 1 becomes 0, which gives
                // 'A', so the result is "AB".
                col_num -= 1;
                int this_digit = col_num % 26;
                result = ((char)(65 + this_digit)) + result;
            }

            return result;
        }

        /// <summary>
        /// Expects an absolute address such as "$A$1:$C$10" and moves its start one column right.
        /// The letters between the first two '$' signs become "B", giving "$B$1:$C$10".
        /// </summary>
        public static string StripFirstCol(string address)
        {
            int fi = address.IndexOf('$');
            int si = address.IndexOf('$', address.IndexOf('$') + 1);

            string col = ColumnNumberToName((ColumnNameToNumber(address.Substring(fi + 1, si - fi - 1)) + 1));

            return "$" + col + address.Substring(si);
        }

        /// <summary>
        /// Expects a range containing ':'. The '$' signs are removed and the first row number is
        /// raised by one, so "$A$1:$C$10" becomes "A2:C10".
        /// </summary>
        public static string StripHeaderRow(string address)
        {

            if (address.Contains('$'))
            {
                address = address.Replace("$", "");
            }

            int rangeSeperatorIdx = address.IndexOf(':');

            int startRow = 0;

            // Only the text before ':' is searched, so the first digit found there marks the start
            // of the starting row number.
            for (int i = 0; i < rangeSeperatorIdx; i++)
            {
                if (char.IsDigit(address, i))
                {
                    startRow = i;
                    break;
                }
            }

            return address.Substring(0, startRow)
                + (int.Parse(address.Substring(startRow, rangeSeperatorIdx - startRow)) + 1).ToString()
                + address.Substring(rangeSeperatorIdx);
        }
    }
}
