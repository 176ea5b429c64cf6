namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// OLE 複合ファイルの操作方法（既定の Compound はこのライブラリ自身の実装を使う）
	/// </summary>
	internal enum OperationMode {
		/// <summary>JalvoRia.Ole.CompoundFile を使う</summary>
		Compound = 0,
		/// <summary>ole32 を使う</summary>
		Native = 1
	}
}
