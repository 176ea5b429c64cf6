namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// HTML 出力の日付の書式
	/// </summary>
	public enum DateFormat {
		/// <summary>セルの表示形式のまま</summary>
		CellFormat = 0,
		/// <summary>yyyy-MM-dd 形式</summary>
		Iso8601 = 1
	}
}
