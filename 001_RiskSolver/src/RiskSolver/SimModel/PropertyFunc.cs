/*
 * Holds only constants and static strings: the function names written into cell formulas, full
 * default formula texts for the modifier functions, the slot each modifier's argument takes in a
 * property set, and display names for those parameters. There are no methods and no instance
 * state, so callers read the fields directly and need no call order. Some slot numbers are shared
 * between modifiers and the compound slots (9, 10 and 11).
 */
using System;
using System.Windows.Forms;
using RiskSolver;

namespace RiskSolver.SimModel {
	/// <summary>
	/// Declared without an access modifier, so the class is internal to its assembly.
	/// </summary>
	class PropertyFunc {
		#region PropertyFunc declaration
		// lock function property syntax
        public const string PSI_LOCK = "PsiLock"; 

        // seed function property syntax
        public const string PSI_SEED = "PsiSeed"; 

        // Shift function property syntax
        public const string PSI_SHIFT = "PsiShift"; 

        // truncate function property syntax
		public const string PSI_TRUNCATE = "PsiTruncate";

		/// <summary>
		/// The P-suffixed name is a separate string from PsiTruncate, so it compares as a different
		/// function name.
		/// </summary>
		public const string PSI_TRUNCATEP = "PsiTruncateP";
		
        // censor function property syntax
        public const string PSI_CENSOR = "PsiCensor"; 

        // basecase function property syntax
        public const string PSI_BASECASE = "PsiBaseCase"; 

        // Name function property syntax
        public const string PSI_NAME = "PsiName"; 

        /// <summary>
        /// Names of the correlation functions: matrix, dependent and independent.
        /// </summary>
        public const string PSI_CORMATRIX = "PsiCorrMatrix"; 
		public const string PSI_CORDEPEN = "PsiCorrDepen"; 
		public const string PSI_CORINDEP = "PsiCorrIndep"; 

		/// <summary>
		/// Names of the copula functions: a generic one, Gauss and Student.
		/// </summary>
		public const string PSI_COPULA = "PsiCopula";
		public const string PSI_COPULAGAUSS = "PsiCopulaGauss";
		public const string PSI_COPULASTUDENT = "PsiCopulaStudent";

        public const string PSI_SIP = "PsiSip"; 
        public const string PSI_RESAMPLE = "PsiResample"; 
        public const string PSI_SLURP = "PsiSlurp"; 

        public const string PSI_CERTIFIED = "PsiCertified";
        public const string PSI_CERTIFY = "PsiCertify"; 

		/// <summary>
		/// Names of the distribution functions that take their data as arguments.
		/// </summary>
		public const string PSI_CUMUL = "PsiCumul";
		public const string PSI_CUMULD = "PsiCumulD";
		public const string PSI_DISCRETE = "PsiDiscrete";
		public const string PSI_DISUNIFORM = "PsiDisUniform";
		public const string PSI_GENERAL = "PsiGeneral";

   		public const string PSI_HISTOGRAM = "PsiHistogram";

		public const string PSI_METALOG = "PsiMetalog";
        public const string PSI_METALOG2 = "PsiMetalog2";
		public const string PSI_METALOGSPT = "PsiMetalogSPT";

		// property function defaults
        public const string PSI_SEED_DEFAULT_FORMULA = "PsiSeed(0)"; 
        /// <summary>
        /// Lock, base case and name defaults pass one empty quoted string, with the quotes escaped
        /// in the C# literal.
        /// </summary>
        public const string PSI_LOCK_DEFAULT_FORMULA = "PsiLock(\"\")"; 
        /// <summary>
        /// Truncate and censor defaults use the same bounds, -1e30 below and 1e30 above.
        /// </summary>
        public const string PSI_TRUNCATE_DEFAULT_FORMULA = "PsiTruncate(-1e30, 1e30)"; 
        public const string PSI_SHIFT_DEFAULT_FORMULA = "PsiShift(0)"; 
        public const string PSI_CENSOR_DEFAULT_FORMULA = "PsiCensor(-1e30, 1e30)"; 
        public const string PSI_BASECASE_DEFAULT_FORMULA = "PsiBaseCase(\"\")"; 
        public const string PSI_NAME_DEFAULT_FORMULA = "PsiName(\"\")"; 
        /// <summary>
        /// Slots overlap. Lock's 10 equals compound slot 2, name's 11 equals compound slot 3, and
        /// censor's third slot 9 equals compound slot 1. Truncate uses slots 1, 2 and 8, and censor
        /// uses 4, 5 and 9.
        /// </summary>
        public const int PSI_LOCK_PARAM_1_INDEX = 10; // index within property set of first parameter to lock
        public const int PSI_SEED_PARAM_1_INDEX = 3; // index within property set of first parameter to seed
        public const int PSI_SHIFT_PARAM_1_INDEX = 0; // index within property set of first parameter to shift
        public const int PSI_TRUNCATE_PARAM_1_INDEX = 1; // index within property set of first parameter to truncate
        public const int PSI_TRUNCATE_PARAM_2_INDEX = 2; // index within property set of second parameter to truncate
		public const int PSI_TRUNCATE_PARAM_3_INDEX = 8; // index within property set of 3rd parameter to truncate
        public const int PSI_CENSOR_PARAM_1_INDEX = 4; // index within property set of first parameter to censor
        public const int PSI_CENSOR_PARAM_2_INDEX = 5; // index within property set of second parameter to censor
        public const int PSI_CENSOR_PARAM_3_INDEX = 9; // index within property set of 3rd parameter to censor
        public const int PSI_BASECASE_PARAM_1_INDEX = 6; // index within property set of parameter for basecase
        public const int PSI_COMPOUND_PARAM_1_INDEX = 9; // index within property set of parameter for compound cased
        public const int PSI_COMPOUND_PARAM_2_INDEX = 10; // index within property set of parameter for compound cased
        public const int PSI_COMPOUND_PARAM_3_INDEX = 11; // index within property set of parameter for compound cased
        public const int PSI_NAME_PARAM_1_INDEX = 11; // index within property set of parameter for name
		#endregion

		#region PropertyFunc parameter names
		/// <summary>
		/// These are plain static fields, not const or readonly, so any code in the assembly can
		/// reassign them at run time, unlike the constants above.
		/// </summary>
		public static string PSI_LOCK_PARAM = "Lock";
		public static string PSI_SEED_PARAM = "Seed";
		public static string PSI_SHIFT_PARAM = "Shift";
		public static string PSI_TRUNCATE_PARAM = "Truncate";
		public static string PSI_LCUT_PARAM = "LCut";
		public static string PSI_UCUT_PARAM = "UCut";
		/// <summary>
		/// Lower Cens and Upper Cens contain a space, unlike the single-word names around them.
		/// </summary>
		public static string PSI_LCENS_PARAM = "Lower Cens";
		public static string PSI_UCENS_PARAM = "Upper Cens";
		public static string PSI_CENSOR_PARAM = "Censor";
		public static string PSI_BASECASE_PARAM = "BaseCase";
		public static string PSI_NAME_PARAM = "Name";
		public static string Default = "Default";
		public static string PSI_CUT_TYPE = "Cut Type";
		public static string PSI_CENSOR_TYPE = "Censor Type";
		#endregion
    }
}
