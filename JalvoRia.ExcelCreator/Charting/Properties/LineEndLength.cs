namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の端の矢印の長さ（len）
	/// </summary>
	public enum LineEndLength {
		/// <summary>短い (sm)</summary>
		Small,
		/// <summary>中 (med)</summary>
		Medium,
		/// <summary>長い (lg)</summary>
		Large
	}
}
