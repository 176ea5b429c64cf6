namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// PDF の暗号化レベル
	/// </summary>
	public enum PdfEncryptionType {
		/// <summary>RC4 40 ビット</summary>
		RC4_40BIT = 0,
		/// <summary>RC4 128 ビット</summary>
		RC4_128 = 1
	}
}
