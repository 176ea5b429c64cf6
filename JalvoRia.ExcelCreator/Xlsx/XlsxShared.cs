/*
 * Converts between zero-based column and row numbers and A1-style cell text, and also handles
 * sheet-name quoting for formulas, hex color strings, rectangle overlap and part paths inside the
 * package. ParseCellRef is the one reader of reference text: A1toXY, A1toXYW and
 * GetSheetNameString all call it and differ only in what they accept from its result. Cells and
 * GetColumnStr go the other way and build text from numbers, where a negative number means the
 * column or row part is left out. Apart from Cells instances, no state is kept, and the static
 * methods work only on their arguments.
 */
using System.Globalization;
using System.Text;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// Xlsx の共通処理（セル番地、パス、16進数）
    /// </summary>
    internal class XlsxShared
    {
        /// <summary>
        /// 最大の列（0始まり）
        /// </summary>
        internal const int MAX_COLUMN = 16383;

        /// <summary>
        /// 最大の行（0始まり）
        /// </summary>
        internal const int MAX_ROW = 1048575;

        /// <summary>
        /// セル番地（"A1"、"$A$1"）
        /// </summary>
        internal class Cells
        {
            /// <summary>
            /// Zero-based column and row. A negative value makes GetName leave that part out, so
            /// Cells(-1, 4) gives "5" and Cells(2, -1) gives "C".
            /// </summary>
            private int x;
            private int y;

            /// <summary>
            /// 1: 列が相対参照, 2: 行が相対参照（0 は "$A$1"）
            /// </summary>
            private int relativeFlags;

            /// <summary>
            /// Defaults to flags 3, which makes both parts relative, so Cells(27, 4) gives "AB5".
            /// </summary>
            internal Cells(int x, int y)
                : this(x, y, 3)
            {
            }

            internal Cells(int x, int y, int relativeFlags)
            {
                this.x = x;
                this.y = y;
                this.relativeFlags = relativeFlags;
            }

            internal string GetName()
            {
                var sb = new StringBuilder();
                // For example, Cells(27, 4, 0) has no relative bits, so the column is written as
                // "$AB" and the row as "$5", giving "$AB$5".
                if (this.x >= 0)
                {
                    sb.Append(GetColumnStr(this.x, (this.relativeFlags & 1) == 0));
                }
                if (this.y >= 0)
                {
                    if ((this.relativeFlags & 2) == 0)
                    {
                        sb.Append('$');
                    }
                    sb.Append((this.y + 1).ToString(CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 列番号（0始まり）を "A"、"$AB" の形にする
        /// </summary>
        internal static string GetColumnStr(int x, bool absolute)
        {
            // Works in bijective base 26, where A to Z stand for 1 to 26 and there is no zero
            // digit. For x = 27, n = 28; the first pass gives r = 1 ("B") and n = 1, and the
            // second gives r = 0 ("A") and n = 0, so the result is "AB". Three letters already
            // reach MAX_COLUMN ("XFD"). An x below zero gives no letters.
            var chars = new char[4];
            int pos = chars.Length;
            int n = x + 1;

            while (n > 0 && pos > 0)
            {
                int r = (n - 1) % 26;
                chars[--pos] = (char)('A' + r);
                n = (n - 1) / 26;
            }

            var s = new string(chars, pos, chars.Length - pos);
            return absolute ? "$" + s : s;
        }

        /// <summary>
        /// 文字列の先頭から一つのセル番地（列、行、$）を読む
        /// 戻り値は読んだ文字数（0 は番地でない）
        /// x, y はどちらか無い場合 -1、relFlg は 1:列が相対 2:行が相対
        /// </summary>
        internal static int ParseCellRef(string s, int start, ref int x, ref int y, ref int relFlg)
        {
            int p = start;
            int len = s.Length;
            // Both outputs start at -1 and relFlg starts at 0, so a part that is not found stays
            // -1 and has no relative bit.
            x = -1;
            y = -1;
            relFlg = 0;

            // 列
            bool colAbs = false;
            int q = p;
            if (q < len && s[q] == '$')
            {
                colAbs = true;
                ++q;
            }
            int col = 0;
            int letters = 0;
            // The loop may read a fourth letter only so that a run longer than three letters can
            // be seen and rejected below. "SALES" reads S, A, L and E and returns 0 rather than
            // taking "SAL" as a column.
            while (q < len && letters <= 3)
            {
                char c = s[q];
                if (c >= 'a' && c <= 'z')
                {
                    c = (char)(c - 'a' + 'A');
                }
                if (c < 'A' || c > 'Z')
                {
                    break;
                }
                // Letters accumulate in the same bijective base 26 that GetColumnStr writes, with
                // lowercase folded to uppercase. "ab" gives 1 * 26 + 2 = 28, so x = 27.
                col = col * 26 + (c - 'A' + 1);
                ++letters;
                ++q;
            }
            // Three letters can reach "ZZZ" (18278), which is past the last column, so the value
            // is also capped. "XFD" gives col 16384 and x = 16383, while "XFE" makes the whole
            // call return 0.
            if (letters > 0 && letters <= 3 && col - 1 <= MAX_COLUMN)
            {
                x = col - 1;
                if (!colAbs)
                {
                    relFlg |= 1;
                }
                p = q;
            }
            else if (letters > 0)
            {
                return 0;
            }

            // 行
            bool rowAbs = false;
            q = p;
            if (q < len && s[q] == '$')
            {
                rowAbs = true;
                ++q;
            }
            long row = 0;
            int digits = 0;
            // At most eight digits are read, so row cannot overflow. Seven digits already reach
            // the last row, 1048576. Any longer or out-of-range number, and row 0, fails the check
            // below.
            while (q < len && s[q] >= '0' && s[q] <= '9' && digits < 8)
            {
                row = row * 10 + (s[q] - '0');
                ++digits;
                ++q;
            }
            if (digits > 0 && row >= 1 && row - 1 <= MAX_ROW)
            {
                y = (int)(row - 1);
                if (!rowAbs)
                {
                    relFlg |= 2;
                }
                p = q;
            }
            else if (digits > 0 || (rowAbs && x < 0))
            {
                // A digit run that is not a valid row rejects the whole reference, and so does a
                // "$" with no column before it. A "$" after a column with no digits, as in "A$",
                // is simply not consumed, so the result is 1.
                return 0;
            }

            // Text such as "+A1" yields neither a column nor a row and is not a reference.
            if (x < 0 && y < 0)
            {
                return 0;
            }

            // 後ろに英数字が続くなら番地ではない
            if (p < len && (char.IsLetterOrDigit(s[p]) || s[p] == '_' || s[p] == '.'))
            {
                return 0;
            }

            // The count runs from start and includes any "$" signs, so "$A$1" gives 4.
            return p - start;
        }

        /// <summary>
        /// "A1" 形式の文字列からセル位置を求める（length は読んだ文字数）
        /// </summary>
        internal static void A1toXY(string a1, ref int x, ref int y, ref int length)
        {
            x = -1;
            y = -1;
            length = 0;

            if (string.IsNullOrEmpty(a1))
            {
                return;
            }

            int rel = 0;
            // Only a reference with both a column and a row counts; "A" or "5" parse but are reset
            // to -1, -1 with length 0. Text after a valid reference is allowed and shows in
            // length, so "B3:C4" gives x = 1, y = 2 and length 2.
            int n = ParseCellRef(a1, 0, ref x, ref y, ref rel);
            if (n == 0 || x < 0 || y < 0)
            {
                x = -1;
                y = -1;
                return;
            }
            length = n;
        }

        /// <summary>
        /// "A1"、"$A$1:B2"、"A:B"、"1:3"（シート名付きも可）の範囲を求める
        /// セル一つの時 ex, ey は -1、列全体の時 sy, ey は -1、行全体の時 sx, ex は -1
        /// </summary>
        internal static bool A1toXYW(string a1, ref int sx, ref int sy, ref int ex, ref int ey, ref int sRelativFlg, ref int eRelativFlg)
        {
            sx = sy = ex = ey = -1;
            sRelativFlg = eRelativFlg = 0;

            if (string.IsNullOrEmpty(a1))
            {
                return false;
            }

            // Surrounding spaces and one leading "=" are dropped, so formula text such as
            // "=Sheet1!A1" is accepted.
            string s = a1.Trim();
            if (s.StartsWith("="))
            {
                s = s.Substring(1);
            }

            // シート名を外す
            int bang = s.LastIndexOf('!');
            // Everything up to the last "!" is dropped, so the sheet name, quoted or not, is never
            // parsed. "'My Sheet'!$A$1:B2" is read as "$A$1:B2".
            if (bang >= 0)
            {
                s = s.Substring(bang + 1);
            }

            int x1 = -1, y1 = -1, r1 = 0;
            int n = ParseCellRef(s, 0, ref x1, ref y1, ref r1);
            if (n == 0)
            {
                return false;
            }

            // If the first reference used the whole text, it is a single cell and ex, ey stay -1.
            // "A1" gives sx = 0 and sy = 0.
            if (n == s.Length)
            {
                // 一つのセル（列だけ、行だけは範囲でなければならない）
                if (x1 < 0 || y1 < 0)
                {
                    return false;
                }
                sx = x1;
                sy = y1;
                sRelativFlg = r1;
                return true;
            }

            if (s[n] != ':')
            {
                return false;
            }

            int x2 = -1, y2 = -1, r2 = 0;
            // The second reference must end exactly at the end of the text. "A1:B2C" fails because
            // the trailing C makes ParseCellRef return 0, and "A1:B2 x" fails the length test.
            int m = ParseCellRef(s, n + 1, ref x2, ref y2, ref r2);
            if (m == 0 || n + 1 + m != s.Length)
            {
                return false;
            }

            // 両端の形を揃える
            if ((x1 < 0) != (x2 < 0) || (y1 < 0) != (y2 < 0))
            {
                // Both ends must have the same shape. "A:B" gives sx = 0 and ex = 1 with sy = ey =
                // -1, and "1:3" gives sy = 0 and ey = 2 with sx = ex = -1; "A1:B" and "A:2" are
                // rejected. The ends are not sorted, so "B2:A1" comes back with sx greater than
                // ex.
                return false;
            }

            sx = x1;
            sy = y1;
            ex = x2;
            ey = y2;
            sRelativFlg = r1;
            eRelativFlg = r2;
            return true;
        }

        /// <summary>
        /// 数式で使うシート名（必要なら '' で囲む）
        /// </summary>
        internal static string GetSheetNameString(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }

            // A name needs quotes if it starts with a digit or holds any character other than a
            // letter, digit, "_" or ".", such as a space or "-".
            bool quote = char.IsDigit(name[0]);

            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                {
                    quote = true;
                    break;
                }
            }

            // セル番地、R1C1 と紛らわしい名前
            if (!quote)
            {
                int x = -1, y = -1, rel = 0;
                // A name that reads in full as a cell reference is quoted too. "TAX1" parses as
                // column TAX (x = 13569) and row 1, so it becomes "'TAX1'", while "SALES" does not
                // parse and stays bare.
                if (ParseCellRef(name, 0, ref x, ref y, ref rel) == name.Length)
                {
                    quote = true;
                }
                else
                {
                    string upper = name.ToUpperInvariant();
                    // Names that start with R or C and are made only of R, C and digits are quoted
                    // as well, for example "R1C1" or "C12R", which ParseCellRef rejected because a
                    // letter follows the row.
                    if (upper.StartsWith("R") || upper.StartsWith("C"))
                    {
                        bool rc = true;
                        foreach (char c in upper)
                        {
                            if (!(c == 'R' || c == 'C' || char.IsDigit(c)))
                            {
                                rc = false;
                                break;
                            }
                        }
                        quote = rc;
                    }
                }
            }

            if (!quote)
            {
                return name;
            }

            // Quotes inside the name are doubled, so "Bob's" becomes "'Bob''s'".
            return "'" + name.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 16進数の文字列（"FF112233"）を数値にする
        /// </summary>
        internal static uint hexToUint(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return 0;
            }

            uint value = 0;

            // Reads left to right at four bits per digit. "FF112233" gives 0xFF112233, and
            // "#FF0000" gives 0xFF0000 because "#" is skipped wherever it appears. Reading stops
            // at the first other character, so "12G4" gives 0x12. Digits beyond the eighth push
            // the earliest ones out of the 32 bits.
            foreach (char c in hex)
            {
                int d;
                if (c >= '0' && c <= '9')
                {
                    d = c - '0';
                }
                else if (c >= 'a' && c <= 'f')
                {
                    d = c - 'a' + 10;
                }
                else if (c >= 'A' && c <= 'F')
                {
                    d = c - 'A' + 10;
                }
                else if (c == '#')
                {
                    continue;
                }
                else
                {
                    break;
                }
                value = (value << 4) | (uint)d;
            }

            return value;
        }

        /// <summary>
        /// 二つの範囲（両端を含む）が重なるかどうか
        /// </summary>
        internal static bool IntersectRect(int sx1, int sy1, int ex1, int ey1, int sx2, int sy2, int ex2, int ey2)
        {
            // Both ranges include their end cells, so touching corners count. (0, 0)-(2, 2) and
            // (2, 2)-(5, 5) share cell (2, 2) and give true, while (0, 0)-(2, 2) and (3, 0)-(5, 2)
            // give false.
            return sx1 <= ex2 && sx2 <= ex1 && sy1 <= ey2 && sy2 <= ey1;
        }

        /// <summary>
        /// リレーションの Target をパッケージ内のファイル名（"xl/..."）にする
        /// isPartName が true の時は逆に、ファイル名を PartName（"/xl/..."）にする
        /// </summary>
        internal static string RootPathConvert(string path, bool isPartName)
        {
            if (path == null)
            {
                return null;
            }

            // Backslashes are turned into "/" first, so both separators are handled by the checks
            // below.
            string p = path.Replace('\\', '/');

            if (isPartName)
            {
                // The PartName form only needs the leading "/", so "xl/workbook.xml" becomes
                // "/xl/workbook.xml". No other normalising is done in this direction.
                return p.StartsWith("/") ? p : "/" + p;
            }

            if (p.StartsWith("/"))
            {
                p = p.Substring(1);
            }
            else if (p.StartsWith("../"))
            {
                // A target starting with "../" is taken as relative to a folder directly under
                // "xl/", so "../media/image1.png" becomes "xl/media/image1.png".
                p = "xl/" + p.Substring(3);
            }
            else if (!(p.StartsWith("xl/") || p.StartsWith("docProps/") || p.StartsWith("_rels/")
                || p.StartsWith("customXml/") || p.StartsWith("[")))
            {
                // Any other relative target without a known top folder is placed under "xl/", so
                // "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml". The "[" test keeps
                // names like "[Content_Types].xml" at the root.
                p = "xl/" + p;
            }

            // "a/b/../c" を "a/c" にする
            var parts = new System.Collections.Generic.List<string>(p.Split('/'));
            // "." segments are dropped, and each ".." removes itself and the segment before it;
            // the index then steps back so the merged position is checked again.
            // "xl/worksheets/../charts/chart1.xml" becomes "xl/charts/chart1.xml". A ".." in the
            // first segment is kept.
            for (int i = 0; i < parts.Count; ++i)
            {
                if (parts[i] == "." )
                {
                    parts.RemoveAt(i);
                    --i;
                }
                else if (parts[i] == ".." && i > 0)
                {
                    parts.RemoveRange(i - 1, 2);
                    i -= 2;
                }
            }

            return string.Join("/", parts.ToArray());
        }

        /// <summary>
        /// ファイル名の番号を付け替える（"../charts/chart2.xml", 5 → "../charts/chart5.xml"）
        /// serial が -1 の時は番号と拡張子を外す（"../charts/chart"）
        /// </summary>
        internal static string ChangeTargetFileName(string target, int serial)
        {
            if (target == null)
            {
                return null;
            }

            // The serial is the run of digits right before the last "." of the file name. If that
            // "." is absent or lies in a folder name, the end of the string is used instead, so
            // "charts/chart7" with serial 3 gives "charts/chart3".
            int slash = target.LastIndexOf('/');
            int dot = target.LastIndexOf('.');
            if (dot <= slash)
            {
                dot = target.Length;
            }

            int numEnd = dot;
            int numStart = numEnd;
            // The scan never passes the first character after the last "/". So a name that is all
            // digits is replaced whole ("../x/12.xml" with 5 gives "../x/5.xml"), and a name with
            // no digits gets the serial inserted ("chart.xml" becomes "chart5.xml").
            while (numStart > slash + 1 && char.IsDigit(target[numStart - 1]))
            {
                --numStart;
            }

            string body = target.Substring(0, numStart);

            if (serial < 0)
            {
                return body;
            }

            return body + serial.ToString(CultureInfo.InvariantCulture) + target.Substring(dot);
        }
    }
}
