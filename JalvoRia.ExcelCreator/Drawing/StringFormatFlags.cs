/*
 * Text layout flags combined by bitwise OR; each member is a single bit, and some bits, such as
 * 0x8 and 0x10, have no name here.
 */
namespace JalvoRia.Drawing {
	/// <summary>
	/// System.Drawing.StringFormatFlags と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	[System.Flags]
	public enum StringFormatFlags {
		DirectionRightToLeft = 0x00000001,
		DirectionVertical = 0x00000002,
		FitBlackBox = 0x00000004,
		DisplayFormatControl = 0x00000020,
		NoFontFallback = 0x00000400,
		MeasureTrailingSpaces = 0x00000800,
		NoWrap = 0x00001000,
		LineLimit = 0x00002000,
		NoClip = 0x00004000
	}
}
