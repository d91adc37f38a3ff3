/*
 * Declares small enums: a color scheme, the level (workbook, worksheet or range) that parameters
 * belong to, and a set of product codes with fixed numbers.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace RiskSolver
{
    internal enum ExcelColorScheme
    {
        None,
        Blue,
        Silver,
        Black,
    }

    public enum ParamsLevel
    {
        Workbook,
        Worksheet,
        Range,
    }

    /// <summary>
    /// The values are explicit and skip 8 and 10, so reordering the members leaves every code
    /// unchanged.
    /// </summary>
    internal enum SOLVER_PRODUCT
    {
        NONE = 0,
        RSPL = 1,
        RSPR = 2,
        RS = 3,
        PSP = 4,
        PS = 5,
        EDU = 6,
        TRIAL = 7,
        RSB = 9,
        RSE = 11,
        GUR = 12,
        GUR_EXT = 13,
        GUR_TRIAL = 14,
        ASP = 15,
        ASPEDU = 16,
        ASP_TRIAL = 17,
        XLMINER = 18,
        XLMINER_EDU = 19,
        XLMINERPRO = 20,
        ASPRO = 21,
        ALL = 22,
    }
}
