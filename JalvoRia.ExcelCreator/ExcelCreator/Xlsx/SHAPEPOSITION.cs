namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 図形の位置。sx, sy, ex, ey はセル (0 始まり)、sxh, syv, exh, eyv はセル内のピクセル
    /// </summary>
    public struct SHAPEPOSITION
    {
        public int sx;
        public int sxh;
        public int sy;
        public int syv;
        public int ex;
        public int exh;
        public int ey;
        public int eyv;
    }
}
