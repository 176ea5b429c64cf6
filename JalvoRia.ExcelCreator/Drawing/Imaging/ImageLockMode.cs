/*
 * Bitmap lock modes starting at 1, so zero, the default value, names no member here.
 */
namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// System.Drawing.Imaging.ImageLockMode と同じ値を持つ列挙型。数値のままキャストして受け渡すため、値を変えないこと。
	/// </summary>
	public enum ImageLockMode {
		ReadOnly = 1,
		WriteOnly = 2,
		ReadWrite = 3,
		UserInputBuffer = 4
	}
}
