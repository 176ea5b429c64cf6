/*
 * Metafile frame units numbered 2 to 7, so zero, the default value, names no member here.
 */
namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// System.Drawing.Imaging.MetafileFrameUnit と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum MetafileFrameUnit {
		Pixel = 2,
		Point = 3,
		Inch = 4,
		Document = 5,
		Millimeter = 6,
		GdiCompatible = 7
	}
}
