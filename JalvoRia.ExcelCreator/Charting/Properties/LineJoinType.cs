namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の角の形
	/// </summary>
	public enum LineJoinType {
		/// <summary>丸 (round)</summary>
		RoundCap,
		/// <summary>面取り (bevel)</summary>
		Blunt,
		/// <summary>とがり (miter)</summary>
		Sharp
	}
}
