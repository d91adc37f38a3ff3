/*
 * Builds the stage of one processing node: it names the stage after the node's flowid, lets
 * createDS bind the node's data, describes the node's algorithm as an estimator (or, for data
 * transformations, a transformer) keyed by the stage name, and adds a fit action keyed
 * "<stage>Model" followed by one score action for each dataset the stage holds. The algorithm is
 * the base name niceName gives the funcId; its type follows the funcId ranges of the form: 20 and
 * 21 cluster, 41 to 59 forecast time series, 80 finds association rules, 200 mines text, 600 to
 * 699 classify and 700 to 799 predict, every other step transforms data. Score actions are keyed
 * as the downstream steps look them up: "<stage>Score" for myData, "<stage>trainingScore",
 * "<stage>validationScore", "<stage>testScore" and "<stage>newScore" for the partitions, the
 * partitions of a partitioning step as "trainingPartition", "validationPartition" and
 * "testPartition", and the term-document matrix of text mining as "termDocMatrix", which
 * CreateLSI reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        /// <summary>
        /// stage may already hold data (datasources and datasets cloned from a data node, or
        /// actions a scoring node attached); it is filled in place and returned. con is the
        /// upstream stage and conparts its actions, as normalizeData takes them.
        /// </summary>
        public static JObject CreateStage(JObject stage, JToken input, Dictionary<string, JObject> inputs, string connection, string con, JToken conparts)
        {
            int funcId = input["funcId"].ToObject<int>();
            string modelName = input["flowid"].ToString();
            stage["modelName"] = modelName;
            stage["modelType"] = "datamining";
            createDS(stage, input, connection, inputs, con, conparts);

            // niceName("-", id) gives the base name followed by the "-" suffix it rebuilds.
            string algorithm = niceName("-", funcId).TrimEnd('-');
            string type = StageType(funcId);
            JToken estParams = input["params"].Type == JTokenType.Object && input["params"]["estimatorParams"] != null
                ? input["params"]["estimatorParams"] : input["params"];
            JToken displayParams = input["params"].Type == JTokenType.Object ? input["params"]["displayParams"] : null;

            JObject parameters = new JObject();
            switch (funcId)
            {
                case 600: case 703: case 610: case 706:
                    GetTreeParams(parameters, estParams, estParams, displayParams);
                    break;
                case 605: case 611: case 702: case 709:
                    GetNNParams(parameters, estParams);
                    break;
                case 601: case 604:
                    PriorProbs(parameters, estParams);
                    break;
                default:
                    // Steps without a mapping of their own pass their settings on as they are.
                    if (input["params"].Type == JTokenType.Object && input["params"]["estimatorParams"] is JObject ep)
                        foreach (JProperty p in ep.Properties())
                            parameters[p.Name] = p.Value.DeepClone();
                    break;
            }
            if (type != "transformation" && input["params"].Type == JTokenType.Object && input["params"]["cat_cols"] != null)
                parameters["categoricalFeaturesNames"] = new JArray(input["params"]["cat_cols"].Select(c => c["varName"]));

            JObject model = new JObject();
            model.Add("type", type);
            model.Add("algorithm", algorithm);
            model.Add("parameters", parameters);
            stage[type == "transformation" ? "transformer" : "estimator"] = new JObject { { modelName, model } };

            // The datasets the stage reads, whether bound here or by an upstream stage.
            HashSet<string> data = new HashSet<string>();
            foreach (string key in new[] { "datasets", "inputParameters" })
                if (stage[key] is JObject o)
                    foreach (JProperty p in o.Properties())
                        data.Add(p.Name);

            JObject actions = stage["actions"] as JObject ?? new JObject();
            JObject fit = new JObject();
            if (data.Contains("myTrainData"))
                fit.Add("trainData", "myTrainData");
            else
                fit.Add("data", "myData");
            fit.Add("estimator", modelName);
            fit.Add("action", "fit");
            fit.Add("evaluations", new JArray("fittedModelJson"));
            actions[modelName + "Model"] = fit;

            bool predicts = type != "transformation" && type != "textMining";
            if (funcId == 30 || funcId == 90 || funcId == 91)
            {
                // A partitioning step gives each partition of its data by name.
                foreach (string part in new[] { "training", "validation", "test" })
                    actions[part + "Partition"] = Score(data.Contains("myData") ? "myData" : "myTrainData", modelName,
                        false, new JObject { { "partition", part.ToUpperInvariant() } });
            }
            else
            {
                var scores = new Dictionary<string, string> {
                    { "myData", funcId == 200 ? "termDocMatrix" : modelName + "Score" },
                    { "myTrainData", modelName + "trainingScore" },
                    { "myValidData", modelName + "validationScore" },
                    { "myTestData", modelName + "testScore" },
                    { "myNewData", modelName + "newScore" } };
                foreach (KeyValuePair<string, string> s in scores)
                    if (data.Contains(s.Key))
                        actions[s.Value] = Score(s.Key, modelName, predicts, null);
            }
            stage["actions"] = actions;
            return stage;
        }

        private static JObject Score(string data, string modelName, bool predicts, JObject parameters)
        {
            JObject score = new JObject();
            score.Add("data", data);
            score.Add("fittedModel", modelName + "Model");
            if (parameters != null)
                score.Add("parameters", parameters);
            score.Add("action", predicts ? "predict" : "transform");
            score.Add("evaluations", new JArray(predicts ? "prediction" : "transformation"));
            return score;
        }

        // The estimator type of a funcId, by the ranges the form numbers its steps in.
        private static string StageType(int funcId)
        {
            if (funcId == 20 || funcId == 21) return "clustering";
            if (funcId > 40 && funcId < 60) return "timeSeries";
            if (funcId == 80) return "associationRules";
            if (funcId == 200) return "textMining";
            if (funcId >= 600 && funcId < 700) return "classification";
            if (funcId >= 700 && funcId < 800) return "regression";
            return "transformation";
        }
    }
}
