/*
 * A central table of chart settings. Name gives the short keys under which each chart setting is
 * stored as a hidden property. Default gives the value used when a key has none, and GetDefault
 * maps a key to that value, boxed as object. Constants holds fixed chart names, axis titles,
 * layout figures, transparencies and colour lists for input, output, fitting and sensitivity
 * charts. Only the keys in the switch have defaults; any other string, including several Name
 * keys, throws. The result is a boxed int, double, float, bool, string, Color or enum, so callers
 * must unbox to that exact type.
 */
using System;
using System.Drawing;
using RS;
using RiskSolver.RSE;
using RiskSolver.Globals;

namespace RiskSolver
{
	/// <summary> ChartProps Default Values.</summary>
	internal class ChartProps
	{
		/// <summary> Returns the default value of a chart property.</summary>
		/// <param name="strParam"> The name of the chart property.</param>
		/// <returns> The default value of the property.</returns>
		public static object GetDefault(string strParam)
		{
			// Matching is ordinal and case-sensitive on the short key, so "cat" does not match
			// AutoTitle, and null matches no case and reaches the throw. Case labels must be
			// distinct constants, so two Name keys with the same text would stop this switch from
			// compiling.
			switch (strParam)
			{
				// Returns a boxed bool true. Unboxing must use the exact type: (bool) works, while
				// casting the result to int throws InvalidCastException.
				case Name.AutoTitle: return Default.AutoTitle;
				// The Title key (CTitle) maps to Default.SimTitle, an empty string, not to
				// OptTitle. Simulation and optimization charts get their starting titles from
				// separate keys.
				case Name.Title: return Default.SimTitle;
				// Returns the text "Optimization Results", the only non-empty title default here.
				// BottomTitle, AxisLabel, AxisRightLabel, LegendName and YTitle all return empty
				// strings.
				case Name.OptTitle: return Default.OptTitle;
				// Returns the same empty text as SimTitle, so this case returns a string and never
				// null.
				case Name.BottomTitle: return Default.BottomTitle;
				// A boxed int 50. PointsCount also defaults to 50 but is a separate key, so
				// changing one default leaves the other unchanged.
				case Name.Density: return Default.Density;
				// A boxed true. A chart with no stored values therefore starts with AutoDensity on
				// and Density at 50.
				case Name.AutoDensity: return Default.AutoDensity;
				// A boxed int 52, two more than the Density default of 50. The two are stored
				// under separate keys, CBins and CDens.
				case Name.CustomBins: return Default.CustomBins;
				// A boxed false under key CShGaps, read back with (bool).
				case Name.ShowGaps: return Default.ShowGaps;
				// Boxed as Globals.ChartGridLines, so callers unbox with (ChartGridLines) to get
				// Both.
				case Name.GridLines: return Default.GridLines;
				// A boxed ChartLegendPosition.Top under key CLPos.
				case Name.LegendPosition: return Default.LegendPosition;
				// A boxed false. The Rotation and Elevation defaults further down, both float 0,
				// use separate keys from this flag.
				case Name.Use3DChart: return Default.Use3DChart;
				// Off by default, while Transparency still has its own default of 30; the two keys
				// are independent.
				case Name.UseTransparency: return Default.UseTransparency;
				// A boxed int 30. Constants.Output.OUTRANGE_TRANS_PERC and SENS_BAR_TRANSP are
				// also 30, but they are float constants and are not read here.
				case Name.Transparency: return Default.Transparency;
				// A boxed true under key CAxAut. This is separate from AutoScale (CAxScAu), which
				// also defaults to true.
				case Name.AxisAuto: return Default.AxisAuto;
				// An empty string under key CAxLab.
				case Name.AxisLabel: return Default.AxisLabel;
				// Uses its own key, CRAxLa, distinct from AxisLabel, though both defaults are
				// empty strings.
				case Name.AxisRightLabel: return Default.AxisRightLabel;
				// The key is Name.AxisType, but the value comes from Default.nAxisType:
				// Globals.AxisType.Auto, boxed as that enum.
				case Name.AxisType: return Default.nAxisType;
				// A boxed double 0. Unbox with (double); (int) on this result throws because the
				// boxed type is double.
				case Name.ScaleMin: return Default.ScaleMin;
				// A boxed double 1000. With ScaleMin this gives a default range of 0 to 1000, a
				// span of 1000.
				case Name.ScaleMax: return Default.ScaleMax;
				// A boxed true under key CAxScAu.
				case Name.AutoScale: return Default.AutoScale;
				// A boxed false under key CAxFxSc, so a chart starts with AutoScale true and
				// FixScale false.
				case Name.FixScale: return Default.FixScale;
				// Returns Default.nNumberFormat, which is NumberFormat.CellFormat boxed as that
				// enum. Name.NumFormat ("NFor") is a different key with no case here, so asking
				// for it throws.
				case Name.NumberFormat: return Default.nNumberFormat;
				// A boxed int 0.
				case Name.DecimalPlaces: return Default.DecimalPlaces;
				// A boxed false under key CAxThS.
				case Name.ThousandsSeparator: return Default.ThousandsSeparator;
				// A boxed false. NumberFormat, DecimalPlaces, ThousandsSeparator and RoundValues
				// form the number-formatting defaults, keys CAxNFor through CAxRVa.
				case Name.RoundValues: return Default.RoundValues;
				// A boxed Globals.ChartType.Area under key CTyp.
				case Name.ChType: return Default.ChType;
				// Default.ChartColor is static readonly rather than const because Color is a
				// struct and cannot be a compile-time constant. The caller gets a boxed copy of
				// Color.Blue.
				case Name.ChartColor: return Default.ChartColor;
				// An empty string, paired with AutoLegend, which defaults to true.
				case Name.LegendName: return Default.LegendName;
				// A boxed true under key LAut.
				case Name.AutoLegend: return Default.AutoLegend;
				// A boxed true; DoubleClick on the next case also defaults to true.
				case Name.ShowPopup: return Default.ShowPopup;
				// A boxed true under key CClick.
				case Name.DoubleClick: return Default.DoubleClick;
				// A boxed double negative infinity. With CertRangeMax at positive infinity, the
				// default range is unbounded: every finite x satisfies -inf < x < +inf.
				case Name.CertRangeMin: return Default.CertRangeMin;
				// A boxed double positive infinity, the upper end of that unbounded default range.
				case Name.CertRangeMax: return Default.CertRangeMax;
				case Name.LocLeft: return Default.LocLeft;
				// A boxed int 0, with the same int-versus-double mismatch as LocLeft.
				case Name.LocTop: return Default.LocTop;
				// A boxed double 80.
				case Name.LocWidth: return Default.LocWidth;
				// A boxed double 80 under key CLHg, the same as LocWidth, so a chart with no
				// stored location is 80 by 80 at 0, 0.
				case Name.LocHeigth: return Default.LocHeigth;
				// A boxed float 0, not double, so unbox with (float).
				case Name.Rotation: return Default.Rotation;
				// A boxed float 0, unboxed with (float) like Rotation.
				case Name.Elevation: return Default.Elevation;
				// A boxed RSE.PlotVariable.LowerBound for the A series.
				case Name.PlotA: return Default.PlotA;
				// A boxed PlotVariable.UpperBound, so the A and B series default to different
				// variables.
				case Name.PlotB: return Default.PlotB;
				// An empty string under key CYTit.
				case Name.YTitle: return Default.YTitle;
				// A boxed int 50. Constants.Input.SAMPLES and Constants.Fitting.SAMPLES are 101
				// and are separate values, not this default.
				case Name.PointsCount: return Default.PointsCount;
				// A boxed Globals.MultiSimChartType.Mean.
				case Name.ChartSimType: return Default.ChartSimType;
				// A boxed Color.Blue, equal to ChartColor but read from its own static readonly
				// field, so either can change without the other.
				case Name.ChartSimColor: return Default.ChartSimColor;
				// Returns a literal boxed int 0 rather than a Default member. Callers get an int
				// and must unbox it with (int).
				case Name.ChartOverType: return 0;
				// A boxed false under key CUseLabel.
				case Name.UseLabels: return Default.UseLabels;
				// A boxed false, while ShowGlobalCharts on the next case defaults to true. The two
				// flags have separate keys, ChShow and ChGlobalShow.
				case Name.ShowCharts: return Default.ShowCharts;
				// A boxed true under key ChGlobalShow.
				case Name.ShowGlobalCharts: return Default.ShowGlobalCharts;
				// A boxed int 3 under key ChScheme.
				case Name.Scheme: return Default.Scheme;
				// A boxed int 1 under key ChVariant.
				case Name.Variant: return Default.Variant;
				default:
					// Keys with no case reach this throw and raise ApplicationException, as does
					// null. These include Name.NumFormat, Markers, ChartOptColor, ChartOptName,
					// ChartOverlayColor, ChartOverlayName, ChartSimXCoord, ChartOptXCoord, the
					// box-whisker and trend keys, StatParam1, StatParam2, LowerPerc and UpperPerc.
					throw new ApplicationException("Chart property not defined.");
			}
		}

