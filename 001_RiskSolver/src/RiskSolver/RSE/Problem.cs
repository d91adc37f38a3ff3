/*
 * Wraps the engine's problem object, the root from which the solver, engine, model, current case,
 * the per-role variable and function blocks and the various sub-collections are reached. Each
 * sub-object is wrapped on first read and cached. Only Engine is fetched again on every read and
 * handed to the cached wrapper through Attach. Setters send the new object's COM class to the
 * engine first, then dispose the cached wrapper and keep the caller's one, which this problem
 * later disposes along with itself. RSInit, Load and Save forward their arguments unchanged.
 */
namespace RiskSolver.RSE
{
    using System.Reflection;
    /// <summary>
    /// interface for the RSEProblem object. An object of this type is created by 
    /// calling the CreateProblemObject method of the DLL.
    /// </summary>
    internal class Problem : RSEObject
    {
        /// <summary>
        /// Lazily filled wrapper caches; Dispose releases every one that is set, including wrappers
        /// that callers passed to setters.
        /// </summary>
        private Solver _Solver;
        private Engine _Engine;
        private Model _Model;
        private Case _Case;
        private Variable _VarUncertain;
        private Function _FcnUncertain;
        private Variable _VarDecision;
        private Function _FcnConstraint;
        private Function _FcnObjective;
        private Variable _VarRecourse;
        private Variable _VarCase;
        private Function _FcnCase;
        private Function _FcnSoftConst;
        private EngineCollection _Engines;
        private SolverCollection _Solvers;
        private EvaluatorCollection _Evaluators;
        private VariableCollection _Variables;
        private ParameterCollection _Parameters;
        private FunctionCollection _Functions;
        private CaseCollection _Cases;

        /// <summary>
        /// Creates a new engine problem through the resource locator and wraps it.
        /// </summary>
        internal Problem() : base(Global.ResourceLocator.CreateProblemObject())
        {
        }

        /// <summary>
        /// Wraps an existing COM problem, as Parameter.Problem does with the object the engine
        /// returns.
        /// </summary>
        internal Problem(object comClass) : base(comClass)
        {
        }

        internal Problem_Type ProblemType
        {
            get
            {
                // The boxed engine result is cast directly to Problem_Type; the setter passes the
                // enum value through as it is.
                return (Problem_Type)GetProperty("ProblemType");
            }
            set
            {
                SetProperty("ProblemType", value);
            }
        }

        internal string Name
        {
            get
            {
                return (string)GetProperty("Name");
            }
            set
            {
                SetProperty("Name", value);
            }
        }

        internal int TrialPeriod
        {
            get
            {
                // Read-only and fetched from the engine on every access; nothing is cached.
                return (int)GetProperty("TrialPeriod");
            }
        }

        internal Solver Solver
        {
            get
            {
                if (_Solver == null)
                {
                    _Solver = new Solver(GetProperty("Solver"));
                    // The back-reference is set only on wrappers created here; a Solver passed to
                    // the setter keeps whatever _Problem it already had.
                    _Solver._Problem = this;
                }
                return _Solver;
            }
            set
            {
                // The engine is updated before the cached wrapper is touched, so if SetProperty
                // throws the old solver stays cached and undisposed.
                SetProperty("Solver", value.ComClass);
                if (_Solver != null) _Solver.Dispose();
                _Solver = null;
                _Solver = value;
            }
        }

        internal Engine Engine
        {
            get
            {
                // Unlike the other single-object properties, the engine object is fetched on every
                // read; the first read creates the wrapper and later reads hand the new object to
                // it through Attach.
                if (_Engine == null)
                {
                    _Engine = new Engine(GetProperty("Engine"));
                }
                else
                {
                    _Engine.Attach(GetProperty("Engine"));
                }
                return _Engine;
            }
            set
            {
                // Same order as the Solver setter: the engine call comes first, then the old
                // wrapper is disposed and the caller's one is kept.
                SetProperty("Engine", value.ComClass);
                if (_Engine != null) _Engine.Dispose();
                _Engine = null;
                _Engine = value;
            }
        }

        internal Model Model
        {
            get
            {
                // Read-only; created on first read and never fetched again, so later changes to
                // the engine's Model object are not picked up through this cache.
                if (_Model == null)
                {
                    _Model = new Model(GetProperty("Model"));
                }
                return _Model;
            }
        }

        internal Case Case
        {
            get
            {
                if (_Case == null)
                {
                    // After the first read the cached wrapper is returned without consulting the
                    // engine; only the setter replaces it.
                    _Case = new Case(GetProperty("Case"));
                }
                return _Case;
            }
            set
            {
                // The caller's Case becomes owned by this problem and is disposed by Dispose.
                SetProperty("Case", value.ComClass);
                if (_Case != null) _Case.Dispose();
                _Case = null;
                _Case = value;
            }
        }

