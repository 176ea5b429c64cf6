namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// データラベルに表示する内容（組み合わせ可）
	/// </summary>
	[System.Flags]
	public enum LabelShowType {
		/// <summary>表示なし</summary>
		none = 0,
		/// <summary>系列名</summary>
		series = 1,
		/// <summary>分類名</summary>
		category = 2,
		/// <summary>値</summary>
		value = 4,
		/// <summary>引き出し線</summary>
		tickLabel = 8,
		/// <summary>凡例マーカー</summary>
		legendLabel = 16
	}
}
