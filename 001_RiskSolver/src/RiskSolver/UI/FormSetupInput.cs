/*
 * Holds the display settings of input, output and function charts and fills them from a
 * ModelChartParams store, keyed by a cell range and short string keys. Each Load reads one key per
 * field through GetParam and casts the boxed result to the field's type. A stored value of another
 * type throws InvalidCastException and stops the rest of that Load. Input and output settings end
 * with Validate, which puts the axis scale bounds in ascending order, while function chart
 * settings are kept as stored. Number format settings are read in a separate LoadNumberFormat
 * step; the output class guards it so that a failure falls back to fixed defaults.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using RiskSolver.Globals;
using RiskSolver.SimModel;
using RiskSolver.RSE;

namespace RiskSolver.UI
{
	/// <summary>
	/// Settings for an input chart; every field keeps its default until Load runs.
	/// </summary>
	internal class InputChartParams
	{
		internal bool AutoTitle = true;
        internal string Title = "";
		internal ChartGridLines GridLines = ChartGridLines.None;
        internal bool Use3DChart = false;
        internal bool UseTransparency = false; 
        /// <summary>
        /// This field has no initializer, so it is 0 until loaded.
        /// </summary>
        internal int TranspPercent;
        internal AxisType AxisType = AxisType.Auto;

		/// <summary>
		/// Starts at 0, so with ScaleMax at 1000 the default range is 0 to 1000.
		/// </summary>
		internal double ScaleMin;
        internal double ScaleMax = 1000.0;
        internal bool ThousandsSep;
        internal bool UseLabels;

		internal Color ChartColor = ChartProps.Constants.Input.CONT_COLOR;
		internal ChartType ChartType = ChartType.Area;
		internal int Scheme = 3;
		internal int Variant = 1;
		internal NumberFormat NumberFormat = NumberFormat.CellFormat;
		internal int DecimalPlaces = 2;
		internal double LowerPercentage = 5.0;
		internal double UpperPercentage = 95.0;

		/// <summary>
		/// This step is not guarded: a failed read or cast propagates to the caller, and fields
		/// assigned earlier in the same Load stay changed.
		/// </summary>
		internal void LoadNumberFormat(ModelChartParams pars, Excel.Range r)
		{
			NumberFormat = (NumberFormat)pars.GetParam(r, "CAxNFor");
			DecimalPlaces = (int)pars.GetParam(r, "CAxDPla");
			ThousandsSep = (bool)pars.GetParam(r, "CAxThS");
		}

		/// <summary>
		/// Fields are assigned one by one, so an exception part way through leaves the object
		/// partly updated. CCol and CTyp pass the caller's color and chart type to GetParam as an
		/// extra argument, and the percentile keys pass 5.0 and 95.0.
		/// </summary>
		internal void Load(ModelChartParams pars, Excel.Range r, Color crDefChartColor, ChartType nDefChartType)
		{
			AutoTitle = (bool)pars.GetParam(r, "CAT");
            Title = (string)pars.GetParam(r, "CTitle");
			GridLines = (ChartGridLines)pars.GetParam(r, "CGrLin");
            Use3DChart = (bool)pars.GetParam(r, "C3D");
            UseTransparency = (bool)pars.GetParam(r, "CUseTr");
            TranspPercent = (int)pars.GetParam(r, "CTrans");
            AxisType = (AxisType)pars.GetParam(r, "CAxTyp");

			ScaleMin = (double)pars.GetParam(r, "CAxScMi");
			ScaleMax = (double)pars.GetParam(r, "CAxScMa");
			ChartColor = (Color)pars.GetParam(r, "CCol", crDefChartColor);
			ChartType = (ChartType)pars.GetParam(r, "CTyp", nDefChartType);
			UseLabels = (bool)pars.GetParam(r, "CUseLabel");
			LowerPercentage = (double)pars.GetParam(r, "CHLPerc", 5.0);
			UpperPercentage = (double)pars.GetParam(r, "CHUPerc", 95.0);
			// The number format is read after the other fields and Validate runs last, so the
			// bounds are ordered by the time Load returns.
			LoadNumberFormat(pars, r);
			Validate();
		}

		/// <summary>
		/// Example: ScaleMin 500 and ScaleMax 100 become 100 and 500, while equal or already
		/// ordered bounds are unchanged. temp holds the old ScaleMin because ScaleMin is
		/// overwritten before ScaleMax is computed.
		/// </summary>
		internal void Validate()
		{
			// swap if crossed
			double temp = ScaleMin;
			ScaleMin = Math.Min(temp, ScaleMax);
			ScaleMax = Math.Max(temp, ScaleMax);
		}
	}

	/// <summary>
	/// Settings for an output chart. When bOptimization is set, Load reads the title from a
	/// different key.
	/// </summary>
	internal class OutputChartParams
	{
        internal bool AutoTitle = true;
		internal string Title = "";
        internal string BottomTitle = "";
        /// <summary>
        /// The default bin count is 22, with AutoDensity on.
        /// </summary>
        internal int BinsDensity = 22;
        internal bool AutoDensity = true;
        internal bool ShowGaps = false;
        internal ChartGridLines GridLines = ChartGridLines.None;
        /// <summary>
        /// This field has no initializer, so it starts at the enum's zero value until loaded.
        /// </summary>
        internal ChartLegendPosition LegendPosition;
        internal bool Use3DChart = false;
        internal bool UseTransparency = false; 
        internal int TranspPercent;
        internal bool AxisAuto = true;
        internal string AxisLabel = "";
        internal string AxisRightLabel = "";
        internal AxisType AxisType = AxisType.Auto;
        internal double ScaleMin = 0.0;
        internal double ScaleMax = 1000.0;
  
		internal Color BarColor = Color.RoyalBlue;
		internal ChartType ChartType = ChartType.Bar;
		internal int Scheme  = 3;
		internal int Variant = 1;
		internal NumberFormat NumberFormat = NumberFormat.CellFormat;
		internal int DecimalPlaces = 2;
		internal bool ThousandsSep;
        internal bool FixScale;
        internal bool UseLabels;
        internal bool AutoLegend = true;
        internal string Legend = "";
        /// <summary>
        /// Must be set before Load, because Load reads it to choose between the OTitle and CTitle
        /// keys.
        /// </summary>
        internal bool bOptimization = false;
        internal string XCoord = "";
        internal bool AutoScale = true;

        /// <summary>
        /// Unlike the input class, any failure while reading these three keys resets all of them,
        /// even ones already read. The reset values are cell format, 0 decimal places and no
        /// thousands separator.
        /// </summary>
        internal void LoadNumberFormat(ModelChartParams pars, Excel.Range r)
		{
            try
            {
                NumberFormat = (NumberFormat)pars.GetParam(r, "CAxNFor");
                DecimalPlaces = (int)pars.GetParam(r, "CAxDPla");
                ThousandsSep = (bool)pars.GetParam(r, "CAxThS");
            }
            catch
            {
                NumberFormat = NumberFormat.CellFormat;
                DecimalPlaces = 0;
                ThousandsSep = false;
            }
		}

        /// <summary>
        /// Virtual, so a derived settings class can replace the loading. Scheme and Variant also
        /// receive caller defaults through the extra GetParam argument.
        /// </summary>
        internal virtual void Load(ModelChartParams pars, Excel.Range r, Color crDefChartColor,
            ChartType nDefChartType, int nDefScheme, int nDefVariant)
        {
            AutoTitle = (bool)pars.GetParam(r, "CAT");
            // The result is cast once, after the key is chosen, so whichever key is used must hold
            // a string.
            Title = (string)(bOptimization ? pars.GetParam(r, "OTitle") : pars.GetParam(r, "CTitle"));
            BottomTitle = (string)pars.GetParam(r, "BTitle");
            BinsDensity = (int)pars.GetParam(r, "CDens");
            AutoDensity = (bool)pars.GetParam(r, "CAuDen");
            ShowGaps = (bool)pars.GetParam(r, "CShGaps");
            GridLines = (ChartGridLines)pars.GetParam(r, "CGrLin");
            LegendPosition = (ChartLegendPosition)pars.GetParam(r, "CLPos");
            Use3DChart = (bool)pars.GetParam(r, "C3D");
            UseTransparency = (bool)pars.GetParam(r, "CUseTr");
            TranspPercent = (int)pars.GetParam(r, "CTrans");
            AxisAuto = (bool)pars.GetParam(r, "CAxAut");
            AxisLabel = (string)pars.GetParam(r, "CAxLab");
            AxisRightLabel = (string)pars.GetParam(r, "CRAxLa");
            AxisType = (AxisType)pars.GetParam(r, "CAxTyp");
            ScaleMin = (double)pars.GetParam(r, "CAxScMi");
            ScaleMax = (double)pars.GetParam(r, "CAxScMa");
            BarColor = (Color)pars.GetParam(r, "CCol", crDefChartColor);
            ChartType = (ChartType)pars.GetParam(r, "CTyp", nDefChartType);
            Scheme = (int)pars.GetParam(r, "ChScheme", nDefScheme);
            Variant = (int)pars.GetParam(r, "ChVariant", nDefVariant);
            UseLabels = (bool)pars.GetParam(r, "CUseLabel");
            // The number format is read inside its own guard, so a failure there does not stop the
            // legend keys that follow.
            LoadNumberFormat(pars, r);
            AutoLegend = (bool)pars.GetParam(r, "LAut");
            Legend = (string)pars.GetParam(r, "LNam");
            // Runs after every key is read, so crossed stored bounds come back in ascending order.
            Validate();
        }

        internal void Validate()
		{
			// swap if crossed
			double temp = ScaleMin;
			ScaleMin = Math.Min(temp, ScaleMax);
			ScaleMax = Math.Max(temp, ScaleMax);
		}
	}

    /// <summary>
    /// Position, size, view angles and axis settings of a function chart, plus the two PlotVariable
    /// values it plots and its point count.
    /// </summary>
    internal class FunctionChartParams
    {
        internal int LocLeft = 0;
        internal int LocTop = 0;
        /// <summary>
        /// LocLeft and LocTop are ints while width and height are doubles, so the values stored
        /// under these keys must have exactly those types to unbox.
        /// </summary>
        internal double LocWidth = 80.0;
        internal double LocHeigth = 80.0;
        internal float Rotation = 0;
        internal float Elevation = 0;
        internal ChartType ChartType = ChartType.Line;
        internal Color ChartColor = Color.DarkBlue;
        internal ChartGridLines GridLines = ChartGridLines.None;
        internal bool Use3DChart = false;
        internal bool UseTransparency = false;
        internal int TranspPercent = 70;
        /// <summary>
        /// 0 cast to PlotVariable, which is the enum's zero value.
        /// </summary>
        internal PlotVariable PlotA = 0;
        internal PlotVariable PlotB = PlotVariable.UpperBound;
        internal string Title ="";
        internal string YAxis = "";
        internal bool AutoScale = true;
        internal double ScaleMin = 0.0;
        internal double ScaleMax = 1000.0;
        internal bool FixScale = true;
        internal NumberFormat NumFormat = NumberFormat.CellFormat;
        internal int NumDecPlaces = 2;
        internal bool ThousandSep = false;
        internal int PointsCount = 50;
        internal bool UseLabels = false;

        /// <summary>
        /// No ordering step runs here, so crossed scale bounds stay as stored. CTyp, CCol, CTitle
        /// and CYTit pass Line, DarkBlue, an empty string and Cell value as extra arguments.
        /// </summary>
        internal void Load(ModelChartParams pars, Excel.Range r)
        {
            LocLeft = (int)pars.GetParam(r, "CLLf");
            LocTop = (int)pars.GetParam(r, "CLTp");
            LocWidth = (double)pars.GetParam(r, "CLWd");
            LocHeigth = (double)pars.GetParam(r, "CLHg");
            // The stored rotation and elevation must be boxed floats; a boxed double fails this
            // cast.
            Rotation = (float)pars.GetParam(r, "CRot");
            Elevation = (float)pars.GetParam(r, "CElv");
            ChartType = (ChartType)pars.GetParam(r, "CTyp", ChartType.Line);
            ChartColor = (Color)pars.GetParam(r, "CCol", Color.DarkBlue);
            GridLines = (ChartGridLines)pars.GetParam(r, "CGrLin");
            Use3DChart = (bool)pars.GetParam(r, "C3D");
            UseTransparency = (bool)pars.GetParam(r, "CUseTr");
            TranspPercent = (int)pars.GetParam(r, "CTrans");
            PlotA = (PlotVariable)pars.GetParam(r, "CPlA");
            PlotB = (PlotVariable)pars.GetParam(r, "CPlB");
            ScaleMin = (double)pars.GetParam(r, "CAxScMi");
            ScaleMax = (double)pars.GetParam(r, "CAxScMa");
            Title = (string)pars.GetParam(r, "CTitle", "");
            YAxis = (string)pars.GetParam(r, "CYTit", "Cell value");
            AutoScale = (bool)pars.GetParam(r, "CAxScAu");
            ScaleMin = (double)pars.GetParam(r, "CAxScMi");
            ScaleMax = (double)pars.GetParam(r, "CAxScMa");
            FixScale = (bool)pars.GetParam(r, "CAxFxSc");
            PointsCount = (int)pars.GetParam(r, "CPtCn");
            UseLabels = (bool)pars.GetParam(r, "CUseLabel");
            // Reads the same number format keys as the other classes, but without a guard.
            NumFormat = (NumberFormat)pars.GetParam(r, "CAxNFor");
            NumDecPlaces = (int)pars.GetParam(r, "CAxDPla");
            ThousandSep = (bool)pars.GetParam(r, "CAxThS");
        }
    }
}
