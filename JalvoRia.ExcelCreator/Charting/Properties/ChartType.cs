namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 系列のグラフの種類
	/// </summary>
	public enum ChartType {
		/// <summary>縦棒</summary>
		Column,
		/// <summary>横棒</summary>
		Bar,
		/// <summary>折れ線</summary>
		Line,
		/// <summary>円</summary>
		Pie,
		/// <summary>ドーナツ</summary>
		Doughnut,
		/// <summary>面</summary>
		Area,
		/// <summary>散布図</summary>
		Scatter,
		/// <summary>レーダー</summary>
		Radar
	}
}
