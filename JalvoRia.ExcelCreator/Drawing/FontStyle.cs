/*
 * Font style flags combined by bitwise OR, with Regular as zero, meaning no flag set.
 */
namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.FontStyle と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	[System.Flags]
	public enum FontStyle {
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}
}
