/*
 * Passive holder for one solid fill's color values. Every int starts at 0 and srgbClr_val starts
 * at null until a reader or caller sets them.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 単色塗りつぶし (a:solidFill) の読み取り結果。schemeClr_val 0 はテーマ色なし
    /// </summary>
    internal class XlsxDrawSolidFill
    {
        internal int schemeClr_val;
        internal int schemeClr_alpha_val;
        internal int schemeClr_lumMod_val;
        internal int schemeClr_lumOff_val;
        internal int schemeClr_shade_val;
        internal string srgbClr_val;
        internal int srgbClr_alpha_val;
    }
}
