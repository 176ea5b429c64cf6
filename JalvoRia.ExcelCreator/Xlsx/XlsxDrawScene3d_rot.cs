namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 3-D 回転 (a:rot) の値
    /// </summary>
    internal class XlsxDrawScene3d_rot
    {
        internal int lat;
        internal int lon;
        internal int rev;
    }
}
