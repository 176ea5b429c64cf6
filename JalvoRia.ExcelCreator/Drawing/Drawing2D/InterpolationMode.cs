/*
 * Image scaling modes numbered -1 to 7; Invalid is the only negative member, and Default is 0,
 * which is what default(InterpolationMode) yields.
 */
namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// System.Drawing.Drawing2D.InterpolationMode と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum InterpolationMode {
		Invalid = -1,
		Default = 0,
		Low = 1,
		High = 2,
		Bilinear = 3,
		Bicubic = 4,
		NearestNeighbor = 5,
		HighQualityBilinear = 6,
		HighQualityBicubic = 7
	}
}
