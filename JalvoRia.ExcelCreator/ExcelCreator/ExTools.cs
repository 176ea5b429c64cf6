namespace JalvoRia.ExcelCreator {

	using Xlsx;

	/// <summary>
	/// 表示処理の補助関数
	/// </summary>
	internal static class ExTools {
		/// <summary>
		/// フォントの高さを、XlsxCore と同じ表で取得します。
		/// </summary>
		/// <param name="point">0.1 ポイント単位のサイズ</param>
		public static int GetFontHeight(int point) {
			return XlsxCore.GetFontHeight(point);
		}
	}
}
