namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 処理の状態
	/// </summary>
	public enum ProgressType {
		/// <summary>PDF 出力</summary>
		PDF = 0
	}
}
