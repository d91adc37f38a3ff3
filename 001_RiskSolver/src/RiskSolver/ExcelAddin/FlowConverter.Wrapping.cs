/*
 * Builds the JSON model specification for a feature-selection (wrapping) step by adding keys to
 * the caller's node and returning it. funcId picks logistic or linear wrapping. params decides
 * between three data layouts: partitioned train/validation/test datasets that reference an
 * upstream step's outputs, an existing myData dataset edited in place, or a new dataset that reads
 * from an upstream step or directly from an Excel sheet. The estimator block and the fit and
 * transform actions are then built from the same model name, so the action entries can refer to
 * the estimator and to the fitted model by key.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        /// <summary>
        /// Mutates and returns node. input must carry funcId, flowid and a params object. con is
        /// the name prefix of the upstream step, and conparts, when not null, is iterated as
        /// properties whose names pick the upstream output. connection, when non-empty, names an
        /// Excel connection. JObject.Add throws if a key already exists, so node must not already
        /// hold modelName, modelType, estimator or actions.
        /// </summary>
        public static JObject wrapping(JObject node, JToken input, Dictionary<string, JObject> inputs, string connection, string con, JToken conparts)
        {
            // funcId 603 yields logistic naming and, further down, the logisticWrapping algorithm.
            // Every other value falls to the linear branch, so an unexpected id still produces a
            // linear spec.
            int funcId = input["funcId"].ToObject<int>();
            string modelname = "";
            if (funcId == 603)
            {
                // The model name is the prefix plus the flow id as text. For example, funcId 603
                // with flowid 42 gives "logisticWrap_42". Every estimator and action key below is
                // derived from this string.
                modelname = "logisticWrap_" + input["flowid"].ToString();
            }
            else
            {
                modelname = "linearWrap_" + input["flowid"].ToString();
            }
            // Add 'modelName':'linearWrap_9101' to JObject node
            node.Add("modelName", modelname);
            // Add 'modelType':'datamining' to JObject node
            node.Add("modelType", "datamining");
            if (inputs.ContainsKey(modelname) && inputs[modelname] != null && inputs[modelname][con] != null)
            {
                inputs[modelname][con]["funcId"].ToObject<int>();
            }

            bool rds = false;
            // The check on the string form guards against params being an empty string value,
            // because indexing a string JValue by key would throw.
            if (input["params"].ToString() != "")
            {
                // rds turns on the partitioned layout when either flag is present and true. A
                // missing key counts as false because of the null checks and short-circuit
                // evaluation.
                rds = (input["params"]["isPartitionSheet"] != null && input["params"]["isPartitionSheet"].ToObject<bool>()) || (input["params"]["partitionData"] != null && input["params"]["partitionData"].ToObject<bool>());
            }

            JObject est = new JObject();
            JObject estimator = new JObject();
            JObject est1 = new JObject();
            JObject actions = new JObject();
            JObject datasets = new JObject();

            JObject ds = new JObject();
            JObject ds1 = new JObject();
            if (node["datasources"] != null)
            {
                ds = (JObject)node["datasources"];
                ds1 = (JObject)node["datasets"];
            }

            // In partitioned mode each of the three datasets is added only when its range string
            // is non-empty or its row count is above zero. A partition with neither is simply left
            // out of inputParameters.
            if (rds)
            {
                if ((input["params"]["trainingDataRange"] != null 
                        && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString()))
                    || (input["params"]["train_rows"] != null 
                        && input["params"]["train_rows"].ToObject<int>() > 0))
                {
                    // The default reference is the upstream training partition. A conparts
                    // property whose name contains "training" replaces it, and when several match,
                    // the last one wins. For example, con "p1" with a property
                    // "trainingPartitionX" gives "p1.trainingPartitionX.transformation".
                    string rd1 = con + ".trainingPartition.transformation";
                    if (conparts != null)
                    {
                        foreach (JProperty pr in conparts)
                        {
                            if (pr.Name.Contains("training"))
                            {
                                rd1 = con + "." + pr.Name + ".transformation";
                            }
                        }
                    }
                    JObject ud = new JObject();
                    ud.Add("value", rd1);
                    ud.Add("type", "dataset");
                    JArray ja1 = new JArray();
                    string outVarName = "";
                    // The excluded name comes from output_var, or from oversamplePartitionVar when
                    // output_var or its varName is missing. It stays empty when both are absent,
                    // and then only "Record ID" is filtered out.
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        outVarName = input["params"]["output_var"]["varName"].ToString();
                    }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    // The selected columns are the numeric inputs followed by the categorical
                    // ones, in input order, minus the record id column and the target. input_cols
                    // must be present, because iterating a null token throws.
                    foreach (JToken i1 in input["params"]["input_cols"])
                    {
                        // avoid adding output var here...
                        if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                        {
                            ja1.Add(i1["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken i1 in input["params"]["cat_cols"])
                        {
                            // avoid adding output var here...
                            if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                            {
                                ja1.Add(i1["varName"]);
                            }
                        }
                    }
                    // Column names are supplied only when has_header exists and is false, so
                    // headerless data still gets named columns. When has_header is absent, no
                    // colNames key is written.
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        ud.Add("colNames", ja1);
                    }
                    ud.Add("selectedCols", ja1);
                    // targetCol is always read from output_var here, whichever source supplied
                    // outVarName above.
                    ud.Add("targetCol", input["params"]["output_var"]["varName"]);
                    datasets.Add("myTrainData", ud);
                }
                if ((input["params"]["validationDataRange"] != null 
                        && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString()))
                    || (input["params"]["validation_rows"] != null 
                        && input["params"]["validation_rows"].ToObject<int>() > 0))
                {
                    // Same resolution as the training partition, but the override is keyed on
                    // property names containing "validation".
                    string rd1 = con + ".validationPartition.transformation";
                    if (conparts != null)
                    {
                        foreach (JProperty pr in conparts)
                        {
                            if (pr.Name.Contains("validation"))
                            {
                                rd1 = con + "." + pr.Name + ".transformation";
                            }
                        }
                    }
                    {
                        JObject ud = new JObject();
                        ud.Add("value", rd1);
                        ud.Add("type", "dataset");
                        {
                            JArray ja1 = new JArray();
                            {
                                string outVarName = "";
                                if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                                {
                                    outVarName = input["params"]["output_var"]["varName"].ToString();
                                }
                                else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                                {
                                    outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                                }
                                foreach (JToken i1 in input["params"]["input_cols"])
                                {
                                    // avoid adding output var here...
                                    if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                    {
                                        ja1.Add(i1["varName"]);
                                    }
                                }
                                if (input["params"]["cat_cols"] != null)
                                {
                                    foreach (JToken i1 in input["params"]["cat_cols"])
                                    {
                                        // avoid adding output var here...
                                        if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                        {
                                            ja1.Add(i1["varName"]);
                                        }
                                    }
                                }
                                if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                                {
                                    ud.Add("colNames", ja1);
                                }
                                ud.Add("selectedCols", ja1);
                                ud.Add("targetCol", input["params"]["output_var"]["varName"]);
                                // Stored under myValidData. The validationScore action further
                                // down refers to it by that key.
                                datasets.Add("myValidData", ud);
                            }
                        }
                    }
                }
                if ((input["params"]["testDataRange"] != null 
                        && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString()))
                    || (input["params"]["test_rows"] != null 
                        && input["params"]["test_rows"].ToObject<int>() > 0))
                {
                    // Here the override matches property names containing "test". Because this is
                    // a substring match, any conparts name containing "test" is picked, including
                    // names with other words around it.
                    string rd1 = con + ".testingPartition.transformation";
                    if (conparts != null)
                    {
                        foreach (JProperty pr in conparts)
                        {
                            if (pr.Name.Contains("test"))
                            {
                                rd1 = con + "." + pr.Name + ".transformation";
                            }
                        }
                    }
                    {
                        JObject ud = new JObject();
                        ud.Add("value", rd1);
                        ud.Add("type", "dataset");
                        {
                            JArray ja1 = new JArray();
                            {
                                string outVarName = "";
                                if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                                {
                                    outVarName = input["params"]["output_var"]["varName"].ToString();
                                }
                                else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                                {
                                    outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                                }
                                foreach (JToken i1 in input["params"]["input_cols"])
                                {
                                    // avoid adding output var here...
                                    if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                    {
                                        ja1.Add(i1["varName"]);
                                    }
                                }
                                if (input["params"]["cat_cols"] != null)
                                {
                                    foreach (JToken i1 in input["params"]["cat_cols"])
                                    {
                                        // avoid adding output var here...
                                        if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                        {
                                            ja1.Add(i1["varName"]);
                                        }
                                    }
                                }
                                if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                                {
                                    ud.Add("colNames", ja1);
                                }
                                ud.Add("selectedCols", ja1);
                                ud.Add("targetCol", input["params"]["output_var"]["varName"]);
                                // Stored under myTestData. The testScore action further down
                                // refers to it by that key.
                                datasets.Add("myTestData", ud);
                            }
                        }
                    }
                }

                // inputParameters holds only the partition datasets whose conditions passed, keyed
                // myTrainData, myValidData and myTestData.
                node.Add("inputParameters", datasets);
            }
            else if (node["datasets"] != null && node["datasets"]["myData"] != null)
            {
                JArray ja1 = new JArray();
                string outVarName = "";
                if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                {
                    outVarName = input["params"]["output_var"]["varName"].ToString();
                }
                else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                {
                    outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                }
                foreach (JToken i1 in input["params"]["input_cols"])
                {
                    // avoid adding output var here...
                    if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                    {
                        ja1.Add(i1["varName"]);
                    }
                }
                if (input["params"]["cat_cols"] != null)
                {
                    foreach (JToken i1 in input["params"]["cat_cols"])
                    {
                        // avoid adding output var here...
                        if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                        {
                            ja1.Add(i1["varName"]);
                        }
                    }
                }
                if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                {
                    // Indexer assignment replaces an existing colNames value instead of throwing,
                    // unlike Add.
                    node["datasets"]["myData"]["colNames"] = ja1;
                }
                node["datasets"]["myData"]["type"] = "dataset";
                node["datasets"]["myData"]["selectedCols"] = ja1;
                node["datasets"]["myData"]["targetCol"] = input["params"]["output_var"]["varName"];
            }
            else
            {
                // Any exception in this block sends control to the catch, which builds a direct
                // Excel source. That includes the deliberate throw for an empty con as well as a
                // missing params key that causes a null dereference.
                try
                {
                    // With no upstream step name there is nothing to reference, so the code jumps
                    // straight to the Excel branch.
                    if (con == "")
                    {
                        throw new Exception();
                    }
                    {
                        // In the non-partitioned layout, the training partition is the default,
                        // and a conparts property whose name contains "Score" overrides it. As
                        // elsewhere, the last match wins.
                        string rd1 = con + ".trainingPartition.transformation";
                        if (conparts != null)
                        {
                            foreach (JProperty pr in conparts)
                            {
                                if (pr.Name.Contains("Score"))
                                {
                                    rd1 = con + "." + pr.Name + ".transformation";
                                }
                            }
                        }
                        {
                            JObject ud = new JObject();
                            ud.Add("value", rd1);
                            ud.Add("type", "dataset");
                            {
                                JArray ja1 = new JArray();
                                {
                                    string outVarName = "";
                                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                                    {
                                        outVarName = input["params"]["output_var"]["varName"].ToString();
                                    }
                                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                                    {
                                        outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                                    }
                                    foreach (JToken i1 in input["params"]["input_cols"])
                                    {
                                        // avoid adding output var here...
                                        if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                        {
                                            ja1.Add(i1["varName"]);
                                        }
                                    }
                                    if (input["params"]["cat_cols"] != null)
                                    {
                                        foreach (JToken i1 in input["params"]["cat_cols"])
                                        {
                                            // avoid adding output var here...
                                            if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                            {
                                                ja1.Add(i1["varName"]);
                                            }
                                        }
                                    }
                                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                                    {
                                        ud.Add("colNames", ja1);
                                    }
                                    ud.Add("selectedCols", ja1);
                                    ud.Add("targetCol", input["params"]["output_var"]["varName"]);
                                    datasets.Add("myData", ud);
                                    // The single dataset is exposed as myData under
                                    // inputParameters. The fit and score actions for the
                                    // non-partitioned layout refer to it by that name.
                                    node.Add("inputParameters", datasets);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // The Excel source uses the named connection as "name=" + connection when one
                    // is given. Otherwise it uses the workbook name from params after it passes
                    // through cleanWorkbookName.
                    JObject connectionObj = new JObject();
                    connectionObj.Add("type", "excel");
                    if (string.IsNullOrEmpty(connection))
                    {
                        connectionObj.Add("connection", cleanWorkbookName(input["params"]["wkbk"].ToString()));
                    }
                    else
                    {
                        connectionObj.Add("connection", "name=" + connection);
                    }
                    string range = "";
                    // data_range takes priority, and allDataRange is the fallback when data_range
                    // is an empty string. In both branches, has_header true sends the range
                    // through StripHeaderRow, while headerless ranges pass unchanged. Both
                    // data_range and has_header must exist here, because they are read without
                    // null checks.
                    if (input["params"]["data_range"].ToString() == "")
                    {
                        if (input["params"]["has_header"].ToObject<bool>())
                        {
                            range = StripHeaderRow(input["params"]["allDataRange"].ToString());
                        }
                        else
                        {
                            range = input["params"]["allDataRange"].ToString();
                        }
                    }
                    else
                    {
                        if (input["params"]["has_header"].ToObject<bool>())
                        {
                            range = StripHeaderRow(input["params"]["data_range"].ToString());
                        }
                        else
                        {
                            range = input["params"]["data_range"].ToString();
                        }
                    }
                    // The selection joins sheet and range with "!". For example, sheet "Data" and
                    // range "$A$2:$F$50" give "Data!$A$2:$F$50".
                    connectionObj.Add("selection", input["params"]["wksheet"].ToString() + "!" + range);
                    connectionObj.Add("headerExists", input["params"]["has_header"].ToObject<bool>());
                    JObject dsfc1 = new JObject();
                    dsfc1.Add("msExcelSrc", connectionObj);
                    // The source is registered as msExcelSrc, and the dataset below binds to it by
                    // that same key.
                    node.Add("datasources", dsfc1);
                    JObject dsf1 = new JObject();
                    dsf1.Add("binding", "msExcelSrc");
                    {
                        JArray ja1 = new JArray();
                        string outVarName = "";
                        if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                        {
                            outVarName = input["params"]["output_var"]["varName"].ToString();
                        }
                        else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                        {
                            outVarName = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                        }
                        foreach (JToken i1 in input["params"]["input_cols"])
                        {
                            // avoid adding output var here...
                            if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                            {
                                ja1.Add(i1["varName"]);
                            }
                        }
                        if (input["params"]["cat_cols"] != null)
                        {
                            foreach (JToken i1 in input["params"]["cat_cols"])
                            {
                                // avoid adding output var here...
                                if (i1["varName"].ToString() != "Record ID" && i1["varName"].ToString() != outVarName)
                                {
                                    ja1.Add(i1["varName"]);
                                }
                            }
                        }
                        // Unlike the other branches, has_header is read directly here, so a
                        // missing value throws rather than being treated as absent.
                        if (!input["params"]["has_header"].ToObject<bool>())
                        {
                            dsf1.Add("colNames", ja1);
                        }
                        dsf1.Add("selectedCols", ja1);
                        dsf1.Add("targetCol", input["params"]["output_var"]["varName"]);
                        {
                            JObject dsf2 = new JObject();
                            dsf2.Add("myData", dsf1);
                            // The new datasets object, which holds only myData, is added to node.
                            // That is why this path runs only when node had no myData dataset
                            // already.
                            node.Add("datasets", dsf2);
                        }
                    }
                }
            }
            // categoricalFeaturesNames lists every cat_cols entry unfiltered, so the target and
            // "Record ID" are not removed here, unlike in selectedCols. A missing cat_cols gives
            // an empty list.
            JArray input_cols = new JArray();
            if (input["params"]["cat_cols"] != null)
            foreach (JToken i in input["params"]["cat_cols"])
            {
                input_cols.Add(i["varName"]);
            }
            est.Add("categoricalFeaturesNames", input_cols);
            // Optional estimator settings are copied only when present. maxNumIterations is
            // written under the key maxIterations.
            if (input["params"]["estimatorParams"]["fitIntercept"] != null)
            {
                est.Add("fitIntercept", input["params"]["estimatorParams"]["fitIntercept"]);
            }
            if (input["params"]["estimatorParams"]["maxNumIterations"] != null)
            {
                est.Add("maxIterations", input["params"]["estimatorParams"]["maxNumIterations"]);
            }

            // fsMethod is an integer code that is skipped when absent or empty. Each case writes
            // the method name together with the thresholds that method reads. fIn and fOut are
            // copied as-is, and numSubsets becomes maxNumSubsetsExhaustive. A code outside 1 to 5
            // writes no method at all.
            if (input["params"]["fsParams"]["fsMethod"] != null && !string.IsNullOrEmpty(input["params"]["fsParams"]["fsMethod"].ToString()))
            {
                switch (input["params"]["fsParams"]["fsMethod"].ToObject<int>())
                {
                    case 1: // BackwardElimination
                        est.Add("method", "BACKWARD_ELIMINATION");
                        est.Add("fOut", input["params"]["fsParams"]["fOut"]);
                        break;
                    case 2: // ForwardSelection
                        est.Add("method", "FORWARD_SELECTION");
                        est.Add("fIn", input["params"]["fsParams"]["fIn"]);
                        break;
                    case 3: // ExhaustiveSearch
                        est.Add("method", "EXHAUSTIVE_SEARCH");
                        est.Add("maxNumSubsetsExhaustive", input["params"]["fsParams"]["numSubsets"]);
                        break;
                    case 4: // Sequential
                        est.Add("method", "SEQUENTIAL_REPLACEMENT");
                        break;
                    case 5: // Stepwise
                        est.Add("method", "STEPWISE_SELECTION");
                        est.Add("fIn", input["params"]["fsParams"]["fIn"]);
                        est.Add("fOut", input["params"]["fsParams"]["fOut"]);
                        break;
                }
            }
            // maxSubsetSize is independent of the method and is added whenever it is non-empty.
            if (input["params"]["fsParams"]["maxSubsetSize"] != null && !string.IsNullOrEmpty(input["params"]["fsParams"]["maxSubsetSize"].ToString()))
            {
                est.Add("maxSubsetSize", input["params"]["fsParams"]["maxSubsetSize"]);
            }
            // Both algorithms share the featureSelection type. Only the algorithm name follows
            // funcId, and 603 maps to logisticWrapping.
            if (funcId == 603)
            {
                est1.Add("type", "featureSelection");
                est1.Add("algorithm", "logisticWrapping");
            }
            else
            {
                est1.Add("type", "featureSelection");
                est1.Add("algorithm", "linearWrapping");
            }
            est1.Add("parameters", est);
            // The estimator is keyed by the model name, and the fit action below names it through
            // its estimator field.
            estimator.Add(modelname, est1);

            node.Add("estimator", estimator);

            JObject varr2 = new JObject();
            // The fit action trains on myTrainData in partitioned mode and on myData otherwise. In
            // both cases it must match a dataset key built above.
            if (rds)
            {
                varr2.Add("trainData", "myTrainData");
            }
            else
            {
                varr2.Add("data", "myData");
            }
            varr2.Add("estimator", modelname);
            varr2.Add("action", "fit");
            // varr1 is the same object as actions, so entries added through it are the ones that
            // end up in node.
            JObject varr1 = actions;
            // The fitted model is stored as the model name plus "Model", for example
            // "logisticWrap_42Model". Every transform action refers to it through fittedModel.
            varr1.Add(modelname + "Model", varr2);

            // All transform actions request the same three outputs: the transformed data, the best
            // subsets and their details. This same JArray object is passed to each action's Add
            // call.
            JArray eval1 = new JArray();
            string action = "transform";
            eval1.Add("transformation");
            eval1.Add("bestSubsets");
            eval1.Add("bestSubsetsDetails");
            // Each partition's transform action is added when that partition's range string is
            // non-empty or its row count is above zero. It is keyed as the model name plus
            // trainingScore, validationScore or
            // testScore.
            if (rds)
            {
                if ((input["params"]["trainingDataRange"] != null
                    && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString()))
                    || (input["params"]["train_rows"] != null
                        && input["params"]["train_rows"].ToObject<int>() > 0))
                {
                    JObject varr3 = new JObject();
                    varr3.Add("data", "myTrainData");
                    varr3.Add("fittedModel", modelname + "Model");
                    varr3.Add("action", action);
                    varr3.Add("evaluations", eval1);
                    varr1.Add(modelname + "trainingScore", varr3);
                }
                if ((input["params"]["validationDataRange"] != null
                    && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString()))
                    || (input["params"]["validation_rows"] != null
                        && input["params"]["validation_rows"].ToObject<int>() > 0))
                {
                    JObject varr3 = new JObject();
                    varr3.Add("data", "myValidData");
                    varr3.Add("fittedModel", modelname + "Model");
                    varr3.Add("action", action);
                    varr3.Add("evaluations", eval1);
                    varr1.Add(modelname + "validationScore", varr3);
                }
                if ((input["params"]["testDataRange"] != null
                    && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString()))
                    || (input["params"]["test_rows"] != null
                        && input["params"]["test_rows"].ToObject<int>() > 0))
                {
                    JObject varr3 = new JObject();
                    varr3.Add("data", "myTestData");
                    varr3.Add("fittedModel", modelname + "Model");
                    varr3.Add("action", action);
                    varr3.Add("evaluations", eval1);

                    varr1.Add(modelname + "testScore", varr3);
                }
            }
            else
            {
                // Without partitions there is a single transform over myData, keyed as the model
                // name plus "Score".
                JObject varr3 = new JObject();
                varr3.Add("data", "myData");
                varr3.Add("fittedModel", modelname + "Model");
                varr3.Add("action", action);
                varr3.Add("evaluations", eval1);

                varr1.Add(modelname + "Score", varr3);
            }

            node.Add("actions", varr1);

            // The same node instance the caller passed in is returned, now holding the model,
            // data, estimator and actions keys.
            return node;
        }
    }
}
