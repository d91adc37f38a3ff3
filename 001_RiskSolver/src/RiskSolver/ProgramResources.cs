/*
 * Wraps one late-bound COM object from the native engine and turns its members into typed calls:
 * each member looks up an engine member by name with reflection's InvokeMember, then unboxes or
 * casts the reply. Most factories come in pairs. A CreateXObject method returns the raw COM
 * object, and CreateX wraps a non-null reply in the matching RSE class or returns null. Members
 * that take an RSE.Problem pass its ComClass, so the engine gets its own object back. The only
 * local state is the COM reference and a lazily built server collection; Dispose releases both,
 * and no other member works after that.
 */
using System;
#pragma warning disable 0618, 1591

namespace RiskSolver
{
    /// <summary>
    /// Keeps no engine values of its own apart from the cached server collection. Every property
    /// read or write is forwarded to the COM object at the moment of access, so two reads in a row
    /// can differ if the engine changes between them.
    /// </summary>
    internal class ProgramResources : IDisposable
    {
        /// <summary>
        /// Set by the constructor and used by every member as the dispatch target. Member names are
        /// plain strings, so a name the engine does not know fails only at run time, inside
        /// InvokeMember.
        /// </summary>
        private object _comClass;
        /// <summary>
        /// Built on the first read of Servers and reused after that; Dispose releases it before the
        /// COM object.
        /// </summary>
        private RSE.SolverServerCollection _Servers;
        /// <summary>
        /// Releases the server collection first, then drops this wrapper's hold on the COM object
        /// and clears the field. A second call skips the COM release because the field is already
        /// null. Any other member called after this dereferences the null field and throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (_Servers != null)
            {
                _Servers.Dispose();
            }
            if (_comClass != null)
            {
                // Only the reference held in _comClass is released here; objects handed out by the
                // factory methods are not tracked by this class, and their owners must release
                // them.
                if (System.Runtime.InteropServices.Marshal.IsComObject(_comClass)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_comClass);
            }
            _comClass = null;
        }
        /// <summary>
        /// Stores the engine object without checking it. Dispose tolerates a null argument, but
        /// every other member would throw on its first call.
        /// </summary>
        internal ProgramResources(object comClass)
        {
            _comClass = comClass;
        }

