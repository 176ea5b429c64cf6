namespace JalvoRia.Xlsx
{
    /// <summary>
    /// スタイル参照 (a:lnRef など) の idx と色
    /// </summary>
    internal class XlsxDrawStyle_Ref
    {
        internal int idx;
        internal int r;
        internal int g;
        internal int b;
        internal int schemeClr_val;
    }
}
