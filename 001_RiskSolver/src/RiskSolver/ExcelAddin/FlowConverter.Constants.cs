/*
 * Declares part of FlowConverter: nested string constants that name the keys for data-mining
 * workflow data (nodes, function id, flow, sheet name), and a private set of bit flags.
 */
using System.Windows.Forms;
using RiskSolver.Validation;
using RiskSolver;
using RiskSolver.RSE;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RiskSolver.ExcelAddin
{
    partial class FlowConverter
    {
        public FlowConverter()
        {

        }
        /// <summary>
        /// Callers reach the keys through nested static classes, as in Constants.DataMining.Nodes;
        /// const values are compiled into each caller.
        /// </summary>
        public static class Constants
        {
            public static class DataMining
            {
                public const string Nodes = "nodes";
                public const string FuncId = "funcId";
                public const string workflow = "flow";
                public const string savesheetName = "saveSheetName";
            }
        }
        /// <summary>
        /// Each value is a distinct power of two, so values can be OR-combined and tested bit by
        /// bit; for example NORMALIZE_CASE | STEM gives 3.
        /// </summary>
        private enum termNormFlags
        {
            NORMALIZE_CASE = 1,
            STEM = 2,
            TERM_MAX_LENGTH_DEFINED = 4,
            NORMALIZE_URL = 8,
            NORMALIZE_EMAIL = 16,
            NORMALIZE_NUMBER = 32,
            NORMALIZE_MONEY = 64,
            REMOVE_TAGS = 128,
            NUM_CONSEQ_VOWELS_DEFINED = 256,
            NUM_CONSEQ_CONSON_DEFINED = 512,
            MIN_LENGTH_AFTER_STEM_DEFINED = 1024
        }
    }
}
