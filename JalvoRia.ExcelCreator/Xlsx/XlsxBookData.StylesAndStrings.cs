/*
 * Holds the style, shared-string, calculation-chain and defined-name work for the workbook, plus
 * variable-name settings and clearing of cached formula results. Each style search method compares
 * a key with the keys stored on existing nodes using IsEqual. If none matches, it writes the key
 * as an XML fragment, parses that fragment through CreateStyleReader into a new node, attaches the
 * key, appends the node and marks the list modified. Shared strings live in three parallel
 * structures kept in step by index: sharedStrings holds the decoded text, sharedStringsXml holds
 * the raw rich XML or null, and sharedStringTable maps plain text to its index. LoadSharedStrings
 * and AddSharedString fill these, and SaveSharedStrings writes them out. The calculation chain is
 * a CalcCell list built by LoadCalcChain, shifted or trimmed by the edit methods, and pruned and
 * rewritten, or dropped entirely, by SaveCalcChain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx
{
    internal partial class XlsxBookData
    {
        /// <summary>
        /// Fallback namespace for parsing generated style fragments and for writing
        /// sharedStrings.xml and calcChain.xml when the existing part has no namespace URI.
        /// </summary>
        private const string NsMain = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>
        /// ユーザー定義の表示形式の最初の番号
        /// </summary>
        private const int FirstCustomNumFmtId = 164;

        #region スタイル（取得）

        /// <summary>
        /// Bounds-checked access to a list node's children. It returns null when the section is
        /// absent or the index is negative or past the end, so the typed getters below return null
        /// instead of throwing for those cases.
        /// </summary>
        private static XlsxBase GetItem(XlsxBase container, int index)
        {
            if (container == null || index < 0 || index >= container.mainNodeList.Count)
            {
                return null;
            }
            return container.mainNodeList[index];
        }

        /// <summary>
        /// An absent section counts as zero items, so callers can loop without checking the section
        /// first.
        /// </summary>
        private static int GetItemCount(XlsxBase container)
        {
            return container == null ? 0 : container.mainNodeList.Count;
        }

        /// <summary>
        /// セル書式（cellXfs の index 番目）
        /// </summary>
        internal CT_xf GetXf(int index)
        {
            return (CT_xf)GetItem(this.styleSheet.cellXfs, index);
        }

        internal int GetXfCount()
        {
            return GetItemCount(this.styleSheet.cellXfs);
        }

        internal CT_font GetFont(int index)
        {
            return (CT_font)GetItem(this.styleSheet.fonts, index);
        }

        internal int GetFontCount()
        {
            return GetItemCount(this.styleSheet.fonts);
        }

        internal CT_fill GetFill(int index)
        {
            return (CT_fill)GetItem(this.styleSheet.fills, index);
        }

        internal CT_border GetBorder(int index)
        {
            return (CT_border)GetItem(this.styleSheet.borders, index);
        }

        internal CT_dxf Getdxf(int index)
        {
            return (CT_dxf)GetItem(this.styleSheet.dxfs, index);
        }

        /// <summary>
        /// 番号が numFmtId のユーザー定義の表示形式（無ければ null）
        /// </summary>
        internal CT_numFmt GetNumFmtId(int numFmtId)
        {
            if (this.styleSheet.numFmts == null)
            {
                return null;
            }
            // Matching uses internalNumFmtId rather than list position, because custom format ids
            // start at 164 and may have gaps, so position and id differ.
            foreach (XlsxBase node in this.styleSheet.numFmts.mainNodeList)
            {
                var numFmt = (CT_numFmt)node;
                if (numFmt.internalNumFmtId == numFmtId)
                {
                    return numFmt;
                }
            }
            return null;
        }

        /// <summary>
        /// ユーザー定義の表示形式の数
        /// </summary>
        internal int GetNumFmtCount()
        {
            return GetItemCount(this.styleSheet.numFmts);
        }

        /// <summary>
        /// 色のパレット（indexedColors）の数
        /// </summary>
        internal int GetPaletteCount()
        {
            // The colors element is optional; without it there is no palette, and both the count
            // and the lookup below report nothing.
            if (this.styleSheet.colors == null)
            {
                return 0;
            }
            return GetItemCount(this.styleSheet.colors.indexedColors);
        }

        internal CT_rgbColor GetPalette(int index)
        {
            if (this.styleSheet.colors == null)
            {
                return null;
            }
            return (CT_rgbColor)GetItem(this.styleSheet.colors.indexedColors, index);
        }

        /// <summary>
        /// 既定のフォント（fonts の先頭）
        /// </summary>
        internal void GetDefaultFont(ref string fontName, ref double fontPoint)
        {
            // Font 0 is the default font. When it is missing or has no parsed key, the ref
            // arguments are left untouched, so callers keep the values they passed in.
            var font = GetFont(0);
            if (font == null || font.fontKey == null)
            {
                return;
            }
            fontName = font.fontKey.name;
            fontPoint = font.fontKey.attr.sz;
        }

        /// <summary>
        /// 既定のフォントを変える（fontName が null、fontPoint が 0 以下の時はそのまま）
        /// </summary>
        internal void SetDefaultFont(string fontName, double fontPoint)
        {
            // Silently does nothing when font 0 is absent or has no key, the same as
            // GetDefaultFont.
            var font = GetFont(0);
            if (font == null || font.fontKey == null)
            {
                return;
            }

            FontKey key = null;
            // CopyTo fills key from the current default font's key; only the name and size are
            // then overridden, and every other attribute carries over.
            font.fontKey.CopyTo(ref key);
            if (!string.IsNullOrEmpty(fontName))
            {
                key.name = fontName;
                // The scheme value becomes -1 whenever a new name is set. GetFontXml writes a
                // scheme element only when GetSchemeName returns a name for the value.
                key.attr.scheme = -1;
            }
            if (fontPoint > 0)
            {
                key.attr.sz = fontPoint;
            }

            // The default font is replaced in slot 0 rather than appended, so every cell format
            // that refers to fontId 0 uses the new font without renumbering. SetModify marks the
            // fonts list for saving.
            var fonts = this.styleSheet.fonts;
            var node = new CT_font(CreateStyleReader(GetFontXml(key)), fonts);
            node.fontKey = key;
            fonts.mainNodeList[0] = node;
            fonts.SetModify();
        }

        #endregion

        #region スタイル（検索と追加）

        /// <summary>
        /// スタイルの XML 文字列を読むリーダー（styles.xml の名前空間）
        /// </summary>
        private XmlReader CreateStyleReader(string xml)
        {
            // Generated fragments such as "<font>" carry no xmlns. The parser context therefore
            // declares the styles namespace as the default, so parsed nodes match the namespace of
            // the loaded styles part. NsMain is used when there is no styles entry or its URI is
            // empty.
            var nameTable = new NameTable();
            var namespaceManager = new XmlNamespaceManager(nameTable);
            string ns = (this.stylesEntry != null && !string.IsNullOrEmpty(this.stylesEntry.xlsxXml.namespaceURI))
                ? this.stylesEntry.xlsxXml.namespaceURI : NsMain;
            namespaceManager.AddNamespace(string.Empty, ns);
            var context = new XmlParserContext(nameTable, namespaceManager, null, XmlSpace.None);

            var settings = new XmlReaderSettings();
            // Fragment conformance allows a bare element with no XML declaration. MoveToContent
            // below leaves the reader on that element for the node constructor.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            var reader = XmlReader.Create(new StringReader(xml), settings, context);
            reader.MoveToContent();
            return reader;
        }

        /// <summary>
        /// Produces an attribute with a leading space, ready to append after an element name.
        /// SecurityElement.Escape turns &amp;, &lt;, &gt;, quotes and apostrophes into entities, so
        /// Attr("val", "A&amp;B") gives ` val="A&amp;amp;B"`.
        /// </summary>
        private static string Attr(string name, string value)
        {
            return " " + name + "=\"" + SecurityElement.Escape(value) + "\"";
        }

        /// <summary>
        /// "R" round-trips the double, so 11.5 is written as "11.5", and the invariant culture
        /// keeps a period as the decimal separator whatever the thread culture is.
        /// </summary>
        private static string Num(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static string Num(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds a font element from the key in a fixed child order: the flag elements, u,
        /// vertAlign, sz, color, name, family, charset, scheme. Each nonzero flag becomes an empty
        /// element, such as &lt;b/&gt; for bold.
        /// </summary>
        private static string GetFontXml(FontKey key)
        {
            var a = key.attr;
            var sb = new StringBuilder("<font>");
            if (a.b != 0) sb.Append("<b/>");
            if (a.i != 0) sb.Append("<i/>");
            if (a.strike != 0) sb.Append("<strike/>");
            if (a.condense != 0) sb.Append("<condense/>");
            if (a.extend != 0) sb.Append("<extend/>");
            if (a.outline != 0) sb.Append("<outline/>");
            if (a.shadow != 0) sb.Append("<shadow/>");
            string u = FontKey.GetUnderlineName(a.u);
            if (u != null)
            {
                // In SpreadsheetML, single is the default value of u, so it is written as a bare
                // <u/>; other styles carry a val attribute.
                sb.Append(u == "single" ? "<u/>" : "<u" + Attr("val", u) + "/>");
            }
            string vertAlign = ST_VerticalAlignRun.GetName(a.vertAlign);
            // vertAlign is written only for a positive value that has a name; zero and unknown
            // values add nothing.
            if (a.vertAlign > 0 && !string.IsNullOrEmpty(vertAlign))
            {
                sb.Append("<vertAlign" + Attr("val", vertAlign) + "/>");
            }
            // A size of zero or less means no sz element.
            if (a.sz > 0)
            {
                sb.Append("<sz" + Attr("val", Num(a.sz)) + "/>");
            }
            // The color fragment is always appended; whatever ToXml returns for an unset color is
            // what gets written.
            sb.Append(a.col.ToXml("color"));
            if (!string.IsNullOrEmpty(key.name))
            {
                sb.Append("<name" + Attr("val", key.name) + "/>");
            }
            // A negative family or charset means unset, so the element is omitted.
            if (a.family >= 0) sb.Append("<family" + Attr("val", Num(a.family)) + "/>");
            if (a.charset >= 0) sb.Append("<charset" + Attr("val", Num(a.charset)) + "/>");
            string scheme = FontKey.GetSchemeName(a.scheme);
            if (scheme != null)
            {
                sb.Append("<scheme" + Attr("val", scheme) + "/>");
            }
            sb.Append("</font>");
            return sb.ToString();
        }

        /// <summary>
        /// Every fill is written as a patternFill. The patternType attribute is left off when the
        /// value is 0 or has no name, and both colors are always appended through ToXml.
        /// </summary>
        private static string GetFillXml(FillKey key)
        {
            var sb = new StringBuilder("<fill><patternFill");
            string pattern = ST_PatternType.GetName(key.attr.patternType);
            if (key.attr.patternType > 0 && !string.IsNullOrEmpty(pattern))
            {
                sb.Append(Attr("patternType", pattern));
            }
            sb.Append(">");
            sb.Append(key.attr.fgcol.ToXml("fgColor"));
            sb.Append(key.attr.bgcol.ToXml("bgColor"));
            sb.Append("</patternFill></fill>");
            return sb.ToString();
        }

        private static string GetBorderXml(BorderKey key)
        {
            var sb = new StringBuilder("<border");
            // diagonal is a bit mask: bit 2 gives diagonalUp and bit 1 gives diagonalDown. For
            // example, a value of 3 writes both attributes.
            if ((key.diagonal & 2) != 0) sb.Append(Attr("diagonalUp", "1"));
            if ((key.diagonal & 1) != 0) sb.Append(Attr("diagonalDown", "1"));
            sb.Append(">");

            // 書く順番 left, right, top, bottom, diagonal（pos の並びと同じ）
            string[] names = { "left", "right", "top", "bottom", "diagonal" };
            for (int i = 0; i < names.Length; ++i)
            {
                // key.pos is indexed in the same order as names, so pos[0] is left and pos[4] is
                // diagonal.
                var define = key.pos[i];
                // A styleNo of 0 or 1, or one with no name, gives an empty side element with no
                // color. Only a named style writes a style attribute and a color child.
                string style = define.styleNo > 1 ? ST_BorderStyle.GetName(define.styleNo) : null;
                if (string.IsNullOrEmpty(style))
                {
                    sb.Append("<" + names[i] + "/>");
                    continue;
                }
                sb.Append("<" + names[i] + Attr("style", style) + ">");
                sb.Append(define.col.ToXml("color"));
                sb.Append("</" + names[i] + ">");
            }
            sb.Append("</border>");
            return sb.ToString();
        }

        /// <summary>
        /// The five ids are always written. ApplyFlags maps bit 1 to numFmt, 2 to font, 4 to fill,
        /// 8 to border, 16 to alignment and 32 to protection. For example, a value of 6 writes
        /// applyFont and applyFill only.
        /// </summary>
        private static string GetXfXml(XFKey key)
        {
            var sb = new StringBuilder("<xf");
            sb.Append(Attr("numFmtId", Num(key.numFmtId)));
            sb.Append(Attr("fontId", Num(key.fontId)));
            sb.Append(Attr("fillId", Num(key.fillId)));
            sb.Append(Attr("borderId", Num(key.borderId)));
            sb.Append(Attr("xfId", Num(key.xfId)));
            if ((key.ApplyFlags & 1) != 0) sb.Append(Attr("applyNumberFormat", "1"));
            if ((key.ApplyFlags & 2) != 0) sb.Append(Attr("applyFont", "1"));
            if ((key.ApplyFlags & 4) != 0) sb.Append(Attr("applyFill", "1"));
            if ((key.ApplyFlags & 8) != 0) sb.Append(Attr("applyBorder", "1"));
            if ((key.ApplyFlags & 16) != 0) sb.Append(Attr("applyAlignment", "1"));
            if ((key.ApplyFlags & 32) != 0) sb.Append(Attr("applyProtection", "1"));
            sb.Append(">");

            var a = key.alignmentKey;
            // The alignment child is skipped when there is no alignment key or IsDefault reports
            // the default, so plain formats stay minimal. Inside it, only nonzero or named values
            // become attributes.
            if (a != null && !a.IsDefault())
            {
                sb.Append("<alignment");
                string horizontal = ST_HorizontalAlignment.GetName(a.horizontal);
                if (a.horizontal > 0 && !string.IsNullOrEmpty(horizontal)) sb.Append(Attr("horizontal", horizontal));
                string vertical = ST_VerticalAlignment.GetName(a.vertical);
                if (a.vertical > 0 && !string.IsNullOrEmpty(vertical)) sb.Append(Attr("vertical", vertical));
                if (a.textRotation != 0) sb.Append(Attr("textRotation", Num(a.textRotation)));
                if (a.wrapText != 0) sb.Append(Attr("wrapText", "1"));
                if (a.indent != 0) sb.Append(Attr("indent", Num(a.indent)));
                if (a.relativeIndent != 0) sb.Append(Attr("relativeIndent", Num(a.relativeIndent)));
                if (a.justifyLastLine != 0) sb.Append(Attr("justifyLastLine", "1"));
                if (a.shrinkToFit != 0) sb.Append(Attr("shrinkToFit", "1"));
                if (a.readingOrder != 0) sb.Append(Attr("readingOrder", Num(a.readingOrder)));
                sb.Append("/>");
            }

            var p = key.protectionKey;
            // Protection is written only when valid is nonzero. In that case locked is always
            // written explicitly, as 1 or 0, while hidden appears only when set.
            if (p != null && p.valid != 0)
            {
                sb.Append("<protection");
                sb.Append(Attr("locked", p.locked != 0 ? "1" : "0"));
                if (p.hidden != 0) sb.Append(Attr("hidden", "1"));
                sb.Append("/>");
            }

            sb.Append("</xf>");
            return sb.ToString();
        }

        private static string GetNumFmtXml(int numFmtId, NumFmtKey key)
        {
            // A null formatCode is written as an empty attribute value rather than failing.
            return "<numFmt" + Attr("numFmtId", Num(numFmtId)) + Attr("formatCode", key.formatCode ?? "") + "/>";
        }

        /// <summary>
        /// 同じフォントの番号（無ければ追加する）
        /// </summary>
        internal int SearchFontNo(FontKey key)
        {
            // Returns the font's position in the fonts list, which is the fontId that cell formats
            // use. Nodes without a parsed key never match.
            var fonts = this.styleSheet.fonts ?? this.styleSheet.CreateChild<CT_fonts>("fonts");
            int count = fonts.mainNodeList.Count;
            for (int i = 0; i < count; ++i)
            {
                var font = (CT_font)fonts.mainNodeList[i];
                if (font.fontKey != null && font.fontKey.IsEqual(key))
                {
                    return i;
                }
            }

            // No match was found, so the new font goes at the end and its index equals the old
            // count. For example, with 3 fonts and no match, the method returns 3. The key stored
            // on the node lets later searches match it without reparsing the XML.
            var node = new CT_font(CreateStyleReader(GetFontXml(key)), fonts);
            FontKey copy = null;
            key.CopyTo(ref copy);
            node.fontKey = copy;
            fonts.mainNodeList.Add(node);
            fonts.SetModify();
            return count;
        }

        /// <summary>
        /// 同じ塗りつぶしの番号（無ければ追加する）
        /// </summary>
        internal int SearchFillNo(FillKey key)
        {
            // Same search-or-append pattern as SearchFontNo: the returned position is the fillId,
            // and an unmatched key is appended at index count.
            var fills = this.styleSheet.fills ?? this.styleSheet.CreateChild<CT_fills>("fills");
            int count = fills.mainNodeList.Count;
            for (int i = 0; i < count; ++i)
            {
                var fill = (CT_fill)fills.mainNodeList[i];
                if (fill.fillKey != null && fill.fillKey.IsEqual(key))
                {
                    return i;
                }
            }

            var node = new CT_fill(CreateStyleReader(GetFillXml(key)), fills);
            FillKey copy = null;
            key.CopyTo(ref copy);
            node.fillKey = copy;
            fills.mainNodeList.Add(node);
            fills.SetModify();
            return count;
        }

        /// <summary>
        /// 同じ罫線の番号（無ければ追加する）
        /// </summary>
        internal int SearchBorderNo(BorderKey key)
        {
            // Same search-or-append pattern for borders; the returned position is the borderId
            // used by cell formats.
            var borders = this.styleSheet.borders ?? this.styleSheet.CreateChild<CT_borders>("borders");
            int count = borders.mainNodeList.Count;
            for (int i = 0; i < count; ++i)
            {
                var border = (CT_border)borders.mainNodeList[i];
                if (border.borderKey != null && border.borderKey.IsEqual(key))
                {
                    return i;
                }
            }

            var node = new CT_border(CreateStyleReader(GetBorderXml(key)), borders);
            BorderKey copy = null;
            key.CopyTo(ref copy);
            node.borderKey = copy;
            borders.mainNodeList.Add(node);
            borders.SetModify();
            return count;
        }

        /// <summary>
        /// 表示形式の番号（組み込みならその番号、無ければユーザー定義として追加する）
        /// </summary>
        internal int SearchNumFmtNo(NumFmtKey key)
        {
            // An empty code and "General" both map to id 0 with no entry added.
            if (string.IsNullOrEmpty(key.formatCode) || key.formatCode == "General")
            {
                return 0;
            }

            var numFmts = this.styleSheet.numFmts;
            int maxId = FirstCustomNumFmtId - 1;
            if (numFmts != null)
            {
                // Existing custom formats are matched first, returning their own id rather than a
                // list position. The same pass records the highest id already in use.
                foreach (XlsxBase node in numFmts.mainNodeList)
                {
                    var numFmt = (CT_numFmt)node;
                    if (numFmt.numFmtKey != null && numFmt.numFmtKey.IsEqual(key))
                    {
                        return numFmt.internalNumFmtId;
                    }
                    maxId = Math.Max(maxId, numFmt.internalNumFmtId);
                }
            }

            // Next, ids 1 to 163 are checked against the built-in table with an exact ordinal
            // comparison. A code equal to a built-in format reuses that id, unless a custom entry
            // with the same key was already found above.
            for (int id = 1; id < FirstCustomNumFmtId; ++id)
            {
                string builtin = CT_numFmt.GetBuiltinNumFmt(id);
                if (!string.IsNullOrEmpty(builtin) && string.CompareOrdinal(builtin, key.formatCode) == 0)
                {
                    return id;
                }
            }

            // Unlike the other style sections, a newly created numFmts section is stored back on
            // the style sheet here.
            if (numFmts == null)
            {
                numFmts = this.styleSheet.numFmts = this.styleSheet.CreateChild<CT_numFmts>("numFmts");
            }

            // The new id is one above the highest in use. With custom ids 164 and 170 the new one
            // is 171; with none, maxId is still 163 and the new id is 164.
            int newId = maxId + 1;
            var created = new CT_numFmt(CreateStyleReader(GetNumFmtXml(newId, key)), numFmts);
            NumFmtKey copy = null;
            key.CopyTo(ref copy);
            created.numFmtKey = copy;
            created.internalNumFmtId = newId;
            numFmts.mainNodeList.Add(created);
            numFmts.SetModify();
            return newId;
        }

        /// <summary>
        /// 同じセル書式の番号（無ければ追加する）
        /// </summary>
        internal int SearchXfNo(XFKey key)
        {
            // The returned position is the index into cellXfs, the value a cell's s attribute
            // refers to. An unmatched key is appended at index count.
            var xfs = this.styleSheet.cellXfs ?? this.styleSheet.CreateChild<CT_xfs>("cellXfs");
            int count = xfs.mainNodeList.Count;
            for (int i = 0; i < count; ++i)
            {
                var xf = (CT_xf)xfs.mainNodeList[i];
                if (xf.xfKey != null && xf.xfKey.IsEqual(key))
                {
                    return i;
                }
            }

            var node = new CT_xf(CreateStyleReader(GetXfXml(key)), xfs);
            XFKey copy = null;
            key.CopyTo(ref copy);
            node.xfKey = copy;
            xfs.mainNodeList.Add(node);
            xfs.SetModify();
            return count;
        }

        #endregion

        #region 共有文字列

        /// <summary>
        /// "_xHHHH_" の形の文字を戻す
        /// </summary>
        private static string DecodeString(string s)
        {
            // Strings without "_x" are returned as they are, with no allocation.
            if (s == null || s.IndexOf("_x", StringComparison.Ordinal) < 0)
            {
                return s;
            }

            var sb = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                // A sequence is decoded only when there are exactly four hex digits between "_x"
                // and "_". The digits are converted by hexToUint and cast to a char, so
                // "A_x000D_B" becomes A, carriage return, B. Anything else, such as "_x12_", is
                // copied through unchanged.
                if (i + 6 < s.Length && s[i] == '_' && s[i + 1] == 'x' && s[i + 6] == '_' && IsHex(s, i + 2, 4))
                {
                    sb.Append((char)XlsxShared.hexToUint(s.Substring(i + 2, 4)));
                    i += 7;
                    continue;
                }
                sb.Append(s[i]);
                ++i;
            }
            return sb.ToString();
        }

        /// <summary>
        /// XML に書けない文字と "_xHHHH_" と紛らわしい文字列を "_xHHHH_" にする
        /// </summary>
        private static string EncodeString(string s)
        {
            // Control characters below 0x20 other than tab and line feed, U+FFFE, U+FFFF and
            // unpaired surrogates are encoded, since XmlWriter with default settings refuses them.
            // A surrogate that is correctly paired with its neighbour passes through.
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; ++i)
            {
                char c = s[i];
                bool invalid = (c < 0x20 && c != '\t' && c != '\n') || c == 0xFFFE || c == 0xFFFF
                    || (char.IsHighSurrogate(c) && (i + 1 >= s.Length || !char.IsLowSurrogate(s[i + 1])))
                    || (char.IsLowSurrogate(c) && (i == 0 || !char.IsHighSurrogate(s[i - 1])));
                // An underscore that would start a literal _xHHHH_ is itself encoded as _x005F_.
                // For example, "_x0041_" is written as "_x005F_x0041_", and DecodeString turns
                // that back into "_x0041_" instead of "A".
                bool escape = c == '_' && i + 6 < s.Length && s[i + 1] == 'x' && s[i + 6] == '_' && IsHex(s, i + 2, 4);
                if (invalid || escape)
                {
                    sb.Append("_x").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture)).Append('_');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Callers check the string length before calling, so start + length never runs past the
        /// end. Upper-case and lower-case hex digits are both accepted.
        /// </summary>
        private static bool IsHex(string s, int start, int length)
        {
            for (int i = start; i < start + length; ++i)
            {
                char c = s[i];
                if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// sharedStrings.xml を読む（リーダーはルート要素の位置）
        /// </summary>
        private void LoadSharedStrings(XmlReader reader)
        {
            // A missing or unreadable reader leaves all three shared-string structures as they
            // are.
            if (reader == null || reader.ReadState != ReadState.Interactive)
            {
                return;
            }

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "si")
                {
                    // ReadOuterXml moves the reader past the si element, which is why this branch
                    // continues without calling Read.
                    string xml = reader.ReadOuterXml();
                    var document = new XmlDocument();
                    // PreserveWhitespace keeps leading and trailing spaces inside t elements,
                    // which would otherwise be lost from the shared text.
                    document.PreserveWhitespace = true;
                    document.LoadXml(xml);
                    var si = document.DocumentElement;

                    var elements = new List<XmlElement>();
                    foreach (XmlNode node in si.ChildNodes)
                    {
                        if (node is XmlElement)
                        {
                            elements.Add((XmlElement)node);
                        }
                    }

                    string text;
                    string rich = null;
                    // Only an si whose sole element child is a single t counts as plain. Runs,
                    // phonetic elements or several t children all take the rich path.
                    if (elements.Count == 1 && elements[0].LocalName == "t")
                    {
                        text = DecodeString(elements[0].InnerText);
                    }
                    else
                    {
                        // For rich entries, the text from direct t children and from each run's t
                        // is joined before decoding. The original si XML is kept, so formatting is
                        // written back unchanged.
                        var sb = new StringBuilder();
                        foreach (var element in elements)
                        {
                            if (element.LocalName == "t")
                            {
                                sb.Append(element.InnerText);
                            }
                            else if (element.LocalName == "r")
                            {
                                foreach (XmlNode t in element.ChildNodes)
                                {
                                    if (t is XmlElement && t.LocalName == "t")
                                    {
                                        sb.Append(t.InnerText);
                                    }
                                }
                            }
                        }
                        text = DecodeString(sb.ToString());
                        rich = xml;
                    }

                    // Only plain entries go into the lookup table, so AddSharedString never
                    // returns the index of formatted text. If the same plain text appears twice,
                    // the first index is kept, but both entries are still appended so indexes stay
                    // aligned with the file.
                    if (rich == null && !this.sharedStringTable.ContainsKey(text))
                    {
                        this.sharedStringTable.Add(text, this.sharedStrings.Count);
                    }
                    this.sharedStrings.Add(text);
                    this.sharedStringsXml.Add(rich);
                    continue;
                }
                reader.Read();
            }
        }

        /// <summary>
        /// index 番目の共有文字列（範囲外は null）
        /// </summary>
        internal string GetSharedString(int index)
        {
            // Out-of-range indexes, including negative ones, return null instead of throwing.
            if (index < 0 || index >= this.sharedStrings.Count)
            {
                return null;
            }
            return this.sharedStrings[index];
        }

        internal int GetSharedStringCount()
        {
            return this.sharedStrings.Count;
        }

        /// <summary>
        /// 共有文字列の番号（無ければ末尾に追加する）
        /// </summary>
        internal int AddSharedString(string s)
        {
            // A null string is stored as an empty string, so null and "" share one index.
            if (s == null)
            {
                s = "";
            }
            int index;
            if (this.sharedStringTable.TryGetValue(s, out index))
            {
                return index;
            }
            // A new entry is appended at the end, so with 5 entries the new index is 5. It gets
            // null raw XML, so SaveSharedStrings writes it as a plain si.
            index = this.sharedStrings.Count;
            this.sharedStrings.Add(s);
            this.sharedStringsXml.Add(null);
            this.sharedStringTable.Add(s, index);
            return index;
        }

        /// <summary>
        /// sharedStrings.xml を作り直す
        /// </summary>
        private void SaveSharedStrings()
        {
            // Nothing is written when there are no strings and no existing part, so workbooks
            // without text gain no sharedStrings part.
            if (this.sharedStrings.Count == 0 && this.sharedStringsEntry == null)
            {
                return;
            }

            string ns = this.workbookEntry.xlsxXml.namespaceURI ?? NsMain;
            var settings = new XmlWriterSettings();
            // UTF8Encoding(false) writes no byte-order mark. WriteStartDocument(true) below adds
            // standalone="yes" to the declaration.
            settings.Encoding = new UTF8Encoding(false);

            byte[] data;
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("sst", ns);
                    // uniqueCount is the number of entries; no count attribute is written.
                    writer.WriteAttributeString("uniqueCount", Num(this.sharedStrings.Count));
                    for (int i = 0; i < this.sharedStrings.Count; ++i)
                    {
                        if (this.sharedStringsXml[i] != null)
                        {
                            // Rich entries are written back as their original si markup, without
                            // re-encoding.
                            writer.WriteRaw(this.sharedStringsXml[i]);
                            continue;
                        }
                        string text = EncodeString(this.sharedStrings[i]);
                        writer.WriteStartElement("si", ns);
                        writer.WriteStartElement("t", ns);
                        // xml:space="preserve" is added when the text starts or ends with
                        // whitespace or contains a newline, so readers keep that whitespace.
                        if (text.Length > 0 && (char.IsWhiteSpace(text[0]) || char.IsWhiteSpace(text[text.Length - 1]) || text.IndexOf('\n') >= 0))
                        {
                            writer.WriteAttributeString("xml", "space", null, "preserve");
                        }
                        writer.WriteString(text);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                data = ms.ToArray();
            }

            if (this.sharedStringsEntry == null)
            {
                // The new part goes in the workbook's folder, so "xl/workbook.xml" gives
                // "xl/sharedStrings.xml". Any entry already under that name is removed first so
                // the package does not hold two.
                string folder = this.workbookEntry.fullName.Substring(0, this.workbookEntry.fullName.LastIndexOf('/') + 1);
                string name = folder + "sharedStrings.xml";
                var old = SearchEntry(null, name);
                if (old != null)
                {
                    this.baseXlsxZip.Remove(old);
                }
                this.sharedStringsEntry = this.baseXlsxZip.AppendBinaryEntry(name, data, (uint)data.Length);
                // A new part also needs a content-type override and a workbook relationship whose
                // target is relative to the workbook. Without them, the part would not be found as
                // shared strings.
                this.contentTypes.CreateOverride(XlsxShared.RootPathConvert(name, true), ContentTypeSharedStrings);
                var rel = this.workbookRelationships.Add(GetRelationshipType("sharedStrings"), "sharedStrings.xml");
                rel.xmlsEntry = this.sharedStringsEntry;
                return;
            }

            // When the part already exists, only its bytes and size are replaced; the relationship
            // and content type stay as they are.
            this.sharedStringsEntry.fileData = data;
            this.sharedStringsEntry.fileDataSize = (uint)data.Length;
        }

        #endregion

        #region 計算チェーン

        /// <summary>
        /// calcChain.xml を読む（リーダーはルート要素の位置）
        /// </summary>
        private void LoadCalcChain(XmlReader reader)
        {
            // The list is created before the reader check, so once this has run later methods see
            // an empty list rather than null even when there is no chain to read.
            this.calcChain = new List<CalcCell>();
            if (reader == null || reader.ReadState != ReadState.Interactive)
            {
                return;
            }

            // sheetId is declared outside the loop, so a c element without an i attribute takes
            // the sheet id of the previous c, starting from 0.
            int sheetId = 0;
            do
            {
                // In a do-while, continue jumps to reader.Read(), so non-c nodes are skipped while
                // the loop still advances.
                if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "c")
                {
                    continue;
                }

                var cell = new CalcCell();
                int x = -1, y = -1, length = 0;
                if (reader.HasAttributes)
                {
                    for (int i = 0; i < reader.AttributeCount; ++i)
                    {
                        reader.MoveToAttribute(i);
                        switch (reader.Name)
                        {
                            case "r":
                                XlsxShared.A1toXY(reader.Value, ref x, ref y, ref length);
                                break;
                            case "i":
                                int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out sheetId);
                                break;
                            // Attributes other than r and i are kept as name-value pairs and
                            // written back unchanged by SaveCalcChain.
                            default:
                                cell.attributes.Add(new KeyValuePair<string, string>(reader.Name, reader.Value));
                                break;
                        }
                    }
                    reader.MoveToElement();
                }
                // x and y start at -1; a cell is kept only when A1toXY sets both to non-negative
                // values.
                if (x < 0 || y < 0)
                {
                    continue;
                }
                cell.sheetId = sheetId;
                cell.x = x;
                cell.y = y;
                this.calcChain.Add(cell);
            } while (reader.Read());
        }

        /// <summary>
        /// Returns the sheetId attribute of the sheet entry, or -1 when any link in the chain is
        /// missing or ToInt falls back to its default. Calculation-chain cells are matched on this
        /// value, not on sheet position.
        /// </summary>
        private int GetSheetId(CT_worksheet worksheet)
        {
            if (worksheet == null || worksheet.xlsxSheetData == null || worksheet.xlsxSheetData.sheet == null)
            {
                return -1;
            }
            return ToInt(worksheet.xlsxSheetData.sheet.sheetId, -1);
        }

        /// <summary>
        /// 行・列の挿入削除に合わせて、そのシートを指す数式の参照と計算チェーンのセル位置を変える
        /// </summary>
        internal void CalcChainChangeAddress(int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, CT_worksheet worksheet)
        {
            foreach (XlsxSheetData sheetData in this.sheetDataList)
            {
                if (sheetData.worksheet == null || sheetData.worksheet.sheetData == null) continue;
                // Every formula on the edited sheet is adjusted. Formulas on other sheets are
                // adjusted only when their text contains '!', since only those can name another
                // sheet.
                bool own = sheetData.worksheet == worksheet;
                foreach (CT_row row in sheetData.worksheet.sheetData.mainNodeList)
                {
                    foreach (CT_c c in row.mainNodeList)
                    {
                        if (c.f == null || c.f.nodeValue == null || (!own && c.f.nodeValue.IndexOf('!') < 0)) continue;
                        // Parse, adjust, then write back: LoadCtrlString builds formulaCtrl from
                        // the text, ChangeCtrlAddress shifts the references to the edited sheet,
                        // and FlashString stores the result back in the formula text.
                        c.f.LoadCtrlString();
                        c.f.formulaCtrl.ChangeCtrlAddress(worksheet.ownSheetIndex, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, true, false);
                        c.f.FlashString();
                        // On the edited sheet, the ref attribute of a formula, when valid, is
                        // shifted as a range too.
                        if (own && XlsxBaseAttr.IsValid(c.f.reference)) c.f.reference.value = CT_countList.ChangeRangeAddress(c.f.reference.value, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount);
                    }
                }
            }

            if (this.calcChain == null)
            {
                return;
            }

            int sheetId = GetSheetId(worksheet);
            // The loop runs backwards so RemoveAt does not skip the entry that follows a removed
            // one.
            for (int i = this.calcChain.Count - 1; i >= 0; --i)
            {
                var cell = this.calcChain[i];
                if (cell.sheetId != sheetId)
                {
                    continue;
                }
                int x = cell.x, y = cell.y, ex = -1, ey = -1;
                int result = FormulaCtrl.ChangeAddressXYW(baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount,
                    ref x, ref y, 3, ref ex, ref ey, 3, true);
                // When ChangeAddressXYW returns 2 the entry is removed; for any other result the
                // entry takes the new coordinates.
                if (result == 2)
                {
                    this.calcChain.RemoveAt(i);
                }
                else
                {
                    cell.x = x;
                    cell.y = y;
                }
            }
        }

        /// <summary>
        /// 範囲内のセルを計算チェーンから除く
        /// </summary>
        internal void CalcChainClear(CT_worksheet worksheet, int sx, int sy, int ex, int ey)
        {
            if (this.calcChain == null)
            {
                return;
            }
            int sheetId = GetSheetId(worksheet);
            // The rectangle is inclusive on all sides on the given sheet, so sx=0 and ex=2 remove
            // cells in columns 0, 1 and 2.
            this.calcChain.RemoveAll(c => c.sheetId == sheetId && c.x >= sx && c.x <= ex && c.y >= sy && c.y <= ey);
        }

        /// <summary>
        /// calcChain.xml を作り直す（計算式の無くなったセルは除き、空になればパーツを削除する）
        /// </summary>
        private void SaveCalcChain()
        {
            // Only an existing calcChain part is rewritten; this method never creates one.
            if (this.calcChainEntry == null)
            {
                return;
            }

            // Entries are dropped when their sheet or sheet data is gone, when the cell no longer
            // exists, or when the cell has no formula. This keeps the chain consistent with the
            // cells after edits.
            this.calcChain.RemoveAll(delegate(CalcCell c)
            {
                var sheetData = SelectSheet(GetSheetIndexFromSheetId(c.sheetId));
                if (sheetData == null || sheetData.worksheet == null || sheetData.worksheet.sheetData == null)
                {
                    return true;
                }
                var cell = sheetData.worksheet.sheetData.SelectCell(c.x, c.y);
                return cell == null || cell.f == null;
            });

            // An empty chain is removed from the package, together with its workbook relationship.
            // The entry is then cleared, so later saves skip it.
            if (this.calcChain.Count == 0)
            {
                var rel = FindRelationship("calcChain");
                if (rel != null)
                {
                    this.workbookRelationships.Remove(rel);
                }
                RemoveEntry(this.calcChainEntry);
                this.calcChainEntry = null;
                return;
            }

            string ns = this.workbookEntry.xlsxXml.namespaceURI ?? NsMain;
            var settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);

            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("calcChain", ns);
                    foreach (var cell in this.calcChain)
                    {
                        writer.WriteStartElement("c", ns);
                        // r is rebuilt from the stored coordinates, and i is written on every c
                        // rather than only when the sheet changes; the kept extra attributes
                        // follow.
                        writer.WriteAttributeString("r", new XlsxShared.Cells(cell.x, cell.y).GetName());
                        writer.WriteAttributeString("i", Num(cell.sheetId));
                        foreach (var attr in cell.attributes)
                        {
                            writer.WriteAttributeString(attr.Key, attr.Value);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                this.calcChainEntry.fileData = ms.ToArray();
                this.calcChainEntry.fileDataSize = (uint)this.calcChainEntry.fileData.Length;
            }
        }

        #endregion

        #region 名前の定義

        /// <summary>
        /// 名前の番号（無ければ createMode の時に作る、失敗・無しは -1）
        /// createMode で areas が指定されていれば参照範囲を置き換える
        /// </summary>
        internal int SearchDefinedNameNo(DefinedNameKey key)
        {
            // An empty name returns -1 in every mode.
            if (string.IsNullOrEmpty(key.name))
            {
                return -1;
            }

            var definedNames = this.workbook.definedNames;
            if (definedNames != null)
            {
                int count = definedNames.mainNodeList.Count;
                for (int i = 0; i < count; ++i)
                {
                    var definedName = (CT_definedName)definedNames.mainNodeList[i];
                    // A match needs the same localSheetId and the same name, compared
                    // case-insensitively, so "Total" and "TOTAL" on the same scope are one name.
                    if (definedName.internalLocalSheetId == key.localSheetId
                        && XlsxBaseAttr.IsValid(definedName.name)
                        && string.Compare(definedName.name.value, key.name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // In create mode with areas, the existing name's formula is replaced and
                        // reparsed. The index found is returned either way.
                        if (key.createMode && key.areas != null)
                        {
                            definedName.nodeValue = key.areas;
                            definedName.LoadCtrlString();
                            definedName.SetModify();
                        }
                        return i;
                    }
                }
            }

            // Without create mode, a name that is not found gives -1 and nothing is added.
            if (!key.createMode)
            {
                return -1;
            }

            if (definedNames == null)
            {
                definedNames = this.workbook.CreateDefinedNames();
            }

            // Missing areas become an empty formula. A null from AddDefinedName gives -1;
            // otherwise the new node's position is looked up with IndexOf.
            var created = definedNames.AddDefinedName(key.name, key.localSheetId, key.areas ?? "");
            if (created == null)
            {
                return -1;
            }
            created.LoadCtrlString();
            return definedNames.mainNodeList.IndexOf(created);
        }

        internal CT_definedName GetDefinedName(int index)
        {
            // Returns null when there is no definedNames section or the index is out of range.
            return (CT_definedName)GetItem(this.workbook.definedNames, index);
        }

        #endregion

        #region 変数名

        internal void SetVarNameMode(VarNameMode mode)
        {
            this.varNameMode = mode;
        }

        internal void SetInsertMode(int mode)
        {
            this.insertMode = mode;
        }

        internal void SetKeyword(string keyword)
        {
            // A null or empty keyword is ignored, and the current keyword stays in force.
            if (!string.IsNullOrEmpty(keyword))
            {
                this.keyword = keyword;
            }
        }

        /// <summary>
        /// 変数名（キーワードで始まる文字列）かどうか
        /// </summary>
        internal bool IsKeyword(string s)
        {
            // The text must be strictly longer than the keyword and start with it in an ordinal
            // comparison. With the keyword "##", "##a" matches but "##" alone does not.
            return !string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(this.keyword)
                && s.Length > this.keyword.Length && s.StartsWith(this.keyword, StringComparison.Ordinal);
        }

        /// <summary>
        /// これから作るブックのキーワード
        /// </summary>
        internal static void SetSharedKeyword(string keyword)
        {
            // Sets the static value shared across instances, which is separate from this
            // instance's keyword. Empty input is again ignored.
            if (!string.IsNullOrEmpty(keyword))
            {
                sharedKeyword = keyword;
            }
        }

        internal static void SetSharedInsertMode(int mode)
        {
            sharedInsertMode = mode;
        }

        #endregion

        #region 計算

        /// <summary>
        /// 計算式のセルの計算結果（v）を消す
        /// </summary>
        internal void InitFormulaAnswer()
        {
            foreach (var sheetData in this.sheetDataList)
            {
                // Missing sheets or sheet data are skipped.
                if (sheetData == null || sheetData.worksheet == null || sheetData.worksheet.sheetData == null)
                {
                    continue;
                }
                foreach (XlsxBase rowNode in sheetData.worksheet.sheetData.mainNodeList)
                {
                    foreach (XlsxBase cellNode in rowNode.mainNodeList)
                    {
                        var cell = cellNode as CT_c;
                        // Only formula cells lose their cached value. The v node is removed from
                        // the cell's children and the field is cleared, so the saved XML has no
                        // stale result.
                        if (cell != null && cell.f != null && cell.v != null)
                        {
                            cell.RemoveChildNode(cell.v);
                            cell.v = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 開く時にすべて再計算させる
        /// </summary>
        internal void FullCalcOnLoad()
        {
            // Sets the flag through the workbook node; no cell values are changed here.
            this.workbook.SetFullCalcOnLoad();
        }

        #endregion
    }
}