		/// <summary> Constants related to Charts.</summary>
		/// <remarks> </remarks>
		internal class Constants
		{
			/// <summary> Constants for all charts.</summary>
			internal class All
			{
				/// <summary> The bar gap percent.</summary>
				public const int BAR_GAP_PERCENT = 40;
			}

			/// <summary> Constants for Input Charts.</summary>
			internal class Input
			{
				/// <summary> Name for Continuous PDF cart.</summary>
				public const string PDF_CHART_NAME = "pdfChart";
				/// <summary> Name for Continuous CDF chart.</summary>
				public const string CDF_CHART_NAME = "cdfChart";
				/// <summary> Name for Continuous RCDF chart.</summary>
				public const string RCDF_CHART_NAME = "rcdfChart";
				/// <summary> Name for LCUT Excel Chat Shape.</summary>
				public const string CL_LCUT_NAME = "LCUT";
				/// <summary> Name for RCUT Excel Chat Shape.</summary>
				public const string CL_RCUT_NAME = "RCUT";
				/// <summary> The lcut pname.</summary>
				public const string LCUT_PNAME = "Lower";
				/// <summary> The rcut pname.</summary>
				public const string RCUT_PNAME = "Upper";
				/// <summary> The shift pname.</summary>
				public const string SHIFT_PNAME = "Shift";
				/// <summary> The seed pname.</summary>
				public const string SEED_PNAME = "Seed";
				/// <summary> The lock pname.</summary>
				public const string LOCK_PNAME = "Lock";
				/// <summary> The lcens pname.</summary>
				public const string LCENS_PNAME = "Lower Censor";
				/// <summary> The ucens pname.</summary>
				public const string UCENS_PNAME = "Upper Censor";

