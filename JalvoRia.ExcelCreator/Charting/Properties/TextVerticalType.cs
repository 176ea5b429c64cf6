namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 文字の方向（vert）
	/// </summary>
	public enum TextVerticalType {
		/// <summary>横書き (horz)</summary>
		Horizontal,
		/// <summary>縦書き (vert)</summary>
		Vertical,
		/// <summary>270 度回転 (vert270)</summary>
		Vertical270,
		/// <summary>縦書き（東アジア） (eaVert)</summary>
		EaVertical,
		/// <summary>縦書き（右から左） (wordArtVertRtl)</summary>
		WordArtVertKana
	}
}
