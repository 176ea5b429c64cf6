namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の種類（a:ln の cmpd）
	/// </summary>
	public enum CompoundLineType {
		/// <summary>一重線 (sng)</summary>
		Single,
		/// <summary>二重線 (dbl)</summary>
		Double,
		/// <summary>太線＋細線 (thickThin)</summary>
		ThickThin,
		/// <summary>細線＋太線 (thinThick)</summary>
		ThinThick,
		/// <summary>三重線 (tri)</summary>
		Triple,
		/// <summary>一重線（Single と同じ値）</summary>
		SingleLines = Single
	}
}
