/*
 * Builds a JSON model library from the selected input cells. It opens the active workbook as a
 * Problem, reads its random generator setting, and parses each input cell's formula for its
 * distribution, rounding wrapper, correlation and seed. A first pass records each input's
 * distribution name and the correlation matrix and index it belongs to. A second pass uses those
 * records to label matrix rows and columns and to build one copula per matrix, one SIP entry and
 * one RNG entry per input. Both passes walk the inputs in the same order, and RNG names are the
 * generator name plus the one-based input position, so SIP, copula and RNG entries refer to each
 * other by those names. A parse failure, an unsupported distribution or an exception shows an
 * error and returns null instead of a partial library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Microsoft.Office.Interop.Excel;
using RiskSolver;
using RiskSolver.RSE;
using RiskSolver.SimModel;
using RiskSolver.Correlations;

namespace RS
{
  public partial class RSInterface
  {
      /// <summary>
      /// Returns the assembled library, or null after showing an error. Each entry of inputs is
      /// turned into an address with ToString, so each entry must name a range the active Excel
      /// application can resolve.
      /// </summary>
      private JObject createLibrary(string userID, string token, string modelName, Object[] inputs, string provenance, string version)
      {
          // Any exception from Excel, the parser or JSON building, including a coefficient that is
          // not a number, reaches the catch below and yields null.
          try
          {
              // The Problem is disposed when the using block ends, on the normal return and on the
              // early null returns alike.
              using (Problem p = new Problem())
              {
                  // Initialises the Problem from the active workbook before its engine parameters
                  // are read.
                  p.RSInit(Global.Application.ActiveWorkbook);

                  // Stays empty for a generator code outside 0 to 4, and then RNG names become
                  // just the one-based input number.
                  string stubName = "";
                  int seed = (int)p.Engine.Params["RandomGenerator"].Value;
                  // The engine's RandomGenerator setting is read as an integer code and mapped to
                  // the generator name used for every RNG entry. Example: a setting of 3 gives
                  // "Mersenne Twister", so the third input's RNG is named "Mersenne Twister3".
                  switch (seed)
                  {
                      case 0:
                          stubName = "Park-Miller";
                          break;
                      case 1:
                          stubName = "CMRG";
                          break;
                      case 2:
                          stubName = "WELL";
                          break;
                      case 3:
                          stubName = "Mersenne Twister";
                          break;
                      case 4:
                          // HDR is checked again when seeds are written: it adds a counter
                          // argument and names the first two seed values entity and varId.
                          stubName = "HDR";
                          break;
                      default:
                          break;
                  }

                  JObject library = new JObject();
                  // The top-level keys are fixed here; globalVariables, U01 and sips are attached
                  // only after every input has been processed without error.
                  library.Add("objectType", "sipModel");
                  library.Add("modelName", modelName);
                  library.Add("name", modelName);
                  // The "U" format gives the universal full date and time pattern, converted to
                  // universal time.
                  library.Add("dateCreated", DateTime.Now.ToString("U"));
                  library.Add("version", version);
                  library.Add("provenance", provenance);

                  // Receives one entry per distinct correlation matrix, holding its row and column
                  // labels and its upper-triangle values.
                  JArray globalVariables = new JArray();

                  // Names of matrices already written to globalVariables, so a matrix shared by
                  // several inputs is emitted only once.
                  JArray rngNames = new JArray();

                  // Written as the value of any seed argument that is a cell reference, in place
                  // of the reference itself.
                  JObject parameterReferenceBase = new JObject();
                  parameterReferenceBase.Add("type", "parameter");

                  // One copula per matrix; each one lists the RNG names of its member inputs in
                  // the order they are met.
                  JArray copulas = new JArray();
                  // One RNG entry per input, in input order.
                  JArray rng = new JArray();
                  // One SIP entry per input, in input order.
                  JArray sips = new JArray();

                  // Each entry holds the input name, its matrix label (empty when uncorrelated)
                  // and its index (-1 when uncorrelated); the second pass reads these to label
                  // matrix rows and columns.
                  JArray allInputs = new JArray(); //track unique inputs here to track where SIP overrides occur to show the SIP approach the rng.

                  //if we're doing a library, we should send the correlation (minus the index, as the index is something the optimizer needs, but 
                  //not something the export does - we export with a designer in mind...

                  for (int o = 0; o < inputs.Length; o++)
                  {
                      // A new Parser is made for each input, so the results read from its fields
                      // belong to this input only.
                      Parser parser = new Parser();
                      Dictionary<string, List<Parser.CorrEntry>> entriesInput = new Dictionary<string, List<Parser.CorrEntry>>();
                      // Fills entriesInput from the cell's formula; only the first entry of the
                      // first non-empty list is used below.
                      parser.ParseCorrelation(Global.Application.Range[inputs[o].ToString()], Global.Application.Range[inputs[o].ToString()].Formula.ToString(), ref entriesInput);

                      Parser.CorrEntry corr = null;
                      foreach (List<Parser.CorrEntry> list in entriesInput.Values)
                      {
                          if (list.Count > 0)
                          {
                              // Only one correlation per input is kept, and later entries in the
                              // same or other lists are ignored.
                              corr = list[0];
                              break;
                          }
                      }

                      JObject input = new JObject();
                      input.Add("input", Global.ResourceLocator.GetDistName(inputs[o].ToString()));
                      // The matrix label is the entry's name with surrounding double quotes
                      // trimmed. When that name is empty, the label is the range address passed
                      // through stripWorkbook. Uncorrelated inputs get an empty string.
                      input.Add("matrix", corr == null ?
                          "" :
                          (string.IsNullOrEmpty(corr._strName.Trim(new char[] { '\"' })) ? stripWorkbook(corr._strRange) : corr._strName.Trim(new char[] { '\"' })));
                      // The index is the input's position within its matrix; the second pass
                      // compares it with zero-based matrix row and column numbers.
                      input.Add("index", corr == null ? -1 : corr.Index);

                      allInputs.Add(input);
                  }

                  // check the sims and make RNGs where needed - track  corr matrix... 
                  // where should this be stored (for now, in the globals)
                  for (int o = 0; o < inputs.Length; o++)
                  {
                      Parser parser = new Parser();
                      // A cell the parser cannot read as a distribution ends the whole export
                      // instead of skipping that input.
                      RiskSolver.RSE.Distribution pTempDist = parser.ParseDistribution(Global.Application.Range[inputs[o].ToString()]);
                      if (pTempDist == null)
                      {
                          Global.ShowError("Error interpreting range " + inputs[o] + ".");
                          return null;
                      }

                      // Filled by ParseFunction; the metalog and SIP branches read listParams by
                      // position.
                      List<string> listParams = new List<string>();
                      List<bool> listAltParams = new List<bool>();
                      List<int> listIndices = new List<int>();
                      List<int> listSubIndices = new List<int>();

                      // It may be that this is a literal function (where RiskPert is used for instance) or it could be a custom dist.

                      // This is control params + sim stuff

                      string functionName = "";
                      string functionRounding = "";
                      // Reads the outermost function of the cell together with its argument texts.
                      parser.ParseFunction(Global.Application.Range[inputs[o].ToString()], out functionName, listParams, listAltParams, listIndices, listSubIndices);
                      // A ROUND, ROUNDDOWN or ROUNDUP wrapper is recorded as a rounding mode, and
                      // its first argument is parsed in its place with the same output lists. Only
                      // one level of wrapper is unwrapped.
                      if (functionName == "ROUND")
                      {
                          functionRounding = "nearest";
                          parser.ParseFunction(listParams[0], out functionName, listParams, listAltParams, listIndices, listSubIndices);
                      } else if (functionName == "ROUNDDOWN")
                      {
                          functionRounding = "down";
                          parser.ParseFunction(listParams[0], out functionName, listParams, listAltParams, listIndices, listSubIndices);
                      } else if (functionName == "ROUNDUP")
                      {
                          functionRounding = "up";
                          parser.ParseFunction(listParams[0], out functionName, listParams, listAltParams, listIndices, listSubIndices);
                      }
                      // Only DistType is set; the parameter names, control parameter names, counts
                      // and function name read from pDistTemp later are those of that type.
                      DistributionProperty pDistTemp = new DistributionProperty();
                      pDistTemp.DistType = pTempDist.DistType;

                      //we need the original matrix (index is only on the control params...
                      Dictionary<string, List<Parser.CorrEntry>> entries = new Dictionary<string, List<Parser.CorrEntry>>();
                      // Parsed with the same rule as the first pass, so myEntry matches the matrix
                      // label and index stored in allInputs.
                      parser.ParseCorrelation(Global.Application.Range[inputs[o].ToString()], Global.Application.Range[inputs[o].ToString()].Formula.ToString(), ref entries);

                      Parser.CorrEntry myEntry = null;
                      foreach (List<Parser.CorrEntry> list in entries.Values)
                      {
                          if (list.Count > 0)
                          {
                              myEntry = list[0];
                              break;
                          }
                      }

                      // right now it's either a rank correlation or a gaussian copula...
                      string corrName = "";
                      // Only rank correlation and Gaussian copula entries are exported. Any other
                      // correlation type makes the input count as uncorrelated, so it draws
                      // straight from its own RNG.
                      if (myEntry != null && myEntry._nCorrType != CorrelationType.RankCorrelation && myEntry._nCorrType != CorrelationType.GaussianCopula)
                      {
                          myEntry = null;
                      }
                      if (myEntry != null)
                      {
                          // now set up the correlation stuff if it's needed
                          if (myEntry._nCorrType == CorrelationType.RankCorrelation || myEntry._nCorrType == CorrelationType.GaussianCopula)
                          {
                              JObject corr = null;
                              // Same naming rule as the first pass, so the label equals the matrix
                              // field stored in allInputs.
                              corrName = string.IsNullOrEmpty(myEntry._strName.Trim(new char[] { '\"' })) ? stripWorkbook(myEntry._strRange) : myEntry._strName.Trim(new char[] { '\"' });

                              // now check to see if the correlation has not been added yet (to the matrix...)
                              if (!rngNames.Any(t => t.Value<string>() == corrName))
                              {
                                  // The matrix is registered under its label with empty columns,
                                  // rows and matrix arrays, which the loops below fill in.
                                  rngNames.Add(corrName);
                                  JObject corrTemp = new JObject();
                                  corrTemp.Add("columns", new JArray());
                                  corrTemp.Add("rows", new JArray());
                                  corrTemp.Add("matrix", new JArray());

                                  corr = new JObject();
                                  corr.Add("name", corrName);
                                  corr.Add("value", corrTemp);
                                  globalVariables.Add(corr);

                                  // need to add the column names -- do this by doing some clever matching up between the column number in the range, and the index from parsing the distributions (of the control param)
                                  // since we know the index of each input, we should be able to pull the actual name out to put in the correlation matrix
                                  // it also doesn't have to be a square matrix, so we should take this into consideration
                                  Range itemRange = Global.Application.Range[myEntry._strRange];
                                  // Each column number i is labeled with the input whose index in
                                  // this matrix equals i. If none matches, the label stays empty;
                                  // if several match, the last one wins. Rows reuse the same
                                  // labels, so both lists have as many entries as the range has
                                  // columns.
                                  for (int i = 0; i < itemRange.Columns.Count; i++)
                                  {
                                      string name = "";
                                      for (int k = 0; k < allInputs.Count(); k++)
                                      {
                                          if (allInputs[k]["matrix"].ToString() == corrName && allInputs[k]["index"].ToObject<int>() == i)
                                          {
                                              name = allInputs[k]["input"].ToString();
                                          }
                                      }
                                      ((JArray)corr["value"]["columns"]).Add(name);
                                      ((JArray)corr["value"]["rows"]).Add(name);
                                  }

                                  // Only the upper triangle, with j from i upward, is written.
                                  // Example: a 3 by 3 range gives six entries, (0,0), (0,1),
                                  // (0,2), (1,1), (1,2) and (2,2).
                                  for (int i = 0; i < itemRange.Rows.Count; i++)
                                  {
                                      for (int j = i; j < itemRange.Columns.Count; j++)
                                      {
                                          string row = "", col = "";
                                          // Row and column labels are found the same way as the
                                          // headers: the input whose matrix index equals i, or j.
                                          for (int k = 0; k < allInputs.Count(); k++)
                                          {
                                              if (allInputs[k]["matrix"].ToString() == corrName && allInputs[k]["index"].ToObject<int>() == i)
                                              {
                                                  row = allInputs[k]["input"].ToString();
                                              }
                                              if (allInputs[k]["matrix"].ToString() == corrName && allInputs[k]["index"].ToObject<int>() == j)
                                              {
                                                  col = allInputs[k]["input"].ToString();
                                              }
                                          }

                                          JObject index = new JObject();
                                          index.Add("row", row);
                                          index.Add("col", col);
                                          // Diagonal entries are written as 1.0 without reading
                                          // the cell. Off-diagonal values are the Value2 of the
                                          // cell at one-based row i+1 and column j+1 of the matrix
                                          // range.
                                          index.Add("value", j == i ? 1.0 : itemRange.Cells[i + 1, j + 1].Value2);
                                          ((JArray)corr["value"]["matrix"]).Add(index);
                                      }
                                  }

                                  // The copula object is created only for the first input that
                                  // uses this matrix; later inputs extend it in the else branch.
                                  JObject corrObj = new JObject();
                                  corrObj.Add("name", corrName);

                                  switch (myEntry._nCorrType)
                                  {
                                      case CorrelationType.RankCorrelation:
                                          corrObj.Add("function", "RankCorrelation");
                                          break;
                                      case CorrelationType.GaussianCopula:
                                          corrObj.Add("function", "GaussianCopula");
                                          break;
                                  }

                                  JObject argumentsCorr = new JObject();
                                  JObject corrCorr = new JObject();
                                  corrCorr.Add("type", "globalVariables");
                                  corrCorr.Add("value", corrName);
                                  argumentsCorr.Add("correlationMatrix", corrCorr);

                                  JArray corrCorrRng = new JArray();
                                  // The RNG name of the first member input, e.g. "CMRG2" for the
                                  // second input when the generator code is 1.
                                  corrCorrRng.Add(stubName + (o + 1));
                                  argumentsCorr.Add("rng", corrCorrRng);
                                  corrObj.Add("arguments", argumentsCorr);
                                  JArray copula = new JArray();
                                  // The first member occupies copula layer cl1.
                                  copula.Add("cl1");
                                  corrObj.Add("copulaLayer", copula);
                                  copulas.Add(corrObj);
                              }
                              else
                              {
                                  //search for corrName...
                                  JObject jObject = null;
                                  // Finds the copula that an earlier input created for this
                                  // matrix.
                                  for (int i = 0; i < copulas.Count; i++)
                                  {
                                      if (copulas[i]["name"].ToString() == corrName)
                                      {
                                          jObject = (JObject)copulas[i];
                                          break;
                                      }
                                  }
                                  ((JArray)jObject["arguments"]["rng"]).Add(stubName + (o + 1));
                                  // Adds the next layer name after the existing ones. Example: an
                                  // existing [cl1, cl2] gains cl3. The copy made by ToObject is
                                  // written back over the original array.
                                  JArray copulaLayers = jObject["copulaLayer"].ToObject<JArray>();
                                  copulaLayers.Add("cl" + (copulaLayers.Count() + 1).ToString());
                                  jObject["copulaLayer"] = copulaLayers;
                              }
                          }
                      }

                      JObject input = new JObject();
                      input.Add("name", Global.ResourceLocator.GetDistName(inputs[o].ToString()));
                      JObject inputRef = new JObject();
                      // Correlated inputs draw from their copula and layer; uncorrelated ones draw
                      // from their own RNG entry, named the same way as in the rng loop below.
                      inputRef.Add("source", myEntry == null ? "rng" : "copula");
                      inputRef.Add("name", myEntry == null ? stubName + (o + 1) : corrName);
                      // The layer comes from the input's matrix index plus one: index 0 refers to
                      // cl1, index 2 to cl3. The copula's own layer list, by contrast, counts
                      // members in the order they are met.
                      if (myEntry != null) inputRef.Add("copulaLayer", "cl" + (myEntry.Index + 1));
                      input.Add("ref", inputRef);

                      // Rounding is written only when a ROUND, ROUNDDOWN or ROUNDUP wrapper was
                      // found.
                      if (functionRounding != "")
                      {
                          input.Add("rounding", functionRounding);
                      }

                      // For Metalog, listParams holds the lower bound, the upper bound and a
                      // braced coefficient list at positions 0, 1 and 2; empty bounds are left
                      // out.
                      if (pTempDist.DistType == RiskSolver.RSE.Distribution_Type.Metalog)
                      {
                          input.Add("function", "Metalog_1_0");
                          JObject arguments = new JObject();

                          if (!string.IsNullOrEmpty(listParams[0]))
                          {
                              arguments.Add("lowerBound", listParams[0]);
                          }
                          if (!string.IsNullOrEmpty(listParams[1]))
                          {
                              arguments.Add("upperBound", listParams[1]);
                          }

                          // Braces are trimmed and the text is split on commas, so {1.5,0.2,0.1}
                          // becomes three doubles. double.Parse uses the invariant culture, and a
                          // non-number throws into the outer catch.
                          string[] split = listParams[2].ToString().Trim(new char[] { '{' }).Trim(new char[] { '}' }).Split(',');
                          JArray array = new JArray();
                          for (int i = 0; i < split.Length; i++)
                          {
                              array.Add(double.Parse(split[i], CultureInfo.InvariantCulture));
                          }
                          arguments.Add("aCoefficients", array);


                          // now we need to properly construct the control params...
                          JObject controlParams = new JObject();
                          // Control parameters are matched by position against the control
                          // parameter names of this distribution type.
                          for (int i = 0; i < pTempDist.NumControlParams; i++)
                          {
                              // seed is handled by the rng mechanism, so explicitly ignore it here
                              if (pDistTemp.ControlParamNames[i] == "Seed")
                              {
                                  continue;
                              }
                              // shift cut and censor types should normally not be included unless they are being used
                              if (pDistTemp.ControlParamNames[i] == "Shift" || pDistTemp.ControlParamNames[i] == "Cut Type" || pDistTemp.ControlParamNames[i] == "Censor Type")
                              {
                                  // Shift, Cut Type and Censor Type are left out when their value
                                  // is zero.
                                  if (pTempDist.ControlParams[i] == 0)
                                  {
                                      continue;
                                  }
                              }
                              // NaN, -1e30 and 1e30 are treated as not set and are omitted.
                              if (Double.IsNaN(pTempDist.ControlParams[i]) == false && pTempDist.ControlParams[i] != -1e30 && pTempDist.ControlParams[i] != 1e30)
                              {
                                  // sim param value
                                  controlParams.Add(pDistTemp.ControlParamNames[i], pTempDist.ControlParams[i]);
                              }
                          }
                          // The controlParams key appears only when at least one value passed the
                          // filters.
                          if (controlParams.HasValues)
                          {
                              arguments.Add("controlParams", controlParams);
                          }
                          input.Add("arguments", arguments);
                      }
                      else if (pTempDist.DistType == RiskSolver.RSE.Distribution_Type.Metalog2)
                      {
                          // Metalog2 has no bound arguments; its coefficient list is the first
                          // argument.
                          input.Add("function", "Metalog_2_0");
                          JObject arguments = new JObject();

                          // Metalog_2_0: aCoefficients, controlParams
                          string[] split = listParams[0].ToString().Trim(new char[] { '{' }).Trim(new char[] { '}' }).Split(',');
                          // Coefficients are parsed as in the Metalog branch: braces are trimmed,
                          // the text is split on commas and each piece goes through double.Parse.
                          JArray array = new JArray();
                          for (int i = 0; i < split.Length; i++)
                          {
                              array.Add(double.Parse(split[i], CultureInfo.InvariantCulture));
                          }
                          arguments.Add("aCoefficients", array);

                          // now we need to properly construct the control params...
                          JObject controlParams = new JObject();
                          // Uses the same control parameter filters as the Metalog branch.
                          for (int i = 0; i < pTempDist.NumControlParams; i++)
                          {
                              // seed is handled by the rng mechanism, so explicitly ignore it here
                              if (pDistTemp.ControlParamNames[i] == "Seed")
                              {
                                  continue;
                              }
                              // shift cut and censor types should normally not be included unless they are being used
                              if (pDistTemp.ControlParamNames[i] == "Shift" || pDistTemp.ControlParamNames[i] == "Cut Type" || pDistTemp.ControlParamNames[i] == "Censor Type")
                              {
                                  if (pTempDist.ControlParams[i] == 0)
                                  {
                                      continue;
                                  }
                              }
                              if (Double.IsNaN(pTempDist.ControlParams[i]) == false && pTempDist.ControlParams[i] != -1e30 && pTempDist.ControlParams[i] != 1e30)
                              {
                                  // sim param value
                                  controlParams.Add(pDistTemp.ControlParamNames[i], pTempDist.ControlParams[i]);
                              }
                          }
                          if (controlParams.HasValues)
                          {
                              arguments.Add("controlParams", controlParams);
                          }
                          input.Add("arguments", arguments);
                      }
                      else if (pTempDist.DistType == RiskSolver.RSE.Distribution_Type.MetalogSPT)
                      {
                          // MetalogSPT is exported with the engine's function and parameter names
                          // and is tagged with the ExcelTeldazo environment.
                          input.Add("environment", "ExcelTeldazo");
                          input.Add("function", pDistTemp.FcnName);
                          JObject arguments = new JObject();

                          // nParam walks pTempDist.Params in order: two bound slots, then
                          // NumParams-3 coefficients, then one final value. Example: with
                          // NumParams 6, the bounds sit at 0 and 1, the coefficients at 2 to 4 and
                          // the last parameter at 5.
                          int nParam = 0;
                          for (int i = 0; i < Math.Min(pTempDist.NumParams, 2); i++)
                          {
                              if (Double.IsNaN(pTempDist.Params[i]))
                              {
                                  // A NaN bound is written as an empty string.
                                  arguments.Add(pDistTemp.ParamNames[i], "");
                                  nParam++;
                              }
                              else
                              {
                                  arguments.Add(pDistTemp.ParamNames[i], pTempDist.Params[nParam++]);
                              }
                          }
                          double[] aCoef = new double[pTempDist.NumParams - 3];
                          for (int i = 2; i < pTempDist.NumParams - 1; i++)
                          {
                              aCoef[i - 2] = pTempDist.Params[nParam++];
                          }
                          // now since the linear callout can handle a scalar or an array on input we have to be extra carefulw ith what gets sent in...
                          if (aCoef.Length == 1)
                          {
                              // A single coefficient is written as a number; more than one is
                              // written as a JSON array.
                              arguments.Add(pDistTemp.ParamNames[2], aCoef[0]);
                          } else
                          {
                            arguments.Add(pDistTemp.ParamNames[2], JToken.FromObject(aCoef));
                          }
      
                          // Runs once, for the last parameter. Its name is taken at
                          // pDistTemp.NumParams-1, and a NaN value is written as an empty string.
                          for (int i = pTempDist.NumParams - 1; i < pTempDist.NumParams; i++)
                          {
                              if (Double.IsNaN(pTempDist.Params[nParam]))
                              {
                                  arguments.Add(pDistTemp.ParamNames[pDistTemp.NumParams - 1], "");
                              }
                              else
                              {
                                  arguments.Add(pDistTemp.ParamNames[pDistTemp.NumParams - 1], pTempDist.Params[nParam]);
                              }
                          }

                          JObject controlParams = new JObject();
                          // Uses the same control parameter filters as the other distribution
                          // branches.
                          for (int i = 0; i < pTempDist.NumControlParams; i++)
                          {
                              // seed is handled by the rng mechanism, so explicitly ignore it here
                              if (pDistTemp.ControlParamNames[i] == "Seed")
                              {
                                  continue;
                              }
                              // shift cut and censor types should normally not be included unless they are being used
                              if (pDistTemp.ControlParamNames[i] == "Shift" || pDistTemp.ControlParamNames[i] == "Cut Type" || pDistTemp.ControlParamNames[i] == "Censor Type")
                              {
                                  if (pTempDist.ControlParams[i] == 0)
                                  {
                                      continue;
                                  }
                              }
                              if (Double.IsNaN(pTempDist.ControlParams[i]) == false && pTempDist.ControlParams[i] != -1e30 && pTempDist.ControlParams[i] != 1e30)
                              {
                                  // sim param value
                                  controlParams.Add(pDistTemp.ControlParamNames[i], pTempDist.ControlParams[i]);
                              }
                          }
                          if (controlParams.HasValues)
                          {
                              arguments.Add("controlParams", controlParams);
                          }
                          input.Add("arguments", arguments);
                      }
                      else if (pTempDist.DistType == RiskSolver.RSE.Distribution_Type.Sip)
                      {
                          // SIP inputs carry sample values or a source instead of distribution
                          // parameters, and they write no control parameters.
                          input.Add("function", "SIP_Array");
                          JObject sipArray = new JObject();
                          // A range argument with several cells becomes an array of their Value2
                          // values, in the order the Cells collection enumerates them.
                          if (IsRange(listParams[0].ToString()))
                          {
                              Range sipRange = Global.Application.Range[listParams[0].ToString()];
                              if (sipRange.Cells.Count > 1)
                              {
                                  JArray sipValues = new JArray();
                                  foreach (Range item in sipRange.Cells)
                                  {
                                      sipValues.Add(item.Value2);
                                  }
                                 
                                  sipArray.Add("type", "array");
                                  sipArray.Add("value", sipValues);
                              } else
                              {
                                  // A single cell holding text that begins with "<dist" is passed
                                  // through as type dist; any other single value becomes a
                                  // one-element array.
                                  String temp = sipRange.Value2 as String;
                                  if (temp != null && temp.StartsWith("<dist"))
                                  {
                                      sipArray.Add("type", "dist");
                                      sipArray.Add("value", temp);
                                  }
                                  else
                                  {
                                      JArray sipValues = new JArray();
                                      sipValues.Add(sipRange.Value2);
                                      sipArray.Add("type", "array");
                                      sipArray.Add("value", sipValues);
                                  }
                              }
                          } else if (listParams[0].ToString().StartsWith("http"))
                          {
                              // An argument beginning with http is kept as a link of type xlsx.
                              sipArray.Add("type", "xlsx");
                              sipArray.Add("url", listParams[0].ToString());
                          } else
                          {
                              // Anything else is read as a braced literal list of numbers.
                              string[] split = listParams[0].ToString().Trim(new char[] { '{' }).Trim(new char[] { '}' }).Split(',');
                              JArray sipValues = new JArray();
                              for (int i = 0; i < split.Length; i++)
                              {
                                  sipValues.Add(double.Parse(split[i], CultureInfo.InvariantCulture));
                              }
                              sipArray.Add("type", "array");
                              sipArray.Add("value", sipValues);
                          }
                          input.Add("arguments", sipArray);
                      }
                      else {
                          // Other distributions use the engine function name, or the parser's
                          // alternate function name when the formula used the alternate parameter
                          // form.
                          input.Add("environment", "ExcelTeldazo");
                          if (!parser._bAltForm)
                          {
                              input.Add("function", pDistTemp.FcnName);
                          }
                          else
                          {
                              input.Add("function", parser._strAltFunctionName);
                          }

                          JObject arguments = new JObject();

                          if (pTempDist.DistType == RiskSolver.RSE.Distribution_Type.Slurp)
                          {
                              // PsiSlurp ends the whole export with a warning and returns null,
                              // even when earlier inputs parsed without error.
                              Global.ShowError("PsiSlurp distributions can't be exported yet.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                              return null;
                          }

                          if (!parser._bAltForm)
                          {
                              // nArrayLen is how many values each named parameter carries.
                              // Example: 6 values for a type with 3 parameter names gives 2, so
                              // each name gets a two-element array. A result of 0 or 1 writes one
                              // value per name, with NaN written as an empty string.
                              int nArrayLen = pDistTemp.NumParams == 0 ? 0 : pTempDist.NumParams / pDistTemp.NumParams;
                              int j = 0;
                              for (int i = 0; i < pDistTemp.NumParams; i++)
                              {
                                  if (nArrayLen <= 1)
                                  {
                                      if (Double.IsNaN(pTempDist.Params[j]))
                                      {
                                          arguments.Add(pDistTemp.ParamNames[i], "");
                                      }
                                      else
                                      {
                                          arguments.Add(pDistTemp.ParamNames[i], pTempDist.Params[j]);
                                      }
                                      j++;
                                  } else
                                  {
                                      double[] arrayValues = new double[nArrayLen];
                                      for (int k = 0; k < nArrayLen; k++)
                                      {
                                          arrayValues[k] = pTempDist.Params[j++];
                                      }
                                      arguments.Add(pDistTemp.ParamNames[i], JToken.FromObject(arrayValues));
                                  }
                              }
                          }
                          else
                          {
                              // In the alternate form, names come from the formula's own argument
                              // labels with double quotes trimmed. NaN values are left out
                              // entirely rather than written as empty strings.
                              for (int i = 0; i < parser._listAltParams.Count; i++)
                              {
                                  if (Double.IsNaN(parser._listAltParamValues[i]) == false)
                                  {
                                      arguments.Add(parser._listAltParams[i].Trim(new char[] { '\"' }), parser._listAltParamValues[i]);
                                  }
                              }
                          }

                          // now we need to properly construct the control params...
                          JObject controlParams = new JObject();
                          // Uses the same control parameter filters as the metalog branches.
                          for (int i = 0; i < pTempDist.NumControlParams; i++)
                          {
                              // seed is handled by the rng mechanism, so explicitly ignore it here
                              if (pDistTemp.ControlParamNames[i] == "Seed")
                              {
                                  continue;
                              }
                              // shift cut and censor types should normally not be included unless they are being used
                              if (pDistTemp.ControlParamNames[i] == "Shift" || pDistTemp.ControlParamNames[i] == "Cut Type" || pDistTemp.ControlParamNames[i] == "Censor Type")
                              {
                                  if (pTempDist.ControlParams[i] == 0)
                                  {
                                      continue;
                                  }
                              }
                              if (Double.IsNaN(pTempDist.ControlParams[i]) == false && pTempDist.ControlParams[i] != -1e30 && pTempDist.ControlParams[i] != 1e30)
                              {
                                  // sim param value
                                  controlParams.Add(pDistTemp.ControlParamNames[i], pTempDist.ControlParams[i]);
                              }
                          }
                          if (controlParams.HasValues)
                          {
                              arguments.Add("controlParams", controlParams);
                          }
                          input.Add("arguments", arguments);
                      }

                      // The SIP entry is added before its RNG entry, so sips and rng stay in step
                      // by input position.
                      sips.Add(input);

                      // now we need to do the RNG. RNGs can have functions with no arguments...
                      JObject rngStub = new JObject();
                      // This name matches the reference written by an uncorrelated input and the
                      // names listed in the copula rng arrays.
                      rngStub.Add("name", stubName + (o + 1));
                      rngStub.Add("function", stubName);
                      // Only the Seed control parameter produces arguments; if the type has no
                      // Seed control, the RNG entry gets no arguments key.
                      for (int i = 0; i < pTempDist.NumControlParams; i++)
                      {
                          string[] strAry = null;

                          if (pDistTemp.ControlParamNames[i] == "Seed")
                          {
                              // Seed values come from a PsiSeed(...) argument in the parsed
                              // formula, and the last match wins. Example: PsiSeed({7,9}) is cut
                              // between its first '(' and last ')', the braces are trimmed, and
                              // the result splits into "7" and "9".
                              for (int j = 0; j < (parser)._listParams.Count; j++)
                              {
                                  if (parser._listParams[j].StartsWith("PsiSeed"))
                                  {
                                      int nOne = parser._listParams[j].IndexOf('(');
                                      int nTwo = parser._listParams[j].LastIndexOf(')');
                                      strAry = parser._listParams[j].Substring(nOne + 1, nTwo - nOne - 1).Trim(new char[] { '{' }).Trim(new char[] { '}' }).Split(',');
                                  }
                              }

                              JObject arguments = new JObject();
                              // HDR generators also get a fixed counter argument.
                              if (stubName == "HDR")
                              {
                                  arguments.Add("counter", "PM_Index"); //for parallelization
                              }
                              if (strAry != null)
                              {
                                  for (int j = 0; j < strAry.Length; j++)
                                  {
                                      // With HDR, the first two seed values are named entity and
                                      // varId, and later ones seed3 onward; other generators name
                                      // them seed1, seed2 and so on.
                                      string name = "";
                                      if (stubName == "HDR" && j == 0)
                                      {
                                          name = "entity";
                                      } else if (stubName == "HDR" && j == 1)
                                      {
                                          name = "varId";
                                      } else
                                      {
                                          name = "seed" + (j + 1);
                                      }

                                      // A seed given as a cell reference is written as the shared
                                      // parameter reference object instead of its address; literal
                                      // seeds stay as text.
                                      if (IsRange(strAry[j]))
                                      {
                                          arguments.Add(name, parameterReferenceBase);
                                      }
                                      else
                                      {
                                          arguments.Add(name, strAry[j]);
                                      }
                                  }
                              }
                              // The arguments key is added even when no PsiSeed was found, either
                              // empty or holding only the HDR counter.
                              rngStub.Add("arguments", arguments);
                          }
                      }
                      rng.Add(rngStub);
                  }

                  JObject settings = new JObject();
                  settings.Add("rng", rng);
                  // The copula key is written only when at least one input was correlated.
                  if (copulas.Count > 0)
                  {
                      settings.Add("copula", copulas);
                  }

                  library.Add("globalVariables", globalVariables);
                  // RNG and copula settings go under the U01 key.
                  library.Add("U01", settings);
                  library.Add("sips", sips);

                  return library;
              }
          } catch (Exception ex)
          {
              // The exception message is shown to the user, and null is returned in place of the
              // library.
              Global.ShowError("Unable to export distributions: " + ex.Message);
              return null;
          }
      }
  }
}
