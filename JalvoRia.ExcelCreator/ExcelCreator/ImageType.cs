namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// PDF に埋め込む画像の形式
	/// </summary>
	public enum ImageType {
		/// <summary>ビットマップ</summary>
		Bmp = 0,
		/// <summary>PNG</summary>
		PNG = 1
	}
}