				/// <summary> The base pname.</summary>
				public const string BASE_PNAME = "BaseCase Value";


				/// <summary> Samples for continuos charts.</summary>
				public const int SAMPLES = 101;
				/// <summary> The Tracker swing around BC.</summary>
				public const int TRACKER_SWING = 5;
				/// <summary> Number of steps.</summary>
				public const int TRACKER_STEPS = 25;

				/// <summary> Color used for Continuous distributions Charts</summary>
				public static readonly Color CONT_COLOR = Color.SteelBlue;
				/// <summary> Color used for Continuous distributions Charts – gradient want.</summary>
				public static readonly Color CONT_COLOR2 = Color.MediumBlue;
				/// <summary> Color used for Discrete distributions Charts</summary>
				public static readonly Color DISCR_COLOR = Color.Firebrick;
				/// <summary> Color used for Discrete distributions Charts – gradient want.</summary>
				public static readonly Color DISCR_COLOR2 = Color.Red;
				/// <summary> Color used for out of range values.</summary>
				public static readonly Color OUTRANGE_COLOR = Color.Firebrick;
				/// <summary> Transparency for out of range values.</summary>
				public static readonly float OUTRANGE_TRANS_PERC = 30;
				/// <summary> Color used for Crosshair Cursor on chart.</summary>
				public static readonly Color CLINE_CURSOR_COLOR = Color.Tomato;
				/// <summary> Color used for Default Excel Chat Shape.</summary>
				public static readonly Color ChartDefaultColor = CONT_COLOR;
			}

			/// <summary> Constants for all Output charts.</summary>
			internal class Output
			{
				/// <summary> Name for frequency chart.</summary>
				public const string FREQ_CHART_NAME = "freqChart";

				/// <summary> Name for Cumulative frequency chart.</summary>
				public const string CFREQ_CHART_NAME = "cfreqChart";

				/// <summary> Name for Reverse Cumulative frequency chart.</summary>
				public const string RCFREQ_CHART_NAME = "rcfreqChart";

				/// <summary>Name for sensitivity chart.</summary>
				public const string SENS_CHART_NAME = "sensChart";

				/// <summary> Name for scatter chart.</summary>
				public const string SCATTER_CHART_NAME = "scatterChart";

				/// <summary> Name for trends chart.</summary>
				public const string TRENDS_CHART_NAME = "trendsChart";

				/// <summary> Name for box/whisker chart.</summary>
				public const string BOXWHISKER_CHART_NAME = "boxWhiskerChart";

				/// <summary> Color used for out of range values.</summary>
				public static readonly Color OUTRANGE_COLOR = Color.Firebrick;
				/// <summary> Color used for Crosshair Cursor on chart.</summary>
				public static readonly Color CLINE_CURSOR_COLOR = Color.Tomato;
				/// <summary> Color used for chart titles.</summary>
				public static readonly Color TITLE_COLOR = Color.MidnightBlue;

				/// <summary> Transparency for out in range values.</summary>
				public const float INRANGE_TRANS_PERC = 0;
				/// <summary> Transparency for out of range values.</summary>
				public const float OUTRANGE_TRANS_PERC = 30;

				/// <summary> The f y ax title.</summary>
				public const string F_Y_AX_TITLE = "Relative Probability";
				/// <summary> The f y ax title2.</summary>
				public const string F_Y_AX_TITLE2 = "Frequency";

				/// <summary> The cf y ax title.</summary>
				public const string CF_Y_AX_TITLE = "Cumulative Probability";
				/// <summary> The cf y ax title2.</summary>
				public const string CF_Y_AX_TITLE2 = "Cumulative Frequency";

