namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// フォントの情報 (XlsxCore.GetFont で得られる値)
	/// </summary>
	public class FontInfo {
		/// <summary>
		/// フォント名
		/// </summary>
		public string fontName;
		/// <summary>
		/// フォントサイズ
		/// </summary>
		public double fontPoint;
		/// <summary>
		/// 文字色 (0x00BBGGRR)
		/// </summary>
		public int fontColor;
		/// <summary>
		/// 1 太字、2 斜体、4 取り消し線、8 と 16 は縦位置 (XlsxCore.GetFont と同じ)
		/// </summary>
		public int fontStyle;
		/// <summary>
		/// 下線の種類
		/// </summary>
		public int fontULine;
	}
}
