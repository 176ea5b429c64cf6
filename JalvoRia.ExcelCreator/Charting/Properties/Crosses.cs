namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 軸の交点（c:crosses）
	/// </summary>
	public enum Crosses {
		/// <summary>自動 (autoZero)</summary>
		AutoZero,
		/// <summary>最大値 (max)</summary>
		Max,
		/// <summary>最小値 (min)</summary>
		Min
	}
}
