namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// HTML 出力の DOCTYPE
	/// </summary>
	public enum DocType {
		/// <summary>HTML5</summary>
		HTML5 = 0
	}
}
