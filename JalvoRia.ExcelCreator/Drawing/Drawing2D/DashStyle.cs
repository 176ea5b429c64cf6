/*
 * Pen dash styles numbered 0 to 5; Solid is 0, which is also default(DashStyle).
 */
namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// System.Drawing.Drawing2D.DashStyle と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum DashStyle {
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4,
		Custom = 5
	}
}
