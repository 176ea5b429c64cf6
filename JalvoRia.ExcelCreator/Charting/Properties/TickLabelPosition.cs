namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 目盛ラベルの位置（c:tickLblPos）
	/// </summary>
	public enum TickLabelPosition {
		/// <summary>上端／右端 (high)</summary>
		High,
		/// <summary>下端／左端 (low)</summary>
		Low,
		/// <summary>軸の横 (nextTo)</summary>
		NextTo,
		/// <summary>なし (none)</summary>
		None
	}
}
