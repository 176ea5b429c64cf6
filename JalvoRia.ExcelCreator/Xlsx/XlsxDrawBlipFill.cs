/*
 * Passive holder for one picture fill with no behavior of its own. Callers set and read its fields
 * directly, and unset strings stay null.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 画像による塗りつぶし (a:blipFill) の読み取り結果
    /// </summary>
    internal class XlsxDrawBlipFill
    {
        internal string r_embed;
        internal string fileName;
        internal byte[] entry;
        internal uint size;
        internal int tx;
        internal int ty;
        internal int sx;
        internal int sy;
        internal string flip;
        internal string algn;
    }
}
