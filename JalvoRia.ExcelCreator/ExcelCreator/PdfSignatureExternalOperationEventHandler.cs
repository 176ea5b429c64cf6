namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// デジタル署名時の外部デジタル署名機能呼出しを処理するメソッド
	/// </summary>
	/// <param name="sender">イベントの発生元</param>
	/// <param name="e">署名対象データと署名済みデータ</param>
	public delegate void PdfSignatureExternalOperationEventHandler( object sender, PdfSignatureExternalOperationEventArgs e );
}
