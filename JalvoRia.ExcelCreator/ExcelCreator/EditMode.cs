namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// HTML 出力の編集モード（2 は名前付き範囲を編集対象にする）
	/// </summary>
	public enum EditMode {
		/// <summary>編集なし</summary>
		None = 0,
		/// <summary>すべてのセル</summary>
		All = 1,
		/// <summary>名前付き範囲</summary>
		NamedCells = 2
	}
}
