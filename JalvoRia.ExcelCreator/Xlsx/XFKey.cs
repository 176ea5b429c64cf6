/*
 * Holds the ids and apply flags that identify one cell format (xf) record, so formats can be
 * compared field by field. CopyTo fills a target and creates it when null, and IsEqual compares
 * every field, including the nested alignment and protection keys.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// セル書式（xf）の検索キー
    /// ApplyFlags: 1 applyNumberFormat, 2 applyFont, 4 applyFill, 8 applyBorder, 16 applyAlignment, 32 applyProtection
    /// </summary>
    internal class XFKey
    {
        internal int numFmtId;
        internal int fontId;
        internal int fillId;
        internal int borderId;
        internal int xfId;
        internal int ApplyFlags;
        internal AlignmentKey alignmentKey = new AlignmentKey();
        internal ProtectionKey protectionKey = new ProtectionKey();

        internal void CopyTo(ref XFKey s)
        {
            if (s == null)
            {
                s = new XFKey();
            }
            s.numFmtId = this.numFmtId;
            s.fontId = this.fontId;
            s.fillId = this.fillId;
            s.borderId = this.borderId;
            s.xfId = this.xfId;
            s.ApplyFlags = this.ApplyFlags;
            // The nested keys are passed by ref, so their own CopyTo can assign a new object into
            // the target's fields.
            this.alignmentKey.CopyTo(ref s.alignmentKey);
            this.protectionKey.CopyTo(ref s.protectionKey);
        }

        internal bool IsEqual(XFKey s)
        {
            // s must not be null. ApplyFlags is compared as a whole, so the same ids with
            // different apply bits count as different formats.
            return this.numFmtId == s.numFmtId && this.fontId == s.fontId && this.fillId == s.fillId
                && this.borderId == s.borderId && this.xfId == s.xfId && this.ApplyFlags == s.ApplyFlags
                && this.alignmentKey.IsEqual(s.alignmentKey) && this.protectionKey.IsEqual(s.protectionKey);
        }
    }
}
