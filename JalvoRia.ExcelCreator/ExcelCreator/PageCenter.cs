namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ページ中央に印刷する方向（0 はなし）
	/// </summary>
	public enum PageCenter {
		/// <summary>なし</summary>
		None = 0,
		/// <summary>水平</summary>
		Horizontal = 1,
		/// <summary>垂直</summary>
		Vertical = 2,
		/// <summary>水平と垂直</summary>
		Both = 3
	}
}
