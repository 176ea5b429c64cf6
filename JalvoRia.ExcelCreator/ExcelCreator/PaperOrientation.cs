namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ページの印刷方向（ViewData.orientation の値。XlsxSheetData.GetPageSetup と同じ）
	/// </summary>
	internal static class PaperOrientation {
		/// <summary>横</summary>
		internal const int Landscape = 1;
		/// <summary>縦</summary>
		internal const int Portrait = 2;
	}
}
