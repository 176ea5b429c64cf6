namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の端の形（a:ln の cap）
	/// </summary>
	public enum LineCapType {
		/// <summary>丸 (rnd)</summary>
		Round,
		/// <summary>四角 (sq)</summary>
		Square,
		/// <summary>フラット (flat)</summary>
		Flat
	}
}
