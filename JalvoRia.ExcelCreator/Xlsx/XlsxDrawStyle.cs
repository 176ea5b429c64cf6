/*
 * Holds the four style references. Each one is created with the instance, so callers can set idx
 * and the colors without null checks.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 図形スタイル (xdr:style) の四つの参照
    /// </summary>
    internal class XlsxDrawStyle
    {
        internal XlsxDrawStyle_Ref lnRef = new XlsxDrawStyle_Ref();
        internal XlsxDrawStyle_Ref fillRef = new XlsxDrawStyle_Ref();
        internal XlsxDrawStyle_Ref effectRef = new XlsxDrawStyle_Ref();
        internal XlsxDrawStyle_Ref fontRef = new XlsxDrawStyle_Ref();
    }
}
