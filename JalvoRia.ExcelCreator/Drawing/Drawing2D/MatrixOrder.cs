namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// System.Drawing.Drawing2D.MatrixOrder と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum MatrixOrder {
		Prepend = 0,
		Append = 1
	}
}
