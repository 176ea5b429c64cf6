namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// Creator.Progress イベントを処理するメソッド
	/// </summary>
	/// <param name="sender">イベントの発生元</param>
	/// <param name="e">進捗情報</param>
	public delegate void CreatorProgressEventHandler( object sender, CreatorProgressEventArgs e );
}
