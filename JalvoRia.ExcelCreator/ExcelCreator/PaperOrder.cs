namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ページの印刷順序（ViewData.order の値。XlsxSheetData.GetPageSetup と同じ）
	/// </summary>
	internal static class PaperOrder {
		/// <summary>左から右へ順に下へ（downThenOver）</summary>
		internal const int TopToBottom = 0;
		/// <summary>上から下へ順に右へ（overThenDown）</summary>
		internal const int LeftToRight = 1;
	}
}
