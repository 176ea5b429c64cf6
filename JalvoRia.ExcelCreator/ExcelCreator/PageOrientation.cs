namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ページの印刷方向（1 横、2 縦）
	/// </summary>
	public enum PageOrientation {
		/// <summary>既定</summary>
		Default = 0,
		/// <summary>横</summary>
		Landscape = 1,
		/// <summary>縦</summary>
		Portrait = 2
	}
}
