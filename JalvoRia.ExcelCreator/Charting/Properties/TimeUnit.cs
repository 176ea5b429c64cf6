namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 日付軸の単位（c:baseTimeUnit など）
	/// </summary>
	public enum TimeUnit {
		/// <summary>日 (days)</summary>
		Days,
		/// <summary>月 (months)</summary>
		Months,
		/// <summary>年 (years)</summary>
		Years
	}
}
