/*
 * One border side, made of a line style number and a color, with a deep copy and a comparison that
 * ignores color when no line shows.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 罫線一辺の定義（線種と色）
    /// styleNo: ST_BorderStyle の番号（0 は未設定、1 は none）
    /// </summary>
    internal class BorderDefine
    {
        internal int styleNo;
        internal ColorDefine col = new ColorDefine();

        internal void CopyTo(ref BorderDefine s)
        {
            if (s == null)
            {
                s = new BorderDefine();
            }
            s.styleNo = this.styleNo;
            this.col.CopyTo(ref s.col);
        }

        internal bool IsEqual(BorderDefine s)
        {
            // 線なしの時は色を比べない
            int a = this.styleNo <= 1 ? 0 : this.styleNo;
            // Styles 0 and 1 both fold to 0, so unset equals none; for example, styles 0 and 1
            // with different colors compare equal.
            int b = s.styleNo <= 1 ? 0 : s.styleNo;
            if (a != b)
            {
                return false;
            }
            return a == 0 || this.col.IsEqual(s.col);
        }
    }
}