        internal Variable VarUncertain
        {
            get
            {
                // This property and the other variable and function blocks that follow use the
                // same pattern as Case: a cache created on first read, and a setter that updates
                // the engine before disposing and replacing the wrapper.
                if (_VarUncertain == null)
                {
                    _VarUncertain = new Variable(GetProperty("VarUncertain"));
                }
                return _VarUncertain;
            }
            set
            {
                SetProperty("VarUncertain", value.ComClass);
                if (_VarUncertain != null) _VarUncertain.Dispose();
                _VarUncertain = null;
                _VarUncertain = value;
            }
        }

        internal Function FcnUncertain
        {
            get
            {
                if (_FcnUncertain == null)
                {
                    _FcnUncertain = new Function(GetProperty("FcnUncertain"));
                }
                return _FcnUncertain;
            }
            set
            {
                SetProperty("FcnUncertain", value.ComClass);
                if (_FcnUncertain != null) _FcnUncertain.Dispose();
                _FcnUncertain = null;
                _FcnUncertain = value;
            }
        }

        internal Variable VarDecision
        {
            get
            {
                if (_VarDecision == null)
                {
                    _VarDecision = new Variable(GetProperty("VarDecision"));
                }
                return _VarDecision;
            }
            set
            {
                SetProperty("VarDecision", value.ComClass);
                if (_VarDecision != null) _VarDecision.Dispose();
                _VarDecision = null;
                _VarDecision = value;
            }
        }

        internal Function FcnConstraint
        {
            get
            {
                if (_FcnConstraint == null)
                {
                    _FcnConstraint = new Function(GetProperty("FcnConstraint"));
                }
                return _FcnConstraint;
            }
            set
            {
                SetProperty("FcnConstraint", value.ComClass);
                if (_FcnConstraint != null) _FcnConstraint.Dispose();
                _FcnConstraint = null;
                _FcnConstraint = value;
            }
        }

        internal Function FcnObjective
        {
            get
            {
                if (_FcnObjective == null)
                {
                    _FcnObjective = new Function(GetProperty("FcnObjective"));
                }
                return _FcnObjective;
            }
            set
            {
                SetProperty("FcnObjective", value.ComClass);
                if (_FcnObjective != null) _FcnObjective.Dispose();
                _FcnObjective = null;
                _FcnObjective = value;
            }
        }

        internal int ObjectiveIndex
        {
            get
            {
                // A plain int that is read from and written to the engine on each access, with no
                // cache.
                return (int)this.GetProperty("ObjectiveIndex");
            }
            set
            {
                SetProperty("ObjectiveIndex", value);
            }
        }

        internal Variable VarRecourse
        {
            get
            {
                if (_VarRecourse == null)
                {
                    _VarRecourse = new Variable(GetProperty("VarRecourse"));
                }
                return _VarRecourse;
            }
            set
            {
                SetProperty("VarRecourse", value.ComClass);
                if (_VarRecourse != null) _VarRecourse.Dispose();
                _VarRecourse = null;
                _VarRecourse = value;
            }
        }

        internal Variable VarCase
        {
            get
            {
                if (_VarCase == null)
                {
                    _VarCase = new Variable(GetProperty("VarCase"));
                }
                return _VarCase;
            }
            set
            {
                SetProperty("VarCase", value.ComClass);
                if (_VarCase != null) _VarCase.Dispose();
                _VarCase = null;
                _VarCase = value;
            }
        }

        internal Function FcnCase
        {
            get
            {
                if (_FcnCase == null)
                {
                    _FcnCase = new Function(GetProperty("FcnCase"));
                }
                return _FcnCase;
            }
            set
            {
                SetProperty("FcnCase", value.ComClass);
                if (_FcnCase != null) _FcnCase.Dispose();
                _FcnCase = null;
                _FcnCase = value;
            }
        }

        internal Function FcnSoftConst
        {
            get
            {
                if (_FcnSoftConst == null)
                {
                    _FcnSoftConst = new Function(GetProperty("FcnSoftConst"));
                }
                return _FcnSoftConst;
            }
            set
            {
                SetProperty("FcnSoftConst", value.ComClass);
                if (_FcnSoftConst != null) _FcnSoftConst.Dispose();
                _FcnSoftConst = null;
                _FcnSoftConst = value;
            }
        }

        internal EngineCollection Engines
        {
            get
            {
                // The collections are read-only, each wrapped once and then reused; their own edit
                // methods, such as those on ParameterCollection, manage the item wrappers they
                // hand out.
                if (_Engines == null)
                {
                    _Engines = new EngineCollection(GetProperty("Engines"));
                }
                return _Engines;
            }
        }

