namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// GetMaxData / GetMaxArea で返す位置
    /// </summary>
    public enum MaxEndPoint
    {
        /// <summary>下限座標側（左上）</summary>
        TOP_LEFT = 0,
        /// <summary>上限座標側（右下）</summary>
        BOTTOM_RIGHT = 1,
        /// <summary>上限座標側（BOTTOM_RIGHT と同じ値）</summary>
        EndPoint = BOTTOM_RIGHT
    }
}
