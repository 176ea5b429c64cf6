namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 倍率出力方式
	/// </summary>
	public enum ScaleMode {
		/// <summary>指定の倍率のまま出力する</summary>
		NONE = 0,
		/// <summary>はみ出す場合に縮小して出力する</summary>
		SMART_SHRINK_TO_FIT = 1
	}
}
