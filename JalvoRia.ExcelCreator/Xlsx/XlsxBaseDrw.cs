namespace JalvoRia.Xlsx {
	/// <summary>
	/// アンカー内の描画オブジェクトの基本。optionParam に図形の種類が入る
	/// (描画オブジェクトでない要素は Unknown)。
	/// </summary>
	internal class XlsxBaseDrw : XlsxBase {
		internal XlsxDrawType optionParam = XlsxDrawType.Unknown;
	}
}
