namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// フォントの下線（FontAttr.u と同じ値）
    /// </summary>
    public enum FontULine
    {
        /// <summary>なし</summary>
        None = 0,
        /// <summary>一重線 (single)</summary>
        Single = 1,
        /// <summary>二重線 (double)</summary>
        Double = 2,
        /// <summary>会計用一重線 (singleAccounting)</summary>
        SingleAccounting = 0x21,
        /// <summary>会計用二重線 (doubleAccounting)</summary>
        DoubleAccounting = 0x22
    }
}
