/*
 * Fills a model node for one canonical variate analysis step. It adds the model name and type, the
 * datasets or input parameters the step reads, one estimator, a fit action, and one transform
 * action per dataset. Partitioned input yields myTrainData, myValidData and myTestData, while
 * other input yields a single myData. A dataset either points at an upstream step's transformation
 * output, built from con and the part names in conparts, or, when con is empty and no myData
 * exists yet, at an Excel range datasource. The node passed in is changed in place and returned,
 * so any key it already holds must not clash with the keys added here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Net.Http;
using Microsoft.Office.Interop.Excel;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        /// <summary>
        /// JObject.Add throws when a key already exists, so node must not already hold modelName,
        /// modelType, estimator or actions. input["params"] must carry input_cols, and most paths
        /// also read output_var.varName directly.
        /// </summary>
        public static JObject canonical(JObject node, JToken input, Dictionary<string, JObject> inputs, string connection, string con, JToken conparts)
        {

            string canonicalName = "";
            // The flow id makes the name unique per step, e.g. flowid 7 gives canonical_7. That
            // string keys the estimator and prefixes every action name built below.
            canonicalName = "canonical_" + input["flowid"].ToString();

            node.Add("modelName", canonicalName);
            node.Add("modelType", "datamining");

            int funcId = 0;
            // funcId comes from an earlier entry in inputs for this model, stored under the key
            // con. It stays 0 when either lookup is missing, and it is only used to switch the
            // training partition on.
            if (inputs.ContainsKey(canonicalName) && inputs[canonicalName]?[con] != null)
            {
                funcId = inputs[canonicalName][con]["funcId"].ToObject<int>();
            }


            bool partitionData = false;
            // A params token that renders as an empty string leaves partitionData false, so the
            // single-dataset path is taken. Either of the two flags switches on the partitioned
            // path.
            if (input["params"].ToString() != "")
            {
                partitionData = (input["params"]["isPartitionSheet"] != null && input["params"]["isPartitionSheet"].ToObject<bool>()) || (input["params"]["partitionData"] != null && input["params"]["partitionData"].ToObject<bool>());
            }

            JObject data;
            JObject estimator = new JObject();
            JObject estimate = new JObject();
            JObject actions = new JObject();
            JObject inputParameters = new JObject();


               // evs and evaction describe the fit action. action holds the transform verb that
               // every scoring action shares.
               JArray evs;
               JObject evaction;
            string action;



            if (partitionData)
            {
                //Modelling partition sheet variables, inject new nodes for myTrainData, myValidData & myTestData
                if ((input["params"]["trainingDataRange"] != null && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString()))
                    || (input["params"]["train_rows"].ToObject<int>() > 0 || funcId == 90))
                {
                    // The default reference is to the upstream training output, e.g. con step1
                    // gives step1.trainingPartition.transformation. Any conparts property whose
                    // name contains training replaces it, and the last match wins.
                    string tranformation = con + ".trainingPartition.transformation";

                    if (conparts != null)
                    {
                        // conparts is enumerated as JProperty items, so it has to be an object
                        // whose children are named parts.
                        foreach (JProperty part in conparts)
                        {
                            if (part.Name.Contains("training"))
                            {
                                tranformation = con + "." + part.Name + ".transformation";
                            }
                        }
                    }


                    JObject trainData = new JObject();
                    trainData.Add("value", tranformation);
                    trainData.Add("type", "dataset");
                    JArray colNames = new JArray();

                    // partitionVar is the output variable's name, or the oversampling partition
                    // variable's name when no output variable is given. It stays empty when
                    // neither exists.
                    String partitionVar = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        partitionVar = input["params"]["output_var"]["varName"].ToString();
                    }else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    // Columns keep the input_cols order, followed by cat_cols. Record ID and
                    // partitionVar are skipped, so inputs Record ID, X1, X2 and Y with Y as output
                    // give X1, X2. Names are not de-duplicated, so a column listed in both arrays
                    // appears twice.
                    foreach (JToken varX in input["params"]["input_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken varX in input["params"]["cat_cols"])
                        {
                            if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                            {
                                colNames.Add(varX["varName"]);
                            }
                        }
                    }
                    // Explicit column names are written only when has_header is present and false.
                    // A missing has_header adds no colNames.
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        trainData.Add("colNames", colNames);
                    }

                    // With a connection prefix, the dataset is a new object placed in
                    // inputParameters, and its target is read straight from output_var. Without
                    // one, the existing myTrainData entry under node datasets is edited instead,
                    // so it must already be there, and the target is partitionVar.
                    if (con != "")
                    {
                        trainData.Add("selectedCols", colNames);
                        trainData.Add("targetCol", input["params"]["output_var"]["varName"]);
                    }
                    else
                    {
                        node["datasets"]["myTrainData"]["selectedCols"] = colNames;
                        node["datasets"]["myTrainData"]["targetCol"] = partitionVar;
                    }


                    // This is added to inputParameters even when con is empty, but inputParameters
                    // only reaches node when con is non-empty.
                    inputParameters.Add("myTrainData", trainData);


                }
                // The validation dataset follows the same rules as training. Only a non-empty
                // range or a positive validation_rows count enables it, and funcId plays no part.
                if ((input["params"]["validationDataRange"] != null && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString())) || input["params"]["validation_rows"].ToObject<int>() > 0)
                {
                    // Here the conparts match is on part names containing validation, again with
                    // the last match winning.
                    string tranformation = con + ".validationPartition.transformation";

                    if (conparts != null)
                    {
                        foreach (JProperty part in conparts)
                        {
                            if (part.Name.Contains("validation"))
                            {
                                tranformation = con + "." + part.Name + ".transformation";
                            }
                        }
                    }


                    JObject validData = new JObject();
                    validData.Add("value", tranformation);
                    validData.Add("type", "dataset");
                    JArray colNames = new JArray();

                    String partitionVar = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        partitionVar = input["params"]["output_var"]["varName"].ToString();
                    }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    foreach (JToken varX in input["params"]["input_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken varX in input["params"]["cat_cols"])
                        {
                            if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                            {
                                colNames.Add(varX["varName"]);
                            }
                        }
                    }
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        validData.Add("colNames", colNames);
                    }

                    if (con != "")
                    {
                        validData.Add("selectedCols", colNames);
                        validData.Add("targetCol", input["params"]["output_var"]["varName"]);
                    }
                    else
                    {
                        // With no con, the myValidData entry must already exist under node
                        // datasets, or this assignment cannot reach it.
                        node["datasets"]["myValidData"]["selectedCols"] = colNames;
                        node["datasets"]["myValidData"]["targetCol"] = partitionVar;
                    }


                    inputParameters.Add("myValidData", validData);


                }
                // The test dataset follows the same rules. The conparts match is on the substring
                // test anywhere in a part name, and the last match wins.
                if ((input["params"]["testDataRange"] != null && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString())) || input["params"]["test_rows"].ToObject<int>()>0)
                {
                    string tranformation = con + ".testingPartition.transformation";

                    if (conparts != null)
                    {
                        foreach (JProperty part in conparts)
                        {
                            if (part.Name.Contains("test"))
                            {
                                tranformation = con + "." + part.Name + ".transformation";
                            }
                        }
                    }

                    JObject testData = new JObject();
                    testData.Add("value", tranformation);
                    testData.Add("type", "dataset");
                    JArray colNames = new JArray();

                    String partitionVar = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        partitionVar = input["params"]["output_var"]["varName"].ToString();
                    }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    foreach (JToken varX in input["params"]["input_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken varX in input["params"]["cat_cols"])
                        {
                            if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                            {
                                colNames.Add(varX["varName"]);
                            }
                        }
                    }
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        testData.Add("colNames", colNames);
                    }

                    if (con != "")
                    {
                        testData.Add("selectedCols", colNames);
                        testData.Add("targetCol", input["params"]["output_var"]["varName"]);
                    }
                    else
                    {
                        // With no con, the myTestData entry must already exist under node
                        // datasets.
                        node["datasets"]["myTestData"]["selectedCols"] = colNames;
                        node["datasets"]["myTestData"]["targetCol"] = partitionVar;
                    }


                    inputParameters.Add("myTestData", testData);


                }
                // Without con, the partition edits went straight into node datasets, so
                // inputParameters has nothing to carry and is left off.
                if (con != "")
                {
                    node.Add("inputParameters", inputParameters);
                }
            }
            else if(node["datasets"]!=null && node["datasets"]["myData"]!=null)
            {
                //We already have a dataset object all we need to modify is columns used
                JArray colNames = new JArray();
                // This branch edits the existing myData entry in place and adds neither
                // inputParameters nor datasources. colNames, selectedCols and targetCol overwrite
                // any values myData already had.
                String partitionVar = "";
                if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                {
                    partitionVar = input["params"]["output_var"]["varName"].ToString();
                }
                else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                {
                    partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                }
                foreach (JToken varX in input["params"]["input_cols"])
                {
                    if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                    {
                        colNames.Add(varX["varName"]);
                    }
                }

                if (input["params"]["cat_cols"] != null)
                {
                    foreach (JToken varX in input["params"]["cat_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                }

                if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                {
                    node["datasets"]["myData"]["colNames"] = colNames;
                }
                node["datasets"]["myData"]["selectedCols"] = colNames;
                // The target here always comes from output_var, even when partitionVar was taken
                // from oversamplePartitionVar.
                node["datasets"]["myData"]["targetCol"] = input["params"]["output_var"]["varName"];

            }
            else
            {
                // A step with an empty con has no upstream transformation to point at, so the
                // throw sends control straight to the catch block, which builds an Excel
                // datasource instead. Any other exception raised inside the try also lands there.
                // Because inputParameters is added to node last, a failure earlier leaves node
                // without it.
                try
                {
                    if (con == "")
                    {
                        throw new Exception();
                    }
                    // The default points at the upstream score output, e.g. con step1 gives
                    // step1.step1Score.transformation. A conparts name containing training
                    // overrides it, and the last match wins.
                    string tranformation = con + "."+con+"Score.transformation";

                    if (conparts != null)
                    {
                        foreach (JProperty part in conparts)
                        {
                            if (part.Name.Contains("training"))
                            {
                                tranformation = con + "." + part.Name + ".transformation";
                            }
                        }
                    }

                    JObject myData = new JObject();
                    myData.Add("value", tranformation);
                    myData.Add("type", "dataset");
                    JArray colNames = new JArray();

                    String partitionVar = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        partitionVar = input["params"]["output_var"]["varName"].ToString();
                    }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    foreach (JToken varX in input["params"]["input_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken varX in input["params"]["cat_cols"])
                        {
                            if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                            {
                                colNames.Add(varX["varName"]);
                            }
                        }
                    }
                    if (input["params"]["has_header"] != null && !input["params"]["has_header"].ToObject<bool>())
                    {
                        myData.Add("colNames", colNames);
                    }

                    myData.Add("selectedCols", colNames);
                    myData.Add("targetCol", input["params"]["output_var"]["varName"]);

                    inputParameters.Add("myData", myData);
                    node.Add("inputParameters", inputParameters);

                }
                catch (Exception x)
                {
                    // When connection is empty, the workbook name from params is passed through
                    // cleanWorkbookName. Otherwise the value is name= followed by the connection
                    // string.
                    JObject connectionX = new JObject();
                    connectionX.Add("type", "excel");
                    if (String.IsNullOrEmpty(connection))
                    {
                        connectionX.Add("connection", cleanWorkbookName(input["params"]["wkbk"].ToString()));
                    }
                    else
                    {
                        connectionX.Add("connection", "name=" + connection);
                    }
                    // data_range is used when non-empty, and allDataRange otherwise. Either range
                    // is passed through StripHeaderRow when has_header is true and used as is when
                    // it is false.
                    String actualTopRange = "";
                    if (input["params"]["data_range"].ToString() == "")
                    {
                        if (input["params"]["has_header"].ToObject<bool>())
                        {
                            actualTopRange = StripHeaderRow(input["params"]["allDataRange"].ToString());
                        }
                        else
                        {
                            actualTopRange = input["params"]["allDataRange"].ToString();
                        }

                    }
                    else
                    {
                        if (input["params"]["has_header"].ToObject<bool>())
                        {
                            actualTopRange = StripHeaderRow(input["params"]["data_range"].ToString());
                        }
                        else
                        {
                            actualTopRange = input["params"]["data_range"].ToString();
                        }
                    }

                    // The selection joins sheet and range with an exclamation mark, e.g. worksheet
                    // Data and range B2:F40 give Data!B2:F40.
                    connectionX.Add("selection", input["params"]["wksheet"].ToString() + "!" + actualTopRange);
                    connectionX.Add("headerExists", input["params"]["has_header"].ToObject<bool>());

                    // The datasource is keyed msExcelSrc, and myData binds to that same key, so
                    // the two names must change together.
                    JObject sourceX = new JObject();
                    sourceX.Add("msExcelSrc", connectionX);
                    node.Add("datasources", sourceX);

                    JObject myData = new JObject();
                    myData.Add("binding", "msExcelSrc");
                    JArray colNames = new JArray();

                    String partitionVar = "";
                    if (input["params"]["output_var"] != null && input["params"]["output_var"]["varName"] != null)
                    {
                        partitionVar = input["params"]["output_var"]["varName"].ToString();
                    }
                    else if (input["params"]["oversamplePartitionVar"] != null && input["params"]["oversamplePartitionVar"]["varName"] != null)
                    {
                        partitionVar = input["params"]["oversamplePartitionVar"]["varName"].ToString();
                    }

                    foreach (JToken varX in input["params"]["input_cols"])
                    {
                        if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                        {
                            colNames.Add(varX["varName"]);
                        }
                    }
                    if (input["params"]["cat_cols"] != null)
                    {
                        foreach (JToken varX in input["params"]["cat_cols"])
                        {
                            if (varX["varName"].ToString() != "Record ID" && varX["varName"].ToString() != partitionVar)
                            {
                                colNames.Add(varX["varName"]);
                            }
                        }
                    }
                    // Unlike the other branches, this check reads has_header without a null test,
                    // as the range and headerExists steps above also do, so params must carry it
                    // on this path.
                    if (!input["params"]["has_header"].ToObject<bool>())
                    {
                        myData.Add("colNames", colNames);
                    }

                    myData.Add("selectedCols", colNames);
                    myData.Add("targetCol", input["params"]["output_var"]["varName"]);

                    JObject myDataObject = new JObject();
                    myDataObject.Add("myData", myData);
                    // JObject.Add throws when the key exists, so this path relies on node having
                    // no datasets key at all. The branch test alone does not rule out a datasets
                    // key that lacks myData.
                    node.Add("datasets", myDataObject);


                }
            }

            // There is only one estimator, keyed by canonicalName, which the fit action names
            // below.
            estimator.Add("type", "transformation");
            estimator.Add("algorithm", "canonicalVariateAnalysis");

            data = new JObject();
            data.Add(canonicalName, estimator);
            node.Add("estimator", data);


            evs = new JArray();

            // The fit action asks for canonicalVariates, while the transform actions below ask for
            // transformation.
            evs.Add("canonicalVariates");

            evaction = new JObject();



            // Partitioned steps fit only on myTrainData, passed as trainData. Other steps fit on
            // myData, passed as data. In the partitioned case the fit refers to myTrainData
            // whether or not the training block above created it.
            if (partitionData)
            {
                evaction.Add("trainData", "myTrainData");
            }
            else
            {
                evaction.Add("data", "myData");
            }
            
                evaction.Add("estimator", canonicalName);
                evaction.Add("action", "fit");
                evaction.Add("evaluations", evs);

         

            // The fit action's key, e.g. canonical_7Model, is the name every transform action
            // passes as fittedModel.
            actions.Add(canonicalName + "Model", evaction);



            // evx is one array that every transform action built below shares.
            JArray evx = new JArray();
            action = "transform";
            evx.Add("transformation");


            // There is one transform per partition, keyed canonical_7trainingScore,
            // canonical_7validationScore and canonical_7testScore for flowid 7. These tests repeat
            // the dataset conditions above, but the training test has no funcId clause. Each
            // action names a dataset those blocks were meant to create, so the two sets of
            // conditions must be changed together.
            if (partitionData)
            {
                if ((input["params"]["trainingDataRange"] != null && !string.IsNullOrEmpty(input["params"]["trainingDataRange"].ToString()))
                    || input["params"]["train_rows"].ToObject<int>() > 0)
                {
                    JObject evact = new JObject();
                    evact.Add("data", "myTrainData");
                    evact.Add("fittedModel", canonicalName + "Model");
                    evact.Add("action", action);
                    evact.Add("evaluations", evx);

                    actions.Add(canonicalName + "trainingScore", evact);
                }
                if ((input["params"]["validationDataRange"] != null && !string.IsNullOrEmpty(input["params"]["validationDataRange"].ToString())) || input["params"]["validation_rows"].ToObject<int>() > 0) {
                    JObject evact = new JObject();
                    evact.Add("data", "myValidData");
                    evact.Add("fittedModel", canonicalName + "Model");
                    evact.Add("action", action);
                    evact.Add("evaluations", evx);

                    actions.Add(canonicalName + "validationScore", evact);
                }
                if ((input["params"]["testDataRange"] != null && !string.IsNullOrEmpty(input["params"]["testDataRange"].ToString())) || input["params"]["test_rows"].ToObject<int>() > 0)
                {
                    JObject evact = new JObject();
                    evact.Add("data", "myTestData");
                    evact.Add("fittedModel", canonicalName + "Model");
                    evact.Add("action", action);
                    evact.Add("evaluations", evx);

                    actions.Add(canonicalName + "testScore", evact);
                }

            }
            else
            {
                // Unpartitioned input gets a single transform over myData, keyed e.g.
                // canonical_7Score.
                JObject evact = new JObject();
                evact.Add("data", "myData");
                evact.Add("fittedModel", canonicalName + "Model");
                evact.Add("action", action);
                evact.Add("evaluations", evx);

                actions.Add(canonicalName + "Score", evact);
            }

            // actions holds the fit action first, then the transforms, in insertion order.
            node.Add("actions", actions);

            // The same node instance that was passed in is returned, now holding every key added
            // above.
            return node;
        }
    }
}