        internal SolverCollection Solvers
        {
            get
            {
                if (_Solvers == null)
                {
                    _Solvers = new SolverCollection(GetProperty("Solvers"));
                }
                return _Solvers;
            }
        }

        internal EvaluatorCollection Evaluators
        {
            get
            {
                if (_Evaluators == null)
                {
                    _Evaluators = new EvaluatorCollection(GetProperty("Evaluators"));
                }
                return _Evaluators;
            }
        }

        internal VariableCollection Variables
        {
            get
            {
                if (_Variables == null)
                {
                    _Variables = new VariableCollection(GetProperty("Variables"));
                }
                return _Variables;
            }
        }

        internal ParameterCollection Parameters
        {
            get
            {
                if (_Parameters == null)
                {
                    // The ParameterCollection disposes every Parameter it handed out when it is
                    // disposed, so parameters read through it end their life with this problem.
                    _Parameters = new ParameterCollection(GetProperty("Parameters"));
                }
                return _Parameters;
            }
        }

        internal FunctionCollection Functions
        {
            get
            {
                if (_Functions == null)
                {
                    _Functions = new FunctionCollection(GetProperty("Functions"));
                }
                return _Functions;
            }
        }

        internal CaseCollection Cases
        {
            get
            {
                if (_Cases == null)
                {
                    _Cases = new CaseCollection(GetProperty("Cases"));
                }
                return _Cases;
            }
        }

        [Obfuscation(Exclude = true)]
        internal void RSInit(object wkb)
        {
            // The one-argument form passes null as the range, so both overloads reach the same
            // engine call with three arguments in total.
            this.Procedure("RSInit", wkb, null);
        }

        [Obfuscation(Exclude = true)]
        internal void RSInit(object wkb, object range)
        {
            this.Procedure("RSInit", wkb, range);
        }

        internal void Load(
            object param1,
            object param2
        )
        {
            // Both arguments are forwarded positionally and untyped; their meaning is set by the
            // engine's Load.
            this.Procedure(
                "Load",
                param1,
                param2
            );
        }

        internal void Save(
            object param1,
            object param2
        )
        {
            // Mirrors Load, with the same untyped positional arguments.
            this.Procedure(
                "Save",
                param1,
                param2
            );
        }

        /// <summary>
        /// Like ProblemType, the boxed value is cast directly to the enum type and the setter
        /// passes the enum through.
        /// </summary>
        internal Convex_Type ProblemConvex { get { return (Convex_Type)GetProperty("ProblemConvex"); } set { SetProperty("ProblemConvex", value); } }

        internal Stochastic_Type ProblemStochastic { get { return (Stochastic_Type)GetProperty("ProblemStochastic"); } set { SetProperty("ProblemStochastic", value); } }

        public override void Dispose()
        {
            // Every cached wrapper is disposed and nulled, so a second call releases nothing
            // before reaching the base.
            if (_Solver != null) _Solver.Dispose();
            _Solver = null;
            if (_Engine != null) _Engine.Dispose();
            _Engine = null;
            if (_Model != null) _Model.Dispose();
            _Model = null;
            if (_Case != null) _Case.Dispose();
            _Case = null;
            if (_VarUncertain != null) _VarUncertain.Dispose();
            _VarUncertain = null;
            if (_FcnUncertain != null) _FcnUncertain.Dispose();
            _FcnUncertain = null;
            if (_VarDecision != null) _VarDecision.Dispose();
            _VarDecision = null;
            if (_FcnConstraint != null) _FcnConstraint.Dispose();
            _FcnConstraint = null;
            if (_FcnObjective != null) _FcnObjective.Dispose();
            _FcnObjective = null;
            if (_VarRecourse != null) _VarRecourse.Dispose();
            _VarRecourse = null;
            if (_VarCase != null) _VarCase.Dispose();
            _VarCase = null;
            if (_FcnCase != null) _FcnCase.Dispose();
            _FcnCase = null;
            if (_FcnSoftConst != null) _FcnSoftConst.Dispose();
            _FcnSoftConst = null;
            if (_Engines != null) _Engines.Dispose();
            _Engines = null;
            if (_Solvers != null) _Solvers.Dispose();
            _Solvers = null;
            if (_Evaluators != null) _Evaluators.Dispose();
            _Evaluators = null;
            if (_Variables != null) _Variables.Dispose();
            _Variables = null;
            if (_Functions != null) _Functions.Dispose();
            _Functions = null;
            if (_Cases != null) _Cases.Dispose();
            _Cases = null;
            if (_Parameters != null) _Parameters.Dispose();
            _Parameters = null;
            base.Dispose();
        }
    }
}
