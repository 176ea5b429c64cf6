namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 3-D 図形 (a:sp3d) の読み取り結果
    /// </summary>
    internal class XlsxDrawSp3d
    {
        internal int extrusionH;
        internal int contourW;
        internal int bevelT_w;
        internal int bevelT_h;
        internal int bevelB_w;
        internal int bevelB_h;
    }
}
