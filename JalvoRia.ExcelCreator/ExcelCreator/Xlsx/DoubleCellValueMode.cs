namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 実数をセルに書き込む方法（XlsxCellValue.doubleCellValueMode）
    /// </summary>
    public enum DoubleCellValueMode
    {
        /// <summary>Excel と同じ有効桁数 15 桁</summary>
        Default = 0,
        /// <summary>double の値をそのまま ("R" 書式)</summary>
        RoundTrip = 1
    }
}
