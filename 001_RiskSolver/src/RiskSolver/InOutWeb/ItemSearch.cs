/*
 * Answers a JSON search request for a workbook's simulation inputs or outputs with a JSON list of
 * matches. Find resolves the workbook, then asks Items for the cell list, which comes from a
 * static per-workbook cache or is rebuilt by Build. Build reads each listed sheet's formulas in
 * bulk. It emits one item per output cell, or one per distribution call in an input cell, naming
 * each from a PsiOutput or PsiName argument or else from a defined name. Find keeps the items
 * whose lower-case haystack contains every search token, counts all matches and returns at most
 * the limit.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RiskSolver.SimModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Excel = Microsoft.Office.Interop.Excel;

#pragma warning disable 1591

namespace RiskSolver.InOutWeb
{
	static class ItemSearch
	{
		/// <summary>
		/// One searchable entry; an input cell with several distribution calls yields one Item per
		/// call, told apart by SdkIndex, which is 0 for the first call.
		/// </summary>
		internal class Item
		{
			/// <summary>
			/// Key is the lower-case unquoted sheet!A1 form used to match the requesting cell;
			/// Haystack is the lower-case text the search tokens are looked up in.
			/// </summary>
			public string Address, Sheet, Cell, Key, Formula, Name, Call, Haystack;
			public int SdkIndex;
		}

		class Index
		{
			/// <summary>
			/// Holds the cell list string the Items were built from, so a changed list forces a
			/// rebuild.
			/// </summary>
			public string Cells;
			public List<Item> Items;
		}

		class Area
		{
			/// <summary>
			/// Inclusive 1-based column bounds (Left, Right) and row bounds (Top, Bottom) of one
			/// block.
			/// </summary>
			public int Left, Top, Right, Bottom;
		}

		/// <summary>
		/// A request's limit is clamped into 1..MaxLimit, so 0 becomes 1 and 1000 becomes 500; a
		/// missing limit gives 50.
		/// </summary>
		const int DefaultLimit = 50, MaxLimit = 500;

		// Largest bounding rectangle of a sheet's blocks that is read in one call.
		const long MaxBlockRead = 5000000;

		/// <summary>
		/// Keyed by workbook full name plus "|in" or "|out", compared ignoring case; entries are
		/// static and persist across calls.
		/// </summary>
		static readonly Dictionary<string, Index> _cache = new Dictionary<string, Index>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Captures the first quoted argument of a PsiName call, e.g. Sales from PsiName("Sales").
		/// </summary>
		static readonly Regex _rxPsiName = new Regex(@"PsiName\(\s*""([^""]*)""", RegexOptions.IgnoreCase);
		static readonly Regex _rxOutName = new Regex(@"PsiOutput\(\s*""([^""]*)""", RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches only a single-cell reference such as =Sheet1!$B$3 or ='My Sheet'!B3, with group
		/// 1 a quoted sheet (with '' escapes), group 2 an unquoted sheet, then column letters and
		/// row; ranges and formulas do not match.
		/// </summary>
		static readonly Regex _rxRefersTo = new Regex(@"^=(?:'((?:[^']|'')+)'|([^'!]+))!\$?([A-Za-z]{1,3})\$?(\d+)$");

		/// <summary>Searches the model's inputs or outputs for the request's text tokens and
		/// returns the matches as JSON.</summary>
		public static string Find(Excel.Workbook wkb, string strJson)
		{
			var jo = JObject.Parse(strJson);
			// When the request names a cell, the search moves to that cell's workbook; if the
			// address cannot be resolved, the passed workbook is kept.
			try
			{
				if (!string.IsNullOrEmpty((string)jo["cell"]))
					wkb = (Excel.Workbook)Global.Application.Range[(string)jo["cell"]].Worksheet.Parent;
			}
			catch { }
			var bOut = (string)jo["kind"] == "output";
			var strText = (string)jo["text"] ?? "";
			var nLimit = Math.Max(1, Math.Min(MaxLimit, (int?)jo["limit"] ?? DefaultLimit));
			var strKey = Key((string)jo["cell"] ?? "");
			var nSdkIndex = (int?)jo["sdkIndex"] ?? 0;
			var joRes = new JObject { ["seq"] = jo["seq"], ["kind"] = bOut ? "output" : "input", ["text"] = strText };
			var lst = Items(wkb, bOut, (bool?)jo["fresh"] ?? false);
			// Tokens are split on spaces and tabs and lower-cased; empty text gives no tokens, so
			// every item matches.
			var rgstrTokens = strText.ToLowerInvariant().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

			// Every token must occur in the item's name, location or distribution call.
			var jaItems = new JArray();
			var nTotal = 0;
			foreach (var item in lst)
			{
				// The requesting cell is left out entirely for outputs; for inputs only
				// the distribution with the same index is left out.
				if (item.Key == strKey && (bOut || item.SdkIndex == nSdkIndex))
					continue;
				var bMatch = true;
				foreach (var strToken in rgstrTokens)
					if (item.Haystack.IndexOf(strToken, StringComparison.Ordinal) < 0) { bMatch = false; break; }
				if (!bMatch)
					continue;
				// Matches past the limit are still counted, so with 120 matches and limit 50 the
				// result holds 50 items and a total of 120.
				if (nTotal++ >= nLimit)
					continue;
				// An input's id appends a 1-based call number after the first call, e.g. SdkIndex
				// 1 at 'Sheet1'!$B$3 gives 'Sheet1'!$B$3(2); the label falls back to the address
				// when there is no name.
				jaItems.Add(bOut
					? new JObject { new JProperty("address", item.Address), new JProperty("name", item.Name) }
					: new JObject {
						new JProperty("id", item.SdkIndex > 0 ? item.Address + "(" + (item.SdkIndex + 1) + ")" : item.Address),
						new JProperty("address", item.Address),
						new JProperty("sdkIndex", item.SdkIndex),
						new JProperty("formula", item.Formula),
						new JProperty("label", item.Name != "" ? item.Name : item.Address),
						new JProperty("name", item.Name),
						new JProperty("call", item.Call)
					});
			}
			joRes["total"] = nTotal;
			joRes["items"] = jaItems;
			return joRes.ToString(Formatting.None);
		}

		/// <summary>Strips quotes, dollar signs and any [workbook] prefix so that addresses
		/// compare as lower-case sheet!cell.</summary>
		static string Key(string strAddress)
		{
			// Example: '[Model.xlsx]Sheet 1'!$B$3 becomes [Model.xlsx]Sheet 1!B3, then the text
			// through ']' is dropped, giving sheet 1!b3, the same form Build stores in Item.Key.
			var str = strAddress.Replace("'", "").Replace("$", "");
			var nExcl = str.IndexOf(']');
			if (nExcl >= 0)
				str = str.Substring(nExcl + 1);
			return str.ToLowerInvariant();
		}

		/// <summary>
		/// Converts a 1-based column number to letters: for 28, (27 % 26) = 1 gives 'B', then 27 /
		/// 26 = 1 gives 'A', so "AB"; zero or less gives an empty string.
		/// </summary>
		static string ColumnName(int nCol)
		{
			var str = "";
			while (nCol > 0)
			{
				str = (char)('A' + (nCol - 1) % 26) + str;
				nCol = (nCol - 1) / 26;
			}
			return str;
		}

		/// <summary>
		/// Reverses ColumnName, ignoring case: "ab" gives 1 * 26 + 2 = 28.
		/// </summary>
		static int ColumnNumber(string strCol)
		{
			var n = 0;
			foreach (var c in strCol.ToUpperInvariant())
				n = n * 26 + (c - 'A' + 1);
			return n;
		}

		/// <summary>
		/// The model's inputs, one item per distribution call.
		/// </summary>
		internal static List<Item> Inputs(Excel.Workbook wkb, bool bFresh) => Items(wkb, false, bFresh);

		/// <summary>Cached per workbook and kind; rebuilt when the cell list changes or a
		/// fresh list is requested.</summary>
		static List<Item> Items(Excel.Workbook wkb, bool bOutputs, bool bFresh)
		{
			// A null cell list is treated as empty, so it still compares with the stored string.
			var strCells = Global.ResourceLocator.PsiCells(wkb, bOutputs) ?? "";
			var strKey = wkb.FullName + (bOutputs ? "|out" : "|in");
			// The cached list is reused only when no refresh is asked for and the cell list text
			// is identical to the one it was built from; callers receive the cached List itself.
			if (!bFresh && _cache.TryGetValue(strKey, out var entry) && entry.Cells == strCells)
				return entry.Items;
			entry = new Index { Cells = strCells, Items = Build(wkb, bOutputs, strCells) };
			_cache[strKey] = entry;
			return entry.Items;
		}

		/// <summary>
		/// Each cell-list row is tab-separated as sheet, left, top, right, bottom; rows with fewer
		/// than five fields are skipped, and sheets keep the order in which they first appear.
		/// </summary>
		static List<Item> Build(Excel.Workbook wkb, bool bOutputs, string strCells)
		{
			var rgstrSheetOrder = new List<string>();
			var dictSheets = new Dictionary<string, List<Area>>();
			foreach (var strRow in strCells.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var rgstr = strRow.Split('\t');
				if (rgstr.Length < 5)
					continue;
				List<Area> lstArea;
				if (!dictSheets.TryGetValue(rgstr[0], out lstArea))
				{
					dictSheets[rgstr[0]] = lstArea = new List<Area>();
					rgstrSheetOrder.Add(rgstr[0]);
				}
				// A sheet may list several blocks.
				lstArea.Add(new Area { Left = int.Parse(rgstr[1]), Top = int.Parse(rgstr[2]), Right = int.Parse(rgstr[3]), Bottom = int.Parse(rgstr[4]) });
			}

			Dictionary<string, string> dictNames = null; // resolved lazily, on the first unnamed cell
			var lst = new List<Item>();
			// Records each cell's key, so a cell inside several overlapping blocks yields items
			// only once.
			var setDone = new HashSet<string>();
			foreach (var strSheet in rgstrSheetOrder)
			{
				Excel.Worksheet wks;
				// A sheet that is listed but missing from the workbook is skipped.
				try { wks = (Excel.Worksheet)wkb.Worksheets[strSheet]; }
				catch { continue; }
				// Addresses quote the sheet and double any apostrophe, so Q1's Plan becomes 'Q1''s
				// Plan'!.
				var strPrefix = "'" + strSheet.Replace("'", "''") + "'!";

				// Formulas are read in bulk rather than per cell: the bounding rectangle of all
				// blocks in one read when it is not much larger than the blocks themselves,
				// otherwise each block separately.
				var lstArea = dictSheets[strSheet];
				// nUnion, tUnion, rUnion and bUnion gather the left, top, right and bottom of the
				// bounding rectangle; nSum adds the block areas and counts overlaps twice.
				var nUnion = int.MaxValue; int tUnion = int.MaxValue; int rUnion = 0; int bUnion = 0; long nSum = 0;
				foreach (var a in lstArea)
				{
					nUnion = Math.Min(nUnion, a.Left);
					tUnion = Math.Min(tUnion, a.Top);
					rUnion = Math.Max(rUnion, a.Right);
					bUnion = Math.Max(bUnion, a.Bottom);
					nSum += (long)(a.Right - a.Left + 1) * (a.Bottom - a.Top + 1);
				}
				var nUnionSpan = (long)(rUnion - nUnion + 1) * (bUnion - tUnion + 1);
				// Example: blocks A1:A10 and Z1000:Z1009 give nSum 20 and a span of 26 × 1009 =
				// 26234, which is within the 100000 floor, so one read is made; a span over
				// MaxBlockRead always reads per block.
				var bUnionFull = nUnionSpan <= MaxBlockRead && nUnionSpan <= Math.Max(100000, 20 * nSum);
				var aalstrForm = bUnionFull ? Formulas(wks, nUnion, tUnion, rUnion, bUnion) : null;

				foreach (var area in lstArea)
				{
					var aalstrEach = bUnionFull ? null : Formulas(wks, area.Left, area.Top, area.Right, area.Bottom);
					for (var nRow = area.Top; nRow <= area.Bottom; nRow++)
						for (var nCol = area.Left; nCol <= area.Right; nCol++)
						{
							var strA1 = ColumnName(nCol) + nRow;
							var strKey = (strSheet + "!" + strA1).ToLowerInvariant();
							if (!setDone.Add(strKey))
								continue; // a cell shared by overlapping blocks
							// The arrays are 1-based, so row nRow sits at nRow - top + 1 of
							// whichever rectangle was read; non-text values and cells of a failed
							// read become an empty formula.
							var strFormula = (bUnionFull ? aalstrForm[nRow - tUnion + 1, nCol - nUnion + 1]
								: aalstrEach[nRow - area.Top + 1, nCol - area.Left + 1]) as string ?? "";
							var strAddress = strPrefix + "$" + ColumnName(nCol) + "$" + nRow;
							if (bOutputs)
							{
								// A name given in the formula's PsiOutput or PsiName call wins over
								// a defined name.
								var m = _rxOutName.Match(strFormula);
								if (!m.Success)
									m = _rxPsiName.Match(strFormula);
								var strOutName = m.Success ? m.Groups[1].Value : DefinedName(wkb, ref dictNames, strKey);
								lst.Add(NewItem(strAddress, strKey, strSheet, strA1, 0, strFormula, strOutName, ""));
							}
							else
							{
								// One item per distribution call in the formula; a defined name
								// goes only with the first.
								var nDists = 1;
								// If the parser throws or finds no call, the cell still yields one
								// item, so an input with an empty formula appears once.
								try { nDists = Math.Max(1, DistributionParser.FindDistPositions(strFormula).Count); } catch { }
								for (var nD = 0; nD < nDists; nD++)
								{
									var strCall = "";
									// With a single call, Call stays empty and PsiName is searched
									// in the whole formula; with several, each call's text is
									// searched on its own, so each name stays with its call.
									if (nDists > 1)
										try { strCall = DistributionParser.DistCallText(strFormula, nD); } catch { }
									var m = _rxPsiName.Match(nDists > 1 ? strCall : strFormula);
									var strName = m.Success ? m.Groups[1].Value : nD == 0 ? DefinedName(wkb, ref dictNames, strKey) : "";
									lst.Add(NewItem(strAddress, strKey, strSheet, strA1, nD, strFormula, strName, strCall));
								}
							}
						}
				}
			}
			return lst;
		}

		/// <summary>
		/// Cell splits the A1 text at its digits, so B12 becomes $B$12; Haystack joins the name,
		/// the unquoted sheet!A1 and the call in lower case, so a token such as sheet1!b12 matches
		/// but one with dollar signs does not.
		/// </summary>
		static Item NewItem(string strAddress, string strKey, string strSheet, string strA1, int nSdkIndex, string strFormula, string strName, string strCall) =>
			new Item
			{
				Address = strAddress,
				Sheet = strSheet,
				Cell = "$" + strA1.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9') + "$" + strA1.TrimStart('A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'),
				Key = strKey,
				SdkIndex = nSdkIndex,
				Formula = strFormula,
				Name = strName ?? "",
				Call = strCall ?? "",
				Haystack = (strName + " " + strSheet + "!" + strA1 + " " + strCall).ToLowerInvariant()
			};

		static object[,] Formulas(Excel.Worksheet wks, int nLeft, int nTop, int nRight, int nBottom)
		{
			// A pre-filled 1-based array sized to the rectangle, so callers index it the same way
			// whether or not the read succeeds.
			var aalstr = (object[,])Array.CreateInstance(typeof(object), new[] { nBottom - nTop + 1, nRight - nLeft + 1 }, new[] { 1, 1 });
			try
			{
				var rng = (Excel.Range)wks.Cells[nTop, nLeft];
				var obj = wks.Range[rng, (Excel.Range)wks.Cells[nBottom, nRight]].Formula;
				// A multi-cell range returns its own 1-based array, which is used in place of the
				// pre-built one.
				if (obj is object[,])
					return (object[,])obj;
				aalstr[1, 1] = obj; // a one-cell range reads back as a scalar
			}
			catch
			{
			}
			return aalstr;
		}

		/// <summary>Cell address -> defined name, from every visible single-cell name in the
		/// workbook.</summary>
		static string DefinedName(Excel.Workbook wkb, ref Dictionary<string, string> dict, string strKey)
		{
			// Built once per Build pass through the ref parameter, then reused for every later
			// lookup in that pass.
			if (dict == null)
			{
				dict = new Dictionary<string, string>();
				try
				{
					foreach (Excel.Name name in wkb.Names)
					{
						try
						{
							// Hidden names are ignored, as are names whose RefersTo is not a
							// single-cell reference; an error on one name skips only that name.
							if (!name.Visible)
								continue;
							var m = _rxRefersTo.Match(name.RefersTo as string ?? "");
							if (!m.Success)
								continue;
							// Normalises the reference to the key form, so ='Q1''s Plan'!$b$7
							// gives q1's plan!b7.
							var strAddress = ((m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value) + "!"
								+ ColumnName(ColumnNumber(m.Groups[3].Value)) + m.Groups[4].Value).ToLowerInvariant();
							// Sheet-level names drop their sheet prefix; the first name found for a cell wins.
							var strNameText = name.Name;
							var nBang = strNameText.LastIndexOf('!');
							if (!dict.ContainsKey(strAddress))
								dict[strAddress] = nBang >= 0 ? strNameText.Substring(nBang + 1) : strNameText;
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}
			// Cells without a visible single-cell name get an empty string.
			return dict.TryGetValue(strKey, out var str) ? str : "";
		}
	}
}
