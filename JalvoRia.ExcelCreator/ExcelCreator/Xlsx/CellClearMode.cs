namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// セルのクリア方法
    /// </summary>
    public enum CellClearMode
    {
        /// <summary>値と書式</summary>
        ALL = 0,
        /// <summary>値のみ</summary>
        ValueOnly = 1,
        /// <summary>書式のみ</summary>
        FormatOnly = 2
    }
}
