namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// GetHtmlText で返す HTML の範囲
	/// </summary>
	public enum HtmlOutputType {
		/// <summary>HTML 文書全体</summary>
		FULL = 0,
		/// <summary>テーブル部分のみ</summary>
		TABLE = 1
	}
}
