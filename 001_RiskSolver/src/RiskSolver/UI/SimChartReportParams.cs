/*
 * Holds every setting of a multi-simulation chart report as fields with defaults, and copies one
 * settings object into another. Per-statistic data lives in parallel arrays indexed by statistic
 * slot. StatFlags selects statistics, Param1 and Param2 hold their parameters as text, and arg1
 * and arg2 hold them as numbers. NaN marks a slot without that parameter. Copy is the only
 * behavior; the rest is plain data.
 */
using System;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using RiskSolver.Globals;
using RiskSolver.SimModel;
using RiskSolver.RSE;

namespace RiskSolver.UI
{
    /// <summary>
    /// The field initializers read Global.ResourceLocator, so that global must be set before an
    /// instance is created.
    /// </summary>
    internal class SimChartReportParams
    {
        internal bool Use3DChart = false;
        internal bool VaryParamsIndependent;
        internal bool VaryParamsSensitivity;
        internal bool AutoTitle = true;
        internal string Title = "";
        internal string BottomTitle = "";
        internal ChartType ChartType = ChartType.Line;
        /// <summary>
        /// Series colors, taken in order; there are 26 entries.
        /// </summary>
        internal Color[] LineColors = {Color.MediumBlue, Color.Gold, Color.BlueViolet, Color.DarkOrange, Color.ForestGreen, Color.Yellow,
            Color.DarkViolet, Color.Tomato, Color.SpringGreen, Color.Chartreuse, Color.RoyalBlue, Color.OrangeRed, Color.AliceBlue,
            Color.Bisque, Color.Brown, Color.Cornsilk, Color.DarkCyan, Color.DarkSalmon, Color.Goldenrod, Color.IndianRed, Color.LawnGreen,
            Color.LightSalmon, Color.MidnightBlue, Color.PaleGoldenrod, Color.SaddleBrown, Color.Tan};
        /// <summary>
        /// One flag per statistic slot, 26 in all, and all off by default.
        /// </summary>
        internal bool[] StatFlags = new bool[] { false, false, false, false, false, false, false, false, false, false, false, false, false,
        false, false, false, false, false, false, false, false, false, false, false, false, false};
        /// <summary>
        /// Text parameter for each statistic slot, at the same positions as StatFlags. An empty
        /// string means the slot has no default; for example, slot 11 defaults to .95, slot 14 to 2
        /// and slot 25 to 0.
        /// </summary>
        internal String[] Param1 = new String[] { "", "", "", "", "", "", "", "", "", "", "", ".95", ".95", ".95", "2", "2", "95", "95", "",
        "", "", "", "", "95", "", "0"};
        internal String[] Param2 = new String[] { "", "", "", "", "", "", "", "", "", "", "", "", "", ".5", "", "", "", "", "", "", "", "",
        "", "", ""};
        /// <summary>
        /// RSB gets 8 for both axis points and any other product gets 11; this is evaluated once
        /// per instance, at construction.
        /// </summary>
        internal string MajorAxisPoint = Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB ? "8" : "11";
        internal string MinorAxisPoint = Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB ? "8" : "11";
        internal ChartGridLines GridLines = ChartGridLines.None;
        internal bool UseTransparency = false;
        internal int TranspPercent = 30;
        internal MultiSimChartType SimChartType = MultiSimChartType.Mean;
        internal bool AutoLegend = true;
        internal string Legend = "";
        /// <summary>
        /// This field has no initializer, so it starts at the enum's zero value.
        /// </summary>
        internal ChartLegendPosition LegendPosition;
        internal bool AxisAuto = true;
        internal string AxisLabel = "";
        internal AxisType AxisType = AxisType.Auto;
        internal double ScaleMin = 0.0;
        internal double ScaleMax = 1000.0;
        internal NumberFormat NumberFormat = NumberFormat.CellFormat;
        internal int DecimalPlaces = 2;
        internal bool ThousandsSep = false;
        internal string AxisRightLabel = "";
        internal string XParamName = "";
        internal bool UseLabels = false;
        /// <summary>
        /// Numeric counterparts of Param1. Slots 11 to 13, 16, 17 and 23 hold 0.95, slots 14 and 15
        /// hold 2.0, slot 25 holds 0, and all others are NaN.
        /// </summary>
        internal double[] arg1 = new double[]{ Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN,
        Double.NaN, Double.NaN, Double.NaN, 0.95, 0.95, 0.95, 2.0, 2.0, 0.95, 0.95, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN,
        0.95, Double.NaN, 0.0};
        /// <summary>
        /// Only slot 13 has a second numeric parameter, 0.5, matching the .5 in Param2.
        /// </summary>
        internal double[] arg2 = new double[]{ Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN,
        Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, 0.5, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN,
        Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN};

        /// <summary>
        /// This is a shallow copy. LineColors, StatFlags, Param1, Param2, arg1 and arg2 end up
        /// shared with the source, so changing an element through either object changes both.
        /// Assign new arrays before editing if the two must stay independent.
        /// </summary>
        public void Copy(SimChartReportParams copy)
        {
            AutoTitle = copy.AutoTitle;
            Title = copy.Title;
            BottomTitle = copy.BottomTitle;
            Use3DChart = copy.Use3DChart;
            ChartType = copy.ChartType;
            LineColors = copy.LineColors;
            StatFlags = copy.StatFlags;
            Param1 = copy.Param1;
            Param2 = copy.Param2;
            VaryParamsIndependent = copy.VaryParamsIndependent;
            VaryParamsSensitivity = copy.VaryParamsSensitivity;
            MajorAxisPoint = copy.MajorAxisPoint;
            MinorAxisPoint = copy.MinorAxisPoint;
            GridLines = copy.GridLines;
            UseTransparency = copy.UseTransparency;
            TranspPercent = copy.TranspPercent;
            SimChartType = copy.SimChartType;
            AutoLegend = copy.AutoLegend;
            Legend = copy.Legend;
            LegendPosition = copy.LegendPosition;
            AxisAuto = copy.AxisAuto;
            AxisLabel = copy.AxisLabel;
            AxisType = copy.AxisType;
            ScaleMin = copy.ScaleMin;
            ScaleMax = copy.ScaleMax;
            NumberFormat = copy.NumberFormat;
            DecimalPlaces = copy.DecimalPlaces;
            ThousandsSep = copy.ThousandsSep;
            AxisRightLabel = copy.AxisRightLabel;
            XParamName = copy.XParamName;
            UseLabels = copy.UseLabels;
            arg1 = copy.arg1;
            arg2 = copy.arg2;
        }
    }
}
