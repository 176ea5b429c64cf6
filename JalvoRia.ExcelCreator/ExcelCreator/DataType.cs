namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// セルのデータの種類（XlsxCore.DataType が返す値。文字列と空のセルは 0）
	/// </summary>
	public enum DataType {
		/// <summary>文字列</summary>
		STRING = 0,
		/// <summary>複数行の文字列</summary>
		MULTILINE = 1,
		/// <summary>実数</summary>
		DOUBLE = 2,
		/// <summary>整数</summary>
		INT = 3,
		/// <summary>日付</summary>
		DATE = 4,
		/// <summary>文字列を返す数式</summary>
		STRING_FORMULA = 5
	}
}