				/// <summary> The reverse cf y ax title.</summary>
				public const string RCF_Y_AX_TITLE = "Reverse Cumulative Probability";
				/// <summary> The reverse cf y ax title2.</summary>
				public const string RCF_Y_AX_TITLE2 = "Reverse Cumulative Frequency";

				/// <summary> The sensitivity y axis title.</summary>
				public const string SENS_Y_AX_TITLE = "Sensitivity";

				/// <summary> A constant for distribution functions table title offset X values (used when the titles are shown).</summary>
				public const float SENS_DPDL_X_OFFSET = 60;
				/// <summary> A constant for distribution functions table title offset Y values (used when the titles are shown).</summary>
				public const float SENS_DPDL_Y_OFFSET = 0;

				/// <summary> The other constants for layout.</summary>
				public const int SENS_MAX_VARS = 12;
				/// <summary> The sens bar transp.</summary>
				public const float SENS_BAR_TRANSP = 30;
				/// <summary> The sens cloc x.</summary>
				public const float SENS_CLOC_X = 5;
				/// <summary> The sens cloc y.</summary>
				public const float SENS_CLOC_Y = 5;
				/// <summary> The sens csize x.</summary>
				public const float SENS_CSIZE_X = 90;
				/// <summary> The sens csize y.</summary>
				public const float SENS_CSIZE_Y = 85;

				/// <summary> The trend cloc x.</summary>
				public const float TREND_CLOC_X = 5;
				/// <summary> The trend cloc y.</summary>
				public const float TREND_CLOC_Y = 10;
				/// <summary> The trend csize x.</summary>
				public const float TREND_CSIZE_X = 90;
				/// <summary> The trend csize y.</summary>
				public const float TREND_CSIZE_Y = 85;

				/// <summary> The BoxWhisker cloc x.</summary>
				public const float BOXWHISKER_CLOC_X = 5;
				/// <summary> The BoxWhisker cloc y.</summary>
				public const float BOXWHISKER_CLOC_Y = 10;
				/// <summary> The BoxWhisker csize x.</summary>
				public const float BOXWHISKER_CSIZE_X = 90;
				/// <summary> The BoxWhisker csize y.</summary>
				public const float BOXWHISKER_CSIZE_Y = 85;

				/// <summary> The fit dist transparency.</summary>
				public const float FIT_DIST_TRANSP = 50;
				/// <summary> Line width for histogram bars.</summary>
				public const float BAR_BORDER_WIDTH = 0.0666f;

				/// <summary> Color used for Default Excel Chat Shape.</summary>
				public static readonly Color ChartDefaultColor = Color.RoyalBlue;
				/// <summary>Colors used for sensitivity charts.</summary>
				public static readonly Color[] BAR_COLORS = new Color[] {	Color.DarkOrange,
																			Color.MediumBlue,
																			Color.Gold,
																			Color.BlueViolet,
																			Color.Yellow,
																			Color.ForestGreen,
																			Color.Tomato,
																			Color.DarkViolet,
																			Color.Chartreuse,
																			Color.SpringGreen,
																			Color.OrangeRed,
																			Color.RoyalBlue };

				/// <summary> Fit distribution chart color.</summary>
				public static readonly Color FIT_DIST_COLOR = Color.Crimson;
			}

			/// <summary> Constants for Fitting charts.</summary>
			internal class Fitting
			{
				/// <summary> The fit label color.</summary>
				public static readonly Color FIT_LABEL_COLOR = Color.MidnightBlue;

				/// <summary> Colors used for fit charts.</summary>
				public static readonly Color[] FIT_DIST_COLOR = new Color[] {	Color.FromArgb(121,  11, 33),
																				Color.FromArgb(255, 128, 64),
																				Color.FromArgb(0, 0, 255),
																				Color.FromArgb(128, 64, 0),
																				Color.FromArgb(0, 128, 0),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(64, 128, 128),
																				Color.FromArgb(0, 0, 128),
																				Color.FromArgb(128, 0, 0),
																				Color.FromArgb(0,255,255),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(128,255,0),
																				Color.FromArgb(255, 132, 132),
																				Color.FromArgb(0,128,64),
																				Color.FromArgb(64,128,32),
																				Color.FromArgb(32,128,64),
																				Color.FromArgb(128,32,64),
																				Color.FromArgb(128,64,32),
																				Color.FromArgb(64,32,128),
																				Color.FromArgb(32,64,128),
																				Color.FromArgb(11, 121, 33),
																				Color.FromArgb(33, 121, 11),
																				Color.FromArgb(121,  11, 33),
																				Color.FromArgb(255, 128, 64),
																				Color.FromArgb(0, 0, 255),
																				Color.FromArgb(128, 64, 0),
																				Color.FromArgb(0, 128, 0),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(64, 128, 128),
																				Color.FromArgb(0, 0, 128),
																				Color.FromArgb(128, 0, 0),
																				Color.FromArgb(0,255,255),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(128,255,0),
																				Color.FromArgb(255, 132, 132),
																				Color.FromArgb(0,128,64),
																				Color.FromArgb(64,128,32),
																				Color.FromArgb(32,128,64),
																				Color.FromArgb(128,32,64),
																				Color.FromArgb(128,64,32),
																				Color.FromArgb(64,32,128),
																				Color.FromArgb(32,64,128),
																				Color.FromArgb(11, 121, 33),
																				Color.FromArgb(33, 121, 11),
																			};

