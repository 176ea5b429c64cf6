namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 軸の向き（c:orientation）
	/// </summary>
	public enum Orientation {
		/// <summary>最小から最大 (minMax)</summary>
		MinMax,
		/// <summary>最大から最小 (maxMin)</summary>
		MaxMin
	}
}
