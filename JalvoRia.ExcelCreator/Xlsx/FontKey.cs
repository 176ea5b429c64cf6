/*
 * Describes a font as a name plus attribute values, with copying, value comparison, and mappings
 * between the underline and scheme keywords and the numbers kept in FontAttr. Flag attributes such
 * as b or i compare only as set or unset, while every other attribute compares exactly, so keys
 * that differ only in a flag's nonzero value count as the same font.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// フォント（font）の属性
    /// </summary>
    internal class FontAttr
    {
        internal double sz;
        internal int b;
        internal int i;
        internal int strike;
        internal int outline;
        internal int shadow;
        internal int condense;
        internal int extend;

        /// <summary>
        /// 0 none, 1 single, 2 double, 0x21 singleAccounting, 0x22 doubleAccounting
        /// </summary>
        internal int u;

        /// <summary>
        /// ST_VerticalAlignRun の番号（0 は未設定）
        /// </summary>
        internal int vertAlign;

        internal ColorDefine col = new ColorDefine();

        /// <summary>
        /// -1 なし, 1 none, 2 major, 3 minor
        /// </summary>
        internal int scheme = -1;

        internal int family = -1;
        internal int charset = -1;
    }

    /// <summary>
    /// フォント（font）の検索キー
    /// </summary>
    internal class FontKey
    {
        /// <summary>
        /// A scheme number is this array's index plus one, which gives 1 none, 2 major and 3 minor
        /// and leaves -1 free to mean no scheme.
        /// </summary>
        private static readonly string[] schemeNames = { "none", "major", "minor" };

        internal string name;
        internal FontAttr attr = new FontAttr();

        /// <summary>
        /// A null target is replaced by a new key; the target keeps its own FontAttr object and
        /// only the values are copied into it.
        /// </summary>
        internal void CopyTo(ref FontKey s)
        {
            if (s == null)
            {
                s = new FontKey();
            }
            s.name = this.name;
            var a = s.attr;
            a.sz = this.attr.sz;
            a.b = this.attr.b;
            a.i = this.attr.i;
            a.strike = this.attr.strike;
            a.outline = this.attr.outline;
            a.shadow = this.attr.shadow;
            a.condense = this.attr.condense;
            a.extend = this.attr.extend;
            a.u = this.attr.u;
            a.vertAlign = this.attr.vertAlign;
            a.scheme = this.attr.scheme;
            a.family = this.attr.family;
            a.charset = this.attr.charset;
            this.attr.col.CopyTo(ref a.col);
        }

        internal bool IsEqual(FontKey s)
        {
            var a = this.attr;
            var c = s.attr;
            // sz is compared as an exact double, so sizes that differ only by rounding count as
            // different fonts.
            return this.name == s.name && a.sz == c.sz
                && (a.b != 0) == (c.b != 0) && (a.i != 0) == (c.i != 0) && (a.strike != 0) == (c.strike != 0)
                && (a.outline != 0) == (c.outline != 0) && (a.shadow != 0) == (c.shadow != 0)
                && (a.condense != 0) == (c.condense != 0) && (a.extend != 0) == (c.extend != 0)
                && a.u == c.u && a.vertAlign == c.vertAlign && a.scheme == c.scheme
                && a.family == c.family && a.charset == c.charset && a.col.IsEqual(c.col);
        }

        /// <summary>
        /// u 要素の val から番号を得る（val なしは single）
        /// </summary>
        internal static int GetUnderlineNo(string val)
        {
            // Any value other than the four named ones, null included, maps to 1 (single), which
            // matches a u element without val.
            switch (val)
            {
                case "none": return 0;
                case "double": return 2;
                case "singleAccounting": return 0x21;
                case "doubleAccounting": return 0x22;
                default: return 1;
            }
        }

        internal static string GetUnderlineName(int u)
        {
            switch (u)
            {
                // 0 gives null rather than "none"; every other number not listed, 1 included,
                // gives "single".
                case 0: return null;
                case 2: return "double";
                case 0x21: return "singleAccounting";
                case 0x22: return "doubleAccounting";
                default: return "single";
            }
        }

        internal static int GetSchemeNo(string val)
        {
            int i = System.Array.IndexOf(schemeNames, val);
            // For example, "minor" is found at index 2 and returns 3, while an unknown name
            // returns -1.
            return i < 0 ? -1 : i + 1;
        }

        internal static string GetSchemeName(int no)
        {
            // Out-of-range numbers, -1 included, give null.
            return (no >= 1 && no <= schemeNames.Length) ? schemeNames[no - 1] : null;
        }
    }
}
