namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 枠線の引き方（XlsxCore.Box）
    /// </summary>
    public enum BoxType
    {
        /// <summary>範囲の外枠</summary>
        Box = 0,
        /// <summary>左上の角</summary>
        LeftTopCorner,
        /// <summary>上辺</summary>
        OverBar,
        /// <summary>下辺</summary>
        UnderBar,
        /// <summary>左辺</summary>
        LeftBar,
        /// <summary>右辺</summary>
        RightBar
    }
}
