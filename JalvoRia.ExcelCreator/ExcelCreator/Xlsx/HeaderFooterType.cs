namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// ヘッダー・フッターを設定するページ（XlsxSheetData.SetHeaderFooter に渡す番号）
    /// </summary>
    public enum HeaderFooterType
    {
        /// <summary>奇数ページ（全ページ） (oddHeader / oddFooter)</summary>
        Odd = 0,
        /// <summary>偶数ページ (evenHeader / evenFooter)</summary>
        EVEN_PAGES = 1,
        /// <summary>先頭ページ (firstHeader / firstFooter)</summary>
        FIRST_PAGE = 2
    }
}
