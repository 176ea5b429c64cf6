namespace JalvoRia.ExcelCreator {
	/// <summary>
	/// ハイパーリンク
	/// </summary>
	public class Hyperlink {
		/// <summary>
		/// 座標情報
		/// </summary>
		public CellPosition cellPosition;
		/// <summary>
		/// リンク先
		/// </summary>
		public string hyperlink;
	}
}
