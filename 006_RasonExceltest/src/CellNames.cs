/*
 * Turns A1-style references, optionally sheet-qualified, into normalized 1-based row and column
 * bounds through one regex, then rebuilds text from those bounds. TryParse is the shared entry
 * point: Display, Element and Headings all call it. When parsing fails, or the range's shape does
 * not fit, they fall back to the raw name or to plain indices. ColumnLetters and ColumnNumber
 * convert between letters and bijective base-26 column numbers, so Display turns "$b$2" into "B2".
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace RasonExceltest
{
    internal static class CellNames
    {
        /// <summary>
        /// The sheet may be quoted, keeping its quotes, or be any text without '!' or a quote. '$'
        /// absolute markers are accepted and dropped, columns are 1 to 3 letters, and the second
        /// corner is optional.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _reRange =
            new System.Text.RegularExpressions.Regex(
@"^(?:(?<sheet>'[^']+'|[^!']+)!)?\$?(?<c1>[A-Za-z]{1,3})\$?(?<r1>\d+)(?::\$?(?<c2>[A-Za-z]{1,3})\$?(?<r2>\d+))?$");

        // 'strName' is "A1", "sheet!A1" or "A1:C3" (any orientation —
        // normalized so nRow1/nCol1 is top-left). Returns false when it is not an A1-style
        // reference.
        public static bool TryParse(string strName, out string strSheet,
                                    out int nRow1, out int nCol1, out int nRow2, out int nCol2)
        {
            strSheet = "";
            nRow1 = nCol1 = nRow2 = nCol2 = 0;
            // A null name is matched as empty, so it fails and the outputs stay at their empty and
            // zero values.
            System.Text.RegularExpressions.Match m = _reRange.Match(strName ?? "");
            if (!m.Success)
                return false;
            // The group is empty when no sheet was given, which is why callers test against "".
            strSheet = m.Groups["sheet"].Value;
            nCol1 = ColumnNumber(m.Groups["c1"].Value);
            nRow1 = int.Parse(m.Groups["r1"].Value);
            if (m.Groups["c2"].Success) {
                nCol2 = ColumnNumber(m.Groups["c2"].Value);
                nRow2 = int.Parse(m.Groups["r2"].Value);
            }
            else {
                nCol2 = nCol1;
                nRow2 = nRow1;
            }
            // Each axis is swapped on its own, so "C3:A1" and "A3:C1" both become A1:C3.
            if (nCol2 < nCol1) (nCol1, nCol2) = (nCol2, nCol1);
            if (nRow2 < nRow1) (nRow1, nRow2) = (nRow2, nRow1);
            // After normalization the first corner is the smaller one, so this rejects row 0 such
            // as "A0". Three letters reach 18278, so "ZZZ1" parses but returns false.
            return nRow1 > 0 && nCol1 > 0 && nCol1 <= 16384;   // valid Excel reference: columns A..XFD
        }

        // Display of a range, normalized and uppercased: "A1", "Sheet2!A1:C5".
        public static string Display(string strName)
        {
            if (TryParse(strName, out string strSheet, out int nRow1, out int nCol1, out int nRow2, out int nCol2))
            {
                string strSheetPrefix = strSheet != "" ? strSheet + "!" : "";
                string strTopLeft = strSheetPrefix + ColumnLetters(nCol1) + nRow1;
                return nRow2 != nRow1 || nCol2 != nCol1
                    ? strTopLeft + ":" + ColumnLetters(nCol2) + nRow2
                    : strTopLeft;
            }
            return strName;
        }

        // Addressable element 'nIndex' (0-based row-major) of a range of
        // 'nSize' elements: "A1" for a 1x1 range, "B1" for index 1 of "A1:C1", else
        // "name[k]" as a fallback when the range shape doesn't match the size.
        public static string Element(string strName, int nSize, int nIndex)
        {
            if (nSize <= 1) return Display(strName);
            if (TryParse(strName, out string strSheet, out int nRow1, out int nCol1, out int nRow2, out int nCol2))
            {
                int nWidth = nCol2 - nCol1 + 1;
                // Cells are named only when the cell count equals nSize. For example, "A1:C2" with
                // nSize 6 and nIndex 4 has width 3, column 1+4%3=2 (B) and row 1+4/3=2, giving
                // "B2".
                if (nWidth * (nRow2 - nRow1 + 1) == nSize)
                {
                    string strSheetPrefix = strSheet != "" ? strSheet + "!" : "";
                    return strSheetPrefix + ColumnLetters(nCol1 + nIndex % nWidth)
                        + (nRow1 + nIndex / nWidth);
                }
            }
            // Mismatched or unparsable names get a 1-based suffix, so index 0 of "X" with size 3
            // gives "X[1]".
            return Display(strName) + "[" + (nIndex + 1) + "]";
        }

        // Row/column labels: when 'strName' is an A1 range of matching shape,
        // the columns are labeled by their Excel letters ("A".."C") and the rows with their
        // absolute sheet numbers ("1","2",...); otherwise both fall back to 1-based indices.
        public static void Headings(string strName, int nRows, int nCols, out string[] arrColumns, out string[] arrRows)
        {
            arrColumns = new string[nCols];
            arrRows = new string[nRows];
            // Height and width must match exactly, so "A1:A3" used for 1 row by 3 columns falls
            // back to numbers.
            bool bAnchored = TryParse(strName, out _, out int nRow1, out int nCol1, out int nRow2, out int nCol2)
                && nRow2 - nRow1 + 1 == nRows && nCol2 - nCol1 + 1 == nCols;
            for (int nCol = 0; nCol < nCols; ++nCol)
                arrColumns[nCol] = bAnchored ? ColumnLetters(nCol1 + nCol) : (nCol + 1).ToString();
            for (int nRow = 0; nRow < nRows; ++nRow)
                arrRows[nRow] = bAnchored ? (nRow1 + nRow).ToString() : (nRow + 1).ToString();
        }

        // 1 -> "A", 26 -> "Z", 27 -> "AA", ... (Excel column letters).
        public static string ColumnLetters(int nCol)
        {
            System.Text.StringBuilder sbLetters = new System.Text.StringBuilder();
            while (nCol > 0)
            {
                // Bijective base 26 has no zero digit, hence the 1 subtracted at each step. For
                // 27, the digit 0 gives 'A', then 26/26=1 gives 'A' again, so "AA". Zero or
                // negative input returns an empty string.
                int nDigit = (nCol - 1) % 26;
                sbLetters.Insert(0, (char)('A' + nDigit));
                nCol = (nCol - 1) / 26;
            }
            return sbLetters.ToString();
        }

        /// <summary>
        /// Inverse of ColumnLetters for letters the regex matched: "AB" is 1*26+2 = 28, and
        /// uppercasing makes "ab" give the same result.
        /// </summary>
        private static int ColumnNumber(string strLetters)
        {
            int nCol = 0;
            string strUpper = strLetters.ToUpperInvariant();
            for (int nIdx = 0; nIdx < strUpper.Length; ++nIdx)
                nCol = nCol * 26 + (strUpper[nIdx] - 'A' + 1);
            return nCol;
        }
    }
}
