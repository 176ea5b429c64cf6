namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ページの印刷順序
	/// </summary>
	public enum PageOrder {
		/// <summary>左から右へ順に下へ（downThenOver）</summary>
		TopToBottom = 0,
		/// <summary>上から下へ順に右へ（overThenDown）</summary>
		LeftToRight = 1
	}
}
