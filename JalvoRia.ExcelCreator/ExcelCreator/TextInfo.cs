namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 同じフォントで描く文字列の 1 区切り
	/// </summary>
	public class TextInfo {
		/// <summary>
		/// 文字列
		/// </summary>
		public string text = "";
		/// <summary>
		/// フォント名 (null は既定のフォント)
		/// </summary>
		public string fontName;
		/// <summary>
		/// フォントサイズ (0 は既定のサイズ)
		/// </summary>
		public double fontPoint;
		/// <summary>
		/// 文字色 (0x00BBGGRR、-1 は自動)
		/// </summary>
		public int fontColor = -1;
		/// <summary>
		/// 1 太字、2 斜体、4 取り消し線、8 上付き、16 下付き の組み合わせ
		/// </summary>
		public int fontStyle;
		/// <summary>
		/// 下線 (0 なし、1 一重線、2 二重線)
		/// </summary>
		public int fontULine;
	}
}
