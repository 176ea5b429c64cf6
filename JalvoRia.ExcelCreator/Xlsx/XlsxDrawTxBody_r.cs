/*
 * Two holders for text: a run with its character settings, and the font holder it uses for both
 * latin and ea. The run creates its two font holders and its fill with the instance, so they are
 * never null. Its strings start null and its ints start at 0.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 文字列の一区切り (a:r) とその書式。align は新規作成時の段落の配置
    /// </summary>
    internal class XlsxDrawTxBody_r
    {
        internal string t;
        internal int sz;
        internal string u;
        internal int i;
        internal int b;
        internal int baseline;
        internal string strike;
        internal bool isTextLink;
        internal string align;
        internal XlsxDrawTxBody_font latin = new XlsxDrawTxBody_font();
        internal XlsxDrawTxBody_font ea = new XlsxDrawTxBody_font();
        internal XlsxDrawSolidFill rPr_solidFill = new XlsxDrawSolidFill();
    }

    /// <summary>
    /// フォント指定 (a:latin, a:ea)。pitchFamily, charset は未指定で -1
    /// </summary>
    internal class XlsxDrawTxBody_font
    {
        internal string typeface;
        internal int pitchFamily = -1;
        internal int charset = -1;
    }
}
