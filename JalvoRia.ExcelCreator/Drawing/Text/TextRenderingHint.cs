/*
 * Text rendering hints numbered 0 to 5; SystemDefault is 0, which is also the default value.
 */
namespace JalvoRia.Drawing.Text {
	/// <summary>
	/// System.Drawing.Text.TextRenderingHint と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum TextRenderingHint {
		SystemDefault = 0,
		SingleBitPerPixelGridFit = 1,
		SingleBitPerPixel = 2,
		AntiAliasGridFit = 3,
		AntiAlias = 4,
		ClearTypeGridFit = 5
	}
}
