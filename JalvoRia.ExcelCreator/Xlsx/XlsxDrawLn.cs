/*
 * Passive holder for one line's settings. solidFill is created with the instance so its fields can
 * be set directly, and isNoFill starts false.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 線 (a:ln) の読み取り結果。cmpd は未指定で -1、w は未指定で 0
    /// </summary>
    internal class XlsxDrawLn
    {
        internal int w;
        internal string cap;
        internal int cmpd = -1;
        internal XlsxDrawSolidFill solidFill = new XlsxDrawSolidFill();
        internal string prstDash;
        internal string headEnd_type;
        internal string headEnd_w;
        internal string headEnd_len;
        internal string tailEnd_type;
        internal string tailEnd_w;
        internal string tailEnd_len;
        internal bool isNoFill;
    }
}
