/*
 * Builds the dataset section of one workflow step's JSON node from the step's parameter object,
 * and returns that same node. When inputs has an entry for the step, it names one transformation
 * output of the earlier step for each partition that has rows: training, validation, test and new
 * data. When the worksheet is not partitioned, it names a single scoring output instead, and
 * stores the result under inputParameters. With no entry, it either rewrites datasets already on
 * the node or, when none exist, adds an Excel datasource bound to a worksheet range plus a myData
 * dataset. Every dataset follows the same column rules: input and categorical columns minus
 * "Record ID" and the target, adjusted for time-series functions and function 90.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        /// <summary>
        /// node is changed in place and also returned. input carries funcId, flowid and params.
        /// connection is only used when a new Excel datasource is built. inputs maps flow ids to
        /// objects keyed by con, and con prefixes every dataset path. conparts, when not null, is
        /// iterated as an object whose property names choose the partition outputs. params must
        /// exist, and input_cols must be present in every branch that builds columns.
        /// </summary>
        public static JObject createDS(JObject node, JToken input, string connection, Dictionary<string, JObject> inputs, string con, JToken conparts)
        {
            // Function id of this step; it is compared below against 30, 90 and the 41 to 59
            // range, and passed to isTimeSeries.
            int fid = input["funcId"].ToObject<int>();
            // Key used to look this step up in inputs.
            string id = input["flowid"].ToString();
            bool partitionVarExists = false;
            // The step counts as partitioned when isPartitionSheet or partitionData is true, and a
            // missing flag counts as false. A params value that prints as an empty string leaves
            // the flag false without reading either flag.
            if (input["params"].ToString() != "") { partitionVarExists = (input["params"]["isPartitionSheet"] != null && input["params"]["isPartitionSheet"].ToObject<bool>()) || (input["params"]["partitionData"] != null && input["params"]["partitionData"].ToObject<bool>()); }

            // Stays 0 unless inputs holds a non-null entry for this step that has a con property,
            // so only a real upstream function id can equal 90.
            int upfid = 0;
            if (inputs.ContainsKey(id) && inputs[id] != null && inputs[id][con] != null)
            {
                upfid = inputs[id][con]["funcId"].ToObject<int>();
            }

            // An entry in inputs means an earlier step feeds this one, so the datasets refer to
            // that step's transformation outputs rather than to worksheet ranges.
            if (inputs.ContainsKey(id))
            {
                JObject dataset = new JObject();
                // An upstream function 90 takes the partitioned path even when this step's own
                // partition flags are off.
                if (partitionVarExists || upfid == 90)
                {
                    // With an upstream 90 the training dataset is built even if train_rows is
                    // missing or zero; otherwise train_rows must be above 0.
                    if((input["params"]["train_rows"] != null && input["params"]["train_rows"].ToObject<int>() > 0) || upfid == 90)
                    {
                        String dsname = con + ".trainingPartition.transformation";
                        // Every conparts property whose name contains "training" replaces the
                        // default, so the last match in property order wins. For con "P" and a
                        // property "trainingPartition2", the value becomes
                        // "P.trainingPartition2.transformation".
                        if (conparts != null) { foreach (JProperty ds in conparts) { if (ds.Name.Contains("training")) { dsname = con + "." + ds.Name + ".transformation"; } } }

                        JObject myTrainData = new JObject();
                        myTrainData.Add("value", dsname);
                        myTrainData.Add("type", "dataset");

                        // Name left out of the column list: the output variable if one is set,
                        // otherwise the oversampling partition variable, otherwise nothing is
                        // excluded beyond "Record ID".
                        string jarr = "";
                        if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jarr = input["params"]["output_var"]["varName"].ToString(); }
                        else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }

                        // Example: input_cols Record ID, Age, Income with cat_cols Region and
                        // output_var Income gives Age, Region here. A name listed in both
                        // input_cols and cat_cols is added twice.
                        JArray trcols = new JArray();
                        foreach (JToken tcol in input["params"]["input_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { trcols.Add(tcol["varName"]); }
                        }
                        if (input["params"]["cat_cols"] != null)
                        {
                            foreach (JToken tcol in input["params"]["cat_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { trcols.Add(tcol["varName"]); }
                            }
                        }
                        // For time-series functions other than 30, the column list is replaced by
                        // just the selected series variable; function 30 keeps its columns and
                        // appends that variable. AddTimeVar then adds time settings taken from
                        // params, and its returned object replaces myTrainData.
                        if (isTimeSeries(fid))
                        {
                            if (fid != 30) { trcols.Clear(); }
                            if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { trcols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                            myTrainData = AddTimeVar(myTrainData, input["params"]);
                        }

                        // Function 90 puts the output variable back as an ordinary column, so the
                        // example above becomes Age, Region, Income, and no targetCol is written
                        // for it below.
                        if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            trcols.Add(input["params"]["output_var"]["varName"]);
                        }

                        // Column names are supplied only when has_header is present and false,
                        // using the same list as selectedCols; a missing has_header is treated as
                        // having a header.
                        if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                        {
                            //file format...
                            myTrainData.Add("colNames", trcols);
                        }

                        // For every function except 90, the output variable becomes targetCol. The
                        // Remove call is wrapped so that a failure there cannot stop the dataset
                        // from being built.
                        if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            string tempvar = input["params"]["output_var"]["varName"].ToString();
                            myTrainData.Add("targetCol", tempvar);
                            try { trcols.Remove(tempvar); } catch (Exception) { }
                        }

                        // Training writes targetCol before selectedCols; the validation and test
                        // blocks write them in the opposite order.
                        myTrainData.Add("selectedCols", trcols);
                        dataset.Add("myTrainData", myTrainData);
                    }
                    // Validation repeats the training steps with its own row count and name
                    // fragment, but has no upstream-90 exception, so validation_rows must be above
                    // 0.
                    if (input["params"]["validation_rows"] != null && input["params"]["validation_rows"].ToObject<int>() > 0)
                    {
                        String dsname = con + ".validationPartition.transformation";
                        // Same last-match rule as for training, matching on "validation".
                        if (conparts != null) { foreach (JProperty ds in conparts) { if (ds.Name.Contains("validation")) { dsname = con + "." + ds.Name + ".transformation"; } } }

                        JObject myValidData = new JObject();
                        myValidData.Add("value", dsname);
                        myValidData.Add("type", "dataset");

                        JArray valcols = new JArray();
                        string jarr = "";
                        if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jarr = input["params"]["output_var"]["varName"].ToString(); }
                        else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                        foreach (JToken tcol in input["params"]["input_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { valcols.Add(tcol["varName"]); }
                        }
                        if (input["params"]["cat_cols"] != null)
                        {
                            foreach (JToken tcol in input["params"]["cat_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { valcols.Add(tcol["varName"]); }
                            }
                        }
                        if (isTimeSeries(fid))
                        {
                            if (fid != 30) { valcols.Clear(); }
                            if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { valcols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                            myValidData = AddTimeVar(myValidData, input["params"]);
                        }

                        if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            valcols.Add(input["params"]["output_var"]["varName"]);
                        }

                        if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                        {
                            //file format...
                            myValidData.Add("colNames", valcols);
                        }

                        myValidData.Add("selectedCols", valcols);

                        if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            myValidData.Add("targetCol", input["params"]["output_var"]["varName"]);
                        }

                        dataset.Add("myValidData", myValidData);
                    }
                    // Test data is built only when test_rows is above 0; there is no upstream-90
                    // exception here either.
                    if (input["params"]["test_rows"] != null && input["params"]["test_rows"].ToObject<int>() > 0)
                    {
                        String dsname = con + ".testingPartition.transformation";
                        // Matches on "test"; with no such property in conparts, the default
                        // testingPartition name is kept.
                        if (conparts != null) { foreach (JProperty ds in conparts) { if (ds.Name.Contains("test")) { dsname = con + "." + ds.Name + ".transformation"; } } }

                        JObject myTestData = new JObject();
                        myTestData.Add("value", dsname);
                        myTestData.Add("type", "dataset");

                        JArray testcols = new JArray();
                        string jarr = "";
                        if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jarr = input["params"]["output_var"]["varName"].ToString(); }
                        else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                        foreach (JToken tcol in input["params"]["input_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { testcols.Add(tcol["varName"]); }
                        }
                        if (input["params"]["cat_cols"] != null)
                        {
                            foreach (JToken tcol in input["params"]["cat_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { testcols.Add(tcol["varName"]); }
                            }
                        }
                        if (isTimeSeries(fid))
                        {
                            if (fid != 30) { testcols.Clear(); }
                            if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { testcols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                            myTestData = AddTimeVar(myTestData, input["params"]);
                        }
                        
                        if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            testcols.Add(input["params"]["output_var"]["varName"]);
                        }

                        if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                        {
                            //file format...
                            myTestData.Add("colNames", testcols);
                        }

                        myTestData.Add("selectedCols", testcols);

                        if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            myTestData.Add("targetCol", input["params"]["output_var"]["varName"]);
                        }

                        dataset.Add("myTestData", myTestData);
                    }
                    // New data is considered only when a new-data range was given. newDataRange
                    // must exist whenever newDataWorksheetParams does, because it is read without
                    // a null check.
                    if(input["params"]["newDataWorksheetParams"] != null && input["params"]["newDataWorksheetParams"]["newDataRange"].ToString() != "")
                    {
                        String dsname = con + ".newData.transformation";
                        if (conparts != null) { foreach (JProperty ds in conparts) { if (ds.Name.Contains("new")) { dsname = con + "." + ds.Name + ".transformation"; } } }
                        // myNewData is written only when conparts supplied a property containing
                        // "new"; if the default name is still in place, nothing is added.
                        if (dsname != con + ".newData.transformation")
                        {
                            JObject myNewData = new JObject();
                            myNewData.Add("value", dsname);
                            myNewData.Add("type", "dataset");

                            JArray newcols = new JArray();
                            string jarr = "";
                            if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jarr = input["params"]["output_var"]["varName"].ToString(); }
                            else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                            foreach (JToken tcol in input["params"]["input_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { newcols.Add(tcol["varName"]); }
                            }
                            if (input["params"]["cat_cols"] != null)
                            {
                                foreach (JToken tcol in input["params"]["cat_cols"])
                                {
                                    if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { newcols.Add(tcol["varName"]); }
                                }
                            }
                            // Unlike the partition datasets, the new-data columns are not cleared
                            // for time-series functions, so the series variable is appended to the
                            // full list. No targetCol is ever written for new data.
                            if (isTimeSeries(fid))
                            {
                                if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { newcols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                                myNewData = AddTimeVar(myNewData, input["params"]);
                            }
                            if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                            {
                                newcols.Add(input["params"]["output_var"]["varName"]);
                            }
                            if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                            {
                                //file format...
                                myNewData.Add("colNames", newcols);
                            }

                            myNewData.Add("selectedCols", newcols);

                            dataset.Add("myNewData", myNewData);
                        }
                    }
                }
                else
                {
                    //it's not a partitioned worksheet, so this will just be a subset of the main worksheet
                    JObject myData = new JObject();
                    // Non-partitioned case: the single dataset names con's Score output, so con
                    // "P" gives "P.PScore.transformation". It uses the same column rules as
                    // training.
                    myData.Add("value", con + "." + con + "Score.transformation");
                    myData.Add("type", "dataset");

                    JArray colsarr = new JArray();
                    string jarr = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jarr = input["params"]["output_var"]["varName"].ToString(); }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                    foreach (JToken tcol in input["params"]["input_cols"])
                    {
                        if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { colsarr.Add(tcol["varName"]); }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken tcol in input["params"]["cat_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jarr) { colsarr.Add(tcol["varName"]); }
                        }
                    }
                    if (isTimeSeries(fid))
                    {
                        // As in the partitions, function 30 is the only time-series function that
                        // keeps the input and categorical columns.
                        if (fid != 30) { colsarr.Clear(); }
                        if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { colsarr.Add(input["params"]["tsSelectedVar"]["varName"]); }
                        myData = AddTimeVar(myData, input["params"]);
                    }
                    if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        colsarr.Add(input["params"]["output_var"]["varName"]);
                    }
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        //file format...
                        myData.Add("colNames", colsarr);
                    }

                    myData.Add("selectedCols", colsarr);
                    if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        myData.Add("targetCol", input["params"]["output_var"]["varName"]);
                    }

                    dataset.Add("myData", myData);

                    // Same new-data handling as in the partitioned branch, built with its own
                    // column list.
                    if (input["params"]["newDataWorksheetParams"] != null && input["params"]["newDataWorksheetParams"]["newDataRange"].ToString() != "")
                    {
                        String dsname = con + ".newData.transformation";
                        if (conparts != null) { foreach (JProperty ds in conparts) { if (ds.Name.Contains("new")) { dsname = con + "." + ds.Name + ".transformation"; } } }
                        // If conparts has no property containing "new", the scoring dataset is the
                        // only entry.
                        if (dsname != con + ".newData.transformation")
                        {
                            JObject newData = new JObject();
                            newData.Add("value", dsname);
                            newData.Add("type", "dataset");

                            JArray newcols = new JArray();
                            string newjarr = "";
                            if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { newjarr = input["params"]["output_var"]["varName"].ToString(); }
                            else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { newjarr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                            foreach (JToken tcol in input["params"]["input_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != newjarr) { newcols.Add(tcol["varName"]); }
                            }
                            if (input["params"]["cat_cols"] != null)
                            {
                                foreach (JToken tcol in input["params"]["cat_cols"])
                                {
                                    if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != newjarr) { newcols.Add(tcol["varName"]); }
                                }
                            }
                            if (isTimeSeries(fid))
                            {
                                if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { newcols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                                newData = AddTimeVar(newData, input["params"]);
                            }
                            if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                            {
                                newcols.Add(input["params"]["output_var"]["varName"]);
                            }
                            if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                            {
                                //file format...
                                newData.Add("colNames", newcols);
                            }

                            newData.Add("selectedCols", newcols);

                            dataset.Add("myNewData", newData);
                        }
                    }
                }
                // An inputParameters object already on the node is left untouched, and the dataset
                // built above is then discarded.
                if (node["inputParameters"] == null)
                {
                    node.Add("inputParameters", dataset);
                }
            }
            else
            {
                // No earlier step. When node has no datasets, node["datasets"] is null and
                // indexing it throws, which sends control to the catch that builds a fresh
                // datasource. Any other exception raised inside this block also ends up there.
                try
                {
                    JToken ttrain = node["datasets"]["myData"];
                    JToken trainp = node["datasets"]["myTrainData"];
                    JToken validp = node["datasets"]["myValidData"];
                    // Existing datasets are rewritten in place. If none of myData, myTrainData or
                    // myValidData exists, the node is returned unchanged, and other dataset
                    // entries are never updated.
                    if (ttrain != null || trainp != null || validp != null)
                    {
                        // One column list, built with the same exclusions as above, is shared by
                        // every existing dataset.
                        JArray jarr = new JArray();
                        string jstr = "";
                        if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { jstr = input["params"]["output_var"]["varName"].ToString(); }
                        else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { jstr = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }
                        foreach (JToken tcol in input["params"]["input_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jstr) { jarr.Add(tcol["varName"]); }
                        }
                        if (input["params"]["cat_cols"] != null)
                        {
                            foreach (JToken tcol in input["params"]["cat_cols"])
                            {
                                if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != jstr) { jarr.Add(tcol["varName"]); }
                            }
                        }

                        if (isTimeSeries(fid))
                        {
                            if (fid != 30) { jarr.Clear(); }
                            if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { jarr.Add(input["params"]["tsSelectedVar"]["varName"]); }
                            // Each existing dataset gets time settings, and the assignments below
                            // go to the object AddTimeVar returns.
                            if (ttrain != null) { ttrain = AddTimeVar((JObject)ttrain, input["params"]); }
                            if (trainp != null) { trainp = AddTimeVar((JObject)trainp, input["params"]); }
                            if (validp != null) { validp = AddTimeVar((JObject)validp, input["params"]); }
                        }

                        if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            jarr.Add(input["params"]["output_var"]["varName"]);
                        }

                        // colNames is set only for a header-less sheet; values from earlier calls
                        // stay otherwise.
                        if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                        {
                            //file format...
                            if (ttrain != null) { ttrain["colNames"] = jarr; }
                            if (trainp != null) { trainp["colNames"] = jarr; }
                            if (validp != null) { validp["colNames"] = jarr; }
                        }

                        // These assignments overwrite any selectedCols and targetCol values the
                        // datasets already held.
                        if (ttrain != null) { ttrain["selectedCols"] = jarr; }
                        if (trainp != null) { trainp["selectedCols"] = jarr; }
                        if (validp != null) { validp["selectedCols"] = jarr; }

                        if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            if (ttrain != null) { ttrain["targetCol"] = input["params"]["output_var"]["varName"]; }
                            if (trainp != null) { trainp["targetCol"] = input["params"]["output_var"]["varName"]; }
                            if (validp != null) { validp["targetCol"] = input["params"]["output_var"]["varName"]; }
                        }
                    }
                }
                catch (Exception) //none previously so need to create the datasource
                {
                    // The fresh Excel source is built only here, when no datasets exist yet or an
                    // exception arose above.
                    JObject datasource = new JObject();
                    datasource.Add("type", "excel");
                    // Without a connection name, the workbook name from params goes through
                    // cleanWorkbookName; otherwise the name is written as "name=" followed by the
                    // connection.
                    if (String.IsNullOrEmpty(connection))
                    {
                        datasource.Add("connection", cleanWorkbookName(input["params"]["wkbk"].ToString()));
                    }
                    else
                    {
                        datasource.Add("connection", "name=" + connection);
                    }

                    // Functions 41 to 59 inclusive mark the source content as time-series; this
                    // range check is separate from isTimeSeries.
                    if (fid > 40 && fid < 60)
                    {
                        datasource.Add("content", "time-series");
                    }

                    string range = "";
                    // data_range is preferred, and allDataRange is used when it is empty. With a
                    // header row, the chosen range goes through StripHeaderRow first. has_header
                    // must be present here, because it is read without a null check.
                    if (input["params"]["data_range"].ToString() == "")
                    {
                        if (input["params"]["has_header"].ToObject<bool>()) range = StripHeaderRow(input["params"]["allDataRange"].ToString());
                        else range = input["params"]["allDataRange"].ToString();
                    }
                    else
                    {
                        if (input["params"]["has_header"].ToObject<bool>()) range = StripHeaderRow(input["params"]["data_range"].ToString());
                        else range = input["params"]["data_range"].ToString();
                    }
                    // The worksheet name and range are joined with "!", so sheet "Data" and range
                    // "A2:D100" give "Data!A2:D100".
                    datasource.Add("selection", input["params"]["wksheet"].ToString() + "!" + range);
                    // headerExists records the same has_header flag that decided whether
                    // StripHeaderRow was applied to the range.
                    datasource.Add("headerExists", input["params"]["has_header"].ToObject<bool>());

                    JObject datasources = new JObject();
                    datasources.Add("msExcelSrc", datasource);

                    // The node must not already hold datasources or datasets at this point,
                    // because JObject.Add throws on a duplicate property name.
                    node.Add("datasources", datasources);

                    JObject myData = new JObject();
                    // Binds myData to the msExcelSrc entry added just above, so the two names must
                    // stay in step.
                    myData.Add("binding", "msExcelSrc");

                    JArray datacols = new JArray();
                    String temp = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null) { temp = input["params"]["output_var"]["varName"].ToString(); }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null) { temp = input["params"]["oversamplePartitionVar"]["varName"].ToString(); }

                    foreach (JToken tcol in input["params"]["input_cols"])
                    {
                        if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != temp) { datacols.Add(tcol["varName"]); }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken tcol in input["params"]["cat_cols"])
                        {
                            if (tcol["varName"].ToString() != "Record ID" && tcol["varName"].ToString() != temp) { datacols.Add(tcol["varName"]); }
                        }
                    }
                    // Same time-series column rule as above, but AddTimeVar is applied only at the
                    // end of this path.
                    if (isTimeSeries(fid))
                    {
                        if (fid != 30) { datacols.Clear(); }
                        if (input["params"]["tsSelectedVar"] != null && input["params"]["tsSelectedVar"]["varName"] != null) { datacols.Add(input["params"]["tsSelectedVar"]["varName"]); }
                    }
                    if (fid == 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        datacols.Add(input["params"]["output_var"]["varName"]);
                    }
                    // Here a false has_header always produces colNames, and has_header is
                    // required, as in the range step.
                    if (!input["params"]["has_header"].ToObject<bool>())
                    {
                        //file format...
                        myData.Add("colNames", datacols);
                    }

                    myData.Add("selectedCols", datacols);
                    // Same target rule as elsewhere: function 90 has its output variable among the
                    // columns rather than as targetCol.
                    if (fid != 90 && input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        myData.Add("targetCol", input["params"]["output_var"]["varName"]);
                    }

                    JObject datasets = new JObject();
                    datasets.Add("myData", myData);

                    node.Add("datasets", datasets);

                    // AddTimeVar runs on myData for every function id in this path, not only
                    // time-series ones, and its result replaces the stored dataset.
                    node["datasets"]["myData"] = AddTimeVar((JObject)node["datasets"]["myData"], input["params"]);
                }
            }
            // Returns the node that was passed in, changed in place on every path.
            return node;
        }
    }
}
