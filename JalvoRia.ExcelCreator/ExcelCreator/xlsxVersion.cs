namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 新規作成する xlsx ブックのバージョン（値は年。XlsxZip.CreateXlsx に数値で渡す）
	/// </summary>
	public enum xlsxVersion {
		/// <summary>Excel 2007</summary>
		ver2007 = 2007,
		/// <summary>Excel 2010</summary>
		ver2010 = 2010,
		/// <summary>Excel 2013</summary>
		ver2013 = 2013,
		/// <summary>Excel 2016 以降</summary>
		ver2016 = 2016
	}
}
