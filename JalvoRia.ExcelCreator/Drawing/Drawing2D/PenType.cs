/*
 * Pen fill kinds numbered 0 to 4; SolidColor is 0, so it is the default value.
 */
namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// System.Drawing.Drawing2D.PenType と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum PenType {
		SolidColor = 0,
		HatchFill = 1,
		TextureFill = 2,
		PathGradient = 3,
		LinearGradient = 4
	}
}
