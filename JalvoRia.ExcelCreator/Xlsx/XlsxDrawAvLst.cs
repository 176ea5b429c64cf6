using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 図形の調整値リスト (a:avLst) の読み取り結果
    /// </summary>
    internal class XlsxDrawAvLst
    {
        internal List<XlsxDrawAvLst_gd> gd = new List<XlsxDrawAvLst_gd>();
    }
}
