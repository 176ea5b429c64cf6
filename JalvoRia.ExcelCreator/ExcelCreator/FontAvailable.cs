namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// フォントの使用可否（ViewFont.GetAvailable が返す値）
	/// </summary>
	internal static class FontAvailable {
		/// <summary>使用できない</summary>
		internal const int None = 0;
		/// <summary>フォントの全体を使用できる</summary>
		internal const int Full = 1;
		/// <summary>フォントの一部を使用できる</summary>
		internal const int Min = 2;
		/// <summary>GDI を通してのみ使用できる</summary>
		internal const int Gdi = 3;
	}
}
