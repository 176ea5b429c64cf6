/*
 * Names the metafile record kinds, numbered from 3 as the library enum numbers them.
 */
namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// System.Drawing.Imaging.EmfType と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum EmfType {
		EmfOnly = 3,
		EmfPlusOnly = 4,
		EmfPlusDual = 5
	}
}
