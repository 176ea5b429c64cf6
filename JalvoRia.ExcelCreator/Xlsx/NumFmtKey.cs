/*
 * Holds a number format's code as a lookup key. CopyTo fills the target key, creating it when it
 * is null, and IsEqual compares the codes ordinally, so case counts.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 表示形式（numFmt）の検索キー
    /// </summary>
    internal class NumFmtKey
    {
        internal string formatCode;

        internal void CopyTo(ref NumFmtKey s)
        {
            if (s == null)
            {
                s = new NumFmtKey();
            }
            s.formatCode = this.formatCode;
        }

        internal bool IsEqual(NumFmtKey s)
        {
            // CompareOrdinal treats two null codes as equal.
            return string.CompareOrdinal(this.formatCode, s.formatCode) == 0;
        }
    }
}
