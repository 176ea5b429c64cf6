namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 入力規則の種類（ST_DataValidationType の順番。0 は none で、属性が無い場合と同じ）
	/// </summary>
	public enum DataValidationType {
		/// <summary>すべての値 (none)</summary>
		None = 0,
		/// <summary>整数 (whole)</summary>
		Whole,
		/// <summary>小数 (decimal)</summary>
		Decimal,
		/// <summary>リスト (list)</summary>
		List,
		/// <summary>日付 (date)</summary>
		Date,
		/// <summary>時刻 (time)</summary>
		Time,
		/// <summary>文字列の長さ (textLength)</summary>
		TextLength,
		/// <summary>ユーザー設定 (custom)</summary>
		Custom
	}
}
