/*
 * Rotate and flip combinations in which sixteen names share eight numbers, 0 to 7, each used
 * twice; for example, RotateNoneFlipNone equals Rotate180FlipXY.
 */
namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.RotateFlipType と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum RotateFlipType {
		RotateNoneFlipNone = 0,
		Rotate90FlipNone = 1,
		Rotate180FlipNone = 2,
		Rotate270FlipNone = 3,
		RotateNoneFlipX = 4,
		Rotate90FlipX = 5,
		Rotate180FlipX = 6,
		Rotate270FlipX = 7,
		RotateNoneFlipY = 6,
		Rotate90FlipY = 7,
		Rotate180FlipY = 4,
		Rotate270FlipY = 5,
		RotateNoneFlipXY = 2,
		Rotate90FlipXY = 3,
		Rotate180FlipXY = 0,
		Rotate270FlipXY = 1
	}
}
