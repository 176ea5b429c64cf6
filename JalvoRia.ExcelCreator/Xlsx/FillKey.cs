/*
 * Describes a cell fill by pattern number and two colours, with copying and value comparison, so
 * that fills can serve as lookup keys.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 塗りつぶし（patternFill）の属性
    /// patternType: ST_PatternType の番号（0 は未設定）
    /// </summary>
    internal class FillAttr
    {
        internal int patternType;
        internal ColorDefine fgcol = new ColorDefine();
        internal ColorDefine bgcol = new ColorDefine();
    }

    /// <summary>
    /// 塗りつぶし（fill）の検索キー
    /// </summary>
    internal class FillKey
    {
        internal FillAttr attr = new FillAttr();

        /// <summary>
        /// A null target is replaced by a new key, so callers may pass an unset variable.
        /// </summary>
        internal void CopyTo(ref FillKey s)
        {
            if (s == null)
            {
                s = new FillKey();
            }
            s.attr.patternType = this.attr.patternType;
            this.attr.fgcol.CopyTo(ref s.attr.fgcol);
            this.attr.bgcol.CopyTo(ref s.attr.bgcol);
        }

        /// <summary>
        /// s must not be null, and all three attributes must match.
        /// </summary>
        internal bool IsEqual(FillKey s)
        {
            return this.attr.patternType == s.attr.patternType
                && this.attr.fgcol.IsEqual(s.attr.fgcol)
                && this.attr.bgcol.IsEqual(s.attr.bgcol);
        }
    }
}
