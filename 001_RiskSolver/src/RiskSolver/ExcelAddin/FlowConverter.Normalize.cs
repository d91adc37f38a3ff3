/*
 * Fills the caller's job node in place and returns that same node. It adds the model name and
 * type, the input bindings, one rescaling transformer, a fit action and one or more transform
 * actions. The input bindings come from one of four places: earlier results named through con for
 * each partition, a fresh worksheet source, an existing myData dataset that is re-pointed to the
 * step's columns, or the earlier Score result. Two flags, trainingdata and usedatasrcs, are set
 * while the inputs are chosen and are read again when the actions are wired. The binding names
 * given to the inputs (myData, myTrainData, myValidData, myTestData) must match the "data" names
 * the actions refer to.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
       /// <summary>
       /// Builds on node, which may already hold datasources or datasets from earlier steps. The
       /// fixed keys are added with JObject.Add, which throws if the property already exists, so
       /// node must not already hold modelName, modelType, transformer or actions. The con argument
       /// names the earlier step whose results are read, and conparts lists that step's result
       /// parts.
       /// </summary>
       public static JObject normalizeData(JObject node, JToken input, Dictionary<string, JObject> inputs, string connection, String con, JToken conparts)
        {
            // Every key in the job comes from this name: for flowid "7" it is "7normalize", the
            // fit action is "7normalizeModel" and the transform actions are
            // "7normalizetrainingScore", "7normalizeScore" and so on.
            String modelName = input["flowid"].ToString() + "normalize";
            node.Add("modelName", modelName);
            node.Add("modelType", "datamining");
            int existingfuncId = -1;
            if (inputs.ContainsKey(modelName))
            {
                if (inputs[modelName] != null && inputs[modelName][con] != null)
                {
                    existingfuncId = inputs[modelName][con]["funcId"].ToObject<int>();
                }
            }

            bool trainingdata = false;
            // An empty params string means the step has no settings, so trainingdata stays false
            // and the job takes the single-dataset path.
            if (input["params"].ToString() != "")
            {
                // Partition mode is on if either flag is true; a flag that is missing counts as
                // false.
                trainingdata = (input["params"]["isPartitionSheet"] != null && input["params"]["isPartitionSheet"].ToObject<bool>() == true) ||
                               (input["params"]["partitionData"] != null && input["params"]["partitionData"].ToObject<bool>() == true);
            }
            JObject desc = new JObject();
            JObject transform = new JObject();
            JObject action = new JObject();
            JObject actions = new JObject();
            JObject inputparams = new JObject();
            // This flag is set when the step reads earlier results instead of the worksheet. It is
            // also set when node already has datasources, and in that case no new worksheet source
            // is built further down.
            bool usedatasrcs = false;
            if (node["datasources"] != null)
            {
                usedatasrcs = true;
            }

            //Add in trainingdataportion
            if (trainingdata)
            {
                // The training binding is added only when a training range is given or training
                // output is asked for; the validation and test blocks below follow the same
                // pattern with their own keys.
                if ((input["params"]["trainingDataRange"] != null && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString())) ||
                    (input["params"]["transformTraining"] != null && input["params"]["transformTraining"].ToObject<bool>() == true))
                {
                    usedatasrcs = true;
                    // This default reference is used when conparts has no matching part: for con
                    // "Part" it is "Part.trainingPartition.transformation".
                    String tparttrain = con + ".trainingPartition.transformation";
                    if (conparts != null)
                    {
                        // Every property of conparts whose name contains "training"
                        // (case-sensitive) replaces the reference, so if several match, the last
                        // one wins.
                        foreach (JProperty jProperty in conparts)
                        {
                            if (jProperty.Name.Contains("training"))
                            {
                                tparttrain = con + "." + jProperty.Name + ".transformation";
                            }
                        }
                    }
                    JObject traindata = new JObject();
                    traindata.Add("value", tparttrain);
                    traindata.Add("type", "dataset");
                    JArray trainCols = new JArray();
                    // Skips any column named exactly "Record ID". The output column, if one is
                    // set, is added last, so the dataset holds the inputs followed by the target.
                    foreach (JToken jToken in input["params"]["input_cols"])
                    {
                        if (jToken["varName"].ToString() != "Record ID")
                        {
                            trainCols.Add(jToken["varName"]);
                        }
                    }
                    if (input["params"]["output_var"] != null)
                    {
                        if (input["params"]["output_var"]["varName"] != null)
                        {
                            trainCols.Add(input["params"]["output_var"]["varName"]);
                        }
                    }

                    // Column names are passed only when the data has no header row to supply them.
                    // A missing has_header adds no colNames.
                    if (input["params"]["has_header"] != null)
                    {
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            traindata.Add("colNames", trainCols);
                        }
                    }

                    traindata.Add("selectedCols", trainCols);
                    // The key myTrainData must match the "data" value of the training fit and
                    // transform actions below.
                    inputparams.Add("myTrainData", traindata);
                }
                if ((input["params"]["validationDataRange"] != null && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString())) ||
                    (input["params"]["transformValidation"] != null && input["params"]["transformValidation"].ToObject<bool>() == true))
                {
                    usedatasrcs = true;
                    // Uses the same selection rules as the training block. Any conparts name
                    // containing "validation" overrides the default validationPartition reference.
                    String tparttrain = con + ".validationPartition.transformation";
                    if (conparts != null)
                    {
                        foreach (JProperty jProperty in conparts)
                        {
                            if (jProperty.Name.Contains("validation"))
                            {
                                tparttrain = con + "." + jProperty.Name + ".transformation";
                            }
                        }
                    }
                    JObject traindata = new JObject();
                    traindata.Add("value", tparttrain);
                    traindata.Add("type", "dataset");
                    JArray trainCols = new JArray();
                    foreach (JToken jToken in input["params"]["input_cols"])
                    {
                        if (jToken["varName"].ToString() != "Record ID")
                        {
                            trainCols.Add(jToken["varName"]);
                        }
                    }
                    if (input["params"]["output_var"] != null)
                    {
                        if (input["params"]["output_var"]["varName"] != null)
                        {
                            trainCols.Add(input["params"]["output_var"]["varName"]);
                        }
                    }

                    if (input["params"]["has_header"] != null)
                    {
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            traindata.Add("colNames", trainCols);
                        }
                    }

                    traindata.Add("selectedCols", trainCols);
                    inputparams.Add("myValidData", traindata);
                }
                if ((input["params"]["testDataRange"] != null && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString())) ||
                    (input["params"]["transformTesting"] != null && input["params"]["transformTesting"].ToObject<bool>() == true))
                {
                    usedatasrcs = true;
                    // Any conparts name containing "test" overrides the default testingPartition
                    // reference, including names where "test" is only part of a longer word.
                    String tparttrain = con + ".testingPartition.transformation";
                    if (conparts != null)
                    {
                        foreach (JProperty jProperty in conparts)
                        {
                            if (jProperty.Name.Contains("test"))
                            {
                                tparttrain = con + "." + jProperty.Name + ".transformation";
                            }
                        }
                    }
                    JObject traindata = new JObject();
                    traindata.Add("value", tparttrain);
                    traindata.Add("type", "dataset");
                    JArray trainCols = new JArray();
                    foreach (JToken jToken in input["params"]["input_cols"])
                    {
                        if (jToken["varName"].ToString() != "Record ID")
                        {
                            trainCols.Add(jToken["varName"]);
                        }
                    }
                    if (input["params"]["output_var"] != null)
                    {
                        if (input["params"]["output_var"]["varName"] != null)
                        {
                            trainCols.Add(input["params"]["output_var"]["varName"]);
                        }
                    }

                    if (input["params"]["has_header"] != null)
                    {
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            traindata.Add("colNames", trainCols);
                        }
                    }

                    traindata.Add("selectedCols", trainCols);
                    inputparams.Add("myTestData", traindata);
                }


                // A node that already carries datasources gets nothing added here, neither a
                // worksheet source nor inputParameters.
                if (node["datasources"] == null)
                {
                    // When no partition binding was made, the whole worksheet range becomes the
                    // single dataset myData.
                    if (!usedatasrcs)
                    {
                        JObject xlsswkbook = new JObject();
                        xlsswkbook.Add("type", "excel");
                        // With no connection name, the value from wkbk is passed through
                        // cleanWorkbookName. Otherwise the connection is written as "name="
                        // followed by the given name.
                        if (string.IsNullOrEmpty(connection))
                        {
                            xlsswkbook.Add("connection", cleanWorkbookName(input["params"]["wkbk"].ToString()));
                        }
                        else
                        {
                            xlsswkbook.Add("connection", "name=" + connection);
                        }

                        String datasrcrnge = "";
                        // An empty data_range falls back to allDataRange. When has_header is true,
                        // the chosen range is passed through StripHeaderRow before use.
                        if (input["params"]["data_range"].ToString() == "")
                        {
                            if (input["params"]["has_header"].ToObject<bool>())
                            {
                                datasrcrnge = StripHeaderRow(input["params"]["allDataRange"].ToString());
                            }
                            else
                            {
                                datasrcrnge = input["params"]["allDataRange"].ToString();
                            }
                        }
                        else
                        {
                            if (input["params"]["has_header"].ToObject<bool>())
                            {
                                datasrcrnge = StripHeaderRow(input["params"]["data_range"].ToString());
                            }
                            else
                            {
                                datasrcrnge = input["params"]["data_range"].ToString();
                            }
                        }
                        // The selection is the sheet and the range joined by "!", for example
                        // Sheet1 and A2:D50 give "Sheet1!A2:D50".
                        xlsswkbook.Add("selection", input["params"]["wksheet"].ToString() + "!" + datasrcrnge);

                        // has_header is read here without a null check, so this path needs it to
                        // be present.
                        xlsswkbook.Add("headerExists", input["params"]["has_header"].ToObject<bool>());
                        JObject xlsssource = new JObject();
                        xlsssource.Add("msExcelSrc", xlsswkbook);
                        // The source key msExcelSrc must match the binding on myData below.
                        node.Add("datasources", xlsssource);


                        JObject nodeinput = new JObject();
                        nodeinput.Add("binding", "msExcelSrc");
                        JArray dataColName = new JArray();
                        foreach (JToken jToken in input["params"]["input_cols"])
                        {
                            if (jToken["varName"].ToString() != "Record ID")
                            {
                                dataColName.Add(jToken["varName"]);
                            }
                        }
                        if (input["params"]["output_var"] != null)
                        {
                            if (input["params"]["output_var"]["varName"] != null)
                            {
                                dataColName.Add(input["params"]["output_var"]["varName"]);
                            }
                        }
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            nodeinput.Add("colNames", dataColName);
                        }
                        nodeinput.Add("selectedCols", dataColName);
                        JObject data = new JObject();
                        data.Add("myData", nodeinput);
                        // Adding the key throws if node already has datasets, because this branch
                        // checks only datasources.
                        node.Add("datasets", data);
                    }
                    else
                    {
                        // Partition bindings refer to earlier results, so they go under
                        // inputParameters rather than datasets.
                        node.Add("inputParameters", inputparams);
                    }
                }
            }
            else
            {
                // A myData dataset that already exists is kept. Only its column lists are
                // overwritten, through indexer assignment, so nothing is added twice.
                if (node["datasets"] != null && node["datasets"]["myData"] != null)
                {
                    JArray dataColName = new JArray();
                    foreach (JToken jToken in input["params"]["input_cols"])
                    {
                        if (jToken["varName"].ToString() != "Record ID")
                        {
                            dataColName.Add(jToken["varName"]);
                        }
                    }
                    if (input["params"]["output_var"] != null)
                    {
                        if (input["params"]["output_var"]["varName"] != null)
                        {
                            dataColName.Add(input["params"]["output_var"]["varName"]);
                        }
                    }

                    if (input["params"]["has_header"] != null)
                    {
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            node["datasets"]["myData"]["colNames"] = dataColName;
                        }
                    }

                    node["datasets"]["myData"]["selectedCols"] = dataColName;
                }
                else
                {
                    // Any exception in this block, not only the one thrown deliberately below,
                    // drops the reference to earlier results and falls back to a worksheet source
                    // built in the catch block.
                    try
                    {
                        // An empty con means there are no earlier results to read, so control
                        // jumps straight to the worksheet fallback.
                        if (con == "")
                        {
                            throw new Exception();
                        }

                        // By default the step reads the earlier step's Score result: for con
                        // "Part" this is "Part.PartScore.transformation". Any conparts name
                        // containing "Score" overrides it, and the last match wins.
                        String tpart = con + "." + con + "Score.transformation";
                        if (conparts != null)
                        {
                            foreach (JProperty jProperty in conparts)
                            {
                                if (jProperty.Name.Contains("Score"))
                                {
                                    tpart = con + "." + jProperty.Name + ".transformation";
                                }
                            }
                        }
                        JObject traindata = new JObject();
                        traindata.Add("value", tpart);
                        traindata.Add("type", "dataset");
                        JArray trainCols = new JArray();
                        foreach (JToken jToken in input["params"]["input_cols"])
                        {
                            if (jToken["varName"].ToString() != "Record ID")
                            {
                                trainCols.Add(jToken["varName"]);
                            }
                        }
                        if (input["params"]["output_var"] != null)
                        {
                            if (input["params"]["output_var"]["varName"] != null)
                            {
                                trainCols.Add(input["params"]["output_var"]["varName"]);
                            }
                        }

                        if (input["params"]["has_header"] != null)
                        {
                            if (input["params"]["has_header"].ToObject<bool>() == false)
                            {
                                traindata.Add("colNames", trainCols);
                            }
                        }

                        traindata.Add("selectedCols", trainCols);
                        // The earlier Score result is bound as myData, so the single fit and
                        // transform actions below work unchanged.
                        inputparams.Add("myData", traindata);
                        node.Add("inputParameters", inputparams);

                    }
                    catch (Exception)
                    {
                        // This builds the same worksheet source and myData dataset as the
                        // partition path above, with the same range, header and column rules.
                        JObject xlsswkbook = new JObject();
                        xlsswkbook.Add("type", "excel");
                        if (string.IsNullOrEmpty(connection))
                        {
                            xlsswkbook.Add("connection", cleanWorkbookName(input["params"]["wkbk"].ToString()));
                        }
                        else
                        {
                            xlsswkbook.Add("connection", "name=" + connection);
                        }

                        String datasrcrnge = "";
                        if (input["params"]["data_range"].ToString() == "")
                        {
                            if (input["params"]["has_header"].ToObject<bool>())
                            {
                                datasrcrnge = StripHeaderRow(input["params"]["allDataRange"].ToString());
                            }
                            else
                            {
                                datasrcrnge = input["params"]["allDataRange"].ToString();
                            }
                        }
                        else
                        {
                            if (input["params"]["has_header"].ToObject<bool>())
                            {
                                datasrcrnge = StripHeaderRow(input["params"]["data_range"].ToString());
                            }
                            else
                            {
                                datasrcrnge = input["params"]["data_range"].ToString();
                            }
                        }

                        xlsswkbook.Add("selection", input["params"]["wksheet"].ToString() + "!" + datasrcrnge);

                        xlsswkbook.Add("headerExists", input["params"]["has_header"].ToObject<bool>());
                        JObject xlsssource = new JObject();
                        xlsssource.Add("msExcelSrc", xlsswkbook);

                        // JObject.Add throws here if node already holds datasources or datasets;
                        // such an exception happens inside the catch block and so reaches the
                        // caller.
                        node.Add("datasources", xlsssource);


                        JObject nodeinput = new JObject();
                        nodeinput.Add("binding", "msExcelSrc");
                        JArray dataColName = new JArray();
                        foreach (JToken jToken in input["params"]["input_cols"])
                        {
                            if (jToken["varName"].ToString() != "Record ID")
                            {
                                dataColName.Add(jToken["varName"]);
                            }
                        }
                        if (input["params"]["output_var"] != null)
                        {
                            if (input["params"]["output_var"]["varName"] != null)
                            {
                                dataColName.Add(input["params"]["output_var"]["varName"]);
                            }
                        }
                        if (input["params"]["has_header"].ToObject<bool>() == false)
                        {
                            nodeinput.Add("colNames", dataColName);
                        }

                        nodeinput.Add("selectedCols", dataColName);
                        JObject data = new JObject();
                        data.Add("myData", nodeinput);
                        node.Add("datasets", data);
                    }
                }
            }


            //Build Transformer
            transform.Add("technique", "STANDARDIZATION");
            // Standardization leaves out the output column, so the target is kept in the datasets
            // but is not rescaled.
            if (input["params"]["output_var"] != null)
            {
                JArray excludecols = new JArray();
                excludecols.Add(input["params"]["output_var"]["varName"]);
                transform.Add("excludedCols", excludecols);
            }


            action.Add("type", "transformation");
            action.Add("algorithm", "rescaling");
            action.Add("parameters", transform);

            // The transformer is keyed by modelName, and the fit action below names it as its
            // estimator.
            desc.Add(modelName, action);
            node.Add("transformer", desc);

            //Add in Model Fit
            JArray evals = new JArray();
            evals.Add("fittedModelJson");

            // statistics is requested only when displayParams is present, non-empty and has
            // showStats set to true.
            if (input["params"]["displayParams"] != null && !string.IsNullOrEmpty(input["params"]["displayParams"].ToString()) &&
                input["params"]["displayParams"]["showStats"] != null && input["params"]["displayParams"]["showStats"].ToObject<bool>())
            {
                evals.Add("statistics");
            }

            JObject fitparams = new JObject();
            // With no con, fitting always uses myData, even in partition mode.
            if (!string.IsNullOrEmpty(con))
            {
                // Fits on myTrainData only when all of these hold: partition mode is on, earlier
                // results are read, and a training binding was actually built under the same
                // condition as above. Otherwise it fits on myData.
                if (trainingdata && usedatasrcs && ((input["params"]["trainingDataRange"] != null && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString())) ||
                                       (input["params"]["transformTraining"] != null && input["params"]["transformTraining"].ToObject<bool>() == true)))
                {
                    fitparams.Add("trainData", "myTrainData");
                }
                else
                {
                    fitparams.Add("data", "myData");
                }
            }
            else
            {
                fitparams.Add("data", "myData");
            }
            fitparams.Add("estimator", modelName);
            fitparams.Add("action", "fit");
            fitparams.Add("evaluations", evals);


            // Transform actions find their model through this key, modelName followed by "Model".
            actions.Add(modelName + "Model", fitparams);


            JArray transeval = new JArray();
            transeval.Add("transformation");
            String transaction = "transform";
            JObject transparams = null;
            bool transdone = false;
            //If have validation or test data then we need to add score
            if (trainingdata && usedatasrcs)
            {
                // The condition for each partition matches the one that created its binding, so
                // every transform action points to a dataset that exists in inputParameters.
                if ((input["params"]["trainingDataRange"] != null && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString())) ||
                    (input["params"]["transformTraining"] != null && input["params"]["transformTraining"].ToObject<bool>() == true))
                {
                    JObject trainingtransform = new JObject();

                    trainingtransform.Add("data", "myTrainData");
                    trainingtransform.Add("fittedModel", modelName + "Model");
                    if (transparams != null)
                    {
                        trainingtransform.Add("parameters", transparams);
                    }

                    trainingtransform.Add("action", transaction);
                    if (transeval.Count > 0)
                    {
                        trainingtransform.Add("evaluations", transeval);
                    }

                    // Each partition gets its own transform action, for example
                    // "7normalizetrainingScore" for flowid "7".
                    actions.Add(modelName + "trainingScore", trainingtransform);
                    transdone = true;
                }

                if ((input["params"]["validationDataRange"] != null && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString())) ||
                    (input["params"]["transformValidation"] != null && input["params"]["transformValidation"].ToObject<bool>() == true))
                {
                    JObject validationtransform = new JObject();

                    validationtransform.Add("data", "myValidData");
                    validationtransform.Add("fittedModel", modelName + "Model");
                    if (transparams != null)
                    {
                        validationtransform.Add("parameters", transparams);
                    }

                    validationtransform.Add("action", transaction);
                    if (transeval.Count > 0)
                    {
                        validationtransform.Add("evaluations", transeval);
                    }

                    actions.Add(modelName + "validationScore", validationtransform);
                    transdone = true;
                }

                if ((input["params"]["testDataRange"] != null && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString())) ||
                    (input["params"]["transformTesting"] != null && input["params"]["transformTesting"].ToObject<bool>() == true))
                {
                    JObject testtransform = new JObject();

                    testtransform.Add("data", "myTestData");
                    testtransform.Add("fittedModel", modelName + "Model");
                    if (transparams != null)
                    {
                        testtransform.Add("parameters", transparams);
                    }

                    testtransform.Add("action", transaction);
                    if (transeval.Count > 0)
                    {
                        testtransform.Add("evaluations", transeval);
                    }

                    actions.Add(modelName + "testScore", testtransform);
                    transdone = true;
                }
            }
            else
            {
                // Without partitions or earlier results, one transform action runs the fitted
                // model over myData.
                JObject trainingtransform = new JObject();

                trainingtransform.Add("data", "myData");
                trainingtransform.Add("fittedModel", modelName + "Model");
                if (transparams != null)
                {
                    trainingtransform.Add("parameters", transparams);
                }

                trainingtransform.Add("action", transaction);
                if (transeval.Count > 0)
                {
                    trainingtransform.Add("evaluations", transeval);
                }

                actions.Add(modelName + "Score", trainingtransform);
                transdone = true;
            }

            // This covers partition mode where earlier results are read but none of the three
            // partitions was selected, for example when node already had datasources. The job then
            // still gets one transform, over myData.
            if (!transdone)
            {
                JObject trainingtransform = new JObject();

                trainingtransform.Add("data", "myData");
                trainingtransform.Add("fittedModel", modelName + "Model");
                if (transparams != null)
                {
                    trainingtransform.Add("parameters", transparams);
                }

                trainingtransform.Add("action", transaction);
                if (transeval.Count > 0)
                {
                    trainingtransform.Add("evaluations", transeval);
                }

                actions.Add(modelName + "Score", trainingtransform);
            }


            // The actions are attached last, after every fit and transform entry has been added.
            node.Add("actions", actions);
            return node;

        }
    }
}
