/*
 * Draws a small preview chart, either of a distribution or of simulation results, inside a Windows
 * Forms control. The static SetInputFormula overloads turn a distribution into a point series
 * scaled to a given pixel size, along with truncation-marker positions and a bar width. The static
 * PaintChart renders such a series as a filled polygon or as bars with axes, so other drawing code
 * can reuse both. The instance methods SetInputFormula and SetOutputFormula read a worksheet cell,
 * compute the series into the control's fields and invalidate, and OnPaint hands those fields to
 * PaintChart. The cell address, formula and distribution index are cached, so reselecting the same
 * cell does not recompute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using XlReferenceStyle = Microsoft.Office.Interop.Excel.XlReferenceStyle;

namespace RiskSolver.UI
{
	/// <summary>
	/// Holds at most one preview at a time, either an input distribution or an output histogram, as
	/// recorded in _nPreviewType.
	/// </summary>
	internal class PreviewChartControl : UserControl
	{
		#region Fields

		/// <summary>
		/// Upper limit, in pixels, on the width of discrete bars; the instance methods pass it as
		/// nMaxBarWidth.
		/// </summary>
		public static readonly int _nMaxBarWidth = 8;

		// chart drawing colors
		public static readonly Color _crAxis = Color.FromArgb(65, 81, 114);
		public static readonly Color _crBarBorder = Color.FromArgb(122, 135, 173);
		public static readonly Color _crGraphFill = Color.FromArgb(130, 180, 210);
		public static readonly Color _crCutoff = Color.Red;

		/// <summary>
		/// Chart points in client coordinates. When _bContinuous is true they are polygon vertices
		/// with a baseline point at each end; otherwise each point is the top centre of one bar.
		/// </summary>
		private Point[] _Series;

		/// <summary>
		/// Cell addresses of the current input or output preview act as cache keys, and setting one
		/// kind of preview clears the other's address.
		/// </summary>
		private string _strAddressInput = "";
		private string _strAddressOutput = "";
		/// <summary>
		/// Formula text last passed to the input path; it is kept even when building fails, so
		/// SetDistIndex can recompute from it.
		/// </summary>
		private string _strFormula = "";
		private string _strFormulaPreview;
		/// <summary>
		/// Truncation marker positions; PaintChart draws nothing for values outside 1 to the series
		/// length.
		/// </summary>
		private double _fLowerCut = -1e+30;
		private double _fUpperCut = 1e+30;
		private bool _bContinuous;
		private int _nBarWidth;
		private PreviewType _nPreviewType = PreviewType.None;
		private int _nDistIndex;
		#endregion

		private System.ComponentModel.IContainer components = null;

		public PreviewChartControl()
		{
			// Painting everything in WM_PAINT with double buffering avoids flicker when the chart
			// is invalidated on each selection change.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			InitializeComponent();
		}

		#region Public Properties
		public Point[] Series
		{
			get { return _Series; }
			// Setting the series triggers a repaint; the other cached values such as _bContinuous
			// are left unchanged.
			set { _Series = value; Invalidate(); }
		}

		public string FormulaPreview
		{
			// Formula text of the last cell that was previewed successfully.
			get { return _strFormulaPreview; }
		}

		public PreviewType PreviewType
		{
			get { return _nPreviewType; }
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Parses a formula, builds the distribution selected by nDistIndex and delegates to the
		/// Distribution overload; returns null when the formula yields no distribution.
		/// </summary>
		public static Point[] SetInputFormula(
			string strFormula,
			int nWidth,
			int nHeight,
			int nMaxBarWidth,
			out bool bContinuous,
			out double fLowerCut,
			out double fUpperCut,
			out int nBarWidth,
			int nDistIndex)
		{
			bContinuous = false;
			// Infinite cut values mean no truncation marker, and they stay infinite when null is
			// returned.
			fLowerCut = double.NegativeInfinity;
			fUpperCut = double.PositiveInfinity;
			nBarWidth = 0;

			RiskSolver.SimModel.DistributionParser dp = new RiskSolver.SimModel.DistributionParser();
			dp.Parse(strFormula, nDistIndex);
			RiskSolver.RSE.Distribution d = dp.CreateDistribution(null);
			if (d == null || d.DistType == RiskSolver.RSE.Distribution_Type.None)
				return null;

			Point[] vRet = SetInputFormula(d, nWidth, nHeight, nMaxBarWidth, out bContinuous, out fLowerCut, out fUpperCut, out nBarWidth);
			if (d != null)
				d.Dispose();
			return vRet;
		}

		/// <summary>
		/// Computes a chart series for a distribution in an nWidth by nHeight box, sampling the x
		/// range into nWidth - 6 bins. With the default 68 by 56 control that is 62 bins and a
		/// drawable height of 53 pixels.
		/// </summary>
		public static Point[] SetInputFormula(
			RSE.Distribution d,
			int nWidth,
			int nHeight,
			int nMaxBarWidth,
			out bool bContinuous,
			out double fLowerCut,
			out double fUpperCut,
			out int nBarWidth)
		{
			bContinuous = false;
			fLowerCut = double.NegativeInfinity;
			fUpperCut = double.PositiveInfinity;
			nBarWidth = 0;

			RSE.DistributionProperty properties = null;
			try
			{
				// The property lookup decides whether the shape is continuous; if it fails nothing
				// can be drawn, so null is returned.
				properties = new RSE.DistributionProperty();
				properties.DistType = d.DistType;
			}
			catch
			{
				if (properties != null)
					properties.Dispose();
				return null;
			}
				
			// Truncation bounds come from ControlParams[1] and [2]; [4] and [5] set the points
			// below and above which probability is folded into a single bin.
			double fLowerTrunc = d.ControlParams[1];
			double fUpperTrunc = d.ControlParams[2];
			double fShapeShifter = d.ControlParams[4];
			double fShapeTruncator = d.ControlParams[5];

			bool bLowershapeUsed = false;
			bool bUppershapeUsed = false;

			try
			{
				if (!d.ArgsValid)
					return null;
				// The default plotting range spans the 0.05% to 99.95% quantiles.
				double fLower = d.CDFInv(0.0005);
				double fUpper = d.CDFInv(0.9995);
				try
				{
					// For a sharp peak the 0.99 and 0.995 quantiles are tried. The first whose
					// density is under a thousandth of the peak density sets a narrower symmetric
					// range, so long tails do not flatten the peak.
					if (!double.IsNaN(d.Mode))
					{
						double fMode = d.PDF(d.Mode);
						for (double fPercent = 0.99; fPercent <= 0.9995; fPercent += 0.005)
						{
							if (fMode > 1000 * d.PDF(d.CDFInv(fPercent)))
							{
								fUpper = d.CDFInv(fPercent);
								fLower = d.CDFInv(1 - fPercent);
								break;
							}
						}
					}
				}
				catch
				{
					// If any distribution call during the narrowing throws, the default quantile
					// range is restored.
					fLower = d.CDFInv(0.0005);
					fUpper = d.CDFInv(0.9995);
				}
				int nBins = nWidth - 6;
				double[] arr = new double[nBins];
				double[] xs = new double[nBins];
				// Bin width in x units; bin i is evaluated at fLower + i * fConstVal.
				double fConstVal = ((fUpper - fLower) / (double)nBins);
				bContinuous = properties.Continuous;
				if (bContinuous)
				{
					for (int i = 0; i < nBins; ++i)
					{
						// Each cut stores the index of the first bin past its truncation bound,
						// and PaintChart later uses that index as a pixel offset.
						if (fLower + i * fConstVal > fLowerTrunc && fLowerCut == double.NegativeInfinity)
							fLowerCut = i;
						if (fLower + i * fConstVal >= fUpperTrunc && fUpperCut == double.PositiveInfinity)
							fUpperCut = i;

						arr[i] = d.PDF(fLower + i * fConstVal);

						// Bins below ControlParams[4] are zeroed, and the first bin at or above it
						// receives the cumulative probability below that point, drawn as a spike.
						// Likewise the first bin above ControlParams[5] receives the upper tail
						// mass, and later bins are zeroed.
						if (!bLowershapeUsed && fLower + i * fConstVal < fShapeShifter)
							arr[i] = 0;

						if (!bLowershapeUsed && fLower + i * fConstVal >= fShapeShifter)
						{
							double fCDFShapeShifter = d.CDF(fShapeShifter);
							if (!double.IsNaN(fCDFShapeShifter))
								arr[i] += fCDFShapeShifter;
							bLowershapeUsed = true;
						}
						if (bUppershapeUsed && fLower + i * fConstVal > fShapeTruncator)
							arr[i] = 0;

						if (!bUppershapeUsed && fLower + i * fConstVal > fShapeTruncator)
						{
							double fCDFShapeTrunc = d.CDF(fShapeTruncator);
							if (!double.IsNaN(fCDFShapeTrunc))
								arr[i] += 1 - fCDFShapeTrunc;
							bUppershapeUsed = true;
						}
					}
				}
				else
				{
					// Discrete shapes are sampled by quantile instead of by x: bin i holds the
					// value at probability (i + 0.0005) / nBins, so each support value repeats
					// across as many bins as its probability covers.
					for (int i = 0; i < nBins; ++i)
					{
						xs[i] = d.CDFInv((i + 0.0005) / (double)nBins);

						arr[i] = d.PDF(xs[i]);

						if (!bLowershapeUsed && xs[i] < fShapeShifter)
							arr[i] = 0;

						if (!bLowershapeUsed && xs[i] >= fShapeShifter)
						{
							arr[i] += d.CDF(fShapeShifter);
							bLowershapeUsed = true;
						}

						if (bUppershapeUsed && xs[i] > fShapeTruncator)
							arr[i] = 0;

						if (!bUppershapeUsed && xs[i] > fShapeTruncator)
						{
							arr[i] += 1 - d.CDF(fShapeTruncator);
							bUppershapeUsed = true;
						}

						if (xs[i] > fLowerTrunc && fLowerCut == double.NegativeInfinity)
							fLowerCut = i;
						if (xs[i] >= fUpperTrunc && fUpperCut == double.PositiveInfinity)
							fUpperCut = i;
					}
				}
				double fMinVal = double.PositiveInfinity;
				double fMaxVal = double.NegativeInfinity;
				foreach (double fIter in arr)
				{
					fMinVal = Math.Min(fMinVal, fIter);
					fMaxVal = Math.Max(fMaxVal, fIter);
				}
				if (fMaxVal == fMinVal)
					fMinVal = 0;

				int height = nHeight - 3;
				// Scales so the largest value is exactly height pixels. For example, height 53 and
				// a peak of 0.2 give a ratio of 265, so a value of 0.05 becomes 13 pixels; an
				// all-zero array scales to zero.
				double fRatio = fMaxVal == 0.0f ? 0 : (height / fMaxVal);
				for (int i = arr.Length - 1; i >= 0; --i)
					arr[i] = Math.Round(arr[i] * fRatio);

				Point[] vSeries = null;
				if (bContinuous)
				{
					// Two extra points close the polygon on the baseline at y = height + 1, which
					// equals nHeight - 2, the row where PaintChart draws the x-axis. Bin i sits at
					// x = i + 3, so 62 bins run from x 3 to 64.
					vSeries = new Point[arr.Length + 2];
					vSeries[0].X = 3;
					vSeries[0].Y = height + 1;
					vSeries[vSeries.Length - 1].X = nBins + 2;
					vSeries[vSeries.Length - 1].Y = height + 1;
					for (int ii = arr.Length - 1; ii >= 0; --ii)
					{
						vSeries[ii + 1].X = ii + 3;
						vSeries[ii + 1].Y = height - (int)arr[ii] + 1;
					}
				}
				else
				{
					int nCount = 1;
					bool bFound0 = false;
					bool bFound1 = false;
					// Counts distinct consecutive x values; because quantiles never decrease,
					// equal values form runs and each run becomes one bar.
					for (int i = 1; i < arr.Length; ++i)
					{
						if (xs[i - 1] != xs[i])
							nCount++;
						// Each cut index that was found is replaced by the bar index of the first
						// sample after it; a lower cut at bin 0 means no truncation.
						if (!double.IsNegativeInfinity(fLowerCut) && fLowerCut > 0)
						{
							if (i > fLowerCut && !bFound0)
							{
								fLowerCut = nCount - 1;
								bFound0 = true;
							}
						}
						if (!double.IsPositiveInfinity(fUpperCut))
						{
							if (i > fUpperCut && !bFound1)
							{
								fUpperCut = nCount - 1;
								bFound1 = true;
							}
						}
					}

					double[] arr2 = new double[nCount];
					double[] xs2 = new double[nCount];

					// Keeps the first sample of each run, together with its density.
					arr2[0] = arr[0];
					xs2[0] = xs[0];
					int k = 1;
					for (int ji = 1; ji < arr.Length; ++ji)
					{
						if (xs[ji - 1] != xs[ji])
						{
							arr2[k] = arr[ji];
							xs2[k++] = xs[ji];
						}
					}
					arr = arr2;
					// The x span is widened by 5% so the last bar keeps some room at the right
					// edge.
					double fXRange = ((xs2[nCount - 1] - xs2[0]) * 1.05);

					vSeries = new Point[arr.Length];
					// Pixels per x unit. For values 0 to 10 with 62 bins, fXRange is 10.5 and fDiv
					// about 5.9, so bars are 3 pixels wide and x = 10 maps to pixel 69. A single
					// distinct value gives a zero range, and fDiv falls back to 1.
					double fDiv = Math.Abs(nBins / fXRange);
					if (fXRange == 0)
						fDiv = 1;

					for (int iii = arr.Length - 1; iii >= 0; --iii)
					{
						vSeries[iii].X = (int)((xs2[iii] - xs2[0]) * fDiv) + 10;
						// Y is height - value + 3; PaintChart fills from this row down to three
						// pixels above the bottom.
						vSeries[iii].Y = height - (int)arr[iii] + 3;
					}
					nBarWidth = Math.Min(Math.Max((int)(fDiv - 2), 1), nMaxBarWidth);
				}
				return vSeries;
			}
			catch
			{
				// Any exception from the distribution yields null, and properties is still
				// disposed in finally.
				return null;
			}
			finally
			{
				if (properties != null)
					properties.Dispose();
			}
		}

		/// <summary>
		/// Widens the running bounds fLB and fUB to cover this distribution's 0.05% to 99.95%
		/// quantile range. A NaN bound counts as not yet set, so the first call simply takes the
		/// quantiles.
		/// </summary>
		public static void GetDistMinMax(RiskSolver.RSE.Distribution d, ref double fLB, ref double fUB)
		{
			fLB = double.IsNaN(fLB) ? d.CDFInv(0.0005) : Math.Min(fLB, d.CDFInv(0.0005));
			fUB = double.IsNaN(fUB) ? d.CDFInv(0.9995) : Math.Max(fUB, d.CDFInv(0.9995));
			try
			{
				if (!double.IsNaN(d.Mode))
				{
					double fMode = d.PDF(d.Mode);
					for (double fPercent = 0.99; fPercent <= 0.9995; fPercent += 0.005)
					{
						if (fMode > 1000 * d.PDF(d.CDFInv(fPercent)))
						{
							fUB = Math.Min(fUB, d.CDFInv(fPercent));
							fLB = Math.Max(fLB, d.CDFInv(1 - fPercent));
							break;
						}
					}
				}
			}
			catch
			{
				// When a distribution call throws, the bounds are widened by the default quantiles
				// only.
				fLB = Math.Min(fLB, d.CDFInv(0.0005));
				fUB = Math.Max(fUB, d.CDFInv(0.9995));
			}
		}

		/// <summary>
		/// Returns true when the property lookup throws, so unknown types are treated as
		/// continuous.
		/// </summary>
		public static bool IsContinuous(RSE.Distribution d)
		{
			RSE.DistributionProperty properties = null;
			try
			{
				properties = new RSE.DistributionProperty();
				properties.DistType = d.DistType;
				return properties.Continuous;
			}
			catch
			{
				return true;
			}
			finally
			{
				if (properties != null)
					properties.Dispose();
			}
		}

		/// <summary>
		/// Previews an input cell, returning false unless the cell has a formula containing "Psi"
		/// and a series can be built. The same address, formula and index return true at once
		/// without recomputing.
		/// </summary>
		public bool SetInputFormula(Microsoft.Office.Interop.Excel.Range range, int nDistIndex)
		{
			if (!(bool)range.HasFormula)
				return false;
			string strFormula = range.Formula.ToString();
			if (!strFormula.Contains("Psi"))
				return false;

			// The external A1 address with absolute row and column identifies the cell across
			// sheets and workbooks.
			string sInputAddress = (string)range.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing);
			if (_strAddressInput == sInputAddress && _strFormula == strFormula && _nDistIndex == nDistIndex)
				return true;

			_nDistIndex = nDistIndex;
			// Both addresses are cleared before computing, so a failed build never matches the
			// cache on the next call.
			_strAddressInput = _strAddressOutput = "";
			_strFormula = strFormula;
			_nPreviewType = PreviewType.None;

			_Series = null;
			_bContinuous = false;
			// The series is built to the control's current size, so a resize needs a fresh call to
			// rescale.
			_Series = SetInputFormula(strFormula, this.Width, this.Height, _nMaxBarWidth, out _bContinuous, out _fLowerCut, out _fUpperCut, out _nBarWidth, _nDistIndex);

			if (_Series != null)
			{
				_strFormulaPreview = strFormula;
				_strAddressInput = sInputAddress;
				_strAddressOutput = "";
				_nPreviewType = PreviewType.Input;
			}
			Invalidate();

			return _Series != null;
		}

		/// <summary>
		/// Rebuilds the series for another distribution in the stored formula without rechecking
		/// the cell; the preview type and addresses are left as they were.
		/// </summary>
		public void SetDistIndex(int nDistIndex)
		{
			_nDistIndex = nDistIndex;
			_Series = SetInputFormula(_strFormula, this.Width, this.Height, _nMaxBarWidth, out _bContinuous, out _fLowerCut, out _fUpperCut, out _nBarWidth, _nDistIndex);
			Invalidate();
		}

		/// <summary>
		/// Builds a frequency histogram for an output cell from the simulation results held in p.
		/// The cache key is the address alone, so a changed formula in the same cell is not picked
		/// up.
		/// </summary>
		public bool SetOutputFormula(
			Microsoft.Office.Interop.Excel.Range range,
			RSE.Problem p)
		{
			if (!(bool)range.HasFormula)
				return false;

			if (!Global.EventListener.Attached)
				return false;

			string sOutputAddress = (string)range.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing);
			if (_strAddressOutput == sOutputAddress)
				return true;

			_nDistIndex = 0;
			_strAddressOutput = sOutputAddress;
			_strAddressInput = "";
			_nPreviewType = PreviewType.Output;
			_Series = null;

			_strFormulaPreview = range.Formula.ToString();

			RSE.Function f = null;

			try
			{
				f = p.Model.NameFunction[sOutputAddress];

				// nMinWidth holds the bin count: at most one bin per 6 pixels of the width less 4,
				// and no more than FindNumBins allows. A 68-pixel control gets 10 bins of 6
				// pixels.
				int nMinWidth = (Width - 4) / 6;

				int nPossible;
				bool bForceMax;
				Global.RiskUtils.FindNumBins(f.ComClass, 2, out nPossible, out bForceMax);
				nMinWidth = Math.Min(nMinWidth, nPossible);

				// A bin count of zero throws here, and the catch then clears the chart.
				int width = (Width - 4) / nMinWidth;

				RSE.DoubleMatrix vFreqs = f.GetFrequency(RSE.Frequency_Type.Density, nMinWidth);

				double[] arr = new double[vFreqs.Columns];
				for (int i = vFreqs.Columns - 1; i >= 0; --i)
					arr[i] = vFreqs[0, i];
				_bContinuous = false;

				double fMinVal = double.PositiveInfinity;
				double fMaxVal = double.NegativeInfinity;
				foreach (double fIter in arr)
				{
					fMinVal = Math.Min(fMinVal, fIter);
					fMaxVal = Math.Max(fMaxVal, fIter);
				}
				if (fMaxVal == fMinVal)
					fMinVal = 0;

				int height = Height - 3;
				// Scales the tallest bin to height pixels, as in the input path.
				double fRatio = height / fMaxVal;
				for (int i = arr.Length - 1; i >= 0; --i)
					arr[i] = Math.Round(arr[i] * fRatio);

				_Series = new System.Drawing.Point[arr.Length];
				// Leaves 2 pixels between bars; with 6-pixel bins the bars are 4 wide and centred
				// at x = i * 6 + 3.
				_nBarWidth = width - 2;
				for (int i = arr.Length - 1; i >= 0; --i)
				{
					_Series[i].X = i * width + width / 2;
					_Series[i].Y = height - (int)arr[i] + 3;
				}
			}
			catch
			{
				// Any failure resets every preview field, so the control shows an empty chart.
				_strAddressOutput = "";
				_strAddressInput = "";
				_nPreviewType = PreviewType.None;
				_Series = null;
				_strFormulaPreview = "";
				Invalidate();
				return false;
			}
			finally
			{
				// f is disposed on every path, success or failure.
				if (f != null)
					f.Dispose();
			}

			Invalidate();

			return true;
		}

		/// <summary>
		/// Builds and initialises a Problem for the active workbook, delegates to the overload
		/// above, then disposes it. The formula, listener and cache checks come first, so no
		/// Problem is created when nothing will change.
		/// </summary>
		public bool SetOutputFormula(Microsoft.Office.Interop.Excel.Range range)
		{
			if (!(bool)range.HasFormula)
				return false;

			if (!Global.EventListener.Attached)
				return false;

			string sOutputAddress = (string)range.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing);
			if (_strAddressOutput == sOutputAddress)
				return true;

			RSE.Problem p = null;
			try
			{
				p = new RSE.Problem();
				p.RSInit(Global.Application.ActiveWorkbook);
				return SetOutputFormula(range, p);
			}
			catch
			{
				_strAddressOutput = "";
				_strAddressInput = "";
				_nPreviewType = PreviewType.None;
				_Series = null;
				_strFormulaPreview = "";
				Invalidate();
				return false;
			}
			finally
			{
				if (p != null)
					p.Dispose();
			}
		}

		/// <summary>
		/// Reads every cell of the range named by str as a number and appends it to arrParams. A
		/// non-numeric cell sets bError and returns false. An exception, for example when str is
		/// not a range address, returns false with bError unset, so the caller can try other
		/// interpretations.
		/// </summary>
		private bool GetRange(string str, List<double> arrParams, out bool bError)
		{
			bError = false;
			Microsoft.Office.Interop.Excel.Range range = null;
			try
			{
				range = Global.Application.get_Range(str, Type.Missing);
				for (int i = 1; i <= range.Count; ++i)
				{
					Microsoft.Office.Interop.Excel.Range rg = (Microsoft.Office.Interop.Excel.Range)(range[i]);
					double d2;
					if (!double.TryParse((string)rg.Value2.ToString(), out d2))
					{
						bError = true;
						return false;
					}
					arrParams.Add(d2);
				}
			}
			catch
			{
				return false;
			}
			finally
			{
				if (range != null)
					if (System.Runtime.InteropServices.Marshal.IsComObject(range)) System.Runtime.InteropServices.Marshal.ReleaseComObject(range);
			}
			return true;
		}

		/// <summary>
		/// Turns one argument text into numbers in arrParams, clearing it first. A function
		/// argument is evaluated by Excel as a formula. Otherwise the text is tried as a cell
		/// range, then as an array literal whose elements are resolved recursively, then as a plain
		/// number, and finally evaluated by Excel.
		/// </summary>
		private bool GetParam(string strParam, bool bFunction, List<double> arrParams)
		{
			arrParams.Clear();
			if (bFunction)
			{
				try
				{
					strParam = (Global.Application.Evaluate("=" + strParam)).ToString();
					double fRet;
					if (!double.TryParse(strParam, out fRet))
						return false;
					arrParams.Add(fRet);
					return true;
				}
				catch
				{
					return false;
				}
			}
			bool bError;
			if (!GetRange(strParam, arrParams, out bError))
			{
				if (bError)
					return false;
				List<string> strVals = new List<string>();
				List<bool> bOuterFunctions = new List<bool>();
				RiskSolver.SimModel.Parser p = new RiskSolver.SimModel.Parser();
				if (p.ParseArray(strParam, strVals, bOuterFunctions))
				{
					List<double> arrTemp = new List<double>();
					for (int i = 0; i < strVals.Count; ++i)
					{
						// Each recursive call clears its own list, so values are gathered in
						// arrTemp and then copied across.
						if (!GetParam(strVals[i], bOuterFunctions[i], arrTemp))
							return false;
						for (int j = 0; j < arrTemp.Count; ++j)
							arrParams.Add(arrTemp[j]);
					}
				}
				else
				{
					double dTemp;
					if (!double.TryParse(strParam, out dTemp))
					{
						try
						{
							strParam = (Global.Application.Evaluate("=" + strParam)).ToString();
						}
						catch
						{
							return false;
						}
						if (!double.TryParse(strParam, out dTemp))
							return false;
					}
					arrParams.Add(dTemp);
				}
			}
			return true;
		}

		/// <summary>
		/// Sorts one distribution argument into distParams or controlParams, comparing function
		/// names in lower case. Truncation bounds go to controlParams[1] and [2], the shift to
		/// controlParams[0], and the seed is evaluated but not stored. controlParams must already
		/// hold at least three entries, and any other value is appended to distParams.
		/// </summary>
		private bool AddParam(string strParam, bool bFunction, List<double> distParams, List<double> controlParams)
		{
			if (bFunction)
			{
				RiskSolver.SimModel.Parser p = new RiskSolver.SimModel.Parser();
				string strFunction;
				List<string> strVals = new List<string>();
				List<bool> bOuterFunctions = new List<bool>();
				List<int> nStart = new List<int>();
				List<int> nEnd = new List<int>();
				if (!p.ParseFunctionFromCurIndex(strParam, out strFunction, 0, strVals, bOuterFunctions, nStart, nEnd))
					return false;

				strFunction = strFunction.ToLower();
				if (strFunction == "psitruncate")
				{
					List<double> arrTemp = new List<double>();
					if (strVals.Count >= 1)
					{
						if (!GetParam(strVals[0], bOuterFunctions[0], arrTemp))
							return false;
						if (arrTemp.Count > 0)
							controlParams[1] = arrTemp[0];
					}
					if (strVals.Count >= 2)
					{
						if (!GetParam(strVals[1], bOuterFunctions[1], arrTemp))
							return false;
						if (arrTemp.Count > 0)
							controlParams[2] = arrTemp[0];
					}
					return true;
				}
				else if (strFunction == "psishift")
				{
					if (strVals.Count >= 1)
					{
						List<double> arrTemp = new List<double>();
						if (!GetParam(strVals[0], bOuterFunctions[0], arrTemp))
							return false;
						if (arrTemp.Count > 0)
							controlParams[0] = arrTemp[0];
					}
					return true;
				}
				else if (strFunction == "psiseed")
				{
					if (strVals.Count >= 1)
					{
						List<double> arrTemp = new List<double>();
						if (!GetParam(strVals[0], bOuterFunctions[0], arrTemp))
							return false;
					}
					return true;
				}
			}
			List<double> arr = new List<double>();
			if (!GetParam(strParam, bFunction, arr))
				return false;
			for (int i = 0; i < arr.Count; ++i)
				distParams.Add(arr[i]);
			return true;
		}

		/// <summary>
		/// Draws with the axes shown by passing true to the overload below.
		/// </summary>
		public static void PaintChart(
			Graphics gr,
			Brush brFill,
			Point[] series,
			bool bContinuous,
			double fLowerCut,
			double fUpperCut,
			int nBarWidth,
			Rectangle rcClient,
			Color crGraphFill,
			Color crBarBorder,
			Color crAxis)
		{
			PaintChart(gr, brFill, series, bContinuous, fLowerCut, fUpperCut, nBarWidth, rcClient, crGraphFill, crBarBorder, crAxis, true);
		}

		/// <summary>
		/// Renders a series into rcClient, offsetting the client-relative points by its origin.
		/// Exceptions from drawing are discarded, so a paint error leaves a partial chart instead
		/// of propagating.
		/// </summary>
		public static void PaintChart(
			Graphics gr,
			Brush brFill,
			Point[] series,
			bool bContinuous,
			double fLowerCut,
			double fUpperCut,
			int nBarWidth,
			Rectangle rcClient,
			Color crGraphFill,
			Color crBarBorder,
			Color crAxis,
			bool bPaintXYAxis)
		{

			try
			{
				if (brFill != null)
					gr.FillRectangle(brFill, rcClient);
				if (series != null)
				{
					if (bContinuous)
					{
						// Points are shifted in place for the polygon and shifted back afterwards,
						// so the caller's array stays relative to the client origin.
						if (rcClient.Left != 0 || rcClient.Top != 0)
						{
							for (int i = series.Length - 1; i >= 0; --i)
							{
								series[i].X += rcClient.Left;
								series[i].Y += rcClient.Top;
							}
						}
						using (Brush b = new SolidBrush(crGraphFill))
							gr.FillPolygon(b, series);
						using (Pen p = new Pen(crBarBorder))
							gr.DrawLines(p, series);
						if (rcClient.Left != 0 || rcClient.Top != 0)
						{
							for (int i = series.Length - 1; i >= 0; --i)
							{
								series[i].X -= rcClient.Left;
								series[i].Y -= rcClient.Top;
							}
						}
						// A cut value here is a bin index, drawn as a vertical line at that pixel
						// offset; the default infinite values and zero fail this test, so no line
						// is drawn.
						if (fLowerCut > 0 && fLowerCut < series.Length)
						{
							using (Pen p = new Pen(crBarBorder))
								gr.DrawLine(p, rcClient.Left + (int)fLowerCut, rcClient.Top, rcClient.Left + (int)fLowerCut, rcClient.Bottom - 3);
						}
						if (fUpperCut > 0 && fUpperCut < series.Length)
						{
							using (Pen p = new Pen(crBarBorder))
								gr.DrawLine(p, rcClient.Left + (int)fUpperCut, rcClient.Top, rcClient.Left + (int)fUpperCut, rcClient.Bottom - 3);
						}
					}
					else
					{
						int height = rcClient.Height - 3;
						using (Brush b = new SolidBrush(crGraphFill))
						{
							for (int i = series.Length - 1; i >= 0; --i)
							{
								// Each bar is centred on its point and reaches from its Y down to
								// three pixels above the bottom.
								gr.FillRectangle(b,
									rcClient.Left + (series[i].X - Math.Max(nBarWidth / 2, 1)),
									rcClient.Top + series[i].Y,
									nBarWidth,
									height - series[i].Y);
							}
						}
						// Only bars wider than 2 pixels get borders, so narrow bars remain solid.
						if (nBarWidth > 2)
						{
							using (Pen p = new Pen(crBarBorder))
							{
								for (int i = series.Length - 1; i >= 0; --i)
								{
									gr.DrawRectangle(p,
										rcClient.Left + (series[i].X - Math.Max(nBarWidth / 2, 1)),
										rcClient.Top + series[i].Y,
										nBarWidth,
										height - series[i].Y);
								}
							}
						}
						if (fLowerCut > 0 && fLowerCut < series.Length)
						{
							// Discrete markers sit at the x of the point just before the stored
							// cut value.
							using (Pen p = new Pen(crBarBorder))
								gr.DrawLine(p, rcClient.Left + series[(int)fLowerCut - 1].X, rcClient.Top, rcClient.Left + series[(int)fLowerCut - 1].X, rcClient.Bottom - 3);
						}
						if (fUpperCut > 0 && fUpperCut < series.Length)
						{
							using (Pen p = new Pen(crBarBorder))
								gr.DrawLine(p, rcClient.Left + series[(int)fUpperCut - 1].X, rcClient.Top, rcClient.Left + series[(int)fUpperCut - 1].X, rcClient.Bottom - 3);
						}
					}
				}
				if (bPaintXYAxis)
				{
					using (Pen p = new Pen(crAxis))
					{
						// The y-axis is at x = Left + 1 and the x-axis two pixels above the
						// bottom, with short ticks at the top of the y-axis and the right end of
						// the x-axis.
						gr.DrawLine(p, rcClient.Left + 1, rcClient.Top, rcClient.Left + 1, rcClient.Bottom);
						gr.DrawLine(p, rcClient.Left, rcClient.Bottom - 2, rcClient.Right, rcClient.Bottom - 2);

						gr.DrawLine(p, rcClient.Left, rcClient.Top + 1, rcClient.Left + 2, rcClient.Top + 1);
						gr.DrawLine(p, rcClient.Right - 2, rcClient.Bottom - 3, rcClient.Right - 2, rcClient.Bottom - 1);
					}
				}
			}
			catch
			{
			}
		}
		#endregion

		#region Event Handler Overrides
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			
			Rectangle rcClient = ClientRectangle;

			// A WhiteSmoke fill is used only when the control has no parent; with a parent no fill
			// is drawn here.
			PaintChart(e.Graphics, Parent == null ? Brushes.WhiteSmoke : null,
				_Series, _bContinuous, _fLowerCut, _fUpperCut, _nBarWidth, rcClient, 
				_crGraphFill, _crBarBorder, _crAxis);
		}

		#endregion
		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PreviewChartControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Name = "PreviewChartControl";
			this.Size = new System.Drawing.Size(68, 56);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
