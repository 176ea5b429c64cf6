namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.Drawing2D.FillMode と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum FillMode {
		Alternate = 0,
		Winding = 1
	}
}
