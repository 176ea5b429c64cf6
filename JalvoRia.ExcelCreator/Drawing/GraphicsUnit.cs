/*
 * Measurement units numbered 0 to 6; World is 0, which is what default(GraphicsUnit) gives.
 */
namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.GraphicsUnit と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum GraphicsUnit {
		World = 0,
		Display = 1,
		Pixel = 2,
		Point = 3,
		Inch = 4,
		Document = 5,
		Millimeter = 6
	}
}
