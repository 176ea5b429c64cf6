namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// Creator.Error イベントを処理するメソッド
	/// </summary>
	/// <param name="sender">イベントの発生元</param>
	/// <param name="e">エラー情報</param>
	public delegate void CreatorErrorEventHandler( object sender, CreatorErrorEventArgs e );
}