				/// <summary> Transparency value for fit distribution chart.</summary>
				public const float FIT_TRANS_PERC = 50;
				/// <summary> Line width for histogram bars.</summary>
				public const float BAR_BORDER_WIDTH = 0.0666f;
				/// <summary> Number of points in continuous charts.</summary>
				public const int SAMPLES = 101;
				/// <summary> The relax div constant used in the kernel density estimator.</summary>
				public const int RELAX_DIV = 16;

				/// <summary> Color used for discrete continuous charts.</summary>
				public static readonly Color DISCR_COLOR = Color.Firebrick;
				/// <summary> Color used for discrete continuous charts – gradient start point.</summary>
				public static readonly Color DISCR_COLOR2 = Color.Red;

				/// <summary> Default title for the chart.</summary>
				public const string DEFAULT_TITLE = "Sample Data Frequency";
			}

			/// <summary> Constants for Sensitivity charts.</summary>
			internal class Sensitivity
			{
				/// <summary> The colors used for bars in the Simulation DPDL charts.</summary>
				public static readonly Color[] CHART_COLOR = new Color[] {	Color.FromArgb(121,  11, 33),
																				Color.FromArgb(255, 128, 64),
																				Color.FromArgb(0, 0, 255),
																				Color.FromArgb(128, 64, 0),
																				Color.FromArgb(0, 128, 0),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(64, 128, 128),
																				Color.FromArgb(0, 0, 128),
																				Color.FromArgb(128, 0, 0),
																				Color.FromArgb(0,255,255),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(128,255,0),
																				Color.FromArgb(255, 132, 132),
																				Color.FromArgb(0,128,64),
																				Color.FromArgb(64,128,32),
																				Color.FromArgb(32,128,64),
																				Color.FromArgb(128,32,64),
																				Color.FromArgb(128,64,32),
																				Color.FromArgb(64,32,128),
																				Color.FromArgb(32,64,128),
																				Color.FromArgb(11, 121, 33),
																				Color.FromArgb(33, 121, 11),
																				Color.FromArgb(121,  11, 33),
																				Color.FromArgb(255, 128, 64),
																				Color.FromArgb(0, 0, 255),
																				Color.FromArgb(128, 64, 0),
																				Color.FromArgb(0, 128, 0),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(64, 128, 128),
																				Color.FromArgb(0, 0, 128),
																				Color.FromArgb(128, 0, 0),
																				Color.FromArgb(0,255,255),
																				Color.FromArgb(128, 128, 255),
																				Color.FromArgb(128,255,0),
																				Color.FromArgb(255, 132, 132),
																				Color.FromArgb(0,128,64),
																				Color.FromArgb(64,128,32),
																				Color.FromArgb(32,128,64),
																				Color.FromArgb(128,32,64),
																				Color.FromArgb(128,64,32),
																				Color.FromArgb(64,32,128),
																				Color.FromArgb(32,64,128),
																				Color.FromArgb(11, 121, 33),
																				Color.FromArgb(33, 121, 11),
																			};
			}
		} // class Constants

