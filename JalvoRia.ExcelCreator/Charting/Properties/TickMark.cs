namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 目盛の種類（c:majorTickMark / c:minorTickMark）
	/// </summary>
	public enum TickMark {
		/// <summary>交差 (cross)</summary>
		Cross,
		/// <summary>内向き (in)</summary>
		In,
		/// <summary>なし (none)</summary>
		None,
		/// <summary>外向き (out)</summary>
		Out
	}
}
