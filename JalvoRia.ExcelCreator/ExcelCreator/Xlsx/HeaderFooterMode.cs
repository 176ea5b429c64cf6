namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// ヘッダー・フッターのモード（XlsxSheetData.SetHeaderFooterMode に渡すビット）
    /// </summary>
    [System.Flags]
    public enum HeaderFooterMode
    {
        /// <summary>全ページ共通</summary>
        NONE = 0,
        /// <summary>奇数ページと偶数ページを別指定 (differentOddEven)</summary>
        EVEN_PAGES = 1,
        /// <summary>先頭ページのみ別指定 (differentFirst)</summary>
        FIRST_PAGE = 2
    }
}