		/// <summary> Chart Names / Document Properties names.</summary>
		internal class Name
		{
			/// <summary>
			/// Name of the chart that indicates if chart parameters are shown or not.
			/// </summary>
			public const string AutoTitle = "CAT";
			/// <summary>
			/// Name of the chart title hidden property.
			/// </summary>
			public const string Title = "CTitle";
			/// <summary>
			/// Name of the chart title hidden property for optimization chart
			/// </summary>
			public const string OptTitle = "OTitle";
			/// <summary>
			/// Name of the chart bottom title hidden property.
			/// </summary>
			public const string BottomTitle = "BTitle";
			/// <summary>
			/// Name of the chart density hidden property.
			/// </summary>
			public const string Density = "CDens";
			/// <summary>
			/// Name of the chart density autodensity property.
			/// </summary>
			public const string AutoDensity = "CAuDen";
			/// <summary>
			/// Name of the chart bins/density custom value property.
			/// </summary>
			public const string CustomBins = "CBins";
			/// <summary>
			/// Name of the chart show gaps chart hidden property.
			/// </summary>
			public const string ShowGaps = "CShGaps";
			/// <summary>
			/// Name of the chart gridlines hidden property.
			/// </summary>
			public const string GridLines = "CGrLin";
			/// <summary>
			/// Name of the chart legend position hidden property.
			/// </summary>
			public const string LegendPosition = "CLPos";
			/// <summary>
			/// Name of the chart 3D ON/OF hidden property.
			/// </summary>
			public const string Use3DChart = "C3D";
			/// <summary>
			/// Name of the chart Use tranparency hidden property.
			/// </summary>
			public const string UseTransparency = "CUseTr";
			/// <summary>
			/// Name of the Chart transparency hidden property.
			/// </summary>
			public const string Transparency = "CTrans";
			/// <summary>
			/// Name of the chart axis auto on/off property.
			/// </summary>
			public const string AxisAuto = "CAxAut";
			/// <summary>
			/// Name of the chart axis label hidden property.
			/// </summary>
			public const string AxisLabel = "CAxLab";
			/// <summary>
			/// Name of the chart axis label hidden property.
			/// </summary>
			public const string AxisRightLabel = "CRAxLa";
			/// <summary>
			/// Name of chart Axis Type (Linear/Log) hidden property.
			/// </summary>
			public const string AxisType = "CAxTyp";
			/// <summary>
			/// Name of Chart Scale Min hidden property.
			/// </summary>
			public const string ScaleMin = "CAxScMi";
			/// <summary>
			/// Name of Chart Scale Max hidden property.
			/// </summary>
			public const string ScaleMax = "CAxScMa";
			/// <summary>
			/// Name of Chart Scale auto hidden property.
			/// </summary>
			public const string AutoScale = "CAxScAu";
			/// <summary>
			/// Name of Chart Fixed Scale hidden property.
			/// </summary>
			public const string FixScale = "CAxFxSc";
			/// <summary>
			/// Name of Number Format hidden property.
			/// </summary>
			public const string NumberFormat = "CAxNFor";
			/// <summary>
			/// Name of Decimal Places hidden property.
			/// </summary>
			public const string DecimalPlaces = "CAxDPla";
			/// <summary>
			/// Name of Thousands Separator hidden property.
			/// </summary>
			public const string ThousandsSeparator = "CAxThS";
			/// <summary>
			/// Name of Round Values hidden property.
			/// </summary>
			public const string RoundValues = "CAxRVa";
			/// <summary>
			/// Name of chart Type.
			/// </summary>
			public const string ChType = "CTyp";
			/// <summary>
			/// Name of the chart color on/off property.
			/// </summary>
			public const string ChartColor = "CCol";
			/// <summary>
			/// Name of the chart number format property.
			/// </summary>
			public const string NumFormat = "NFor";
			/// <summary>
			/// Name of the legend property.
			/// </summary>
			public const string LegendName = "LNam";
			/// <summary>
			/// Name of the legend auto name on/off property.
			/// </summary>
			public const string AutoLegend = "LAut";
			/// <summary>
			/// Name of the chart show inverse CDF popop enable/disable property.
			/// </summary>
			public const string ShowPopup = "CPop";
			/// <summary>
			/// Name of the chart double clicking to run inverse CDF enable/disable property.
			/// </summary>
			public const string DoubleClick = "CClick";
			/// <summary>
			/// Name of the chart Certainty Range Min property.
			/// </summary>
			public const string CertRangeMin = "CRMin";
			/// <summary>
			/// Name of the chart Certainty Range Max property.
			/// </summary>
			public const string CertRangeMax = "CRMax";
			/// <summary>
			/// Name of the chart spearate markers flag.
			/// </summary>
			public const string Markers = "ISpMarkers";
			/// <summary>
			/// Name of the chart left side location in points.
			/// </summary>
			public const string LocLeft = "CLLf";
			/// <summary>
			/// Name of the chart top side location in points.
			/// </summary>
			public const string LocTop = "CLTp";
			/// <summary>
			/// Name of the chart width in points.
			/// </summary>
			public const string LocWidth = "CLWd";
			/// <summary>
			/// Name of the chart heigth in points.
			/// </summary>
			public const string LocHeigth = "CLHg";
			/// <summary>
			/// Name of the chart rotation in 3D mode.
			/// </summary>
			public const string Rotation = "CRot";
			/// <summary>
			/// Name of the chart elevation in 3D mode.
			/// </summary>
			public const string Elevation = "CElv";

			/// <summary>
			/// The name of the hidden property where we store the plot variable of the A series.
			/// </summary>
			public const string PlotA = "CPlA";

			/// <summary>
			/// The name of the hidden property where we store the plot variable of the B series.
			/// </summary>
			public const string PlotB = "CPlB";

			/// <summary>
			/// The name of the chart optional Y Axis title hidden property.
			/// </summary>
			public const string YTitle = "CYTit";

			/// <summary>
			/// Continuous Chart number of points property.
			/// </summary>
			public const string PointsCount = "CPtCn";

