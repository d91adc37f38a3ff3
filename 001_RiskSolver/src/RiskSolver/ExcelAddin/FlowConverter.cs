/*
 * Translates one workflow node's JSON settings into the keys and enum strings the analytics
 * service request expects. The public builders take an object to fill plus the node's input token,
 * add renamed keys, and return the same object so that calls can be chained. Integer codes from
 * the form become service strings through switches, and a code outside the listed cases adds
 * nothing. The private helpers build display names and dataset references from the node's
 * "flowid", whose text from the last hyphen on identifies the instance. JObject.Add rejects a
 * duplicate key, so each builder must run only once per target object.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

//This class converts the JSON flow layout into the format required by the WA API and the Model Root
namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        //Checks whether the active workbook name starts with the workbook name passed in
        //If it does, the function returns the active workbook name
        private static string cleanWorkbookName(string workbookName)
        {
            // The result depends on whichever workbook is active at call time. For example, with
            // "Sales" passed in and "Sales.xlsx" active, the result is "Sales.xlsx". With
            // "Budget.xlsx" active, the argument "Sales" comes back unchanged.
            string wbName = Global.Application.ActiveWorkbook.Name;

            // The prefix test ignores case, so "sales" also matches an active "Sales.xlsx".
            if (wbName.StartsWith(workbookName, StringComparison.OrdinalIgnoreCase))
            { 
                return wbName;
            }

            return workbookName;
        }

        //If a node does not have a flow name, i.e. the user doesn't change the name, this sets an automatic name for the transformation node (used to be shown on the flowchart)
        private static string niceName(string flowid, int id)
        {
            string name = "";
            // The flowid must contain a hyphen. Without one, LastIndexOf returns -1 and the
            // Substring call below throws ArgumentOutOfRangeException.
            int index = flowid.LastIndexOf("-");
            // The suffix keeps the hyphen itself, so "node-7" gives "-7".
            string inode = flowid.Substring(index);

            // Several ids share a base name, such as 605, 611, 702 and 709 all giving
            // "neuralNetwork". Only the flowid suffix tells such nodes apart.
            switch(id)
            {
                //Unknown
                case 0: name = "sampling"; break;
                //Sampling
                case 1: case 2: case 3: name = "sampling"; break;
                //Summarization
                case 4: name = "summarization"; break;
                //Imputation
                case 10: name = "imputation"; break;
                //Binning
                case 11: name = "binning"; break;
                //One-hot encoding
                case 12: name = "oneHotEncoding"; break;
                //Factorization
                case 13: name = "factorization"; break;
                //Category reduction
                case 14: name = "categoryReduction"; break;
                //Principal component analysis
                case 15: name = "principalComponentAnalysis"; break;
                //Univariate transformation
                case 16: name = "univariate"; break;
                //Rescaling
                case 17: name = "rescaling"; break;
                //K-means
                case 20: name = "kMeans"; break;
                //Hierarchical
                case 21: name = "hierarchical"; break;
                //Partitioning
                case 30: name = "partitioning"; break;
                //Lag analysis
                case 41: name = "lagAnalysis"; break;
                //ARIMA
                case 42: name = "arima"; break;
                //Exponential
                case 50: name = "exponential"; break;
                //Double exponential
                case 51: name = "doubleExponential"; break;
                //Moving Average
                case 52: name = "movingAverage"; break;
                //Multiplicative Holt-Winters
                case 53: name = "mulHoltWinters"; break;
                //Additive Holt-Winters
                case 54: name = "addHoltWinters"; break;
                //No Trend Holt-Winters
                case 55: name = "noTrendHoltWinters"; break;
                //Association
                case 80: name = "associationRules"; break;
                //Bin2Num
                case 90: name = "partitioning"; break;
                case 91: name = "oversamplePartitioning"; break;
                //Text Mining
                case 200: name = "textMining"; break;
                //Analyze Data Setup
                case 586: name = "analyzeData"; break;
                //Synthetic Data Generator
                case 587: name = "syntheticDataGenerator"; break;
                //Decision Tree
                case 600: name = "decisionTree"; break;
                //Discriminant Analysis
                case 601: name = "discriminantAnalysis"; break;
                //Nearest Neighbours
                case 602: name = "nearestNeighbors"; break;
                //Logistic Regression
                case 603: name = "logisticRegression"; break;
                //Naive Bayes
                case 604: name = "naiveBayes"; break;
                //Neural Network
                case 605: name = "neuralNetwork"; break;
                //Random Trees
                case 610: name = "randomTrees"; break;
                case 611: name = "neuralNetwork"; break;
                case 612: name = "bagging"; break;
                case 613: name = "boosting"; break;
                case 614: name = "findBestModel"; break;
                //Nearest Neighbours Prediction
                case 700: name = "nearestNeighbors"; break;
                //Linear Regression
                case 701: name = "linearRegression"; break;
                //Neural Network
                case 702: name = "neuralNetwork"; break;
                //Decision Tree
                case 703: name = "decisionTree"; break;
                //Random Trees
                case 706: name = "randomTrees"; break;
                case 709: name = "neuralNetwork"; break;
                case 710: name = "bagging"; break;
                case 711: name = "boosting"; break;
                case 712: name = "findBestModel"; break;
                // An id that is not listed falls back to the flowid text before the last hyphen.
                // For example, "custom-3" becomes "custom", and the suffix below rebuilds
                // "custom-3".
                default: name = flowid.Substring(0, index); break;
            }
            
            // For example, id 600 with flowid "x-4" gives "decisionTree-4".
            name = name + inode;

            return name;
        }

        //Returns true if the node is a time series algorithm. Used to add the time stamp variable
        private static bool isTimeSeries(int id)
        {
            // The range is exclusive at both ends, so 41 through 59 count, plus 30. For example,
            // 42 and 30 give true, while 40 and 60 give false.
            if ((id > 40 && id < 60) || id == 30)
                return true;
            return false;
        }


        /// <summary>
        /// Adds at most one "timeVariable" key to d and returns the same object. If neither source
        /// is set, d comes back unchanged.
        /// </summary>
        private static JObject AddTimeVar(JObject d, JToken input)
        {
            // "tsTimeVar" takes precedence over "time_var". The short-circuit order means a child
            // is indexed only after its parent has been seen to exist and to be non-empty.
            if(input !=null && input["tsTimeVar"] != null && !string.IsNullOrEmpty(input["tsTimeVar"].ToString()) && input["tsTimeVar"]["varName"] != null)
            {
                // Only the inner "varName" value is copied; the rest of the time-variable object
                // is dropped.
                d.Add("timeVariable", input["tsTimeVar"]["varName"]);
            }

            else if (input != null && input["time_var"] != null && !string.IsNullOrEmpty(input["time_var"].ToString()) && input["time_var"]["varName"] != null)
            {
                d.Add("timeVariable", input["time_var"]["varName"]);
            }

            return d;
        }

        /// <summary>
        /// Builds a reference that the next node uses to read this node's output dataset.
        /// </summary>
        private static JObject getInputArgs(JObject node)
        {
            // The result has the shape {flowid: {type, funcId, value}}.
            JObject arg = new JObject();
            arg.Add("type", "dataset");
            arg.Add("funcId", node["funcId"]);
            // getOutResults returns exactly one property, keyed by the flowid, so the loop below
            // runs once and adds "value" only once.
            JObject res = getOutResults(node);
            String id = node["flowid"].ToString();
            foreach(JProperty r in res.Properties())
            {
                // The reference joins the flowid, the output key and the first evaluation. For
                // flowid "n-1" this gives "n-1.n-1.transformation".
                arg.Add("value", id+"."+r.Name + "." + res[r.Name] ["evaluations"][0].ToString());
            }
            return new JObject { { node["flowid"].ToString(), arg } };
        }

        //This is a generic method to return the output of each flow.
        //Knowing the input is not the same as the output - the output for each node (1 or more)
        //will become the input of the next node(s)
        private static JObject getOutResults(JObject node)
        {
            // The variable is declared as JToken, which is why it needs casts to JObject to add
            // properties.
            JToken ds = new JObject();
            ((JObject)ds).Add("type", "dataset");
            JArray evaluations = new JArray();
            evaluations.Add("transformation");
            ((JObject)ds).Add("evaluations", evaluations);

            // The result is always {flowid: {"type":"dataset","evaluations":["transformation"]}},
            // whatever the node type.
            return new JObject { { node["flowid"].ToString(), ds } };
        }
        //These functions are used to apply the correct parameter for each tree model
        public static JObject GetTreeParams(JObject parms, JToken input, JToken modelParams, JToken displayParams)
        {
            // The input must not be null, because it is indexed directly. Each limit is copied
            // only when the key exists and is not a JSON null, and it is renamed along the way.
            // For example, "treeLimitLevels" becomes "maxNumLevels".
            if (input["treeLimitLevels"] != null && input["treeLimitLevels"].Type != JTokenType.Null)
            {
                parms.Add("maxNumLevels", input["treeLimitLevels"]);
            }
            if (input["treeLimitNodes"] != null && input["treeLimitNodes"].Type != JTokenType.Null)
            {
                parms.Add("maxNumNodes", input["treeLimitNodes"]);
            }
            if (input["treeLimitSplits"] != null && input["treeLimitSplits"].Type != JTokenType.Null)
            {
                parms.Add("maxNumSplits", input["treeLimitSplits"]);
            }
            if (input["treeLimitLeafRecords"] != null && input["treeLimitLeafRecords"].Type != JTokenType.Null)
            {
                parms.Add("minNumRecordsInLeaves", input["treeLimitLeafRecords"]);
            }
            // Pruning keys are added only when "prune" is true. In that case "scoringTree" must be
            // present, because ToObject on a missing token throws NullReferenceException.
            if (modelParams != null && modelParams["prune"] != null && modelParams["prune"].ToObject<bool>())
            {
                // Codes 1 to 4 map to the pruned tree types. Any other code adds no
                // "prunedTreeType", but the node count below can still be added.
                switch (modelParams["scoringTree"].ToObject<int>())
                {
                    case 1: parms.Add("prunedTreeType", "FULL_GROWN"); break;
                    case 2: parms.Add("prunedTreeType", "BEST_PRUNED"); break;
                    case 3: parms.Add("prunedTreeType", "MIN_ERROR"); break;
                    case 4: parms.Add("prunedTreeType", "MANUAL"); break;
                }
                // This skips empty strings left by an untouched form field, as well as missing
                // keys.
                if (modelParams["numDecisionNodesScoring"] != null && !String.IsNullOrEmpty(modelParams["numDecisionNodesScoring"].ToString()))
                {
                    parms.Add("prunedTreeNumDecisionNodes", modelParams["numDecisionNodesScoring"]);
                }
            }
            // Only a missing key is skipped here. A JSON null value is a token rather than a C#
            // null, so it is passed through.
            if (displayParams != null && displayParams["maxLevels"] != null)
            {
                parms.Add("maxNumLevelsTreeDiagram", displayParams["maxLevels"]);
            }
            return parms;
        }
        //These functions are used to apply the correct parameter for neural networks
        public static JObject GetNNParams(JObject parms, JToken input)
        {
            // The layer setting is copied as it stands, with no parsing. An empty string leaves
            // "numNeurons" out.
            if (input["layerNodes"] != null && !String.IsNullOrEmpty(input["layerNodes"].ToString()))
            {
                parms.Add("numNeurons", input["layerNodes"]);
            }
            // "stoppingRules" is required. Indexing a missing object would dereference null.
            switch (input["stoppingRules"]["dataForErrorComputation"].ToObject<int>())
            {
                case 1: parms.Add("dataForErrorComputation", "ONLY_TRAIN"); break;
                case 2: parms.Add("dataForErrorComputation", "ONLY_VALID"); break;
                case 3: parms.Add("dataForErrorComputation", "TRAIN_AND_VALID"); break;
                case 4: parms.Add("dataForErrorComputation", "NONE"); break;
            }
            // Code 1 keeps the original record order and code 2 shuffles it. Any other code sends
            // no "learningOrder".
            switch (input["learningOrder"].ToObject<int>())
            {
                case 1: parms.Add("learningOrder", "ORIGINAL"); break;
                case 2: parms.Add("learningOrder", "RANDOM"); break;
            }
            parms.Add("errorTolerance", input["errorTolerance"]);
            // The seed is sent only when it is given and not a JSON null.
            if (input["learningOrderRandomSeed"] != null && input["learningOrderRandomSeed"].Type != JTokenType.Null)
            {
                parms.Add("learningOrderSeed", input["learningOrderRandomSeed"]);
            }
            // The stopping-rule keys are renamed for the service. For example, "maxTime" becomes
            // "maxTrainingTimeSeconds" and "minRelativeErrorChangeNullModel" becomes
            // "minRelativeErrorChangeComparedToNullModel".
            parms.Add("maxNumEpochsWithNoImprovement", input["stoppingRules"]["maxNumEpochsWithNoImprovement"]);
            parms.Add("maxTrainingTimeSeconds", input["stoppingRules"]["maxTime"]);
            parms.Add("minRelativeErrorChange", input["stoppingRules"]["minRelativeErrorChange"]);
            parms.Add("minRelativeErrorChangeComparedToNullModel", input["stoppingRules"]["minRelativeErrorChangeNullModel"]);
            parms.Add("numEpochs", input["numEpochs"]);
            // The output and hidden layers share the same code table of 1 to 5. For example, code
            // 3 gives "SOFTMAX" for either layer.
            switch (input["outputLayerActivationCode"].ToObject<int>())
            {
                case 1: parms.Add("outputLayerActivation", "LOGISTIC_SIGMOID"); break;
                case 2: parms.Add("outputLayerActivation", "TANH"); break;
                case 3: parms.Add("outputLayerActivation", "SOFTMAX"); break;
                case 4: parms.Add("outputLayerActivation", "RELU"); break;
                case 5: parms.Add("outputLayerActivation", "LINEAR"); break;
            }
            switch (input["hiddenLayerActivationCode"].ToObject<int>())
            {
                case 1: parms.Add("hiddenLayerActivation", "LOGISTIC_SIGMOID"); break;
                case 2: parms.Add("hiddenLayerActivation", "TANH"); break;
                case 3: parms.Add("hiddenLayerActivation", "SOFTMAX"); break;
                case 4: parms.Add("hiddenLayerActivation", "RELU"); break;
                case 5: parms.Add("hiddenLayerActivation", "LINEAR"); break;
            }
            // These five keys are copied without checks, renamed as they go. For example,
            // "gradientDescentStepSize" becomes "learningRate" and "weightChangeMomentum" becomes
            // "weightMomentum".
            parms.Add("responseCorrection", input["responseCorrection"]);
            parms.Add("weightInitSeed", input["neuronWeightSeed"]);
            parms.Add("learningRate", input["gradientDescentStepSize"]);
            parms.Add("weightDecay", input["weightDecayTraining"]);
            parms.Add("weightMomentum", input["weightChangeMomentum"]);

            return parms;
        }
        //This function is used to apply the correct parameter for simulation nodes
        public static JObject SimParams(JObject sim, JToken input)
        {
            // "metalogAuto" always mirrors the "auto" flag. This same flag decides later whether
            // goodness-of-fit entries are built and sent.
            if (input["distParams"]["auto"].ToObject<bool>())
            {
                sim.Add("metalogAuto", true);
            }
            else
            {
                sim.Add("metalogAuto", false);
            }
            
            // Each array collects [variableName, value] pairs. The lower and upper bound arrays
            // are emitted only when they are not empty.
            JArray numTerms = new JArray();
            JArray lb = new JArray();
            JArray ub = new JArray();
            JArray gofType = new JArray();
            // When "minMaxBounds" is true, the service takes its bounds from the data, so
            // per-variable lb and ub are skipped in the loop.
            if (input["distParams"]["minMaxBounds"].ToObject<bool>())
            {
                sim.Add("useMinMaxAsBounds", true);
            }
            // "options" is a JSON object, so each token is a JProperty whose name is the variable
            // name. For example, {"X":{"numTerms":3,"lb":0}} gives numTerms [["X",3]] and lb
            // [["X",0.0]].
            foreach (JToken var_ in input["distParams"]["options"])
            {
                var variable_ = var_.ToObject<JProperty>();
                JArray d = new JArray();
                d.Add(variable_.Name);
                // Every variable must have "numTerms", because a missing value makes ToObject
                // throw.
                d.Add(variable_.Value["numTerms"].ToObject<int>());
                numTerms.Add(d);

                if (!input["distParams"]["minMaxBounds"].ToObject<bool>())
                {
                    // A missing or JSON-null bound is left out for that variable only, so lb and
                    // ub can hold different sets of variables.
                    if (variable_.Value["lb"] != null && variable_.Value["lb"].Type != JTokenType.Null)
                    {
                        JArray d1 = new JArray();
                        d1.Add(variable_.Name);
                        d1.Add(variable_.Value["lb"].ToObject<double>());
                        lb.Add(d1);
                    }
                    if (variable_.Value["ub"] != null && variable_.Value["ub"].Type != JTokenType.Null)
                    {
                        JArray d1 = new JArray();
                        d1.Add(variable_.Name);
                        d1.Add(variable_.Value["ub"].ToObject<double>());
                        ub.Add(d1);
                    }
                }
                
                // The criterion comes from one shared setting but is written once for each
                // variable. For example, gofType 2 with variables X and Y gives
                // [["X","ANDERSON_DARLING"],["Y","ANDERSON_DARLING"]].
                if (input["distParams"]["auto"].ToObject<bool>())
                {
                    int goftype = input["distParams"]["gofType"].ToObject<int>();
                    // A code outside 0 to 8 adds no pair, so the array sent below stays empty.
                    switch (goftype)
                    {
                        case 0:
                            JArray d7 = new JArray();
                            d7.Add(variable_.Name);
                            d7.Add("CHI_SQUARE");
                            gofType.Add(d7);
                            break;
                        case 1:
                            JArray d1 = new JArray();
                            d1.Add(variable_.Name);
                            d1.Add("KOLMOGOROV_SMIRNOV");
                            gofType.Add(d1);
                            break;
                        case 2:
                            JArray d2 = new JArray();
                            d2.Add(variable_.Name);
                            d2.Add("ANDERSON_DARLING");
                            gofType.Add(d2);
                            break;
                        case 3:
                            JArray d3 = new JArray();
                            d3.Add(variable_.Name);
                            d3.Add("AIC");
                            gofType.Add(d3);
                            break;
                        case 4:
                            JArray d4 = new JArray();
                            d4.Add(variable_.Name);
                            d4.Add("BIC");
                            gofType.Add(d4);
                            break;
                        case 5:
                            JArray d5 = new JArray();
                            d5.Add(variable_.Name);
                            d5.Add("AICc");
                            gofType.Add(d5);
                            break;
                        case 6:
                            JArray d6 = new JArray();
                            d6.Add(variable_.Name);
                            d6.Add("BICc");
                            gofType.Add(d6);
                            break;
                        case 7:
                            JArray d8 = new JArray();
                            d8.Add(variable_.Name);
                            d8.Add("MAX_LIKELIHOOD");
                            gofType.Add(d8);
                            break;
                        case 8:
                            JArray d9 = new JArray();
                            d9.Add(variable_.Name);
                            d9.Add("HQIC");
                            gofType.Add(d9);
                            break;
                    }
                }
            }
            // "numMetalogTerms" is always added, as an empty array when there are no options.
            sim.Add("numMetalogTerms", numTerms);
            if (lb.Count > 0)
            {
                sim.Add("metalogLowerBound", lb);
            }
            if (ub.Count > 0)
            {
                sim.Add("metalogUpperBound", ub);
            }
            if (input["distParams"]["auto"].ToObject<bool>())
            {
                sim.Add("metalogGoodnessOfFitType", gofType);
            }
            // Correlation keys are sent only when "fitCorrelation" is true. Codes 0 to 2 map to
            // NONE, RANK and COPULA.
            if (input["corrParams"]["fitCorrelation"].ToObject<bool>())
            {
                int cortype = input["corrParams"]["correlationType"].ToObject<int>();
                switch (cortype)
                {
                    case 0: sim.Add("correlationType", "NONE"); break;
                    case 1: sim.Add("correlationType", "RANK"); break;
                    case 2: sim.Add("correlationType", "COPULA"); break;
                }
                if (input["corrParams"]["copulas"] != null)
                {
                    // Each copula becomes a boolean key built from its lowercased name plus
                    // "Copula". For example, "Gumbel" gives "gumbelCopula": true. Two copulas with
                    // the same name would make Add throw.
                    for (int i = 0; i < input["corrParams"]["copulas"].ToObject<JArray>().Count; i++)
                    {
                        sim.Add(input["corrParams"]["copulas"][i]["copulaName"].ToObject<string>().ToLower() + "Copula"
                            ,input["corrParams"]["copulas"][i]["included"].ToObject<bool>());
                    }
                }
            }
            // All sampling keys depend on "sample". When it is false, the generator, method and
            // stream settings are not read at all.
            if (input["samplingParams"]["sample"].ToObject<bool>())
            {
                if (input["samplingParams"]["sampleSize"] != null)
                {
                    sim.Add("sampleSize", input["samplingParams"]["sampleSize"].ToObject<int>());
                }
                if(input["samplingParams"]["randomSeed"] != null)
                {
                    // -1 works as a "no seed" marker. A value that cannot be converted to int
                    // leaves -1 and is omitted, and an explicit -1 is omitted as well.
                    int seed = -1;
                    try
                    {
                        seed = input["samplingParams"]["randomSeed"].ToObject<int>();
                    } 
                    catch(Exception)
                    {}
                    if (seed != -1)
                    {
                        sim.Add("randomSeed", seed);
                    }
                }
                // The same variable is reused to hold each code in turn. Generator codes 0 to 4,
                // method codes 1 to 3 and stream codes 1 to 2 are mapped; any other code sends
                // nothing for that setting.
                int cortype = input["samplingParams"]["randomGenerator"].ToObject<int>();
                switch (cortype)
                {
                    case 0: sim.Add("randomGeneratorType", "PARK_MILLER"); break;
                    case 1: sim.Add("randomGeneratorType", "LECUYER_CMRG"); break;
                    case 2: sim.Add("randomGeneratorType", "WELL"); break;
                    case 3: sim.Add("randomGeneratorType", "MERSENNE_TWISTER"); break;
                    case 4: sim.Add("randomGeneratorType", "HDR"); break;
                }
                cortype = input["samplingParams"]["samplingMethod"].ToObject<int>();
                switch (cortype)
                {
                    case 1: sim.Add("samplingMethodType", "MONTE_CARLO"); break;
                    case 2: sim.Add("samplingMethodType", "LATIN_HYPERCUBE"); break;
                    case 3: sim.Add("samplingMethodType", "SOBOL_RQMC"); break;
                }
                cortype = input["samplingParams"]["randomStreams"].ToObject<int>();
                switch (cortype)
                {
                    case 1: sim.Add("randomStreamType", "SINGLE"); break;
                    case 2: sim.Add("randomStreamType", "INDEPENDENT"); break;
                }
            }
            // The expression is sent only when "calculateExpression" is true, and then
            // "expression" must be present.
            if (input["calculateExpression"].ToObject<bool>())
            {
                String expr = input["expression"].ToObject<string>();
                // Structured-reference brackets are stripped, so "[@Sales]*2" becomes "Sales*2".
                // Every "]" is removed, including any that has no matching "[@".
                expr = expr.Replace("[@", "");
                expr = expr.Replace("]", "");
                sim.Add("expression", expr);
            }
            return sim;
        }

        //Probabilities for discriminant analysis and naive bayes were not applied properly: added the prior probabilities mapping
        public static JObject PriorProbs(JObject parms, JToken input)
        {
            // Codes 1 and 2 send only the method name. Code 3 also needs "classProbabilities", and
            // any other code adds no method.
            int probtype = input["priorClassProbabilityCode"].ToObject<int>();
            switch (probtype)
            {
                case 1: parms.Add("priorProbMethod", "EMPIRICAL"); break;
                case 2: parms.Add("priorProbMethod", "UNIFORM"); break;
                case 3:
                    parms.Add("priorProbMethod", "MANUAL");
                    JArray probStack = input["classProbabilities"].ToObject<JArray>();
                    JArray sendStack = new JArray();
                    // Each element is cast to JObject, so an element that is not an object throws
                    // InvalidCastException. For example, [{"classVal":"Yes","classProb":0.3}] is
                    // sent as [["Yes",0.3]].
                    foreach (JObject probs in probStack)
                    {
                        JArray p = new JArray();
                        p.Add(probs["classVal"]);
                        p.Add(probs["classProb"]);
                        sendStack.Add(p);
                    }
                    parms.Add("priorProb", sendStack);
                    break;
            }
            // The cutoff probability is sent only together with a success class that is given and
            // not a JSON null.
            if (input["successClass"] != null && input["successClass"].Type != JTokenType.Null)
            {
                parms.Add("successClass", input["successClass"]);
                parms.Add("successProbability", input["successCutoffProb"]);
            }
            return parms;
        }
    }
}
