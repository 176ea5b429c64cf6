namespace JalvoRia.Xlsx
{
    /// <summary>
    /// グラデーションの分岐点 (a:gs) 一つ分
    /// </summary>
    internal class XlsxDrawGradFillGs
    {
        internal int pos;
        internal string srgbClr_val;
    }
}
