namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Thin wrapper; writing Scan0 changes the wrapped GDI+ BitmapData itself.
	/// </summary>
	public sealed class BitmapData {
		internal System.Drawing.Imaging.BitmapData source;

		internal BitmapData(System.Drawing.Imaging.BitmapData source) {
			this.source = source;
		}

		// Summary:
		//     Gets or sets the address of the first pixel data in the bitmap. This can also
		//     be thought of as the first scan line in the bitmap.
		//
		// Returns:
		//     An integer that represents the address of the first pixel data in the bitmap.
		public nint Scan0 { get { return source.Scan0; } set { source.Scan0 = value; } }
	}

}
