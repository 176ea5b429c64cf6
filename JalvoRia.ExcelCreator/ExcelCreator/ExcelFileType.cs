namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 扱う Excel ファイルの形式
	/// </summary>
	public enum ExcelFileType {
		/// <summary>Excel 2007 以降のブック (*.xlsx)</summary>
		Xlsx = 0,
		/// <summary>Excel 97-2003 ブック (*.xls)</summary>
		Xls = 1,
		/// <summary>Office Open XML 形式（Xlsx と同じ値）</summary>
		ExcelXml = Xlsx
	}
}
