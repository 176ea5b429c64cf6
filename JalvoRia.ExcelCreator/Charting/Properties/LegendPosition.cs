namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 凡例の位置（c:legendPos）
	/// </summary>
	public enum LegendPosition {
		/// <summary>下 (b)</summary>
		Bottom,
		/// <summary>右上 (tr)</summary>
		TopRight,
		/// <summary>左 (l)</summary>
		Left,
		/// <summary>右 (r)</summary>
		Right,
		/// <summary>上 (t)</summary>
		Top
	}
}