			/// <summary>
			/// Simulation Chart Type property.
			/// </summary>
			public const string ChartSimType = "CHSiT";

			/// <summary>
			/// Simulation Color property.
			/// </summary>
			public const string ChartSimColor = "CHSiC";
			/// <summary>
			/// Optimization Color property.
			/// </summary>
			public const string ChartOptColor = "CHOpC";
			/// <summary>
			/// Optimization Name.
			/// </summary>
			public const string ChartOptName = "CHONa";

			/// <summary>
			/// Overlay Color property.
			/// </summary>
			public const string ChartOverlayColor = "CHOvC";
			/// <summary>
			/// Overlay Name.
			/// </summary>
			public const string ChartOverlayName = "CHOvN";

			/// <summary>
			/// Simulation X Coordinate property.
			/// </summary>
			public const string ChartSimXCoord = "ChSCrd";
			/// <summary>
			/// Optimization X Coordinate property.
			/// </summary>
			public const string ChartOptXCoord = "ChOCrd";

			/// <summary>My BoxWiskers Upper Value Property</summary>
			public const string ChartBWUpper = "ChBWUV";
			/// <summary>My BoxWiskers Lower Value Property</summary>
			public const string ChartBWLower = "ChBWLV";

			/// <summary>Trends High/Lo Chart Benchmark 90 High Property</summary>
			public const string ChartTrendHiLo90Hi = "ChTH9H";
			/// <summary>Trends High/Lo Chart Benchmark 90 Low Property</summary>
			public const string ChartTrendHiLo90Lo = "ChTH9L";
			/// <summary>Trends High/Lo Chart Benchmark 75 High Property</summary>
			public const string ChartTrendHiLo75Hi = "ChTH7H";
			/// <summary>Trends High/Lo Chart Benchmark 75 Low Property</summary>
			public const string ChartTrendHiLo75Lo = "doChTH7L";

			/// <summary>
			/// Overlay Chart Type property.
			/// </summary>
			public const string ChartOverType = "ChOType";

			/// <summary>
			/// Name of the Chart Use Labels hidden property.
			/// </summary>
			public const string UseLabels = "CUseLabel";

			/// <summary>
			/// Name of the chart 1st Statistic Param
			/// </summary>
			public const string StatParam1 = "CHPar1";
			/// <summary>
			/// Name of the chart 2nd Statistic Param
			/// </summary>
			public const string StatParam2 = "CHPar2";
			/// <summary>
			/// Name of the chart Lower Percentile Statistic Param
			/// </summary>
			public const string LowerPerc = "CHLPerc";
			/// <summary>
			/// Name of the chart Upper Percentile Statistic Param
			/// </summary>
			public const string UpperPerc = "CHUPerc";

			/// <summary>
			/// Name of the Show Chart property
			/// </summary>
			public const string ShowCharts = "ChShow";

			/// <summary>
			/// Name of the Show Global Chart property
			/// </summary>
			public const string ShowGlobalCharts = "ChGlobalShow";

			/// <summary>
			/// Name of the Chart Scheme name
			/// </summary>
			public const string Scheme = "ChScheme";

			/// <summary>
			/// Name of the Chart Variant name
			/// </summary>
			public const string Variant = "ChVariant";
		}

		/// <summary> Default chart parameters.</summary>
		internal class Default
		{
			/// <summary>
			/// Default value for auto title.
			/// </summary>
			public const bool AutoTitle = true;

			/// <summary>
			/// Default value for title.
			/// </summary>
			public const string SimTitle = "";

			/// <summary>
			/// Default value for title for optimization chart
			/// </summary>
			public const string OptTitle = "Optimization Results";

			/// <summary>
			/// Default value for bottom title.
			/// </summary>
			public const string BottomTitle = "";

			/// <summary>
			/// Default value for density (discretization)
			/// </summary>
			public const int Density = 50;

			/// <summary>
			/// Default value for AutoDensity.
			/// </summary>
			public const bool AutoDensity = true;

			/// <summary>
			/// Default value for the custom bins
			/// </summary>
			public const int CustomBins = 52;

			/// <summary>
			/// Default value for the show gaps property.
			/// </summary>
			public const bool ShowGaps = false;

			/// <summary>
			/// Default value for the grid lines.
			/// </summary>
			public const RiskSolver.Globals.ChartGridLines GridLines = RiskSolver.Globals.ChartGridLines.Both;

			/// <summary>
			/// Default value for the legend position.
			/// </summary>
			public const RiskSolver.Globals.ChartLegendPosition LegendPosition = RiskSolver.Globals.ChartLegendPosition.Top;

			/// <summary>
			/// Default value for the 3D chart flag.
			/// </summary>
			public const bool Use3DChart = false;

			/// <summary>
			/// Default value for the use transparency flag.
			/// </summary>
			public const bool UseTransparency = false;

			/// <summary>
			/// Default value for the chart transparency.
			/// </summary>
			public const int Transparency = 30;

