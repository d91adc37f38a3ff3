/*
 * Builds the fixed option lists that fill settings combo boxes. Each list is an ArrayList of
 * SettingListItem entries, each pairing an enum value stored as an int with display text. Every
 * list class fills its list once in a static constructor on first use, and a private constructor
 * stops it from being instantiated. Data returns that one list. ucChartAxis copies
 * NumberFormatDS.Data into its format combo and later finds entries again by ID.
 */
using System;
using System.Collections;

namespace RiskSolver.Globals
{
	/// <summary>
	/// Summary description for SettingListItem.
	/// </summary>
	public class SettingListItem
	{
        private int _id;
        private string _name;

		public SettingListItem(int id, string name)
		{
			_id = id;
			_name = name;
		}

		public int ID
		{
			get
			{
				return _id;
			}
            set
            {
                _id = value;
            }
		}

		public string Name
		{
			get
			{
				return _name;
			}
            set
            {
                _name = value;
            }
		}

		/// <summary>
		/// Combo boxes display an item through ToString, so the visible text is Name; ucChartAxis
		/// also passes it as the item text.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

    }

    /// <summary>
    /// Summary description for AxisTypeDS.
    /// </summary>
    class AxisTypeDS
    {
        private static ArrayList ds;

        private AxisTypeDS()
        {
        }

        static AxisTypeDS()
        {
            ds = new ArrayList();

            ds.Add(new SettingListItem((int)AxisType.Auto, "Auto"));
            ds.Add(new SettingListItem((int)AxisType.Fixed, "Fixed"));
            ds.Add(new SettingListItem((int)AxisType.StdDeviation, "Std. Deviation"));
            ds.Add(new SettingListItem((int)AxisType.Percentile, "Percentile"));
        }

        /// <summary>
        /// The same instance is returned on every call, so any change a caller makes to the list is
        /// seen by all later callers.
        /// </summary>
        public static ArrayList Data
        {
            get
            {
                return ds;
            }
        }
    }

    /// <summary>
    /// Summary description for LegendPositionDS.
    /// </summary>
    class LegendPositionDS
    {
        private static ArrayList ds;

        private LegendPositionDS()
        {
        }

        static LegendPositionDS()
        {
            ds = new ArrayList();
            // Steps through every integer from None to Bottom inclusive, in numeric order. An
            // integer in that range with no named member would still be listed, shown as its
            // digits, because Enum.ToString falls back to the number.
            for (ChartLegendPosition tp = ChartLegendPosition.None; tp <= ChartLegendPosition.Bottom; tp++)
                ds.Add(new SettingListItem((int)tp, tp.ToString()));
        }

        public static ArrayList Data
        {
            get
            {
                return ds;
            }
        }
    }

    /// <summary>
    /// Summary description for BinsDensityDS.
    /// </summary>
    class BinsDensityDS
    {
        private static ArrayList ds;

        private BinsDensityDS()
        {
        }

        static BinsDensityDS()
        {
            ds = new ArrayList();
            // Enum.GetValues returns members sorted by their underlying value. Custom is skipped
            // here so that it can be appended last.
            foreach (ChartBinsDensity bs in Enum.GetValues(typeof(ChartBinsDensity)))
            {
                if (bs != ChartBinsDensity.Custom)
                    ds.Add(new SettingListItem((int)bs, bs.ToString()));
            }
            // This last entry carries ID 9999 rather than the value of ChartBinsDensity.Custom.
            ds.Add(new SettingListItem(9999, "Custom..."));
        }

        public static ArrayList Data
        {
            get
            {
                return ds;
            }
        }
    }

    /// <summary>
    /// Summary description for NumberFormatDS.
    /// </summary>
    class NumberFormatDS
    {
        private static ArrayList ds;

        private NumberFormatDS()
        {
        }

        static NumberFormatDS()
        {
            ds = new ArrayList();

            // ucChartAxis selects index 0 when it is constructed, so General is the starting
            // format. There, only the Number entry enables the decimal places and thousands
            // separator controls.
            ds.Add(new SettingListItem((int)NumberFormat.General, "General"));
            ds.Add(new SettingListItem((int)NumberFormat.Number, "Number"));
            ds.Add(new SettingListItem((int)NumberFormat.Currency, "Currency"));
            ds.Add(new SettingListItem((int)NumberFormat.Scientific, "Scientific"));
            ds.Add(new SettingListItem((int)NumberFormat.Percentage, "Percentage"));
            ds.Add(new SettingListItem((int)NumberFormat.CellFormat, "Cell Format"));
        }

        public static ArrayList Data
        {
            get
            {
                return ds;
            }
        }
    }

    /// <summary>
    /// Summary description for SensAMethodsDS.
    /// </summary>
    public class SensAMethodsDS
    {
        private static ArrayList ds;

        private SensAMethodsDS()
        {
        }

        static SensAMethodsDS()
        {
            ds = new ArrayList();
            ds.Add(new SettingListItem((int)SensAnalysisMethod.Moment, "Moment Correlation"));
            ds.Add(new SettingListItem((int)SensAnalysisMethod.Rank, "Rank Correlation"));
        }

        public static ArrayList Data
        {
            get
            {
                return ds;
            }
        }
    }
}
