namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 新規作成する xls ブックのバージョン
	/// </summary>
	public enum xlsVersion {
		/// <summary>Excel 97-2003 (BIFF8)</summary>
		ver2003 = 2003
	}
}
