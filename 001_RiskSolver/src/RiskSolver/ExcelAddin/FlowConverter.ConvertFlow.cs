/*
 * Converts a JSON workflow of nodes (flowid, funcId, params, connections, and for groups subnodes
 * and subconnections) into one JSON object of named stages. The work runs in ordered passes over
 * shared dictionaries. First, every flowid in the raw text is replaced with the name niceName
 * gives it, and the text is parsed again. Next, worksheet data is gathered per target into
 * results, and each target's upstream input is recorded in inputArgs. Last, a stage is written
 * into convert for each processing node, with prev taken from inputArgs; each pass depends on what
 * the earlier passes stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        /// <summary>
        /// flow is the workflow JSON text. When connection is non-empty, every Excel datasource
        /// gets "name=" + connection as its connection; when it is empty, the workbook from the
        /// node params goes through cleanWorkbookName instead. modelName is written under "flow"
        /// and falls back to "dmFlow". The result is the serialized convert object.
        /// </summary>
        public static string ConvertFlow(string flow, string connection, string modelName)
        {
            // Every lookup below indexes JSON without null checks, and both Dictionary.Add and
            // JObject.Add throw on a duplicate key. So a missing property, a repeated flowid or a
            // repeated stage name ends here with no partial output, and the caller cannot tell
            // which one it was.
            try
            {
                // The root must hold a "nodes" array. If it doesn't, the foreach below iterates
                // null and throws, which the catch turns into an empty string.
                var jFlow = JObject.Parse(flow);
                var jNodes = jFlow["nodes"];
                // results maps a target flowid (after renaming) to an object with "datasources"
                // and "datasets" built from a data node's worksheet ranges. The third pass clones
                // it as the starting stage for that target.
                Dictionary<string, JObject> results = new Dictionary<string, JObject>();
                // outResults receives one getOutResults entry per node that has at least one
                // connection with a non-empty target, keyed by that node's renamed flowid.
                Dictionary<string, JObject> outResults = new Dictionary<string, JObject>();
                // inputArgs maps a target flowid to the getInputArgs value of the node feeding it.
                // The third pass reads the name of that value's first property as prev, the
                // upstream stage name.
                Dictionary<string, JObject> inputArgs = new Dictionary<string, JObject>();
                // nodeMappings pairs every flowid, both top-level and inside groups, with its
                // funcId. niceName needs both to build the replacement names.
                Dictionary<string, int> nodeMappings = new Dictionary<string, int>();
                foreach (JToken node in jNodes)
                {
                    // Add throws on a repeated flowid, so flowids must be unique across top-level
                    // nodes and all subnodes.
                    nodeMappings.Add(node["flowid"].ToString(), node["funcId"].ToObject<int>());
                    // group is optional here, but the later passes call ToObject on node["group"]
                    // directly, so every top-level node must carry it from then on.
                    if (node["group"] != null && node["group"].ToObject<bool>())
                    {
                        foreach (JToken subnode in node["subnodes"])
                        {
                            nodeMappings.Add(subnode["flowid"].ToString(), subnode["funcId"].ToObject<int>());
                        }
                    }
                }
                // The rename works on the raw text, not on the parsed tree. Each flowid is
                // replaced wherever it appears as a whole quoted string, so the "source" and "target" fields of connections
                // and the flowid fields change together, and the links stay consistent.
                foreach (KeyValuePair<string, int> nodeMapping in nodeMappings)
                {
                    string niceNodeName = niceName(nodeMapping.Key, nodeMapping.Value);
                    // An earlier replacement can change the text, so the check runs against the
                    // current text. If a flowid no longer appears, it is left alone.
                    if (flow.Contains("\"" + nodeMapping.Key + "\""))
                    {
                        flow = flow.Replace("\"" + nodeMapping.Key + "\"", "\"" + niceNodeName + "\"");
                    }
                }
                // Parsing again means all later lookups see the new names. jFlow and jNodes from
                // before the rename are discarded.
                jFlow = JObject.Parse(flow);
                jNodes = jFlow["nodes"];
                // First pass. Only nodes with funcId 1000 or 1001 fill results here. For every
                // node, the first connection with a non-empty target also registers an entry in
                // outResults.
                foreach (JToken node in jNodes)
                {
                    string flowId = node["flowid"].ToString();
                    // Each connections element is an object whose "target" property (and, in the
                    // second pass, "source" property) names another node. A missing target reads
                    // as "" and the connection is skipped.
                    var jConnections = node["connections"] as JArray;
                    // found makes sure outResults.Add runs at most once per node, because a second
                    // Add with the same flowId would throw.
                    var found = false;
                    foreach (JToken c in jConnections.Children())
                    {
                        var prop = c.Children<JProperty>().FirstOrDefault(x => x.Name == "target");
                        string target = prop == null ? "" : prop.Value.ToString();
                        if (target != "")
                        {
                            // The filter searches top-level nodes only. A target that names a
                            // subnode gives a null targetNode.
                            var targetNode = jFlow.SelectToken("$.nodes[?(@.flowid == '" + target + "')]");
                            // Data aimed at a group goes to the group's first subnode. For
                            // example, target "G" with subnodes [S1, S2] becomes "S1". targetNode
                            // still refers to the group itself.
                            if (targetNode != null && targetNode["group"].ToObject<bool>())
                            {
                                foreach (JToken subnode in targetNode["subnodes"])
                                {
                                    target = subnode["flowid"].ToString();
                                    break;
                                }
                            }
                            if (node["funcId"].ToString() == "1000" || node["funcId"].ToString() == "1001")
                            {
                                JToken dataToken = null;
                                // A 1000 node reads its ranges from params directly. A 1001 node
                                // uses params.newData, or params.modelData when newData is missing
                                // or an empty string.
                                if (node["funcId"].ToString() == "1000") {
                                    dataToken = node["params"];
                                } else if (node["params"]["newData"] == null || node["params"]["newData"].ToString() == "")
                                {
                                    dataToken = node["params"]["modelData"];
                                } else
                                {
                                    dataToken = node["params"]["newData"];
                                }
                                // With no data_range at all, the connection is skipped by the
                                // continue below. That skip also bypasses the outResults
                                // registration for it.
                                if (dataToken["data_range"] != null)
                                {
                                    JObject datasources = new JObject();
                                    datasources.Add("type", "excel");
                                    // The same choice between the override connection and the
                                    // workbook is repeated for every Excel datasource in this
                                    // method. For example, connection "Conn1" gives "name=Conn1".
                                    if (string.IsNullOrEmpty(connection))
                                    {
                                        datasources.Add("connection", cleanWorkbookName(dataToken["wkbk"].ToString()));
                                    } else
                                    {
                                        datasources.Add("connection", "name=" + connection);
                                    }
                                    // This reads the funcId of the node looked up before
                                    // redirection, so the target must be a top-level node. A
                                    // funcId from 41 to 59 tags every range cloned from this
                                    // datasource with content "time-series".
                                    var funcId = targetNode["funcId"].ToObject<int>();
                                    if (funcId > 40 && funcId < 60)
                                    {
                                        datasources.Add("content", "time-series");
                                    }
                                    string range = "";
                                    // The single-range layout applies only when data_range is
                                    // non-empty and there is no trainingDataRange. Otherwise the
                                    // partitioned branch below builds separate training,
                                    // validation, test and new-data sources.
                                    if (dataToken["data_range"].ToString() != "" && dataToken["trainingDataRange"] == null)
                                    {
                                        // When has_header is true, the header row is removed by
                                        // StripHeaderRow and headerExists is true. Otherwise the
                                        // range is used as given. For example, worksheet "Data"
                                        // and range "A1:D100" give the selection "Data!A1:D100"
                                        // with headerExists false.
                                        if (dataToken["has_header"] != null && dataToken["has_header"].ToObject<bool>())
                                        {
                                            range = StripHeaderRow(dataToken["data_range"].ToString());
                                            datasources.Add("selection", dataToken["wksheet"].ToString() + "!" + range);
                                            datasources.Add("headerExists", true);
                                        } else
                                        {
                                            range = dataToken["data_range"].ToString();
                                            datasources.Add("selection", dataToken["wksheet"].ToString() + "!" + range);
                                            datasources.Add("headerExists", false);
                                        }
                                        // The shape is {datasources:{msExcelSrc:{...}},
                                        // datasets:{myData:{binding:"msExcelSrc"}}}. The binding
                                        // string must match the datasource key.
                                        JObject datasource = new JObject();
                                        datasource.Add("msExcelSrc", datasources);
                                        JObject data = new JObject();
                                        data.Add("datasources", datasource);
                                        JObject ds = new JObject();
                                        ds.Add("binding", "msExcelSrc");
                                        JObject dset = new JObject();
                                        dset.Add("myData", ds);
                                        data.Add("datasets", dset);
                                        // The first data node to reach a target keeps the entry. A
                                        // later 1000 node never displaces it, but a 1001 node
                                        // always replaces it, because Remove followed by Add
                                        // overwrites the value.
                                        if (!results.ContainsKey(target))
                                        {
                                            results.Add(target, data);
                                        } else if (node["funcId"].ToString() == "1001")
                                        {
                                            results.Remove(target);
                                            results.Add(target, data);
                                        }
                                    } else
                                    {
                                        // Output variable first, then the header names, or the
                                        // input_cols varNames when there is no header, always
                                        // leaving out "Record ID". For example, output_var Y and
                                        // header ["Record ID","X1","X2"] give ["Y","X1","X2"].
                                        JArray colNames = new JArray();
                                        if (dataToken["output_var"] != null && dataToken["output_var"]["varName"] != null)
                                        {
                                            colNames.Add(dataToken["output_var"]["varName"]);
                                        }
                                        if (dataToken["header"] != null)
                                        {
                                            foreach (var h in dataToken["header"])
                                            {
                                                if (h.ToString() != "Record ID")
                                                {
                                                    colNames.Add(h.ToString());
                                                }
                                            }
                                        } else
                                        {
                                            // Without header, input_cols must exist and each of
                                            // its entries must have a varName. Otherwise the loop
                                            // throws.
                                            foreach (var h in dataToken["input_cols"])
                                            {
                                                if (h["varName"].ToString() != "Record ID")
                                                {
                                                    colNames.Add(h["varName"]);
                                                }
                                            }
                                        }
                                        // data starts empty and each partition with rows adds its
                                        // own source/dataset pair. If no partition has rows and
                                        // newDataWorksheet is off, nothing is stored for this
                                        // target.
                                        JObject data = new JObject();
                                        data["datasources"] = new JObject();
                                        data["datasets"] = new JObject();
                                        // train_rows must be present: a missing value throws on
                                        // ToObject. Only a positive count adds the
                                        // msTrainingSrc/myTrainData pair.
                                        var trainRows = dataToken["train_rows"].ToObject<int>();
                                        if (trainRows > 0)
                                        {
                                            // Each partition clones the shared
                                            // type/connection/content block before adding its own
                                            // selection. Adding "selection" twice to the same
                                            // JObject would throw.
                                            JObject trainDatasource = (JObject)datasources.DeepClone();
                                            // Partition ranges have their first column stripped
                                            // and are marked headerExists false. Column names come
                                            // from the explicit colNames list instead.
                                            range = StripFirstCol(dataToken["trainingDataRange"].ToString());
                                            trainDatasource.Add("selection", dataToken["wksheet"].ToString() + "!" + range);
                                            trainDatasource.Add("headerExists", false);
                                            data["datasources"]["msTrainingSrc"] = trainDatasource;
                                            JObject trainDataset = new JObject();
                                            trainDataset.Add("binding", "msTrainingSrc");
                                            trainDataset.Add("colNames", colNames);
                                            data["datasets"]["myTrainData"] = trainDataset;
                                            // data is stored by reference, so partitions added
                                            // after this one still reach the stored entry. The
                                            // repeated checks in the later partitions only matter
                                            // when an earlier partition had no rows.
                                            if (!results.ContainsKey(target))
                                            {
                                                results.Add(target, data);
                                            }
                                            else if (node["funcId"].ToString() == "1001")
                                            {
                                                results.Remove(target);
                                                results.Add(target, data);
                                            }
                                        }
                                        // validation_rows and test_rows follow the same rule as
                                        // train_rows: they are required, and only a positive count
                                        // adds a pair.
                                        var validationRows = dataToken["validation_rows"].ToObject<int>();
                                        if (validationRows > 0)
                                        {
                                            JObject validationDatasource = (JObject)datasources.DeepClone();
                                            range = StripFirstCol(dataToken["validationDataRange"].ToString());
                                            validationDatasource.Add("selection", dataToken["wksheet"].ToString() + "!" + range);
                                            validationDatasource.Add("headerExists", false);
                                            data["datasources"]["msValidationSrc"] = validationDatasource;
                                            JObject validationDataset = new JObject();
                                            validationDataset.Add("binding", "msValidationSrc");
                                            validationDataset.Add("colNames", colNames);
                                            data["datasets"]["myValidData"] = validationDataset;
                                            if (!results.ContainsKey(target))
                                            {
                                                results.Add(target, data);
                                            }
                                            else if (node["funcId"].ToString() == "1001")
                                            {
                                                results.Remove(target);
                                                results.Add(target, data);
                                            }
                                        }
                                        var testRows = dataToken["test_rows"].ToObject<int>();
                                        if (testRows > 0)
                                        {
                                            JObject testDatasource = (JObject)datasources.DeepClone();
                                            range = StripFirstCol(dataToken["testDataRange"].ToString());
                                            testDatasource.Add("selection", dataToken["wksheet"].ToString() + "!" + range);
                                            testDatasource.Add("headerExists", false);
                                            data["datasources"]["msTestSrc"] = testDatasource;
                                            JObject testDataset = new JObject();
                                            testDataset.Add("binding", "msTestSrc");
                                            testDataset.Add("colNames", colNames);
                                            data["datasets"]["myTestData"] = testDataset;
                                            if (!results.ContainsKey(target))
                                            {
                                                results.Add(target, data);
                                            }
                                            else if (node["funcId"].ToString() == "1001")
                                            {
                                                results.Remove(target);
                                                results.Add(target, data);
                                            }
                                        }
                                        // The new-data range takes its worksheet and range from
                                        // newDataWorksheetParams rather than from wksheet. It has
                                        // both the header row and the first column stripped.
                                        if (dataToken["newDataWorksheet"] != null && dataToken["newDataWorksheet"].ToObject<bool>())
                                        {
                                            JObject newDatasource = (JObject)datasources.DeepClone();
                                            range = StripFirstCol(StripHeaderRow(dataToken["newDataWorksheetParams"]["newDataRange"].ToString()));
                                            newDatasource.Add("selection", dataToken["newDataWorksheetParams"]["newDataWorksheet"].ToString() + "!" + range);
                                            newDatasource.Add("headerExists", false);
                                            data["datasources"]["msNewDataSrc"] = newDatasource;
                                            JObject newDataset = new JObject();
                                            newDataset.Add("binding", "msNewDataSrc");
                                            newDataset.Add("colNames", colNames);
                                            data["datasets"]["myNewData"] = newDataset;
                                            if (!results.ContainsKey(target))
                                            {
                                                results.Add(target, data);
                                            }
                                            else if (node["funcId"].ToString() == "1001")
                                            {
                                                results.Remove(target);
                                                results.Add(target, data);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            // Data nodes reach this point only when their connection was handled
                            // above. Processing nodes reach it for every connection with a
                            // non-empty target. Either way, only the first such connection
                            // registers the node.
                            if (!found)
                            {
                                outResults.Add(flowId, getOutResults((JObject)node));
                            }
                            found = true;
                        }
                    }
                }
                // Second pass. For every processing node, each downstream target gets the input
                // arguments of the node that feeds it. Data nodes are excluded because their
                // targets get their data from results.
                foreach (JToken node in jNodes)
                {
                    if (node["funcId"].ToString() != "1000" && node["funcId"].ToString() != "1001")
                    {
                        JArray jConnections = null;
                        bool groupConnections = false;
                        // For a group, the outer connections are appended to the subconnections
                        // array, which changes that array inside jFlow. The merged list then
                        // covers links between subnodes and links leaving the group. Every group
                        // must carry subconnections.
                        if (node["group"].ToObject<bool>())
                        {
                            jConnections = node["subconnections"] as JArray;
                            var gConnections = node["connections"] as JArray;
                            jConnections.Merge(gConnections);
                            groupConnections = true;
                        }
                        else
                        {
                            jConnections = node["connections"] as JArray;
                        }
                        foreach (JToken c in jConnections.Children())
                        {
                            var prop = c.Children<JProperty>().FirstOrDefault(x => x.Name == "target");
                            string target = prop == null ? "" : prop.Value.ToString();
                            // Same redirection as in the first pass: a target that is a group
                            // becomes that group's first subnode.
                            var targetNode = jFlow.SelectToken("$.nodes[?(@.flowid == '" + target + "')]");
                            if (targetNode != null && targetNode["group"].ToObject<bool>())
                            {
                                foreach (JToken subnode in targetNode["subnodes"])
                                {
                                    target = subnode["flowid"].ToString();
                                    break;
                                }
                            }
                            // sourceGroup is true only when the connection's source is a top-level
                            // group. A subnode source or an unknown source leaves it false.
                            var sourceGroup = false;
                            var prop2 = c.Children<JProperty>().FirstOrDefault(x => x.Name == "source");
                            string source = prop2 == null ? "" : prop2.Value.ToString();
                            var sourceNode = jFlow.SelectToken("$.nodes[?(@.flowid == '" + source + "')]");
                            if (sourceNode != null && sourceNode["group"].ToObject<bool>())
                            {
                                sourceGroup = true;
                            }
                            // Only the first connection reaching a target is recorded, which also
                            // keeps inputArgs.Add from throwing on a repeat. Connections with an
                            // empty target are ignored.
                            if (target != "" && !inputArgs.ContainsKey(target))
                            {
                                if (groupConnections)
                                {
                                    if (sourceGroup)
                                    {
                                        // When the source is a group, its output is taken from the
                                        // last subnode. If that last subnode has funcId 100, the
                                        // one before it is used instead. For example, [A, B,
                                        // C(100)] gives B. A group ending in funcId 100 therefore
                                        // needs at least two subnodes.
                                        var subnodes = sourceNode["subnodes"] as JArray;
                                        if (subnodes.Last()["funcId"].ToObject<int>() != 100)
                                        {
                                            inputArgs.Add(target, getInputArgs((JObject)subnodes.Last()));
                                        }
                                        else
                                        {
                                            inputArgs.Add(target, getInputArgs((JObject)subnodes[subnodes.Count - 2]));
                                        }
                                    }
                                    else
                                    {
                                        var prop23 = c.Children<JProperty>().FirstOrDefault(x => x.Name == "source");
                                        string source2 = prop23 == null ? "" : prop23.Value.ToString();
                                        // The source is looked up first among this group's own
                                        // subnodes and then among top-level nodes.
                                        var sourceNode2 = node.SelectToken("$.subnodes[?(@.flowid == '" + source2 + "')]");
                                        if (sourceNode2 == null)
                                        {
                                            sourceNode2 = jFlow.SelectToken("$.nodes[?(@.flowid == '" + source2 + "')]");
                                        }
                                        // A link from a data node inside a group records nothing,
                                        // so that target's data comes only from results.
                                        if (sourceNode2["funcId"].ToObject<int>() != 1000 && sourceNode2["funcId"].ToObject<int>() != 1001)
                                        {
                                            inputArgs.Add(target, getInputArgs((JObject)sourceNode2));
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside groups, the upstream is this node itself unless the
                                    // connection's source is a group. In that case it is the
                                    // group's last subnode, with no funcId 100 exception here.
                                    if (sourceGroup)
                                    {
                                        var subnodes = sourceNode["subnodes"] as JArray;
                                        inputArgs.Add(target, getInputArgs((JObject)subnodes.Last()));
                                    }
                                    else
                                    {
                                        inputArgs.Add(target, getInputArgs((JObject)node));
                                    }
                                }
                            }
                        }
                    }
                }
                // Third pass. Stages are added to convert under their own names, in node order,
                // and "flow" is the first property.
                var convert = new JObject();
                if (string.IsNullOrEmpty(modelName))
                {
                    modelName = "dmFlow";
                }
                convert.Add("flow", modelName);
                foreach (JToken node in jNodes)
                {
                    if (node["funcId"].ToString() != "1000" && node["funcId"].ToString() != "1001")
                    {
                        // These flags are set while walking the subnodes in order, so they affect
                        // only later subnodes. A funcId 17 subnode must come before the funcId 100
                        // subnode for scoring to be routed to trainName.
                        bool trainTrigger = false;
                        bool inSample = false;
                        string trainName = "";
                        if (node["group"].ToObject<bool>())
                        {
                            foreach (JToken subnode in node["subnodes"])
                            {
                                // stage starts as the existing convert entry, for example one a
                                // scoring step already attached a data source to. Otherwise it
                                // starts as a new object. A results clone takes precedence
                                // whenever this subnode received worksheet data.
                                var key = subnode["flowid"].ToString();
                                JObject stage = null;
                                if (convert[key] == null)
                                {
                                    stage = new JObject();
                                }
                                else
                                {
                                    stage = (JObject)convert[key];
                                }
                                if (results.ContainsKey(key))
                                {
                                    stage = (JObject)results[key].DeepClone();
                                }
                                var prev = "";
                                // prev stays "" when no upstream was recorded in the second pass.
                                if (inputArgs.ContainsKey(key))
                                {
                                    prev = ((JProperty)inputArgs[key].First).Name;
                                }
                                if (subnode["funcId"].ToString() == "90")
                                {
                                    inSample = true;
                                }
                                if (subnode["funcId"].ToString() == "17")
                                {
                                    trainTrigger = true;
                                    trainName = subnode["flowid"].ToString();
                                }
                                // A funcId 100 subnode creates no stage of its own. It attaches a
                                // new-data source and a scoring action to the upstream stage, or
                                // to the trainName stage when a funcId 17 subnode came earlier.
                                if (subnode["funcId"].ToString() == "100")
                                {
                                    // readPrev is searched only among this group's subnodes. It
                                    // must exist and carry params.newDataWorksheetParams and
                                    // params.input_cols, and params.wkbk as well when no
                                    // connection is given.
                                    var readPrev = node.SelectToken("$.subnodes[?(@.flowid == '" + prev + "')]");
                                    var datasources = new JObject();
                                    datasources.Add("type", "excel");
                                    if (string.IsNullOrEmpty(connection))
                                    {
                                        datasources.Add("connection", cleanWorkbookName(readPrev["params"]["wkbk"].ToString()));
                                    }
                                    else
                                    {
                                        datasources.Add("connection", "name=" + connection);
                                    }
                                    var range = "";
                                    var param = readPrev["params"]["newDataWorksheetParams"];
                                    // When newHasHeader is true, the header row is stripped and
                                    // headerExists is true. Otherwise the range is used as given
                                    // and headerExists is false.
                                    if (param["newHasHeader"] != null && param["newHasHeader"].ToObject<bool>())
                                    {
                                        range = StripHeaderRow(param["newDataRange"].ToString());
                                        datasources.Add("selection", param["newDataWorksheet"].ToString() + "!" + range);
                                        datasources.Add("headerExists", true);
                                    } else
                                    {
                                        range = param["newDataRange"].ToString();
                                        datasources.Add("selection", param["newDataWorksheet"].ToString() + "!" + range);
                                        datasources.Add("headerExists", false);
                                    }
                                    // Inside a group the binding is the fixed name "myNewSrc". A
                                    // second scoring step on the same upstream stage overwrites
                                    // the first one's source and dataset.
                                    JObject ds = new JObject();
                                    ds.Add("binding", "myNewSrc");
                                    // Column names are the input_cols varNames followed by any
                                    // cat_cols varNames, with "Record ID" left out in both.
                                    var colNames = new JArray();
                                    foreach (var h in readPrev["params"]["input_cols"])
                                    {
                                        if (h["varName"].ToString() != "Record ID")
                                        {
                                            colNames.Add(h["varName"]);
                                        }
                                    }
                                    if (readPrev["params"]["cat_cols"] != null)
                                    {
                                        foreach (var h in readPrev["params"]["cat_cols"])
                                        {
                                            if (h["varName"].ToString() != "Record ID")
                                            {
                                                colNames.Add(h["varName"]);
                                            }
                                        }
                                    }
                                    // colNames is supplied only when newHasHeader is explicitly
                                    // false. selectedCols is always set. With newHasHeader absent,
                                    // headerExists is false and no colNames are given.
                                    if (param["newHasHeader"] != null && !param["newHasHeader"].ToObject<bool>())
                                    {
                                        ds.Add("colNames", colNames);
                                    }
                                    ds.Add("selectedCols", colNames);
                                    if (!trainTrigger)
                                    {
                                        // Three cases. With no stage yet, one is created holding
                                        // only datasources and datasets. With a stage that lacks
                                        // datasources, both blocks are added. Otherwise the
                                        // myNewSrc and myNewData keys are assigned through the
                                        // indexer, which replaces rather than throws.
                                        if (convert[prev] == null)
                                        {
                                            JObject dset = new JObject();
                                            dset.Add("myNewData", ds);
                                            JObject datasource = new JObject();
                                            datasource.Add("myNewSrc", datasources);
                                            JObject data = new JObject();
                                            data.Add("datasources", datasource);
                                            data.Add("datasets", dset);
                                            convert.Add(prev, data);
                                        }
                                        else if (convert[prev]["datasources"] == null)
                                        {
                                            JObject dset = new JObject();
                                            dset.Add("myNewData", ds);
                                            JObject datasource = new JObject();
                                            datasource.Add("myNewSrc", datasources);
                                            convert[prev]["datasources"] = datasource;
                                            convert[prev]["datasets"] = dset;                                                                                   
                                        }
                                        else
                                        {
                                            convert[prev]["datasources"]["myNewSrc"] = datasources;
                                            convert[prev]["datasets"]["myNewData"] = ds;
                                        }
                                    } else
                                    {
                                        if (convert[trainName] == null)
                                        {
                                            JObject dset = new JObject();
                                            dset.Add("myNewData", ds);
                                            JObject datasource = new JObject();
                                            datasource.Add("myNewSrc", datasources);
                                            JObject data = new JObject();
                                            data.Add("datasources", datasource);
                                            data.Add("datasets", dset);
                                            convert.Add(trainName, data);
                                        }
                                        else if (convert[trainName]["datasources"] == null)
                                        {
                                            JObject dset = new JObject();
                                            dset.Add("myNewData", ds);
                                            JObject datasource = new JObject();
                                            datasource.Add("myNewSrc", datasources);
                                            convert[trainName]["datasources"] = datasource;
                                            convert[trainName]["datasets"] = dset;
                                        }
                                        else
                                        {
                                            convert[trainName]["datasources"]["myNewSrc"] = datasources;
                                            convert[trainName]["datasets"]["myNewData"] = ds;
                                            // When a funcId 90 subnode came earlier, the
                                            // training-range source msExcelSrc is dropped from the
                                            // trainName stage. The new-data source is left as its
                                            // Excel source.
                                            if (convert[trainName]["datasources"]["msExcelSrc"] != null && inSample)
                                            {
                                                (((JObject)convert[trainName]["datasources"]).Property("msExcelSrc")).Remove();
                                            }
                                        }
                                    }
                                    JObject action = new JObject();
                                    if (!trainTrigger)
                                    {
                                        // The scoring action reads myNewData when the upstream
                                        // stage has it in datasets or in inputParameters.
                                        // Otherwise it reads myData.
                                        if (convert[prev]["datasets"] != null && convert[prev]["datasets"]["myNewData"] != null 
                                            || convert[prev]["inputParameters"] != null && convert[prev]["inputParameters"]["myNewData"] != null)
                                        {
                                            action.Add("data", "myNewData");
                                        }
                                        else
                                        {
                                            action.Add("data", "myData");
                                        }
                                        // The fitted model is referenced by name: prev "Tree1"
                                        // gives "Tree1Model".
                                        action.Add("fittedModel", prev + "Model");
                                        // With no scoreType, the group node's own funcId decides.
                                        // 20, 21 or 600 and above give predict/prediction;
                                        // anything else gives transform/transformation. For
                                        // example, a group with funcId 601 predicts. A funcId that
                                        // fails TryParse leaves num at 0 and transforms.
                                        if (string.IsNullOrEmpty(subnode["params"].ToString()) || subnode["params"]["scoreType"] == null)
                                        {
                                            int num;
                                            Int32.TryParse(node["funcId"].ToString(), out num);
                                            if (num == 20 || num  == 21 || num >= 600)
                                            {
                                                action.Add("action", "predict");
                                                var evaluations = new JArray();
                                                evaluations.Add("prediction");
                                                action.Add("evaluations", evaluations);
                                            }
                                            else
                                            {
                                                action.Add("action", "transform");
                                                var evaluations = new JArray();
                                                evaluations.Add("transformation");
                                                action.Add("evaluations", evaluations);
                                            }
                                        }
                                        else if (subnode["params"]["scoreType"].ToString() == "regression" || subnode["params"]["scoreType"].ToString() == "classification"
                                            || subnode["params"]["scoreType"].ToString() == "clustering")
                                        {
                                            action.Add("action", "predict");
                                            var evaluations = new JArray();
                                            evaluations.Add("prediction");
                                            action.Add("evaluations", evaluations);
                                        }
                                        else
                                        {
                                            action.Add("action", "transform");
                                            var evaluations = new JArray();
                                            evaluations.Add("transformation");
                                            action.Add("evaluations", evaluations);
                                        }
                                        // The action is keyed by the group's flowid inside the
                                        // upstream stage's actions. Indexer assignment replaces an
                                        // earlier action with the same key.
                                        if (convert[prev]["actions"] != null)
                                        {
                                            convert[prev]["actions"][((JObject)node)["flowid"].ToString()] = action;
                                        } else
                                        {
                                            JObject actions = new JObject();
                                            actions.Add(((JObject)node)["flowid"].ToString(), action);
                                            convert[prev]["actions"] = actions;
                                        }
                                    } else
                                    {
                                        // With a train trigger, two actions are built. One is a
                                        // transform on the trainName stage with its own model. The
                                        // other runs on the upstream stage with prev's model, and
                                        // funcId decides predict or transform as above.
                                        JObject skAction = new JObject();
                                        skAction.Add("data", "myNewData");
                                        skAction.Add("fittedModel", trainName + "Model");
                                        skAction.Add("action", "transform");
                                        var skEvaluations = new JArray();
                                        skEvaluations.Add("transformation");
                                        skAction.Add("evaluations", skEvaluations);
                                        // The trainName action is added only when that stage has
                                        // no actions yet. Existing actions are left as they are.
                                        if (convert[trainName]["actions"] == null)
                                        {
                                            JObject trainActions = new JObject();
                                            trainActions.Add(((JObject)node)["flowid"].ToString(), skAction);
                                            convert[trainName]["actions"] = trainActions;
                                        }
                                        JObject prevAction = new JObject();
                                        prevAction.Add("data", "myNewData");
                                        prevAction.Add("fittedModel", prev + "Model");
                                        int num;
                                        Int32.TryParse(node["funcId"].ToString(), out num);
                                        if (num == 20 || num == 21 || num >= 600)
                                        {
                                            prevAction.Add("action", "predict");
                                            var evaluations = new JArray();
                                            evaluations.Add("prediction");
                                            prevAction.Add("evaluations", evaluations);
                                        }
                                        else
                                        {
                                            prevAction.Add("action", "transform");
                                            var evaluations = new JArray();
                                            evaluations.Add("transformation");
                                            prevAction.Add("evaluations", evaluations);
                                        }
                                        if (convert[prev]["actions"] != null)
                                        {
                                            convert[prev]["actions"][((JObject)subnode)["flowid"].ToString()] = prevAction;
                                        }
                                        else
                                        {
                                            JObject prevActions = new JObject();
                                            prevActions.Add(((JObject)node)["flowid"].ToString(), prevAction);
                                            convert[prev]["actions"] = prevActions;
                                        }
                                    }
                                } else
                                {
                                    // For ordinary subnodes, the upstream stage's actions are
                                    // passed to every stage builder below. They are null when
                                    // there is no prev or no stage under it.
                                    JToken actions = null;
                                    if (!string.IsNullOrEmpty(prev) && convert[prev] != null)
                                    {
                                        actions = convert[prev]["actions"];
                                    }
                                    // For funcId 20 or 21 with normalizeData set, a
                                    // "<flowid>normalize" stage is inserted first. For example,
                                    // "Knn1" gives "Knn1normalize". prev is then switched to it,
                                    // its actions are used, and stage is reset to an empty object.
                                    // So the main stage chains onto the normalize stage instead of
                                    // reusing the data clone.
                                    if (subnode["funcId"].ToString() == "20" || subnode["funcId"].ToString() == "21")
                                    {
                                        if (subnode["params"]["normalizeData"] != null && subnode["params"]["normalizeData"].ToObject<bool>())
                                        {
                                            // When the normalize entry already exists,
                                            // normalizeData is still called but its return value
                                            // is not stored.
                                            if (convert[subnode["flowid"].ToString() + "normalize"] == null)
                                            {
                                                convert.Add(subnode["flowid"].ToString() + "normalize", normalizeData(stage, subnode, inputArgs, connection, prev, actions));
                                            } else
                                            {
                                                normalizeData(stage, subnode, inputArgs, connection, prev, actions);

                                            }
                                            prev = subnode["flowid"].ToString() + "normalize";
                                            actions = actions = convert[prev]["actions"];
                                            stage = new JObject();
                                        }
                                    }             
                                    // When an entry for this flowid already exists, stage refers
                                    // to it unless results supplied a clone. CreateStage's return
                                    // value is then not stored.
                                    if (convert[subnode["flowid"].ToString()] == null)
                                    {
                                        convert.Add(subnode["flowid"].ToString(), CreateStage(stage, subnode, inputArgs, connection, prev, actions));
                                    } else
                                    {
                                        CreateStage(stage, subnode, inputArgs, connection, prev, actions);
                                    }
                                    // For funcId 603 or 701 with a non-empty fsParams.fsMethod, an
                                    // extra "wrap<flowid>" stage is added. convert.Add throws if
                                    // that name is already present.
                                    if (subnode["funcId"].ToString() == "603" 
                                        || subnode["funcId"].ToString() == "701")
                                    {
                                        if (subnode["params"] != null && subnode["params"]["fsParams"] != null
                                                    && subnode["params"]["fsParams"]["fsMethod"] != null
                                                    && !string.IsNullOrEmpty(subnode["params"]["fsParams"]["fsMethod"].ToString()))
                                        {
                                            var sparams = new JObject();
                                            if (results.ContainsKey(key))
                                            {
                                                sparams = (JObject)results[key].DeepClone();
                                            }
                                            convert.Add("wrap" + subnode["flowid"].ToString(), wrapping(sparams, subnode, inputArgs, connection, prev, actions));
                                        }
                                    }
                                    // A funcId 601 subnode must have params.displayParams, or this
                                    // check throws. When showCVAModel is true, an extra
                                    // "canonical<flowid>" stage is added.
                                    if (subnode["funcId"].ToString() == "601" && subnode["params"]["displayParams"]["showCVAModel"] != null && subnode["params"]["displayParams"]["showCVAModel"].ToObject<bool>())
                                    {
                                        var sparams = new JObject();
                                        if (results.ContainsKey(key))
                                        {
                                            sparams = (JObject)results[key].DeepClone();
                                        }
                                        convert.Add("canonical" + subnode["flowid"].ToString(), canonical(sparams, subnode, inputArgs, connection, prev, actions));

                                    }
                                }
                                // Every funcId 200 subnode must carry params.performLSI. When it
                                // is true, a stage named flowid + "1" is added. A scoring node
                                // whose modelWorksheet starts with "LSA_" aims at that name.
                                if (subnode["funcId"].ToString() == "200" && subnode["params"]["performLSI"].ToObject<bool>())
                                {
                                    convert.Add(subnode["flowid"].ToString() + "1", CreateLSI(subnode));
                                }
                            }
                        }
                        else
                        {
                            // A top-level processing node is set up the same way as a group
                            // subnode: the existing entry or a new object, replaced by a results
                            // clone when one exists.
                            var key = node["flowid"].ToString();
                            JObject stage = null;
                            if (convert[key] == null)
                            {
                                stage = new JObject();
                            }
                            else
                            {
                                stage = (JObject)convert[key];
                            }
                            if (results.ContainsKey(key))
                            {
                                stage = (JObject)results[key].DeepClone();
                            }
                            var prev = "";
                            if (inputArgs.ContainsKey(key))
                            {
                                prev = ((JProperty)inputArgs[key].First).Name;
                                // When prev names a group, it is redirected to the group's first
                                // subnode. This matches the redirection used in the earlier
                                // passes.
                                var prevNode = jFlow.SelectToken("$.nodes[?(@.flowid == '" + prev + "')]");
                                if (prevNode != null && prevNode["group"].ToObject<bool>())
                                {
                                    foreach (JToken subnode in prevNode["subnodes"])
                                    {
                                        prev = subnode["flowid"].ToString();
                                        break;
                                    }
                                }
                            }
                            if (node["funcId"].ToString() == "100")
                            {
                                // A model worksheet named with the "LSA_" prefix sends scoring to
                                // the stage CreateLSI produced. For example, prev "Text1" becomes
                                // "Text11".
                                if (node["params"] != null && node["params"]["modelWorksheet"] != null && node["params"]["modelWorksheet"].ToString().StartsWith("LSA_"))
                                {
                                    prev += "1";
                                }
                                // The upstream is searched among top-level nodes and then in every
                                // node's subnodes. If it is still null, scoring uses a model read
                                // from the worksheet (the pmml branch below) instead of prev's
                                // fitted model.
                                var prevNode = jFlow.SelectToken("$.nodes[?(@.flowid == '" + prev + "')]");
                                if (prevNode == null)
                                {
                                    foreach (JToken aNode in jFlow["nodes"])
                                    {
                                        if (aNode["subnodes"] != null)
                                        {
                                            foreach (JToken subnode in aNode["subnodes"])
                                            {
                                                if (subnode["flowid"].ToString() == prev)
                                                {
                                                    prevNode = subnode;
                                                    break;
                                                }
                                            }
                                        }
                                        if (prevNode != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                                var datasource = new JObject();
                                datasource.Add("type", "excel");
                                if (string.IsNullOrEmpty(connection))
                                {
                                    datasource.Add("connection", cleanWorkbookName(node["params"]["wkbk"].ToString()));
                                }
                                else
                                {
                                    datasource.Add("connection", "name=" + connection);
                                }
                                var range = "";
                                var param = node["params"]["newDataWorksheetParams"];
                                if (param["newHasHeader"] != null && param["newHasHeader"].ToObject<bool>())
                                {
                                    range = StripHeaderRow(param["newDataRange"].ToString());
                                    datasource.Add("selection", param["newDataWorksheet"].ToString() + "!" + range);
                                    datasource.Add("headerExists", true);
                                }
                                else
                                {
                                    range = param["newDataRange"].ToString();
                                    datasource.Add("selection", param["newDataWorksheet"].ToString() + "!" + range);
                                    datasource.Add("headerExists", false);
                                }
                                JObject ds = new JObject();
                                // Source and dataset names carry this node's flowid, so several
                                // scoring nodes can share one upstream stage without overwriting
                                // each other. For example, "Score1" gives "myNewSrcScore1" and
                                // "myNewDataScore1".
                                ds.Add("binding", "myNewSrc" + node["flowid"]);
                                var colNames = new JArray();
                                foreach (var h in node["params"]["input_cols"])
                                {
                                    if (h["varName"].ToString() != "Record ID")
                                    {
                                        colNames.Add(h["varName"]);
                                    }
                                }
                                if (param["newHasHeader"] != null && !param["newHasHeader"].ToObject<bool>())
                                {
                                    ds.Add("colNames", colNames);
                                }
                                ds.Add("selectedCols", colNames);
                                // With no upstream, prev falls back to this node's own key, and
                                // that stage receives the new-data source, the actions and any
                                // model source.
                                if (convert[prev] == null)
                                {
                                    if (String.IsNullOrEmpty(prev))
                                    {
                                        prev = key;
                                    }
                                    JObject dset = new JObject();
                                    dset.Add("myNewData" + node["flowid"].ToString(), ds);
                                    JObject datasource2 = new JObject();
                                    datasource2.Add("myNewSrc" + node["flowid"].ToString(), datasource);
                                    JObject data = new JObject();
                                    data.Add("datasources", datasource2);
                                    data.Add("datasets", dset);
                                    convert.Add(prev, data);
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(prev))
                                    {
                                        prev = key;
                                    }
                                    if (convert[prev]["datasources"] == null)
                                    {
                                        JObject dset = new JObject();
                                        dset.Add("myNewData" + node["flowid"].ToString(), ds);
                                        JObject datasource2 = new JObject();
                                        datasource2.Add("myNewSrc" + node["flowid"].ToString(), datasource);
                                        convert[prev]["datasources"] = datasource2;
                                        convert[prev]["datasets"] = dset;
                                    }
                                    else
                                    {

                                        convert[prev]["datasources"]["myNewSrc" + node["flowid"].ToString()] = datasource;
                                        convert[prev]["datasets"]["myNewData" + node["flowid"].ToString()] = ds;
                                    }
                                }
                                JObject action = new JObject();
                                action.Add("data", "myNewData" + node["flowid"].ToString());
                                // Without an upstream node, a "pmmlModelSrc" datasource is added
                                // that reads modelWorksheet!pmmlRange, and "myModel" is bound to
                                // it. Missing parts become empty through ?., so a modelWorksheet
                                // of "M" with no pmmlRange gives "M!".
                                if (prevNode == null)
                                {
                                    JObject pmmlDatasource = new JObject();
                                    pmmlDatasource.Add("type", "excel");
                                    pmmlDatasource.Add("content", "pmml-model");
                                    if (string.IsNullOrEmpty(connection))
                                    {
                                        pmmlDatasource.Add("connection", cleanWorkbookName(node["params"]["wkbk"].ToString()));
                                    }
                                    else
                                    {
                                        pmmlDatasource.Add("connection", "name=" + connection);
                                    }
                                    pmmlDatasource.Add("selection", node["params"]["modelWorksheet"]?.ToString() + "!" + node["params"]["pmmlRange"]?.ToString());
                                    // datasources is always present on convert[prev] here, because
                                    // the block above has just created or filled it.
                                    convert[prev]["datasources"]["pmmlModelSrc"] = pmmlDatasource;
                                    JObject fittedModel = new JObject();
                                    fittedModel.Add("binding", "pmmlModelSrc");
                                    JObject fModel = new JObject();
                                    fModel.Add("myModel", fittedModel);
                                    convert[prev]["fittedModel"] = fModel;
                                    action.Add("fittedModel", "myModel");
                                    // A missing scoreType, or regression, classification or
                                    // clustering, gives predict. Other values give transform. With
                                    // simulation on, both kinds add the same three simulation
                                    // evaluations after the first one.
                                    if (node["params"]["scoreType"] == null || node["params"]["scoreType"].ToString() == "regression"
                                        || node["params"]["scoreType"].ToString() == "classification" || node["params"]["scoreType"].ToString() == "clustering")
                                    {
                                        action.Add("action", "predict");
                                        var evaluations = new JArray();
                                        evaluations.Add("prediction");
                                        if (node["params"]["simulation"] != null && node["params"]["simulation"].ToObject<bool>())
                                        {
                                            evaluations.Add("simulationLog");
                                            evaluations.Add("simulationPrediction");
                                            evaluations.Add("simulationData");
                                        }
                                        action.Add("evaluations", evaluations);
                                    }
                                    else
                                    {
                                        action.Add("action", "transform");
                                        var evaluations = new JArray();
                                        evaluations.Add("transformation");
                                        if (node["params"]["simulation"] != null && node["params"]["simulation"].ToObject<bool>())
                                        {
                                            evaluations.Add("simulationLog");
                                            evaluations.Add("simulationPrediction");
                                            evaluations.Add("simulationData");
                                        }
                                        action.Add("evaluations", evaluations);
                                    }
                                }
                                else
                                {
                                    // A known upstream node means the model is the one fitted by
                                    // that stage, referenced as prev + "Model".
                                    action.Add("fittedModel", prev + "Model");
                                    if (node["params"]["scoreType"] == null || (node["params"]["scoreType"] != null && node["params"]["scoreType"].ToString() == "regression")
                                        || node["params"]["scoreType"].ToString() == "classification" || node["params"]["scoreType"].ToString() == "clustering")
                                    {
                                        action.Add("action", "predict");
                                        var evaluations = new JArray();
                                        evaluations.Add("prediction");
                                        if (node["params"]["simulation"] != null && node["params"]["simulation"].ToObject<bool>())
                                        {
                                            evaluations.Add("simulationLog");
                                            evaluations.Add("simulationPrediction");
                                            evaluations.Add("simulationData");
                                        }
                                        action.Add("evaluations", evaluations);
                                    }
                                    else
                                    {
                                        action.Add("action", "transform");
                                        var evaluations = new JArray();
                                        evaluations.Add("transformation");
                                        if (node["params"]["simulation"] != null && node["params"]["simulation"].ToObject<bool>())
                                        {
                                            evaluations.Add("simulationLog");
                                            evaluations.Add("simulationPrediction");
                                            evaluations.Add("simulationData");
                                        }
                                        action.Add("evaluations", evaluations);
                                    }
                                }
                                // The action is keyed by this node's flowid. Indexer assignment
                                // replaces an earlier action with the same key.
                                if (convert[prev]["actions"] != null)
                                {
                                    convert[prev]["actions"][node["flowid"].ToString()] = action;
                                }
                                else
                                {
                                    JObject actions = new JObject();
                                    actions.Add(node["flowid"].ToString(), action);
                                    convert[prev]["actions"] = actions;
                                }
                                // Simulation settings come from trainDataParams.simulationParams
                                // through SimParams. They are written under
                                // estimator.<prev>.simulation of the upstream stage, which must
                                // already hold that object, or the assignment throws.
                                if (node["params"]["simulation"] != null && node["params"]["simulation"].ToObject<bool>())
                                {
                                    JObject sims = new JObject();
                                    sims = SimParams(sims, node["params"]["trainDataParams"]["simulationParams"]);
                                    convert[prev]["estimator"][prev]["simulation"] = sims;
                                }
                            }
                            else
                            {
                                // Processing nodes outside groups go through the same normalize,
                                // stage, wrap and canonical steps as subnodes, with node in place
                                // of subnode.
                                JToken actions = null;
                                if (!string.IsNullOrEmpty(prev) && convert[prev] != null)
                                {
                                    actions = convert[prev]["actions"];
                                }
                                if (node["funcId"].ToString() == "20" || node["funcId"].ToString() == "21")
                                {
                                    if (node["params"]["normalizeData"] != null && node["params"]["normalizeData"].ToObject<bool>())
                                    {
                                        if (convert[node["flowid"].ToString() + "normalize"] == null)
                                        {
                                            convert.Add(node["flowid"].ToString() + "normalize", normalizeData(stage, node, inputArgs, connection, prev, actions));
                                        }
                                        else
                                        {
                                            normalizeData(stage, node, inputArgs, connection, prev, actions);

                                        }
                                        prev = node["flowid"].ToString() + "normalize";
                                        actions = actions = convert[prev]["actions"];
                                        stage = new JObject();
                                    }
                                }
                                if (convert[node["flowid"].ToString()] == null)
                                {
                                    convert.Add(node["flowid"].ToString(), CreateStage(stage, node, inputArgs, connection, prev, actions));
                                }
                                else
                                {
                                    CreateStage(stage, node, inputArgs, connection, prev, actions);
                                }
                                if (node["funcId"].ToString() == "603"
                                        || node["funcId"].ToString() == "701")
                                {
                                    if (node["params"] != null && node["params"]["fsParams"] != null
                                                && node["params"]["fsParams"]["fsMethod"] != null
                                                && !string.IsNullOrEmpty(node["params"]["fsParams"]["fsMethod"].ToString()))
                                    {
                                        var sparams = new JObject();
                                        if (results.ContainsKey(node["flowid"].ToString()))
                                        {
                                            sparams = (JObject)results[key].DeepClone();
                                        }
                                        convert.Add("wrap" + node["flowid"].ToString(), wrapping(sparams, node, inputArgs, connection, prev, actions));
                                    }
                                }
                                if (node["funcId"].ToString() == "601" && node["params"]["displayParams"]["showCVAModel"] != null && node["params"]["displayParams"]["showCVAModel"].ToObject<bool>())
                                {
                                    var sparams = new JObject();
                                    if (results.ContainsKey(node["flowid"].ToString()))
                                    {
                                        sparams = (JObject)results[key].DeepClone();
                                    }
                                    convert.Add("canonical" + node["flowid"].ToString(), canonical(sparams, node, inputArgs, connection, prev, actions));
                                }
                            }

                            // The text-analysis stage is added for funcId 200 nodes whether or not
                            // the node took the scoring path above.
                            if (node["funcId"].ToString() == "200" && node["params"]["performLSI"].ToObject<bool>())
                            {
                                convert.Add(node["flowid"].ToString() + "1", CreateLSI(node));
                            }
                        }
                    }
                }
                // JObject.ToString writes indented JSON, with properties in the order they were
                // added.
                return convert.ToString();
            }
            catch (Exception)
            {
                // Any failure in any pass gives the same empty string, and nothing from earlier
                // passes is returned.
                return "";
            }
        }
    }
}
