namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 図形の位置 (xdr:from, xdr:to)。列・行は 0 始まり、オフセットは EMU。未指定は -1
    /// </summary>
    internal class XlsxDrawMarker
    {
        internal int col = -1;
        internal int colOff = -1;
        internal int row = -1;
        internal int rowOff = -1;
    }
}
