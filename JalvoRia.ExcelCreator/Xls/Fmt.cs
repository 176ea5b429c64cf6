/*
 * Holds a format index with its format string, both set by the constructor.
 */
namespace JalvoRia.Xls
{
    /// <summary>表示形式情報</summary>
    internal class Fmt
    {
        internal ushort index;
        internal string fmt;
        public Fmt(ushort index, string fmt)
        {
            this.index = index;
            this.fmt = fmt;
        }
    }
}
