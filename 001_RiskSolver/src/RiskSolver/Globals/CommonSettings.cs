/*
 * Declares chart and display options for markers, chart styles, bins, grid lines, legends,
 * fitting, scatter plots, number and axis formats and multi-simulation statistics. It also
 * declares a LoadData/SaveData pair for settings editors and a chart-refresh delegate taking an
 * int.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace RiskSolver.Globals
{
    /// <summary>
    /// Same names as ParamsLevel, but Unknown comes first, so each shared name is one higher here.
    /// Workbook is 1 rather than 0, and a direct cast between the two enums shifts the level.
    /// </summary>
    public enum MarkerLocation
    {
        Unknown,
        Workbook,
        Worksheet,
        Range,
    }

    public enum MarkerType
    {
        Value,
        Percentile,
        StdDev,
        Mean,
        Mode,
        Median,
        FirstStdDev,
        SecondStdDev,
        ThirdStdDev,
    }

    public enum ChartType
    {
        Line = 1,
        Bar = 2,
        Area = 3,
        BarGap = 4,
        LineStep = 5,
        LineSmooth = 6,
        AreaStep = 7,
        AreaSmooth = 8,
    }

    /// <summary>
    /// Custom is 9999, far from the other values.
    /// </summary>
    public enum ChartBinsDensity
    {
        Lowest = 12,
        Low = 22,
        High = 52,
        Highest = 128,
        Custom = 9999,
    }

    public enum ChartGridLines
    {
        None = 1,
        Horizontal = 2,
        Vertical = 3,
        Both = 4,
    }

    /// <summary>
    /// None is -1, outside the 0 to 2 range used by the positions.
    /// </summary>
    public enum ChartLegendPosition
    {
        None = -1,
        Top = 0,
        Bottom = 1,
        Center = 2,
    }

    public enum FittingMethod
    {
        FitSingleDist = 1,
        AutoFit = 2,
    }

    public enum ScatterType
    {
        Variables,
        Functions,
    }

    public enum NumberFormat
    {
        General = 1,
        Number = 2,
        Currency = 3,
        Scientific = 4,
        Percentage = 5,
        CellFormat = 6,
    }

    public enum AxisType
    {
        Auto = 1,
        Fixed = 2,
        StdDeviation = 3,
        Percentile = 4,
    }

    /// <summary>
    /// Numbered as RSE.Sens_Type: rank correlation 0, moment correlation 1.
    /// </summary>
    public enum SensAnalysisMethod
    {
        Rank = 0,
        Moment = 1,
    }

    /// <summary>
    /// Every member after None is a distinct power of two, from 1 up to Median at 67108864. Several
    /// statistics therefore fit in one int (Mean | StdDev = 12), and a bitwise &amp; tests each
    /// one.
    /// </summary>
    public enum MultiSimChartType
    {
        None = 0,
        Minimum = 1,
        Maximum = 2,
        Mean = 4,
        StdDev = 8,
        Variance = 16,
        Skewness = 32,
        Kurtosis = 64,
        Mode = 128,
        MeanAbsDev = 256,
        CoeffVar = 512,
        StdErr = 1024,
        MeanCI = 2048,
        StdDevCI = 4096,
        CITrials = 8192,
        SemiVariance = 16384,
        SemiDeviation = 32768,
        ValueAtRisk = 65536,
        CondValueAtRisk = 131072,
        ExpLoss = 262144,
        ExpLossRatio = 524288,
        ExpGain = 1048576,
        ExpGainRatio = 2097152,
        ExpValMargin = 4194304,
        Percentile = 8388608,
        Range = 16777216,
        Target = 33554432,
        Median = 67108864,
    }

    internal interface ISettingsEditControl
    {
        void LoadData();

        void SaveData();
    }

    internal delegate void refreshChart(int nType);
}
