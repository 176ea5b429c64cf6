/*
 * Region combine modes numbered 0 to 5 without gaps; any other integer cast here names no member.
 */
namespace JalvoRia.Drawing.Drawing2D {
	/// <summary>
	/// System.Drawing.Drawing2D.CombineMode と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum CombineMode {
		Replace = 0,
		Intersect = 1,
		Union = 2,
		Xor = 3,
		Exclude = 4,
		Complement = 5
	}
}
