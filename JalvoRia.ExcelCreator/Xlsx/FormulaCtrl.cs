/*
 * Parses a formula or reference string into an ordered token list: each cell, column or row
 * reference becomes an area token holding its sheet and coordinates, and all other text is kept as
 * literal tokens. AnalysString must run first. The later calls work on that list: they read,
 * replace, append or remove the n-th reference, mark references to a deleted sheet, and shift
 * references when rows or columns are inserted, deleted or moved. FlashString then rebuilds the
 * text, keeping the original spelling of untouched references and finding current sheet names by
 * sheetId. isModify reports whether anything changed.
 */
using System.Collections.Generic;
using System.Text;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 計算式・参照文字列の解析と書き換え（セル参照の移動、シート名の変更）
    /// シートは workbook の sheetId で保持する
    /// </summary>
    internal class FormulaCtrl
    {
        /// <summary>
        /// 解析した字句（Area 以外はそのままの文字列）
        /// </summary>
        private class Token
        {
            /// <summary>
            /// True for reference tokens; tokens with false carry only text.
            /// </summary>
            internal bool isArea;
            internal string text;           // Area 以外の文字列
            internal string sheetText;      // "Sheet1" や "'a b'"（"!" は含まない）、シート指定なしは null
            internal string sheetName;      // 引用符を外したシート名
            internal int sheetId = -1;      // 見つからない時 -1
            internal string refText;        // 元の参照文字列
            internal int sx, sy, ex, ey;    // ex, ey はセル一つの時 -1、列だけは sy, ey が -1、行だけは sx, ex が -1
            internal int sRel, eRel;        // 1: 列が相対, 2: 行が相対
            /// <summary>
            /// Set when the coordinates were changed, so that FlashString regenerates the reference
            /// with MakeRefText instead of reusing refText.
            /// </summary>
            internal bool isModify;
            /// <summary>
            /// Set when the referenced cells were removed; the token then prints as #REF! after any
            /// sheet prefix, and GetArea no longer counts it.
            /// </summary>
            internal bool isDeleted;
            internal bool isSheetDeleted;   // シートが削除された（"#REF!" だけにする）
        }

        /// <summary>
        /// Writing the tokens out in order reproduces the parsed string, which is why the literal
        /// text between references is kept as separate tokens.
        /// </summary>
        private List<Token> tokens = new List<Token>();
        /// <summary>
        /// Resolves sheet names to sheetIds while parsing and back to current names when
        /// rebuilding; when it is null, all sheet lookups are skipped.
        /// </summary>
        private XlsxBookData xlsxBookData;
        /// <summary>
        /// ChangeCtrlAddress compares this with the sheet being edited when it meets references
        /// that have no sheet prefix.
        /// </summary>
        private int ownSheetIndex = -1;     // 計算式のあるシート（不明は -1）

        /// <summary>
        /// 書き換えがあったかどうか
        /// </summary>
        internal bool isModify;

        /// <summary>
        /// 文字列を解析する
        /// </summary>
        /// <param name="formula">計算式（先頭の "=" は無くてもよい）</param>
        /// <param name="xlsxSheetData">計算式のあるシート（null 可）</param>
        /// <param name="xlsxBookData">シート名を探すブック</param>
        internal void AnalysString(string formula, XlsxSheetData xlsxSheetData, XlsxBookData xlsxBookData)
        {
            // Parsing resets all state, so one instance can be reused for several formulas.
            this.tokens.Clear();
            this.isModify = false;
            this.xlsxBookData = xlsxBookData;
            this.ownSheetIndex = (xlsxSheetData != null) ? xlsxSheetData.GetLocalSheetId() : -1;

            // A null or empty formula leaves the token list empty, so FlashString then yields an
            // empty string.
            if (string.IsNullOrEmpty(formula))
            {
                return;
            }

            string s = formula;
            int len = s.Length;
            int p = 0;
            // raw gathers literal text up to the next reference; TryArea flushes it into a text
            // token before adding the area token, which keeps the source order.
            var raw = new StringBuilder();

            // Each branch consumes one lexical piece starting at p and moves p past it; a
            // character that no branch recognises is copied on its own.
            while (p < len)
            {
                char c = s[p];

                // 文字列
                if (c == '"')
                {
                    // Skips a double-quoted string, treating a doubled quote as an escaped quote,
                    // so text such as "A1" inside a string is never taken for a reference.
                    int q = p + 1;
                    while (q < len)
                    {
                        if (s[q] == '"')
                        {
                            if (q + 1 < len && s[q + 1] == '"')
                            {
                                q += 2;
                                continue;
                            }
                            break;
                        }
                        ++q;
                    }
                    // An unterminated string runs to the end of the formula.
                    q = q < len ? q + 1 : len;
                    raw.Append(s, p, q - p);
                    p = q;
                    continue;
                }

                // 引用符付きシート名
                if (c == '\'')
                {
                    // Collects the sheet name between single quotes and turns each doubled quote
                    // into one quote.
                    int q = p + 1;
                    var name = new StringBuilder();
                    while (q < len)
                    {
                        if (s[q] == '\'')
                        {
                            if (q + 1 < len && s[q + 1] == '\'')
                            {
                                name.Append('\'');
                                q += 2;
                                continue;
                            }
                            break;
                        }
                        name.Append(s[q]);
                        ++q;
                    }

                    // Only a closing quote followed by '!' forms a sheet prefix. For 'a b'!A1,
                    // sheetText is 'a b' with its quotes and sheetName is a b.
                    if (q < len && q + 1 < len && s[q + 1] == '!')
                    {
                        int used = TryArea(s, q + 2, s.Substring(p, q + 1 - p), name.ToString(), raw);
                        if (used > 0)
                        {
                            p = q + 2 + used;
                            continue;
                        }
                    }

                    // Otherwise the quoted text is copied unchanged up to the closing quote, and
                    // any '!' after it is copied as a plain character on the next pass.
                    q = q < len ? q + 1 : len;
                    raw.Append(s, p, q - p);
                    p = q;
                    continue;
                }

                // エラー値、構造化参照・外部参照
                if (c == '#' || c == '[')
                {
                    // '#' starts an error value and '[' starts a structured or external reference;
                    // both are copied as text, so nothing inside them becomes an area token.
                    int q = p;
                    if (c == '[')
                    {
                        // Brackets are matched by depth, so a nested form such as
                        // [[#Headers],[Col]] is consumed as one piece; an unbalanced bracket runs
                        // to the end of the formula.
                        int depth = 0;
                        while (q < len)
                        {
                            if (s[q] == '[')
                            {
                                ++depth;
                            }
                            else if (s[q] == ']')
                            {
                                --depth;
                                if (depth == 0)
                                {
                                    ++q;
                                    break;
                                }
                            }
                            ++q;
                        }
                    }
                    else
                    {
                        // An error value ends after its first '!' or '?', or at the first
                        // character that is not a letter, digit or '/', which covers #N/A, #REF!
                        // and #NAME?.
                        ++q;
                        while (q < len && (char.IsLetterOrDigit(s[q]) || s[q] == '/' || s[q] == '!' || s[q] == '?'))
                        {
                            bool end = s[q] == '!' || s[q] == '?';
                            ++q;
                            if (end)
                            {
                                break;
                            }
                        }
                    }
                    raw.Append(s, p, q - p);
                    p = q;

                    // 外部参照（[1]Sheet1!A1）は続けてそのまま
                    if (c == '[')
                    {
                        // For an external reference like [1]Sheet1!A1, the sheet name and the
                        // reference after it are also copied as text without an area token, so
                        // they are never shifted or renamed.
                        int w = ScanWord(s, p);
                        if (w > 0 && p + w < len && s[p + w] == '!')
                        {
                            raw.Append(s, p, w + 1);
                            p += w + 1;
                            // The coordinates are thrown away; ScanArea is called here only to
                            // find how long the reference is.
                            int x1 = -1, y1 = -1, e1 = -1, f1 = -1, r1 = 0, r2 = 0;
                            int n = ScanArea(s, p, ref x1, ref y1, ref e1, ref f1, ref r1, ref r2);
                            if (n > 0)
                            {
                                raw.Append(s, p, n);
                                p += n;
                            }
                        }
                    }
                    continue;
                }

                // A word can be a name, a number, a cell reference or an unquoted sheet name; the
                // character that follows it decides which.
                if (IsWordChar(c))
                {
                    int w = ScanWord(s, p);

                    // シート名
                    if (p + w < len && s[p + w] == '!')
                    {
                        string sheet = s.Substring(p, w);
                        int used = TryArea(s, p + w + 1, sheet, sheet, raw);
                        if (used > 0)
                        {
                            p = p + w + 1 + used;
                            continue;
                        }
                        // If no reference follows the sheet name, the name and its '!' are copied
                        // as text.
                        raw.Append(s, p, w + 1);
                        p += w + 1;
                        continue;
                    }

                    // 関数名、テーブル名
                    if (p + w < len && (s[p + w] == '(' || s[p + w] == '['))
                    {
                        raw.Append(s, p, w);
                        p += w;
                        continue;
                    }

                    // セル参照
                    {
                        // ScanArea may read past the word, so A1:B2 becomes one token even though
                        // ':' is not a word character; sheetText stays null, which means the
                        // formula's own sheet.
                        int used = TryArea(s, p, null, null, raw);
                        if (used > 0)
                        {
                            p += used;
                            continue;
                        }
                    }

                    // Words that are not references stay as text.
                    raw.Append(s, p, w);
                    p += w;
                    continue;
                }

                // Operators, spaces and other single characters are copied one at a time.
                raw.Append(c);
                ++p;
            }

            // Text after the last reference becomes the final token.
            FlushRaw(raw);
        }

        /// <summary>
        /// '$' is included so that an absolute reference like $A$1 scans as one word.
        /// </summary>
        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '$' || c == '\\' || c == '?';
        }

        /// <summary>
        /// Returns the number of word characters from p, or 0 when s[p] is not one of them.
        /// </summary>
        private static int ScanWord(string s, int p)
        {
            int q = p;
            while (q < s.Length && IsWordChar(s[q]))
            {
                ++q;
            }
            return q - p;
        }

        /// <summary>
        /// 参照（A1, A1:B2, A:B, 1:2）を読む。戻り値は読んだ文字数（0 は参照でない）
        /// </summary>
        private static int ScanArea(string s, int p, ref int sx, ref int sy, ref int ex, ref int ey, ref int sRel, ref int eRel)
        {
            int n = XlsxShared.ParseCellRef(s, p, ref sx, ref sy, ref sRel);
            if (n == 0)
            {
                return 0;
            }

            // These defaults mark a single cell until a second part is found.
            ex = -1;
            ey = -1;
            eRel = 0;

            int q = p + n;
            if (q < s.Length && s[q] == ':')
            {
                int x2 = -1, y2 = -1, r2 = 0;
                int m = XlsxShared.ParseCellRef(s, q + 1, ref x2, ref y2, ref r2);
                // The second part must be the same kind as the first, so A1:B2, A:B and 1:2 are
                // accepted, while A1:B or A:2 fall through to the single-part checks.
                if (m > 0 && (sx < 0) == (x2 < 0) && (sy < 0) == (y2 < 0))
                {
                    // 後ろに "!" が続くならシート名の一部
                    if (q + 1 + m < s.Length && s[q + 1 + m] == '!')
                    {
                        return 0;
                    }
                    ex = x2;
                    ey = y2;
                    eRel = r2;
                    return n + 1 + m;
                }
            }

            // 列だけ、行だけの参照は範囲でなければならない
            if (sx < 0 || sy < 0)
            {
                // A lone column or a lone row therefore returns 0 and stays text.
                return 0;
            }

            // 関数名やテーブル名の一部は参照ではない
            if (q < s.Length && (s[q] == '(' || s[q] == '[' || s[q] == '!'))
            {
                return 0;
            }

            // A single cell consumes only the first part.
            return n;
        }

        /// <summary>
        /// Returns the number of characters read from p, or 0 without touching raw or the token
        /// list when no reference starts at p.
        /// </summary>
        private int TryArea(string s, int p, string sheetText, string sheetName, StringBuilder raw)
        {
            int sx = -1, sy = -1, ex = -1, ey = -1, sRel = 0, eRel = 0;
            int n = ScanArea(s, p, ref sx, ref sy, ref ex, ref ey, ref sRel, ref eRel);
            if (n == 0)
            {
                return 0;
            }

            FlushRaw(raw);

            var token = new Token();
            token.isArea = true;
            token.sheetText = sheetText;
            token.sheetName = sheetName;
            // refText keeps the original spelling, $ signs included, so an unchanged reference is
            // written back exactly as it was.
            token.refText = s.Substring(p, n);
            token.sx = sx;
            token.sy = sy;
            token.ex = ex;
            token.ey = ey;
            token.sRel = sRel;
            token.eRel = eRel;

            // The id is found now so that FlashString can pick up a later rename through it; the
            // Token comment gives -1 for a name that is not found.
            if (sheetName != null && this.xlsxBookData != null)
            {
                token.sheetId = this.xlsxBookData.GetSheetIdFromName(sheetName);
            }

            this.tokens.Add(token);
            return n;
        }

        /// <summary>
        /// Turns the gathered text into one text token and empties the buffer; an empty buffer adds
        /// nothing, so no empty text tokens are created.
        /// </summary>
        private void FlushRaw(StringBuilder raw)
        {
            if (raw.Length == 0)
            {
                return;
            }
            var token = new Token();
            token.text = raw.ToString();
            this.tokens.Add(token);
            raw.Length = 0;
        }

        /// <summary>
        /// 解析した内容から文字列を作り直す
        /// </summary>
        internal void FlashString(ref string formula)
        {
            var sb = new StringBuilder();

            // Text tokens are written unchanged; area tokens are written as the sheet prefix
            // followed by the reference.
            foreach (var token in this.tokens)
            {
                if (!token.isArea)
                {
                    sb.Append(token.text);
                    continue;
                }

                // The sheet prefix is dropped too, leaving #REF! alone.
                if (token.isSheetDeleted)
                {
                    sb.Append("#REF!");
                    continue;
                }

                if (token.sheetText != null)
                {
                    string name = null;
                    // Looks up the sheet's current name by id. When that name is unknown or
                    // unchanged, the original prefix text is reused; otherwise the prefix is
                    // rebuilt from the new name with XlsxShared.GetSheetNameString.
                    if (token.sheetId >= 0 && this.xlsxBookData != null)
                    {
                        name = this.xlsxBookData.GetSheetNameFromSheetId(token.sheetId);
                    }
                    if (name == null || name == token.sheetName)
                    {
                        sb.Append(token.sheetText);
                    }
                    else
                    {
                        sb.Append(XlsxShared.GetSheetNameString(name));
                    }
                    sb.Append('!');
                }

                // A removed range keeps its sheet prefix, which gives for example Sheet1!#REF!.
                if (token.isDeleted)
                {
                    sb.Append("#REF!");
                }
                else if (!token.isModify)
                {
                    sb.Append(token.refText);
                }
                else
                {
                    // Only changed references are regenerated; untouched ones keep their original
                    // form.
                    sb.Append(MakeRefText(token));
                }
            }

            formula = sb.ToString();
        }

        /// <summary>
        /// Rebuilds a reference from its coordinates, passing true to the formatters when the Rel
        /// bit for that axis is clear, that is, when the axis is absolute.
        /// </summary>
        private static string MakeRefText(Token token)
        {
            // 列だけ
            if (token.sy < 0)
            {
                // A missing end repeats the start column, so the output is always a pair such as
                // B:B.
                return XlsxShared.GetColumnStr(token.sx, (token.sRel & 1) == 0) + ":"
                    + XlsxShared.GetColumnStr(token.ex < 0 ? token.sx : token.ex, (token.eRel & 1) == 0);
            }

            // 行だけ
            if (token.sx < 0)
            {
                return new XlsxShared.Cells(-1, token.sy, token.sRel).GetName() + ":"
                    + new XlsxShared.Cells(-1, token.ey < 0 ? token.sy : token.ey, token.eRel).GetName();
            }

            string text = new XlsxShared.Cells(token.sx, token.sy, token.sRel).GetName();
            // The end is added only when both end coordinates are set; otherwise a single cell is
            // written.
            if (token.ex >= 0 && token.ey >= 0)
            {
                text += ":" + new XlsxShared.Cells(token.ex, token.ey, token.eRel).GetName();
            }
            return text;
        }

        /// <summary>
        /// Returns the index-th area token that is not deleted, counting from 0, or null. areaCount
        /// is always set to the number of such tokens, even when index is out of range.
        /// </summary>
        private Token GetArea(int index, ref int areaCount)
        {
            Token found = null;
            int n = 0;
            foreach (var token in this.tokens)
            {
                if (token.isArea && !token.isDeleted)
                {
                    if (n == index)
                    {
                        found = token;
                    }
                    ++n;
                }
            }
            areaCount = n;
            return found;
        }

        /// <summary>
        /// index 番目の範囲を取得する（sheetNo は sheetId、シート指定のない範囲では変えない）
        /// </summary>
        internal bool GetAreaAddress(int index, ref int areaCount, ref int sheetNo, ref int sx, ref int sy, ref int ex, ref int ey)
        {
            var token = GetArea(index, ref areaCount);
            if (token == null)
            {
                return false;
            }

            // sheetNo keeps the caller's value for a reference with no sheet prefix. For
            // A1,Sheet2!B2, index 1 sets it to Sheet2's id, while index 0 leaves it unchanged.
            if (token.sheetText != null)
            {
                sheetNo = token.sheetId;
            }
            sx = token.sx;
            sy = token.sy;
            ex = token.ex;
            ey = token.ey;
            return true;
        }

        /// <summary>
        /// 最初の範囲を取得する
        /// </summary>
        internal bool GetFirstAddress(ref int sheetNo, ref int sx, ref int sy, ref int ex, ref int ey)
        {
            // Returns false when the formula holds no reference that has not been deleted.
            int count = 0;
            return GetAreaAddress(0, ref count, ref sheetNo, ref sx, ref sy, ref ex, ref ey);
        }

        /// <summary>
        /// index 番目の範囲を置き換える（-1 は末尾に追加）
        /// </summary>
        internal void SetAreaAddress(int index, int sheetNo, int sx, int sy, int ex, int ey)
        {
            int count = 0;
            // A negative index, or one at or past the number of areas, appends a new reference.
            Token token = index < 0 ? null : GetArea(index, ref count);

            if (token == null)
            {
                // A ',' text token separates the new reference from what is already there, so
                // appending to A1 gives A1 followed by a comma and the new reference.
                if (this.tokens.Count > 0)
                {
                    var comma = new Token();
                    comma.text = ",";
                    this.tokens.Add(comma);
                }
                // With sRel and eRel both 0, a new reference is absolute on both axes.
                token = new Token();
                token.isArea = true;
                token.sRel = 0;
                token.eRel = 0;
                this.tokens.Add(token);
            }

            // The id is stored even when the book has no name for it; the old prefix then stays,
            // and a new token gets no prefix.
            token.sheetId = sheetNo;
            string name = this.xlsxBookData != null ? this.xlsxBookData.GetSheetNameFromSheetId(sheetNo) : null;
            if (name != null)
            {
                token.sheetName = name;
                token.sheetText = XlsxShared.GetSheetNameString(name);
            }

            // 列だけ・行だけの範囲は両端を揃える
            if (sy < 0 && ey < 0 && sx >= 0)
            {
                ex = ex < 0 ? sx : ex;
            }
            else if (sx < 0 && ex < 0 && sy >= 0)
            {
                ey = ey < 0 ? sy : ey;
            }
            else if (ex < 0 || ey < 0)
            {
                ex = -1;
                ey = -1;
            }

            token.sx = sx;
            token.sy = sy;
            token.ex = ex;
            token.ey = ey;
            // Marks the token for regeneration and restores a reference that a shift had deleted.
            token.isModify = true;
            token.isDeleted = false;
            this.isModify = true;
        }

        /// <summary>
        /// index 番目の範囲を削除する（区切りの "," も除く）
        /// </summary>
        internal void DelAreaAddress(int index)
        {
            int count = 0;
            var token = GetArea(index, ref count);
            if (token == null)
            {
                return;
            }

            // Removes the reference and then one comma next to it: the one ending the text before
            // it if there is one, otherwise the one starting the text after it. For A1,B2,
            // deleting index 1 leaves A1 and deleting index 0 leaves B2.
            int pos = this.tokens.IndexOf(token);
            this.tokens.RemoveAt(pos);

            if (pos > 0 && !this.tokens[pos - 1].isArea && this.tokens[pos - 1].text.EndsWith(","))
            {
                var prev = this.tokens[pos - 1];
                prev.text = prev.text.Substring(0, prev.text.Length - 1);
                // A text token left empty is removed.
                if (prev.text.Length == 0)
                {
                    this.tokens.RemoveAt(pos - 1);
                }
            }
            else if (pos < this.tokens.Count && !this.tokens[pos].isArea && this.tokens[pos].text.StartsWith(","))
            {
                var next = this.tokens[pos];
                next.text = next.text.Substring(1);
                if (next.text.Length == 0)
                {
                    this.tokens.RemoveAt(pos);
                }
            }

            this.isModify = true;
        }

        /// <summary>
        /// 削除するシート（sheetId）を指す参照を "#REF!" にする
        /// </summary>
        internal void DeleteSheetReference(int sheetId)
        {
            // Only prefixed references are marked, because unprefixed ones point to the formula's
            // own sheet. The tokens stay in the list, so GetArea still counts them.
            foreach (var token in this.tokens)
            {
                if (token.isArea && token.sheetText != null && token.sheetId == sheetId)
                {
                    token.isSheetDeleted = true;
                    this.isModify = true;
                }
            }
        }

        /// <summary>
        /// 行・列の挿入、削除、移動に合わせて参照を書き換える
        /// </summary>
        /// <param name="sheetIndex">対象のシート（ブック内のインデックス）</param>
        /// <param name="isChangeRefSheet">他のシートを指す参照も変えるかどうか</param>
        internal void ChangeCtrlAddress(int sheetIndex, int baseX, int baseY, int deleteXCount, int deleteYCount,
            int moveXCount, int moveYCount, bool absoluteChange, bool isChangeRefSheet)
        {
            foreach (var token in this.tokens)
            {
                // References that are already deleted are skipped, so they are not shifted again.
                if (!token.isArea || token.isDeleted)
                {
                    continue;
                }

                // シート指定のない参照は計算式のあるシートを指す
                if ((token.sheetText != null || this.ownSheetIndex >= 0) && !isChangeRefSheet)
                {
                    // Without isChangeRefSheet, a reference is shifted only when it points to
                    // sheetIndex. Unprefixed references use ownSheetIndex, prefixed ones convert
                    // their sheetId to an index, and an unresolved sheet gives -1 and is skipped.
                    int index = (token.sheetText == null) ? this.ownSheetIndex : (this.xlsxBookData != null && token.sheetId >= 0)
                        ? this.xlsxBookData.GetSheetIndexFromSheetId(token.sheetId) : -1;
                    if (index != sheetIndex)
                    {
                        continue;
                    }
                }

                // An unprefixed reference in a formula whose sheet is unknown reaches this point
                // for any sheetIndex. The changes are made on copies.
                int sx = token.sx, sy = token.sy, ex = token.ex, ey = token.ey;
                int err = ChangeAddressXYW(baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount,
                    ref sx, ref sy, token.sRel, ref ex, ref ey, token.eRel, absoluteChange);

                // Result 2 means the range vanished, so it will print as #REF!.
                if (err == 2)
                {
                    token.isDeleted = true;
                    this.isModify = true;
                }
                else if (err == 1)
                {
                    token.sx = sx;
                    token.sy = sy;
                    token.ex = ex;
                    token.ey = ey;
                    token.isModify = true;
                    this.isModify = true;
                }
            }
        }

        /// <summary>
        /// 一方向の範囲 (s, e) を移動する。戻り値 0 変更なし, 1 変更, 2 削除
        /// </summary>
        private static int ChangeRange(int b, int del, int move, ref int s, ref int e, bool sMove, bool eMove, int max)
        {
            // この方向の指定がない（列だけ・行だけ）
            if (s < 0)
            {
                return 0;
            }

            // A single position is handled as a range of one, with ne equal to ns, and is written
            // back with e set to -1.
            bool single = e < 0;
            int ns = s;
            int ne = single ? s : e;

            // When del is positive, the positions b through b+del-1 are removed and move is
            // ignored.
            if (del > 0)
            {
                int delEnd = b + del - 1;

                // A range lying wholly inside the deleted span disappears. For example, with b=3
                // and del=2, positions 3 and 4 go and the range 3..4 returns 2.
                if (ns >= b && ne <= delEnd)
                {
                    return 2;
                }

                // 削除した範囲より後ろは削除した数だけ詰める（呼出し元の move は 0 か -del）
                if (ns > delEnd)
                {
                    if (sMove)
                    {
                        // For example, with b=3, del=2 and both ends free to move, the range 6..8
                        // becomes 4..6.
                        ns -= del;
                    }
                }
                else if (ns >= b)
                {
                    // A start inside the deleted span moves to b, the first position after it;
                    // with b=3 and del=2, the range 4..8 becomes 3..6.
                    ns = b;
                }

                if (ne > delEnd)
                {
                    if (eMove)
                    {
                        ne -= del;
                    }
                }
                else if (ne >= b)
                {
                    // An end inside the deleted span moves to b-1, the last position kept before
                    // it; with b=3 and del=2, the range 1..3 becomes 1..2.
                    ne = b - 1;
                }
            }
            else
            {
                // Without a deletion, positions at or after b shift by move, which may be
                // negative, and positions before b stay. With b=5 and move=2, the range 4..6
                // becomes 4..8.
                if (ns >= b && sMove)
                {
                    ns += move;
                }
                if (ne >= b && eMove)
                {
                    ne += move;
                }
            }

            // A range that ends before the first position, or starts past max, is removed; an end
            // past max is clipped, so a range pushed partly off the sheet shrinks.
            if (ns < 0 || ns > max || ne < 0)
            {
                return 2;
            }
            if (ne > max)
            {
                ne = max;
            }
            // An end before the start also removes the range. With b=1 and move=5, a movable start
            // and a fixed end turn 2..4 into 7..4.
            if (ne < ns)
            {
                return 2;
            }

            // Returns 0 when nothing moved, so the caller leaves the token unchanged.
            if (ns == s && ne == (single ? s : e))
            {
                return 0;
            }

            s = ns;
            e = single ? -1 : ne;
            return 1;
        }

        /// <summary>
        /// 位置 (x, y)-(ex, ey) を移動する。ex, ey が -1 の時はセル一つ
        /// relFlg: 1 列が相対, 2 行が相対（absoluteChange が false の時は相対のみ動かす）
        /// 戻り値 0 変更なし, 1 変更, 2 削除
        /// </summary>
        internal static int ChangeAddressXYW(int baseX, int baseY, int deleteXCount, int deleteYCount,
            int moveXCount, int moveYCount, ref int x, ref int y, int relFlg, ref int ex, ref int ey, int eRelFlg, bool absoluteChange)
        {
            // Works on copies, so x, y, ex and ey change only when the result is 1.
            int sx = x, sy = y, tx = ex, ty = ey;

            // セル一つの時は列・行とも一緒に扱う
            bool single = ex < 0 && ey < 0 && x >= 0 && y >= 0;
            // For a single cell, the end flags copy the start flags so that ChangeRange moves ne
            // the same way as ns.
            if (single)
            {
                eRelFlg = relFlg;
            }

            // Columns use bit 1 of the flags and rows use bit 2; absoluteChange moves every end
            // whatever those bits are.
            int rx = ChangeRange(baseX, deleteXCount, moveXCount, ref sx, ref tx,
                absoluteChange || (relFlg & 1) != 0, absoluteChange || (eRelFlg & 1) != 0, XlsxShared.MAX_COLUMN);
            // A deletion in either direction removes the whole reference.
            if (rx == 2)
            {
                return 2;
            }

            int ry = ChangeRange(baseY, deleteYCount, moveYCount, ref sy, ref ty,
                absoluteChange || (relFlg & 2) != 0, absoluteChange || (eRelFlg & 2) != 0, XlsxShared.MAX_ROW);
            if (ry == 2)
            {
                return 2;
            }

            // Returns 0 and leaves the outputs as they were only when neither direction changed.
            if (rx == 0 && ry == 0)
            {
                return 0;
            }

            x = sx;
            y = sy;
            ex = tx;
            ey = ty;
            return 1;
        }
    }
}
