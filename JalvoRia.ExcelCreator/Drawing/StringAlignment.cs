namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.StringAlignment と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum StringAlignment {
		Near = 0,
		Center = 1,
		Far = 2
	}
}
