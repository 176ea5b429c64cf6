namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 入力規則の比較演算子（ST_DataValidationOperator の順番。0 は between で、属性が無い場合と同じ）
	/// </summary>
	public enum DataValidationOperator {
		/// <summary>次の値の間 (between)</summary>
		Between = 0,
		/// <summary>次の値の間以外 (notBetween)</summary>
		NotBetween,
		/// <summary>次の値に等しい (equal)</summary>
		Equal,
		/// <summary>次の値に等しくない (notEqual)</summary>
		NotEqual,
		/// <summary>次の値より小さい (lessThan)</summary>
		LessThan,
		/// <summary>次の値以下 (lessThanOrEqual)</summary>
		LessThanOrEqual,
		/// <summary>次の値より大きい (greaterThan)</summary>
		GreaterThan,
		/// <summary>次の値以上 (greaterThanOrEqual)</summary>
		GreaterThanOrEqual
	}
}
