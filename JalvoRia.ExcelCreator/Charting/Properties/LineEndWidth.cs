namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の端の矢印の幅（w）
	/// </summary>
	public enum LineEndWidth {
		/// <summary>細い (sm)</summary>
		Small,
		/// <summary>中 (med)</summary>
		Medium,
		/// <summary>太い (lg)</summary>
		Large
	}
}
