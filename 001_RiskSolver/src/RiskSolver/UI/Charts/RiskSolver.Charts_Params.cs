/*
 * Holds the chart dialog's saved placement and view settings and converts them to and from one
 * semicolon-separated string. ToString always writes the current layout, led by the Version
 * marker. The string constructor reads either that layout or an older, shorter one that starts
 * directly with the top flag. Perc and PercBack convert between pixel rectangles and percentages
 * of the primary screen size, the unit kept in _rc. MarkerTypeEnum maps marker names to
 * Globals.MarkerType values by array position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace RiskSolver.UI.Charts
{
    /// <summary>
    /// This class stored parameters of input dialog position and geometry
    /// </summary>
    public class InputDlgPars
    {
        #region init and params

        internal const string Name = "ISpPars";

		#region Implementation of parser

		/// <summary>
		/// Scale used by Perc: a rectangle is stored as percentages of the primary screen size.
		/// </summary>
		internal const int Multiplier = 100;

		/// <summary>
		/// A leading number at or above VersionStart is read as an old-format top flag; a number
		/// below it marks the newer layout, which always goes on to read the extended fields.
		/// </summary>
		internal const int VersionStart = -1000000;
		internal const int Version = -1000001;

		internal int _nTabIndex = 0;
		internal RectangleF _rc;								/// persents from screen rectangle
		internal bool _bTop = true;
		internal bool _bFuncParams = true;
		internal float _startWidth = 90;
		internal float _startHeight = 90;
        internal float _startXOffset;
        internal float _startYOffset;
        internal float _fElevation;
        internal float _fRotation;
        public bool bExpanded = true;

		internal InputDlgPars(InputDlgPars copy)
		{
			_nTabIndex = copy._nTabIndex;
			_bTop = copy._bTop;
			_bFuncParams = copy._bFuncParams;
			_rc = new RectangleF( copy._rc.Location, copy._rc.Size );
			_startWidth = copy._startWidth;
			_startHeight = copy._startHeight;
            _startXOffset = copy._startXOffset;
            _startYOffset = copy._startYOffset;
            _fElevation = copy._fElevation;
            _fRotation = copy._fRotation;
            bExpanded = copy.bExpanded;
        }
        /// <summary>
        /// A string from ToString starts with -1000001, which is below VersionStart, so the next
        /// field is the top flag and n becomes 1; that reads the six view floats and the expanded
        /// flag. An older string starting with 1 sets the top flag from that number and leaves the
        /// view fields at their defaults. Only the last flag uses TryParse, so if it is absent it
        /// stays true; any other missing or malformed field makes Parse throw FormatException.
        /// </summary>
        public InputDlgPars( string s ) { int n = int.Parse(Next(ref s)); if( n >= VersionStart ) { _bTop = n != 0; n = 0; } else { _bTop = int.Parse(Next(ref s)) != 0; n = Math.Abs(n-VersionStart); } _bFuncParams = int.Parse(Next(ref s)) != 0; _rc.X = float.Parse(Next(ref s)); _rc.Y = float.Parse(Next(ref s)); _rc.Width = float.Parse(Next(ref s)); _rc.Height = float.Parse(Next(ref s)); _nTabIndex = int.Parse(Next(ref s)); if ( n > 0 ) { _startWidth = float.Parse(Next(ref s)); _startHeight = float.Parse(Next(ref s)); _startXOffset = float.Parse(Next(ref s)); _startYOffset = float.Parse(Next(ref s)); _fElevation = float.Parse(Next(ref s)); _fRotation = float.Parse(Next(ref s)); int n0; if (int.TryParse(Next(ref s), out n0)) { bExpanded = n0 != 0; } } }

        private static string B(bool b) { if( !b ) return "0;"; return "1;"; }
		private static string F(float f) { return f.ToString()+";"; }
		private static string I(int n) { return n.ToString()+";"; }
		/// <summary>
		/// Field order must match the string constructor exactly; numbers are written in the
		/// current culture, as parsing there also uses.
		/// </summary>
		public override string ToString()
		{
			return I(Version) + B(_bTop) + B(_bFuncParams) + F(_rc.X) + F(_rc.Y) + F(_rc.Width) + F(_rc.Height) + I(_nTabIndex) + F(_startWidth) + F(_startHeight) + F(_startXOffset) + F(_startYOffset) + F(_fElevation) + F(_fRotation) + B(bExpanded);
        }

        private static string Next( ref string s )
        {
            // Takes the text up to the first semicolon and trims it; with no semicolon it returns
            // the whole remainder and leaves s empty, so calls past the end return empty strings.
            int lo = s.IndexOf(';');
            string str = "";
            if ( lo < 0 )
            {
                str = s;
                s = "";
            }
            else
            {
                str = s.Substring(0, lo);
                s = s.Substring(lo + 1);
            }
            str = str.Trim();
            return str;
        }

        private static RectangleF Perc(Rectangle r)
        {
            Size sz = Screen.PrimaryScreen.Bounds.Size;
            RectangleF rf = new RectangleF(
                    r.X * Multiplier / (float)sz.Width,
                    r.Y * Multiplier / (float)sz.Height,
                    r.Width * Multiplier / (float)sz.Width,
                    r.Height * Multiplier / (float)sz.Height);
            // Rounded to whole percent: an X of 960 on a 1920 px wide primary screen is stored as
            // 50.
            rf.X = (float)Math.Round(rf.X);
            rf.Y = (float)Math.Round(rf.Y);
            rf.Width = (float)Math.Round(rf.Width);
            rf.Height = (float)Math.Round(rf.Height);
            return rf;
        }

        private static Rectangle PercBack(RectangleF r)
        {
            // Starts at the origin, so rAll holds the smallest screen X and Y but never a positive
            // value; only screens to the left of or above the origin move it.
            RectangleF rAll = new RectangleF(0, 0, 0, 0);
            for(int i=1;i<=Screen.AllScreens.Length;++i)
            {
                rAll.X = Math.Min(rAll.X, Screen.AllScreens[i - 1].Bounds.X);
                rAll.Y = Math.Min(rAll.Y, Screen.AllScreens[i - 1].Bounds.Y);
            }
            Size sz = Screen.PrimaryScreen.Bounds.Size;
            if (r.X * sz.Width / 100 + r.Width < rAll.X)
                r.X = rAll.X * 100 / sz.Width;
            if (r.X * sz.Width / 100 > rAll.X + sz.Width)
                r.X = (rAll.X + sz.Width - r.Width) * 100 / sz.Width;
            if (r.Y * sz.Height / 100 + r.Height < rAll.Y)
                r.Y = rAll.Y * 100 / sz.Height;
            if (r.Y * sz.Height / 100 > rAll.Y + sz.Height)
                r.Y = (rAll.Y + sz.Height - r.Height) * 100 / sz.Height;
            // Percentages become pixels on the primary screen size: 50 of 1920 gives 960.
            return new Rectangle(
                (int)(r.X * sz.Width / 100),
                (int)(r.Y * sz.Height / 100),
                (int)(r.Width * sz.Width / 100),
                (int)(r.Height * sz.Height / 100)
            );
        }
		#endregion
		#endregion
	}

    class MarkerTypeEnum
    {
        /// <summary>
        /// Array position is the numeric MarkerType value, so this order must follow that enum.
        /// </summary>
        public static readonly string[] Types = 
        {
			"Value",
            "Percentile",
			"StdDev",
			"Mean",
			"Mode",
			"Median",
			"StdDev+-1",
			"StdDev+-2",
			"StdDev+-3"
		};

        public static Globals.MarkerType From(string s)
        {
            // Case-insensitive match, so "mean" gives 3; a name not in the list gives -1.
            for (int n = Types.Length - 1; n >= 0; --n)
                if (string.Compare(s, Types[n], true) == 0)
                    return (Globals.MarkerType)n;
            return (Globals.MarkerType)(-1);
        }

        public static string To(Globals.MarkerType m)
        {
            return Types[(int)m];
        }
    }
}
