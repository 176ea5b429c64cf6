namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 暗号化した PDF の利用許可（PDF の暗号化辞書 /P のビット 3～6 に当たる）
	/// </summary>
	/// <remarks>
	/// 既定ではすべて許可。
	/// </remarks>
	public class PdfPermit {
		/// <summary>
		/// 印刷を許可するなら、真
		/// </summary>
		public bool Print { get; set; } = true;

		/// <summary>
		/// 内容の変更を許可するなら、真
		/// </summary>
		public bool Modify { get; set; } = true;

		/// <summary>
		/// 内容のコピーを許可するなら、真
		/// </summary>
		public bool Copy { get; set; } = true;

		/// <summary>
		/// 注釈の追加と変更を許可するなら、真
		/// </summary>
		public bool Annotation { get; set; } = true;
	}
}
