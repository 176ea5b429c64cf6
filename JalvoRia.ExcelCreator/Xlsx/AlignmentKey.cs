/*
 * Holds a cell style's alignment settings as plain integers so styles can be compared by value.
 * CopyTo fills a target and creates one when the caller passes null, and IsEqual compares all ten
 * fields. IsDefault compares against a newly made key, so zero in every field is the default.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 配置（alignment）の検索キー
    /// horizontal: ST_HorizontalAlignment の番号（0 は未設定）
    /// vertical  : ST_VerticalAlignment の番号（0 は未設定）
    /// </summary>
    internal class AlignmentKey
    {
        internal int horizontal;
        internal int vertical;
        internal int textRotation;
        internal int wrapText;
        internal int indent;
        internal int shrinkToFit;
        internal int mergeCell;
        internal int readingOrder;
        internal int relativeIndent;
        internal int justifyLastLine;

        /// <summary>
        /// The target is passed by ref so a null target is replaced by a new key that the caller
        /// then holds; an existing target is overwritten field by field rather than shared.
        /// </summary>
        internal void CopyTo(ref AlignmentKey s)
        {
            if (s == null)
            {
                s = new AlignmentKey();
            }
            s.horizontal = this.horizontal;
            s.vertical = this.vertical;
            s.textRotation = this.textRotation;
            s.wrapText = this.wrapText;
            s.indent = this.indent;
            s.shrinkToFit = this.shrinkToFit;
            s.mergeCell = this.mergeCell;
            s.readingOrder = this.readingOrder;
            s.relativeIndent = this.relativeIndent;
            s.justifyLastLine = this.justifyLastLine;
        }

        internal bool IsEqual(AlignmentKey s)
        {
            return this.horizontal == s.horizontal && this.vertical == s.vertical
                && this.textRotation == s.textRotation && this.wrapText == s.wrapText
                && this.indent == s.indent && this.shrinkToFit == s.shrinkToFit
                && this.mergeCell == s.mergeCell && this.readingOrder == s.readingOrder
                && this.relativeIndent == s.relativeIndent && this.justifyLastLine == s.justifyLastLine;
        }

        /// <summary>
        /// 既定値のままかどうか（alignment 要素を出力しなくてよい）
        /// </summary>
        internal bool IsDefault()
        {
            // A new key has every field at zero, so this is true only when nothing was set, and
            // the alignment element can be left out.
            return IsEqual(new AlignmentKey());
        }
    }
}