			/// <summary>
			/// Default value for chart axis auto flag.
			/// </summary>
			public const bool AxisAuto = true;

			/// <summary>
			/// Default value for the chart axis label.
			/// </summary>
			public const string AxisLabel = "";

			/// <summary>
			/// Default value for the chart axis label.
			/// </summary>
			public const string AxisRightLabel = "";

			/// <summary>
			/// Default Value for the chart Axis Type (Linear/Log).
			/// </summary>
			public const Globals.AxisType nAxisType = Globals.AxisType.Auto;

			/// <summary>
			/// Default value for Chart Scale Min hidden property.
			/// </summary>
			public const double ScaleMin = 0;
			/// <summary>
			/// Default value for Chart Scale Max hidden property.
			/// </summary>
			public const double ScaleMax = 1000;
			/// <summary>
			/// Default value for Chart Scale auto hidden property.
			/// </summary>
			public const bool AutoScale = true;
			/// <summary>
			/// Default value for Chart Fixed Scale hidden property.
			/// </summary>
			public const bool FixScale = false;
			/// <summary>
			/// Default value for Number Format hidden property.
			/// </summary>
			public const Globals.NumberFormat nNumberFormat = Globals.NumberFormat.CellFormat;
			/// <summary>
			/// Default value for Decimal Places hidden property.
			/// </summary>
			public const int DecimalPlaces = 0;
			/// <summary>
			/// Default value for Thousands Separator hidden property.
			/// </summary>
			public const bool ThousandsSeparator = false;
			/// <summary>
			/// Default value for Round Values hidden property.
			/// </summary>
			public const bool RoundValues = false;

			/// <summary>
			/// Default value for the chart Type.
			/// </summary>
			public const Globals.ChartType ChType = Globals.ChartType.Area;

			/// <summary>
			///  Default value for the chart color.
			/// </summary>
			public static readonly Color ChartColor = Color.Blue;

			/// <summary>
			///  Default value for the chart color for simulation output  for an input distribution.
			/// </summary>
			public static readonly Color ChartSimColor = Color.Blue;

			/// <summary>
			/// Default value for result scheme
			/// </summary>
			public const int Scheme = 3;

			/// <summary>
			/// Default value for result scheme variant
			/// </summary>
			public const int Variant = 1;

			/// <summary>
			/// Default value for the legend name.
			/// </summary>
			public const string LegendName = "";

			/// <summary>
			/// Default value for the legend name auto flag.
			/// </summary>
			public const bool AutoLegend = true;

			/// <summary>
			/// Default value for the show popup flag.
			/// </summary>
			public const bool ShowPopup = true;

			/// <summary>
			/// Default value for the double click.
			/// </summary>
			public const bool DoubleClick = true;

			/// <summary>
			///  Default value for the Certainty Range Min property.
			/// </summary>
			public const double CertRangeMin = Double.NegativeInfinity;

			/// <summary>
			///  Default value for the Certainty Range Max property.
			/// </summary>
			public const double CertRangeMax = Double.PositiveInfinity;

			/// <summary>
			/// Default location (left) in points.
			/// </summary>
			public const int LocLeft = 0;
			/// <summary>
			/// Default location (top) in points.
			/// </summary>
			public const int LocTop = 0;
			/// <summary>
			/// Default width in points.
			/// </summary>
			public const double LocWidth = 80;
			/// <summary>
			/// Default height in points.
			/// </summary>
			public const double LocHeigth = 80;
			/// <summary>
			/// Default Rotation in 3D mode.
			/// </summary>
			public const float Rotation = 0;
			/// <summary>
			/// Default Elevation in 3D mode.
			/// </summary>
			public const float Elevation = 0;

			/// <summary>
			/// Default plot variable for first series.
			/// </summary>
			public const RSE.PlotVariable PlotA = RSE.PlotVariable.LowerBound;

			/// <summary>
			/// Default plot variable for first series.
			/// </summary>
			public const RSE.PlotVariable PlotB = RSE.PlotVariable.UpperBound;

			/// <summary>
			/// Default value for the optional Y Axis title.
			/// </summary>
			public const string YTitle = "";

			/// <summary>
			/// Default value for number of points.
			/// </summary>
			public const int PointsCount = 50;

			/// <summary>
			/// Default value for Simulation Chart Type property.
			/// </summary>
			public const Globals.MultiSimChartType ChartSimType = Globals.MultiSimChartType.Mean;

			/// <summary>
			/// Default value for the use labels.
			/// </summary>
			public const bool UseLabels = false;

			/// <summary>
			/// Default value Show Charts flag
			/// </summary>
			public const bool ShowCharts = false;

			/// <summary>
			/// Default value Show Global Charts flag
			/// </summary>
			public const bool ShowGlobalCharts = true;
		}
	} // class ChartProps
} // namespace RiskSolver