        /// <summary>
        /// Reads the engine's indexed BinaryResource property, with the two strings as indexes. A
        /// null reply comes back as null, and a reply that is not an array throws
        /// InvalidCastException.
        /// </summary>
        internal System.Array BinaryResource(string Type, string Name)
        {
            return (System.Array)_comClass.GetType().InvokeMember("BinaryResource", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Type, Name });
        }

        /// <summary>
        /// Same kind of indexed read as BinaryResource, but with one index. The reply is cast to
        /// Array and then returned as object, so callers must cast it again to use it.
        /// </summary>
        internal object Image(string Name)
        {
            return (System.Array)_comClass.GetType().InvokeMember("Image", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Name });
        }

        /// <summary>
        /// Unboxing to bool means a null or non-Boolean reply throws instead of reading as false.
        /// </summary>
        internal bool IsEnabled(string Name)
        {
            return (bool)_comClass.GetType().InvokeMember("IsEnabled", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Name });
        }

        /// <summary>
        /// Dispatches the same engine property, IsEduc, as the Educational property, so the two
        /// always agree.
        /// </summary>
        internal bool IsEdu()
        {
            return (bool)_comClass.GetType().InvokeMember("IsEduc", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Indexed string read. A null reply passes through the cast unchanged, so callers must
        /// handle null as well as text.
        /// </summary>
        internal string StringResource(string Type, string Name)
        {
            return (string)_comClass.GetType().InvokeMember("StringResource", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Type, Name });
        }

        /// <summary>
        /// Raw factory for callers that need the unwrapped COM object; CreateEventListener below is
        /// the wrapped form of the same call.
        /// </summary>
        internal object CreateEventListenerObject()
        {
            return _comClass.GetType().InvokeMember("CreateEventListener", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Shows the factory pattern used throughout the class. A non-null reply is wrapped in
        /// RSE.EventListener and a null reply becomes null, so every caller has to check the result
        /// before using it.
        /// </summary>
        internal RSE.EventListener CreateEventListener()
        {
            object pRESULT = CreateEventListenerObject();
            if (pRESULT != null)
            {
                return new RSE.EventListener(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the Create methods, this property has no raw-object twin. It passes whatever the
        /// engine returns straight to the RSE.CopulaFit constructor, and each read builds a new
        /// wrapper, so two reads give two distinct wrapper objects.
        /// </summary>
        internal RSE.CopulaFit CopulaFit
        {
            get
            {
                return new RSE.CopulaFit(_comClass.GetType().InvokeMember("CopulaFit", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
            }
        }

        /// <summary>
        /// Queried live on every access with no caching, so it can change between two reads during
        /// a long operation.
        /// </summary>
        internal bool IsRESTTimedOut
        {
            get
            {
                return (bool)_comClass.GetType().InvokeMember("IsRESTTimedOut", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { });
            }
        }


        /// <summary>
        /// Raw reply of the engine's CreateRiskUtils; CreateRiskUtils wraps it.
        /// </summary>
        internal object CreateRiskUtilsObject()
        {
            return _comClass.GetType().InvokeMember("CreateRiskUtils", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Returns null when the engine gives nothing back, and never throws for that case.
        /// </summary>
        internal RSE.RiskUtils CreateRiskUtils()
        {
            object pRESULT = CreateRiskUtilsObject();
            if (pRESULT != null)
            {
                return new RSE.RiskUtils(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each call asks the engine for a new object; nothing is pooled or reused on this side.
        /// </summary>
        internal object CreateDistributionObject()
        {
            return _comClass.GetType().InvokeMember("CreateDistribution", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// The wrapper gets the raw COM object; this class keeps no reference to it afterwards.
        /// </summary>
        internal RSE.Distribution CreateDistribution()
        {
            object pRESULT = CreateDistributionObject();
            if (pRESULT != null)
            {
                return new RSE.Distribution(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateDistributionProperty adds the null check and the wrapper.
        /// </summary>
        internal object CreateDistributionPropertyObject()
        {
            return _comClass.GetType().InvokeMember("CreateDistributionProperty", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.DistributionProperty CreateDistributionProperty()
        {
            object pRESULT = CreateDistributionPropertyObject();
            if (pRESULT != null)
            {
                return new RSE.DistributionProperty(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory for problem objects.
        /// </summary>
        internal object CreateProblemObject()
        {
            return _comClass.GetType().InvokeMember("CreateProblem", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// The RSE.Problem wrappers made here expose ComClass, which GetCorrCount, ExecutedSims,
        /// ExecutedOpts and the object-taking queries further down pass back to the engine.
        /// </summary>
        internal RSE.Problem CreateProblem()
        {
            object pRESULT = CreateProblemObject();
            if (pRESULT != null)
            {
                return new RSE.Problem(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateStatisticsProperty wraps the reply.
        /// </summary>
        internal object CreateStatisticsPropertyObject()
        {
            return _comClass.GetType().InvokeMember("CreateStatisticsProperty", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.StatisticsProperty.
        /// </summary>
        internal RSE.StatisticsProperty CreateStatisticsProperty()
        {
            object pRESULT = CreateStatisticsPropertyObject();
            if (pRESULT != null)
            {
                return new RSE.StatisticsProperty(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateEnvironment wraps the reply.
        /// </summary>
        internal object CreateEnvironmentObject()
        {
            return _comClass.GetType().InvokeMember("CreateEnvironment", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Each call produces a separate wrapper around a separate engine object.
        /// </summary>
        internal RSE.Environment CreateEnvironment()
        {
            object pRESULT = CreateEnvironmentObject();
            if (pRESULT != null)
            {
                return new RSE.Environment(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateDoubleMatrix wraps the reply.
        /// </summary>
        internal object CreateDoubleMatrixObject()
        {
            return _comClass.GetType().InvokeMember("CreateDoubleMatrix", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Wraps a fresh engine matrix, or returns null when the engine returns none.
        /// </summary>
        internal RSE.DoubleMatrix CreateDoubleMatrix()
        {
            object pRESULT = CreateDoubleMatrixObject();
            if (pRESULT != null)
            {
                return new RSE.DoubleMatrix(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateCertifiedDistCollection wraps the reply.
        /// </summary>
        internal object CreateCertifiedDistCollectionObject()
        {
            return _comClass.GetType().InvokeMember("CreateCertifiedDistCollection", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.CertifiedDistCollection CreateCertifiedDistCollection()
        {
            object pRESULT = CreateCertifiedDistCollectionObject();
            if (pRESULT != null)
            {
                return new RSE.CertifiedDistCollection(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateMonitorValuesCollection wraps the reply.
        /// </summary>
        internal object CreateMonitorValuesCollectionObject()
        {
            return _comClass.GetType().InvokeMember("CreateMonitorValuesCollection", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// The wrapper owns the raw object from here on; this class does not release it.
        /// </summary>
        internal RSE.MonitorValuesCollection CreateMonitorValuesCollection()
        {
            object pRESULT = CreateMonitorValuesCollectionObject();
            if (pRESULT != null)
            {
                return new RSE.MonitorValuesCollection(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateProblemLimits wraps the reply.
        /// </summary>
        internal object CreateProblemLimitsObject()
        {
            return _comClass.GetType().InvokeMember("CreateProblemLimits", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.ProblemLimits.
        /// </summary>
        internal RSE.ProblemLimits CreateProblemLimits()
        {
            object pRESULT = CreateProblemLimitsObject();
            if (pRESULT != null)
            {
                return new RSE.ProblemLimits(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Has no wrapped counterpart, so callers work with the raw COM object directly.
        /// </summary>
        internal object CreateIMapiSendObject()
        {
            return _comClass.GetType().InvokeMember("CreateIMapiSend", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }




        /// <summary>
        /// Each of these string properties is fetched from the engine on every access rather than
        /// cached, and a null reply stays null through the cast.
        /// </summary>
        internal string AppTitle => (string)(_comClass.GetType().InvokeMember("AppTitle", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string AppName => (string)(_comClass.GetType().InvokeMember("AppName", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string HelpFile => (string)(_comClass.GetType().InvokeMember("HelpFile", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string OptExamplesFile => (string)(_comClass.GetType().InvokeMember("OptExamplesFile", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string SimExamplesFile => (string)(_comClass.GetType().InvokeMember("SimExamplesFile", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string OnlineExamples => (string)(_comClass.GetType().InvokeMember("OnlineExamples", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string VideoExamples => (string)(_comClass.GetType().InvokeMember("VideoExamples", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string OnlineTutorial => (string)(_comClass.GetType().InvokeMember("OnlineTutorial", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal string RSEName => (string)(_comClass.GetType().InvokeMember("RSEName", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));


        /// <summary>
        /// The engine member dispatched here is TrackAnEvent, not TrackEvent. The two strings are
        /// passed in order as event and value.
        /// </summary>
        internal void TrackEvent(string Event, string Value)
        {
            _comClass.GetType().InvokeMember("TrackAnEvent", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Event, Value });
        }
        /// <summary>
        /// Dispatches SetTheTracking; the wrapper's name and the engine's member name differ, so
        /// renaming either side means keeping the string in step.
        /// </summary>
        internal void SetTracking(bool Value)
        {
            _comClass.GetType().InvokeMember("SetTheTracking", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Value });
        }

        /// <summary>
        /// Raw factory; CreateFunctionDialog wraps the reply.
        /// </summary>
        internal object CreateFunctionDialogObject()
        {
            return _comClass.GetType().InvokeMember("CreateFunctionDialog", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.FunctionDialog CreateFunctionDialog()
        {
            object pRESULT = CreateFunctionDialogObject();
            if (pRESULT != null)
            {
                return new RSE.FunctionDialog(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateFunctionPlot wraps the reply.
        /// </summary>
        internal object CreateFunctionPlotObject()
        {
            return _comClass.GetType().InvokeMember("CreateFunctionPlot", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.FunctionPlot.
        /// </summary>
        internal RSE.FunctionPlot CreateFunctionPlot()
        {
            object pRESULT = CreateFunctionPlotObject();
            if (pRESULT != null)
            {
                return new RSE.FunctionPlot(pRESULT);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// The range arrives as text and is forwarded unchanged; no address checking happens on
        /// this side.
        /// </summary>
        internal string GetDistName(string strRange)
        {
            return (string)_comClass.GetType().InvokeMember("GetDistName", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange });
        }
        /// <summary>
        /// Same as GetDistName, with a second address passed after the range, in that order.
        /// </summary>
        internal string GetDistName2(string strRange, string strParentAddress)
        {
            return (string)_comClass.GetType().InvokeMember("GetDistName2", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange, strParentAddress });
        }

        /// <summary>
        /// Dispatches setLocalFormula, whose first letter is lower case, and returns nothing, so a
        /// failure shows up only as an exception from InvokeMember.
        /// </summary>
        internal void SetLocalFormula(string pAddress, string pFormula)
        {
            _comClass.GetType().InvokeMember("setLocalFormula", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { pAddress, pFormula });
        }

        /// <summary>
        /// Range text in, engine-supplied string out, with null passing through.
        /// </summary>
        internal string GetOutputName(string strRange)
        {
            return (string)_comClass.GetType().InvokeMember("GetOutputName", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange });
        }

        /// <summary>
        /// Hands the Excel interop workbook itself to the engine; the boolean flag is forwarded
        /// unchanged.
        /// </summary>
        internal string PsiCells(Microsoft.Office.Interop.Excel.Workbook wkb, bool bOutputs)
        {
            return (string)_comClass.GetType().InvokeMember("PsiCells", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { wkb, bOutputs });
        }
        /// <summary>
        /// Range text is forwarded unchanged, and the engine's string reply, possibly null, is
        /// returned.
        /// </summary>
        internal string GetUnits(string strRange)
        {
            return (string)_comClass.GetType().InvokeMember("GetUnits", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange });
        }
        /// <summary>
        /// Single-argument form; the overload below falls back to it when it has no worksheet.
        /// </summary>
        internal string GetRangeName(string strRange)
        {
            return (string)_comClass.GetType().InvokeMember("GetRangeName", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange });
        }
        /// <summary>
        /// With a null worksheet this falls back to the one-argument GetRangeName. Otherwise it
        /// dispatches GetRangeName2 with the worksheet interop object as the second argument.
        /// </summary>
        internal string GetRangeName(string strRange, Microsoft.Office.Interop.Excel.Worksheet wksActive)
        {
            if (wksActive == null)
                return GetRangeName(strRange);
            else
                return (string)_comClass.GetType().InvokeMember("GetRangeName2", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange, wksActive });
        }

        /// <summary>
        /// Sends the range text to the engine's export member. It returns nothing, so a failure
        /// shows up only as an exception.
        /// </summary>
        internal void ExportToTableau(string strRange)
        {
            _comClass.GetType().InvokeMember("ExportToTableau", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strRange });
        }
        /// <summary>
        /// Same export route as above, driven by a single flag instead of a range.
        /// </summary>
        internal void ExportTableau(bool bOpt)
        {
            _comClass.GetType().InvokeMember("ExportTableau", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { bOpt });
        }

        /// <summary>
        /// Argument-less notification with no result; what it triggers is decided inside the
        /// engine.
        /// </summary>
        internal void ModelOrEnginePropertyChanged()
        {
            _comClass.GetType().InvokeMember("ModelOrEnginePropertyChanged", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Both counters are unboxed to int, so a null reply throws NullReferenceException rather
        /// than reading as zero.
        /// </summary>
        internal int CurrentSimulation => (int)(_comClass.GetType().InvokeMember("CurrentSimulation", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal int CurrentOptimization => (int)(_comClass.GetType().InvokeMember("CurrentOptimization", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        /// <summary>
        /// The flag lives in the engine; the getter and setter are separate dispatches, and this
        /// class keeps no copy of the value.
        /// </summary>
        internal bool StopIdleUpdate
        {

            get => (bool)(_comClass.GetType().InvokeMember("StopIdleUpdate", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

            set => _comClass.GetType().InvokeMember("StopIdleUpdate", System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });

        }
        /// <summary>
        /// The licensing and product flags from here down are read live on every access. None is
        /// cached, so each read in a loop costs a COM call.
        /// </summary>
        internal bool HasSubscription => (bool)(_comClass.GetType().InvokeMember("HasSubscription", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool Educational => (bool)(_comClass.GetType().InvokeMember("IsEduc", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool HasRSB => (bool)(_comClass.GetType().InvokeMember("HasRSB", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        /// <summary>
        /// Several of these properties dispatch under a different name from their own: Trial reads
        /// IsTrial, ClusterEnabled reads IsClusterEnabled and DimensionsPresent reads DimsPresent.
        /// </summary>
        internal bool Trial => (bool)(_comClass.GetType().InvokeMember("IsTrial", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool FixSup => (bool)(_comClass.GetType().InvokeMember("FixSup", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool ClusterEnabled => (bool)(_comClass.GetType().InvokeMember("IsClusterEnabled", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool DimensionsPresent => (bool)(_comClass.GetType().InvokeMember("DimsPresent", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool CanRoam => (bool)(_comClass.GetType().InvokeMember("CanRoam", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        /// <summary>
        /// Read and written as an int in the engine; any value the setter passes is forwarded
        /// without range checks.
        /// </summary>
        internal int Roaming
        {
            get => (int)(_comClass.GetType().InvokeMember("Roaming", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

            set => _comClass.GetType().InvokeMember("Roaming", System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });
        }


        /// <summary>
        /// The dispatched name is spelled GenCorrells, with two l's, and must match the engine's
        /// member as written. The reply must be a double array, or the cast throws.
        /// </summary>
        internal double[] GenCorrels(double r)
        {
            return (double[])_comClass.GetType().InvokeMember("GenCorrells", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { r });
        }

        /// <summary>
        /// The four arguments are boxed and passed by position, so their order must match the
        /// engine member's parameter order.
        /// </summary>
        internal double[] GenCopulas(int type, double theta, int reflex, double df)
        {
            return (double[])_comClass.GetType().InvokeMember("GenCopulas", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { type, theta, reflex, df });
        }

        /// <summary>
        /// The engine returns a flat int array of alternating X and Y values, which this method
        /// folds into Points. For example, a reply of {10, 20, 30, 40} gives Length / 2 = 2 points,
        /// (10, 20) and (30, 40); an empty reply gives an empty array.
        /// </summary>
        internal System.Drawing.Point[] CalcCorrelPoints(double[] x, int nSize)
        {
            int[] arr = (int[])_comClass.GetType().InvokeMember("CalcCorrelPoints", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { x, nSize });
            System.Drawing.Point[] results = new System.Drawing.Point[arr.Length / 2];
            int Index = 0;
            int i = 0;
            // Index advances two slots per pass while i advances one, so point i reads slots 2i
            // and 2i+1.
            while (Index < arr.Length)
            {
                results[i].X = arr[Index];
                results[i].Y = arr[Index + 1];
                Index = Index + 2;
                i = i + 1;
            }
            return results;
        }

        /// <summary>
        /// Takes the workbook as a name string, not as the interop object that PsiCells takes, and
        /// expects a string array back.
        /// </summary>
        internal string[] GetAllOutpus(string Workbook)
        {
            return (string[])_comClass.GetType().InvokeMember("GetAllOutpus", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Workbook });
        }

        /// <summary>
        /// Returns the engine's reply as a string, with no parsing on this side.
        /// </summary>
        internal string Get32or64()
        {
            return (string)_comClass.GetType().InvokeMember("Get32or64", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Forwards the text and expects a double array back; any other reply type throws
        /// InvalidCastException.
        /// </summary>
        internal double[] DecodeSIP(string value)
        {
            return (double[])_comClass.GetType().InvokeMember("DecodeSIP", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { value });
        }

        /// <summary>
        /// The reply is unboxed as int and then converted to SOLVER_PRODUCT. Values the enum does
        /// not name still convert without error, so a switch on this value needs a default branch.
        /// </summary>
        internal SOLVER_PRODUCT SolverProduct => (SOLVER_PRODUCT)(int)(_comClass.GetType().InvokeMember("SolverProduct", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// Reads an indexed property, with the worksheet as the index, which is why this uses
        /// GetProperty with one argument instead of InvokeMethod.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        internal int GetNumExecutedOpt(Object Worksheet)
        {
            return (int)(_comClass.GetType().InvokeMember("GetNumExecutedOpt", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Worksheet }));
        }

        /// <summary>
        /// Takes a Workbook where GetNumExecutedOpt takes a Worksheet. Both parameters are typed
        /// object, so nothing here enforces which kind of object is passed.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        internal int GetNumExecutedSim(Object Workbook)
        {
            return (int)(_comClass.GetType().InvokeMember("GetNumExecutedSim", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Workbook }));
        }

        /// <summary>
        /// Indexed read keyed by the workbook, unboxed to int.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        internal int GetCurrentSim(Object Workbook)
        {
            return (int)(_comClass.GetType().InvokeMember("GetCurrentSim", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Workbook }));
        }


        /// <summary>
        /// Dispatches the accessor name get_CurrentOptimization with the worksheet as its index,
        /// unlike the argument-less CurrentOptimization property above.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        internal int GetCurrentOpt(Object Worksheet)
        {
            return (int)(_comClass.GetType().InvokeMember("get_CurrentOptimization", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { Worksheet }));
        }

        /// <summary>
        /// The engine holds this switch; the getter and setter are forwarded separately, and
        /// nothing is cached here.
        /// </summary>
        internal bool SimulationEnabled
        {

            get => (bool)(_comClass.GetType().InvokeMember("SimulationEnabled", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

            set => _comClass.GetType().InvokeMember("SimulationEnabled", System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });

        }

        /// <summary>
        /// The bound types and the four limits come from six separate calls, so values combined by
        /// a caller may come from different moments if the engine changes between reads.
        /// </summary>
        internal RSE.DistBound_Type CensorType => (RSE.DistBound_Type)(int)(_comClass.GetType().InvokeMember("CensorType", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal RSE.DistBound_Type CutoffType => (RSE.DistBound_Type)(int)(_comClass.GetType().InvokeMember("CutoffType", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal double LowerCensor => (double)(_comClass.GetType().InvokeMember("LowerCensor", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal double UpperCensor => (double)(_comClass.GetType().InvokeMember("UpperCensor", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal double LowerCutoff => (double)(_comClass.GetType().InvokeMember("LowerCutoff", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal double UpperCutoff => (double)(_comClass.GetType().InvokeMember("UpperCutoff", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// Raw factory; CreateConstants wraps the reply.
        /// </summary>
        internal object CreateConstantsObject()
        {
            return _comClass.GetType().InvokeMember("CreateConstants", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.Constants CreateConstants()
        {
            object pRESULT = CreateConstantsObject();
            if (pRESULT != null)
            {
                return new RSE.Constants(pRESULT);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Passes the problem's underlying COM object through ComClass. A null problem throws
        /// NullReferenceException before anything reaches the engine.
        /// </summary>
        internal int GetCorrCount(RSE.Problem problem)
        {
            return (int)_comClass.GetType().InvokeMember("GetCorrCount", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { problem.ComClass });
        }

        /// <summary>
        /// Converted the same way as SolverProduct: unboxed as int, then converted to the enum
        /// without checking its range.
        /// </summary>
        internal ExcelColorScheme ExcelColorScheme => (ExcelColorScheme)(int)(_comClass.GetType().InvokeMember("ExcelColorScheme", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// Raw factory; CreateFormulaLeaves wraps the reply.
        /// </summary>
        internal object CreateFormulaLeavesObject()
        {
            return _comClass.GetType().InvokeMember("CreateFormulaLeaves", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.FormulaLeaves.
        /// </summary>
        internal RSE.FormulaLeaves CreateFormulaLeaves()
        {
            object pRESULT = CreateFormulaLeavesObject();
            if (pRESULT != null)
            {
                return new RSE.FormulaLeaves(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateParamsFinder wraps the reply.
        /// </summary>
        internal object CreateParamsFinderObject()
        {
            return _comClass.GetType().InvokeMember("CreateParamsFinder", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.ParamsFinder CreateParamsFinder()
        {
            object pRESULT = CreateParamsFinderObject();
            if (pRESULT != null)
            {
                return new RSE.ParamsFinder(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// The three arguments are boxed by position, and the reply must be a string array.
        /// </summary>
        internal string[] GetIdentParams(string Range, double Percent, int ParamCount)
        {
            return (string[])_comClass.GetType().InvokeMember("GetIdentParams", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Range, Percent, ParamCount });
        }

        /// <summary>
        /// Raw factory; CreateScanParams, further down, wraps the reply.
        /// </summary>
        internal object CreateScanParamsObject()
        {
            return _comClass.GetType().InvokeMember("CreateScanParams", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Ten values are boxed in declaration order and read by the engine by position, so
        /// reordering the parameters here changes what the engine receives. Nothing is returned.
        /// </summary>
        internal void DiscriminantAnalysis(int nGroups, int nIVars, int nTrainingSet, int nClassificationSet, string TGroupVar, string TVarValues,
            string CVarValues, int nMethodUsed, int nPriorProbs, int nCovarEstimates)
        {
            _comClass.GetType().InvokeMember("DiscriminantAnalysis", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { nGroups, nIVars, nTrainingSet, nClassificationSet, TGroupVar, TVarValues,
         CVarValues,  nMethodUsed,  nPriorProbs,  nCovarEstimates });
        }

        /// <summary>
        /// Wraps the result of CreateScanParamsObject, or returns null when the engine returns
        /// none.
        /// </summary>
        internal RSE.ScanParams CreateScanParams()
        {
            object pRESULT = CreateScanParamsObject();
            if (pRESULT != null)
            {
                return new RSE.ScanParams(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateSenValuesFinder wraps the reply.
        /// </summary>
        internal object CreateSenValuesFinderObject()
        {
            return _comClass.GetType().InvokeMember("CreateSenValuesFinder", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.SenValuesFinder CreateSenValuesFinder()
        {
            object pRESULT = CreateSenValuesFinderObject();
            if (pRESULT != null)
            {
                return new RSE.SenValuesFinder(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateParameter wraps the reply.
        /// </summary>
        internal object CreateParameterObject()
        {
            return _comClass.GetType().InvokeMember("CreateParameter", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.Parameter.
        /// </summary>
        internal RSE.Parameter CreateParameter()
        {
            object pRESULT = CreateParameterObject();
            if (pRESULT != null)
            {
                return new RSE.Parameter(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateSensitivityAnalysis wraps the reply.
        /// </summary>
        internal object CreateSensitivityAnalysisObject()
        {
            return _comClass.GetType().InvokeMember("CreateSensitivityAnalysis", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.SensitivityAnalysis CreateSensitivityAnalysis()
        {
            object pRESULT = CreateSensitivityAnalysisObject();
            if (pRESULT != null)
            {
                return new RSE.SensitivityAnalysis(pRESULT);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Raw factory; CreateOptPlot wraps the reply.
        /// </summary>
        internal object CreateOptPlotObject()
        {
            return _comClass.GetType().InvokeMember("CreateOptPlot", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.OptPlot.
        /// </summary>
        internal RSE.OptPlot CreateOptPlot()
        {
            object pRESULT = CreateOptPlotObject();
            if (pRESULT != null)
            {
                return new RSE.OptPlot(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Raw factory; CreateSimPlot wraps the reply.
        /// </summary>
        internal object CreateSimPlotObject()
        {
            return _comClass.GetType().InvokeMember("CreateSimPlot", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.SimPlot CreateSimPlot()
        {
            object pRESULT = CreateSimPlotObject();
            if (pRESULT != null)
            {
                return new RSE.SimPlot(pRESULT);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Raw factory; CreateSolverLicense wraps the reply.
        /// </summary>
        internal object CreateSolverLicenseObject()
        {
            return _comClass.GetType().InvokeMember("CreateSolverLicense", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// A null reply gives null, and any other reply gives a new RSE.SolverLicense.
        /// </summary>
        internal RSE.SolverLicense CreateSolverLicense()
        {
            object pRESULT = CreateSolverLicenseObject();
            if (pRESULT != null)
            {
                return new RSE.SolverLicense(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Called as a method with the workbook argument, not read as an indexed property like
        /// GetNumExecutedSim.
        /// </summary>
        internal bool SimPerformed(object Workbook)
        {
            return (bool)_comClass.GetType().InvokeMember("SimPerformed", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Workbook });
        }

        /// <summary>
        /// Read fresh on every access, so it reflects whatever the engine last recorded at the time
        /// of the read.
        /// </summary>
        internal string LastError => (string)(_comClass.GetType().InvokeMember("LastError", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// The action string is forwarded unchanged; the engine decides what to show.
        /// </summary>
        internal void SolverHelp(string Action)
        {
            _comClass.GetType().InvokeMember("SolverHelp", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { Action });
        }

        /// <summary>
        /// Turns a double array and three descriptive strings, passed in that order, into one
        /// string.
        /// </summary>
        internal string DistEncode(double[] arr, string distName, string distType, string distOrigin)
        {
            return (string)_comClass.GetType().InvokeMember("DistEncode", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { arr, distName, distType, distOrigin });
        }

        /// <summary>
        /// Only a double array comes back from this call, with no name, type or origin strings.
        /// </summary>
        internal double[] DistDecode(string dist)
        {
            return (double[])_comClass.GetType().InvokeMember("DistDecode", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { dist });
        }

        /// <summary>
        /// The callback object is handed to the engine as-is. ClearRefEdit is the matching
        /// argument-less call.
        /// </summary>
        internal void ConfigRefEdit(object callback)
        {
            _comClass.GetType().InvokeMember("ConfigRefEdit", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { callback });
        }

        /// <summary>
        /// Argument-less; forwarded to the engine with no checks.
        /// </summary>
        internal void ClearRefEdit()
        {
            _comClass.GetType().InvokeMember("ClearRefEdit", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Returns the engine's int reply unboxed, so a null reply throws.
        /// </summary>
        internal int DefaultWinProc()
        {
            return (int)_comClass.GetType().InvokeMember("DefaultWinProc", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Both ExecutedSims overloads dispatch the same engine member: this one passes the
        /// problem's ComClass, and the next passes the interop workbook directly.
        /// </summary>
        internal int[] ExecutedSims(RSE.Problem p)
        {
            return (int[])_comClass.GetType().InvokeMember("ExecutedSims", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p.ComClass });
        }
        /// <summary>
        /// Workbook form of the overload above, with the interop object passed unchanged.
        /// </summary>
        internal int[] ExecutedSims(Microsoft.Office.Interop.Excel.Workbook w)
        {
            return (int[])_comClass.GetType().InvokeMember("ExecutedSims", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { w });
        }

        /// <summary>
        /// Same pairing as ExecutedSims: the problem's ComClass here, and a worksheet in the
        /// overload below.
        /// </summary>
        internal int[] ExecutedOpts(RSE.Problem p)
        {
            return (int[])_comClass.GetType().InvokeMember("ExecutedOpts", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { p.ComClass });
        }


        /// <summary>
        /// Worksheet form; the engine member receives the interop worksheet itself.
        /// </summary>
        internal int[] ExecutedOpts(Microsoft.Office.Interop.Excel.Worksheet w)
        {
            return (int[])_comClass.GetType().InvokeMember("ExecutedOpts", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { w });
        }

        /// <summary>
        /// Accepts any object. An RSE.Problem is unwrapped to its ComClass so the engine sees its
        /// own object, and anything else is passed through untouched.
        /// </summary>
        internal int GetExecutedNumOpts(object o)
        {
            return (int)_comClass.GetType().InvokeMember("GetExecutedNumOptsForAnObj", System.Reflection.BindingFlags.InvokeMethod, null, _comClass,
                new object[] { (o is RSE.Problem) ? ((RSE.Problem)o).ComClass : o });
        }
        /// <summary>
        /// Raw factory; CreateSolverItemProps wraps the reply in RSE.SolverItemProperties.
        /// </summary>
        internal object CreateSolverItemPropsObject()
        {
            return _comClass.GetType().InvokeMember("CreateSolverItemProps", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Same null-to-null rule as the other wrapped factories.
        /// </summary>
        internal RSE.SolverItemProperties CreateSolverItemProps()
        {
            object pRESULT = CreateSolverItemPropsObject();
            if (pRESULT != null)
            {
                return new RSE.SolverItemProperties(pRESULT);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The raw factories here have no wrapped forms, so callers use the returned COM objects
        /// directly.
        /// </summary>
        internal object CreateCubeCollectionObject()
        {
            return _comClass.GetType().InvokeMember("CreateCubeCollection", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        internal object CreateSolverDimCollectionObject()
        {
            return _comClass.GetType().InvokeMember("CreateSolverDimCollection", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        internal object CreateSolverCubeObject()
        {
            return _comClass.GetType().InvokeMember("CreateSolverCube", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// The three arguments are forwarded as untyped objects, and the engine's reply is returned
        /// unchanged.
        /// </summary>
        internal object OpenSimCubeChart(Object cell, Object dims, Object address)
        {
            return _comClass.GetType().InvokeMember("OpenSimCubeChart", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { cell, dims, address });
        }


        /// <summary>
        /// Engine-held flag, read and written by separate dispatches with no local copy.
        /// </summary>
        internal bool StopMenu
        {
            get => (bool)(_comClass.GetType().InvokeMember("StopMenu", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

            set => _comClass.GetType().InvokeMember("StopMenu", System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });
        }
        /// <summary>
        /// The set of GUI outputs lives in the engine; this class only forwards the text, so
        /// duplicates and unknown names are handled there.
        /// </summary>
        internal void AddGUIOutput(string strOutput)
        {
            _comClass.GetType().InvokeMember("AddGUIOutput", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strOutput });
        }

        internal void DeleteGUIOutput(string strOutput)
        {
            _comClass.GetType().InvokeMember("DeleteGUIOutput", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strOutput });
        }
        /// <summary>
        /// Asks the engine whether the output text is registered, and unboxes the reply to bool.
        /// </summary>
        internal bool GUIOutputExist(string strOutput)
        {
            return (bool)_comClass.GetType().InvokeMember("GUIOutputExist", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strOutput });
        }

        /// <summary>
        /// The frequency type is converted to int before it is boxed with the other four arguments,
        /// in the order shown, and the reply must be an int array.
        /// </summary>
        internal int[] GetFrequencyChartForAnOutput(string strOutCellAddress, int nSim, RSE.Frequency_Type nFreqType, int nNumPoints, int nMaxHeigt)
        {
            return (int[])_comClass.GetType().InvokeMember("GetFrequencyChartForAnOutput", System.Reflection.BindingFlags.InvokeMethod, null, _comClass,
                new object[] { strOutCellAddress, nSim, (int)nFreqType, nNumPoints, nMaxHeigt });
        }

        /// <summary>
        /// The message and level are forwarded unchanged.
        /// </summary>
        internal void SetStatusBar(string msg, int level = 0)
        {
            _comClass.GetType().InvokeMember("SetStatusBar", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { msg, level });
        }

        /// <summary>
        /// Argument-less command with no result.
        /// </summary>
        internal void CancelFormulaEdit()
        {
            _comClass.GetType().InvokeMember("CancelFormulaEdit", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Read live each time; a null reply throws when unboxed to bool.
        /// </summary>
        internal bool IsExcelBisy => (bool)(_comClass.GetType().InvokeMember("IsExcelBisy", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// The flag is forwarded unchanged; no state is kept here.
        /// </summary>
        internal void RefEditSetModalState(bool bModalState)
        {
            _comClass.GetType().InvokeMember("RefEditSetModalState", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { bModalState });
        }
        /// <summary>
        /// These three state flags are polled from the engine on every read, so a loop that waits
        /// on one of them makes a COM call each time.
        /// </summary>
        internal bool IsWaitingForSim => (bool)(_comClass.GetType().InvokeMember("IsWaitingForSim", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool IsInSolverDialog => (bool)(_comClass.GetType().InvokeMember("IsInSolverDialog", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));
        internal bool IsStopPressed => (bool)(_comClass.GetType().InvokeMember("IsStopPressed", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// StartOutput and FinishOutput are separate forwards, and this class does not track
        /// whether one has been called without the other.
        /// </summary>
        internal void StartOutput()
        {
            _comClass.GetType().InvokeMember("StartOutput", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        internal void FinishOutput()
        {
            _comClass.GetType().InvokeMember("FinishOutput", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        /// <summary>
        /// Argument-less command with no result.
        /// </summary>
        internal void ResetStop()
        {
            _comClass.GetType().InvokeMember("ResetStop", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// The reply is unboxed as long and then converted to IntPtr. In a 32-bit process that
        /// conversion throws OverflowException for values outside the int range.
        /// </summary>
        internal IntPtr ExcelMainHWnd => (IntPtr)((long)(_comClass.GetType().InvokeMember("ExcelMainHWnd", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { })));


        /// <summary>
        /// Created once, on the first read, through the engine's CreateSolverServers, and cached.
        /// Later reads return the same instance until Dispose releases it.
        /// </summary>
        internal RSE.SolverServerCollection Servers
        {
            get
            {
                if (_Servers == null)
                {
                    _Servers = new RSE.SolverServerCollection(_comClass.GetType().InvokeMember("CreateSolverServers", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { }));
                }
                return _Servers;
            }
        }
        /// <summary>
        /// Raw factories with no wrapped forms; callers use the returned COM objects directly.
        /// </summary>
        internal object CreateSolverServerObject()
        {
            return _comClass.GetType().InvokeMember("CreateSolverServer", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        internal object CreateXLMClusteringObject()
        {
            return _comClass.GetType().InvokeMember("CreateXLMClustering", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// Reports the engine's own view of modal state.
        /// </summary>
        internal bool IsModalState => (bool)(_comClass.GetType().InvokeMember("IsModalState", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

        /// <summary>
        /// No nesting count is kept here; every BeginModalState and EndModalState call is forwarded
        /// as it comes.
        /// </summary>
        internal void BeginModalState()
        {
            _comClass.GetType().InvokeMember("BeginModalState", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }
        internal void EndModalState()
        {
            _comClass.GetType().InvokeMember("EndModalState", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }


        /// <summary>
        /// The flag is forwarded unchanged; whether a pane is created is decided by the engine.
        /// </summary>
        internal void CheckCreateTaskPane(bool ShowIt)
        {
            _comClass.GetType().InvokeMember("CheckCreateTaskPane", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { ShowIt });
        }
        /// <summary>
        /// Returns the engine's reply unwrapped.
        /// </summary>
        internal object CreateSharedResources()
        {
            return _comClass.GetType().InvokeMember("CreateSharedResources", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { });
        }

        /// <summary>
        /// The flag is forwarded unchanged, with no record kept of the last value set.
        /// </summary>
        internal void EnableXLMainWnd(bool bEnable)
        {
            _comClass.GetType().InvokeMember("EnableXLMainWnd", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { bEnable });
        }


        /// <summary>
        /// Same unwrapping as GetExecutedNumOpts: an RSE.Problem becomes its ComClass, and other
        /// objects pass through as given.
        /// </summary>
        internal bool GetOptDataAvail(object o)
        {
            return (bool)_comClass.GetType().InvokeMember("GetOptDataAvailForAnObj", System.Reflection.BindingFlags.InvokeMethod, null, _comClass,
                new object[] { (o is RSE.Problem) ? ((RSE.Problem)o).ComClass : o });
        }
        /// <summary>
        /// Unwraps an RSE.Problem to ComClass in the same way and unboxes the engine's reply to
        /// bool.
        /// </summary>
        internal bool ExportCubedata(object o)
        {
            return (bool)_comClass.GetType().InvokeMember("ExportCubedata", System.Reflection.BindingFlags.InvokeMethod, null, _comClass,
                new object[] { (o is RSE.Problem) ? ((RSE.Problem)o).ComClass : o });
        }


        /// <summary>
        /// Engine-held flag with separate get and set dispatches.
        /// </summary>
        internal bool StopInteractive
        {
            get => (bool)(_comClass.GetType().InvokeMember("StopInteractive", System.Reflection.BindingFlags.GetProperty, null, _comClass, new object[] { }));

            set => _comClass.GetType().InvokeMember("StopInteractive", System.Reflection.BindingFlags.SetProperty, null, _comClass, new object[] { value });
        }

        /// <summary>
        /// Unwraps an RSE.Problem to ComClass before dispatch, as the other object-taking queries
        /// do.
        /// </summary>
        internal bool ProcessSimStatus(object prob)
        {
            return (bool)_comClass.GetType().InvokeMember("ProcessSimStatus", System.Reflection.BindingFlags.InvokeMethod, null, _comClass,
                new object[] { (prob is RSE.Problem) ? ((RSE.Problem)prob).ComClass : prob });
        }

        /// <summary>
        /// Both flags are forwarded in order, output first and then discrete.
        /// </summary>
        internal void ShowFitDialog(bool bOutput, bool bDiscrete)
        {
            _comClass.GetType().InvokeMember("ShowFitDialog", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { bOutput, bDiscrete });
        }

        /// <summary>
        /// Forwards two strings to setStorage. GetStorage and DeleteStorage below each take a
        /// single name string and return the engine's string reply.
        /// </summary>
        internal void SetStorage(string v1, string v2)
        {
            _comClass.GetType().InvokeMember("setStorage", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { v1, v2 });
        }
        internal string GetStorage(string name)
        {
            return (string)_comClass.GetType().InvokeMember("getStorage", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { name });
        }

        internal string DeleteStorage(string name)
        {
            return (string)_comClass.GetType().InvokeMember("deleteStorage", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { name });
        }
        /// <summary>
        /// The name is forwarded unchanged, and the string reply may be null.
        /// </summary>
        internal string LoadSolutionFile(string name)
        {
            return (string)_comClass.GetType().InvokeMember("LoadSolutionFile", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { name });
        }

        /// <summary>
        /// Argument-less; returns the engine's string reply.
        /// </summary>
        internal string ShowMessageTeamsDialog()
        {
            return (string)_comClass.GetType().InvokeMember("ShowMessageTeamsDialog", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] {  });

        }

        /// <summary>
        /// Any exception from the dispatch, including a bad cast of the reply, is swallowed and
        /// reported as false. Callers therefore cannot tell a failure from a genuine false reply.
        /// </summary>
        internal bool PostToXlmPage(string json)
        {
            try
            {
                return (bool)_comClass.GetType().InvokeMember("PostToXlmPage", System.Reflection.BindingFlags.InvokeMethod, 
                    null, _comClass, new object[] { json });
            }
            catch
            {
                return false;
            }  
        }

        /// <summary>
        /// A null formula is replaced with an empty string before dispatch, so the engine never
        /// receives null for it. Exceptions become false, as in PostToXlmPage.
        /// </summary>
        internal bool ShowInputPage(string strAddress, string strFormula, int nSdkIndex)
        {
            try
            {
                return (bool)_comClass.GetType().InvokeMember("ShowInputPage", System.Reflection.BindingFlags.InvokeMethod, null,
                    _comClass, new object[] { strAddress, strFormula ?? "", nSdkIndex });
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The page text and size are forwarded unchanged; any exception becomes false.
        /// </summary>
        internal bool ShowWebPage(string strPage, int nWidth, int nHeight)
        {
            try
            {
                return (bool)_comClass.GetType().InvokeMember("ShowWebPage", System.Reflection.BindingFlags.InvokeMethod, null,
                    _comClass, new object[] { strPage, nWidth, nHeight });
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Defaults to an empty chart string when called with no argument, and turns any exception
        /// into false.
        /// </summary>
        internal bool ShowOverlayPage(string strChart = "")
        {
            try
            {
                return (bool)_comClass.GetType().InvokeMember("ShowOverlayPage", System.Reflection.BindingFlags.InvokeMethod, null, 
                    _comClass, new object[] { strChart });
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A null key is replaced with an empty string. There is no try block, so exceptions from
        /// the engine reach the caller, unlike the Show methods above.
        /// </summary>
        internal void ShowCorrelationsPage(string strEditKey)
        {
            _comClass.GetType().InvokeMember("ShowCorrelationsPage", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strEditKey ?? "" });
        }

        /// <summary>
        /// The address is forwarded as given, null included, and exceptions propagate to the
        /// caller.
        /// </summary>
        internal void ShowOutputPage(string strAddress)
        {
            _comClass.GetType().InvokeMember("ShowOutputPage", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { strAddress });
        }

        /// <summary>
        /// The three objects and the int type are forwarded unchanged in that order, and any
        /// exception propagates.
        /// </summary>
        internal void ShowMultiPivotGrid(Object structdims, Object paramdims, Object cells, int type)
        {
            _comClass.GetType().InvokeMember("ShowMultiPivotGrid", System.Reflection.BindingFlags.InvokeMethod, null, _comClass, new object[] { structdims, paramdims, cells, type });
           
        }
    }
}
