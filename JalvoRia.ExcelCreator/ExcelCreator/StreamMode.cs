namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// ブックをストリームで扱う方法（Normal 以外では使えない操作がある）
	/// </summary>
	public enum StreamMode {
		/// <summary>通常（ファイル）</summary>
		Normal = 0,
		/// <summary>メモリ上で扱う</summary>
		Memory,
		/// <summary>分割して読み書きする</summary>
		Chunk,
		/// <summary>メモリマップトファイルを使う</summary>
		MemoryMappedFile,
		/// <summary>シートを別のテンポラリファイルに置く</summary>
		StreamFiles,
		/// <summary>zip のままストリームへ出力する</summary>
		zip,
		/// <summary>書き込み専用ストリーム</summary>
		STREAM_WRITE,
		/// <summary>読み書きストリーム</summary>
		ReadWriteStream,
		/// <summary>XPath で参照する</summary>
		RefXpath,
		/// <summary>DataSet から出力する</summary>
		DataSet,
		/// <summary>Web へ出力する</summary>
		Web
	}
}
