namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 調整値 (a:gd) 一つ分。fmla は "val 50000" の形
    /// </summary>
    internal class XlsxDrawAvLst_gd
    {
        internal string name;
        internal string fmla;
    }
}
