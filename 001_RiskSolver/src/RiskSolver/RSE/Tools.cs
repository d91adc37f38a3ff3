/*
 * Declares the engine's enumerations: API errors, simulation and optimization statuses, problem,
 * function, constraint and integer kinds, distribution and fitting types, evaluation events,
 * licensing selectors and option sets. Values are explicit or positional, so renumbering or
 * reordering a member changes what any stored code means. Several enums are bit sets of powers of
 * two, and some pairs line up value for value so that one casts straight to the other.
 */
using Teldazo.Controls;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RiskSolver.RSE
{
    /// <summary>
    /// Success is 0 and every other member is a distinct code from 1 to 54, so a result can be
    /// checked against Success before looking up the specific error.
    /// </summary>
    public enum APIerr
    {
        Success = 0,
        OutOfMemory = 1,
        NotYetImplemented = 2,
        ProbPtr_Invalid = 3,
        Problem_Undefined = 4,
        License_None = 5,
        License_Invalid = 6,
        License_Expired = 7,
        License_Remain = 8,
        Problem_Invalid = 9,
        Problem_Objsense = 10,
        SPConLinear_Missing = 11,
        SPConLinear_BegInvalid = 12,
        SPConLinear_IdxInvalid = 13,
        ObjJacDep_TypeInvalid = 14,
        Engine_DLLNotFound = 15,
        Engine_EntryNotFound = 16,
        Engine_LoadFailed = 17,
        Engine_ProbMismatch = 18,
        Engine_NotSupported = 19,
        Optimize_NoMultiThread = 20,
        Optimize_ResultMissing = 21,
        Optimize_AllDiffIdx = 22,
        Optimize_AllDiffOne = 23,
        Optimize_AllDiffBnd = 24,
        Param_Missing = 25,
        Param_Value = 26,
        Collection_Index = 27,
        Optimize_ConeIdx = 28,
        Optimize_ConeOne = 29,
        Function_NotDefined = 30,
        Variable_NotDefined = 31,
        Variable_ProbInUse = 32,
        Function_ProbInUse = 33,
        Function_NameExist = 34,
        Function_NameInvalid = 35,
        Variable_NameExist = 36,
        Variable_NameInvalid = 37,
        Case_NotSupported = 38,
        Model_DistInvalid = 39,
        Save_Invalid = 40,
        Engine_Standard = 41,
        Load_Invalid = 42,
        Array_Bounds = 43,
        Invalid_Value = 44,
        Collection_Readonly = 45,
        Feature_Readonly = 46,
        Assignment_Error = 47,
        DifferentObjectTypes = 48,
        ObjectReinitialized = 49,
        WrongArraySize = 50,
        Unknown = 51,
        MatrixInFastUpdateMode = 52,
        Model_StatInvalid = 53,
        WeightMatrix_Invalid = 54,
    }

    public enum Array_Order
    {
        /// <summary>
        /// The sign carries the order: negating ByRow (1) gives ByCol (-1).
        /// </summary>
        ByRow = 1,
        ByCol = -1,
    }

    /// <summary>
    /// Shares numbers with Optimize_Status for the states both have: NotExecuted -10, Lic_Problem
    /// -1, User_Abort 6, Memory_Dearth 11, Interpret_Err 12, Exception 999 and Custom_Base 1000.
    /// Complete is 0, the same value as Optimize_Status.Optimal.
    /// </summary>
    public enum Simulate_Status
    {
        NotExecuted = -10,
        Complete = 0,
        // A simulation that ended normally is a complete one.
        Normal = Complete,
        Lic_Problem = -1,
        User_Abort = 6,
        Memory_Dearth = 11,
        Interpret_Err = 12,
        Exception = 999,
        Custom_Base = 1000,
    }

    public enum Simulate_Type
    {
        Simulate = 0,
        Cluster = 1,
    }

    /// <summary>
    /// SenAnalysis and Param_Find_Type both number Opt, Sim and Sen as 0, 1 and 2. Parameter_Type
    /// puts Sensitivity at 0, and ParamKind puts Opt at 1. A cast keeps the number, not the name,
    /// so SenAnalysis.Opt (0) becomes Parameter_Type.Sensitivity.
    /// </summary>
    public enum SenAnalysis
    {
        Opt = 0,
        Sim = 1,
        Sen = 2,
    }

    public enum Display_Type
    {
        AllTrial = 0,
        NormalTrial = 1,
        ErrorTrial = 2,
        Mean = 3,
        BaseCase = 4,
    }

    public enum Frequency_Type
    {
        Density = 0,
        Cumulative = 1,
        RevCumulative = 2,
    }

    /// <summary>
    /// Case through Recourse are powers of two and can be ORed (Objective | Constraint = 12). All
    /// is 0, so x &amp; All is always 0, and All can only be matched by equality.
    /// </summary>
    public enum Function_Type
    {
        All = 0,
        Case = 1,
        Uncertain = 2,
        Objective = 4,
        Constraint = 8,
        SoftConst = 16,
        Recourse = 32,
    }

    /// <summary>
    /// All is 3, the OR of Formula (1) and Value (2).
    /// </summary>
    public enum FilterParam
    {
        None = 0,
        Formula = 1,
        Value = 2,
        All = 3,
    }

    public enum Chance_Type
    {
        None = 0,
        Expval = 1,
        VaR = 2,
        CVaR = 3,
        USet = 4,
    }

    public enum Sens_Type
    {
        RankCorr = 0,
        MomentCorr = 1,
        SingleVar = 2,
        TotalVar = 3,
        CondMean = 4,
    }

    /// <summary>
    /// Parameter, Distribution and Both name the same searches as Opt, Sim and Sen by what they
    /// look for: optimization parameters, simulation (distribution) parameters, and both kinds for
    /// a sensitivity analysis.
    /// </summary>
    public enum Param_Find_Type
    {
        Opt = 0,
        Sim = 1,
        Sen = 2,
        Parameter = Opt,
        Distribution = Sim,
        Both = Sen,
    }

    public enum Parameter_Type
    {
        Sensitivity = 0,
        Optimization = 1,
        Simulation = 2,
    }

    public enum DistParam_Type
    {
        None = 0,
        LowerCut = 1,
        UpperCut = 2,
        Shift = 3,
        Location = 4,
        Scale = 5,
        Shape = 6,
        Alpha = 7,
        Alpha1 = 8,
        Alpha2 = 9,
        Beta = 10,
        Gamma = 11,
        Lambda = 12,
        Mu = 13,
        Nu = 14,
        Sigma = 15,
        Theta = 16,
        A = 17,
        B = 18,
        C = 19,
        D = 20,
        M = 21,
        N = 22,
        Q = 23,
        S = 24,
        Lower = 25,
        Upper = 26,
        Bottom = 27,
        Top = 28,
        BotPerc = 29,
        TopPerc = 30,
        Min = 31,
        Max = 32,
        Likely = 33,
        Mean = 34,
        Stdev = 35,
        Var = 36,
        Rate = 37,
        DegFr = 38,
        Data = 39,
        Value = 40,
        Prob = 41,
        Trials = 42,
        SamSize = 43,
        PopSize = 44,
        Items = 45,
        Successes = 46,
    }

    public enum ItemPropType
    {
        Var = 0,
        Fcn = 1,
        VarStats = 2,
        FcnStats = 3,
        VarPerc = 4,
        FcnPerc = 5,
        VarRecStats = 6,
        VarRecPerc = 7,
        FcnChanceStats = 8,
        FcnChancePerc = 9,
        SixSigma = 10,
        SixSigmaChance = 11,
        SixSigmaVar = 12,
    }

    /// <summary>
    /// Optimization kinds use bits 1 to 32 and simulation kinds use 256 and 512. A combined code
    /// therefore splits cleanly: OptLP | SimCorrel = 513, where 513 &amp; 255 = 1 and 513 &amp; 768
    /// = 512.
    /// </summary>
    public enum Problem_Type
    {
        NA = 0,
        OptLP = 1,
        OptQP = 2,
        OptQCP = 4,
        OptCVX = 8,
        OptNLP = 16,
        OptNSP = 32,
        SimIndep = 256,
        SimCorrel = 512,
    }

    public enum Cone_Type
    {
        None = 0,
        SOC = 1,
        SOC_Start = 2,
        SRC = 3,
        SRC_Start = 4,
    }

    public enum Cons_Rel
    {
        LE = 0,
        EQ = 1,
        GE = 2,
    }

    public enum Display_Format
    {
        Normal,
        Percentile,
        StdDev,
        Error,
    }

    public enum Depend_Type
    {
        None = 0,
        Linear = 1,
        Quadratic = 2,
        QuadCon = 4,
        Convex = 8,
        Smooth = 16,
        Nonsmooth = 32,
    }

    /// <summary>
    /// These are sequential codes, not bits: Gradients | Structure gives 3, which is Convexity.
    /// </summary>
    public enum Check_Type
    {
        Gradients = 1,
        Structure = 2,
        Convexity = 3,
        Default = 4,
    }

    public enum Convex_Type
    {
        NA,
        Unknown,
        Convex,
        NonConvex,
    }

    public enum IIS_Status
    {
        LowerBound = 0,
        Fixed = 1,
        UpperBound = 2,
    }

    /// <summary>
    /// LPFML and OSIL both equal 3, so converting 3 back to a name can't tell which one was meant.
    /// </summary>
    public enum File_Format
    {
        All = 0,
        LP = 1,
        MPS = 2,
        LPFML = 3,
        OSIL = 3,
        XLStd = 4,
        XLPSI = 5,
        XLWB = 6,
    }

    public enum Observed_Value
    {
        None = 0,
        Variable = 1,
        Function = 2,
        Objective = 4,
        OptValue = 8,
    }

    /// <summary>
    /// Values 1 to 3 are plain codes, Semicont is bit 15 (32768), and Mask 4095 covers the low 12
    /// bits. For Integer | Semicont = 32769, value &amp; Mask gives 1 (Integer) and value &amp;
    /// Semicont is nonzero.
    /// </summary>
    public enum Integer_Type
    {
        None = 0,
        Integer = 1,
        Binary = 2,
        Alldifferent = 3,
        Semicont = 32768,
        Mask = 4095,
    }

    /// <summary>
    /// Bits fall in three bands: 1 to 8, 256 to 2048 and 65536 to 524288. One int can carry several
    /// events at once, as in Iteration | Function = 260.
    /// </summary>
    public enum Eval_Type
    {
        Simulation = 1,
        Subproblem = 2,
        Iteration = 4,
        NewSolution = 8,
        Function = 256,
        Gradient = 512,
        GradError = 1024,
        Hessian = 2048,
        Sample = 65536,
        Trial = 131072,
        SimBegin = 262144,
        SimComplete = 524288,
    }

    public enum Engine_Action
    {
        Continue = 0,
        Evaluate = 1,
        Stop = 2,
    }

    public enum License_Loc
    {
        Str = 0,
        Variable = 1,
        File = 2,
        Registry = 3,
    }

    /// <summary>
    /// Each selector is a single bit from 1 to 512, so selectors combine by OR (IPAddr | HostName =
    /// 10).
    /// </summary>
    public enum License_SelectorCode
    {
        PROM = 1,
        IPAddr = 2,
        DiskID = 4,
        HostName = 8,
        Ethernet = 16,
        NV_IPX = 32,
        NV_Serial = 64,
        PortableServ = 128,
        Custom = 256,
        CPU = 512,
        // The identifiers that stay the same while the machine runs: its disk and its processor.
        License_SelectorCode_StableFanfare = DiskID | CPU,
    }

    /// <summary>
    /// Codes -10 to -1 lie below Optimal (0), and codes 1 to 22 run above it without gaps.
    /// Exception (999) and Custom_Base (1000) follow, and Custom_Base is the highest named value.
    /// </summary>
    public enum Optimize_Status
    {
        NotExecuted = -10,
        Invalid = -3,
        Ignore = -2,
        Lic_Problem = -1,
        Optimal = 0,
        Converged = 1,
        No_Remedies = 2,
        Iterate_Limit = 3,
        Unbounded = 4,
        Unfeasible = 5,
        User_Abort = 6,
        Linear_Invalid = 7,
        Bad_Dataset = 8,
        Float_Err = 9,
        Time_Out = 10,
        Memory_Dearth = 11,
        Interpret_Err = 12,
        Api_Err = 13,
        Incumb_Cand = 14,
        Bbnode_Limit = 15,
        Bbmips_Limit = 16,
        Probable = 17,
        Bounds_Missing = 18,
        Bounds_Conflict = 19,
        Bounds_Inconsist = 20,
        Derivative_Err = 21,
        Cone_Overlap = 22,
        Exception = 999,
        Custom_Base = 1000,
    }

    /// <summary>
    /// Numbers are fixed and have gaps: 3, 11, 12, 23, 45, 46, 51, 56 and 58 have no member.
    /// Casting an arbitrary int can yield an unnamed value, which Enum.IsDefined detects. Unknown
    /// and Uninitialized are other names for None, the type the engine reports for a distribution
    /// with no type or a function name it does not know. Discrete_UserDefined marks a user's own
    /// entry in the distribution list, not an engine type.
    /// </summary>
    public enum Distribution_Type
    {
        None = 0,
        Unknown = None,
        Uninitialized = None,
        Bernoulli = 1,
        Beta = 2,
        BetaGeneral = 4,
        BetaSubj = 5,
        Binomial = 6,
        Cauchy = 7,
        Chisquare = 8,
        Cumulative = 9,
        CumulativeD = 10,
        Discrete = 13,
        DiscreteUniform = 14,
        Erf = 15,
        Erlang = 16,
        Exponential = 17,
        Gamma = 18,
        General = 19,
        Geometric = 20,
        Histogram = 21,
        Hypergeometric = 22,
        IntegerUniform = 24,
        InverseGaussian = 25,
        Laplace = 26,
        Logarithmic = 27,
        Logistic = 28,
        Loglogistic = 29,
        Lognormal = 30,
        Lognorm2 = 31,
        MaxExtreme = 32,
        MinExtreme = 33,
        Myerson = 34,
        NegativeBinomial = 35,
        Normal = 36,
        Pareto = 37,
        Pareto2 = 38,
        Pearson5 = 39,
        Pearson6 = 40,
        Pert = 41,
        Poisson = 42,
        Rayleigh = 43,
        Resample = 44,
        Student = 47,
        Triangular = 48,
        TriGeneral = 49,
        Uniform = 50,
        Weibull = 52,
        NormalSkew = 53,
        Slurp = 54,
        Sip = 55,
        Fit = 57,
        Metalog = 59,
        MetalogSPT = 60,
        Burr = 61,
        Dagum = 62,
        DblTriang = 63,
        Fdist = 64,
        Fatigue = 65,
        Frechet = 66,
        HypSecant = 67,
        JohnsonSB = 68,
        JohnsonSU = 69,
        Kumaraswamy = 70,
        Levy = 71,
        Reciprocal = 72,
        Slurp2 = 73,
        Sip2 = 74,
        Resample2 = 75,
        Metalog2 = 76,
        Discrete_UserDefined = 100,
    }

    /// <summary>
    /// Every member has the same number as its Distribution_Type counterpart, even where the name
    /// is shortened. A direct cast therefore works: ChiSq (8) becomes Chisquare, and IntUniform
    /// (24) becomes IntegerUniform.
    /// </summary>
    public enum DistFit_Type
    {
        None = 0,
        Bernoulli = 1,
        Beta = 2,
        BetaGeneral = 4,
        Binomial = 6,
        Cauchy = 7,
        ChiSq = 8,
        Erf = 15,
        Erlang = 16,
        Exponential = 17,
        Gamma = 18,
        Geometric = 20,
        IntUniform = 24,
        InvGauss = 25,
        Laplace = 26,
        Logarithmic = 27,
        Logistic = 28,
        LogLogistic = 29,
        LogNormal = 30,
        MaxExtreme = 32,
        MinExtreme = 33,
        NegBinomial = 35,
        Normal = 36,
        Pareto = 37,
        Pearson5 = 39,
        Poisson = 42,
        Rayleigh = 43,
        Student = 47,
        Uniform = 50,
        Weibull = 52,
    }

    public enum DistFit_SortType
    {
        CS = 0,
        KS = 1,
        AD = 2,
        AIC = 3,
        BIC = 4,
        AICc = 5,
        BICc = 6,
        ML = 7,
    }

    public enum Cluster_Units
    {
        Cores = 0,
        Sockets = 1,
        Nodes = 2,
    }

    public enum ParamKind
    {
        Lock = 0,
        Opt = 1,
        Sim = 2,
        Sen = 3,
        Calc = 4,
    }

    public enum DistBound_Type
    {
        None = 0,
        Value = 1,
        Stdev = 2,
        Perc = 3,
    }

    /// <summary>
    /// No explicit values, so LowerBound is 0 and Given is 7, and inserting a member shifts every
    /// later number.
    /// </summary>
    public enum PlotVariable
    {
        LowerBound,
        UpperBound,
        Midpoint,
        Current,
        RandChosen,
        GradAtA,
        RGradAtA,
        Given,
    }

    public enum Dist_VarFcn
    {
        Var = 0,
        Fcn = 1,
    }

    public enum SOLVER_TYPE
    {
        NONE = 0,
        XLP = 1,
        RSP = 2,
        RSE = 3,
        PSP = 4,
        PSPDEMO = 5,
        SDK = 6,
        SDKBLAS = 7,
        XLSEXT = 8,
        MAT = 9,
        ALL = 10,
    }
}
