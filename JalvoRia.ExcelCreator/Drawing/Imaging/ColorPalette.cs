namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Thin wrapper; Entries reads straight through to the wrapped GDI+ palette.
	/// </summary>
	public sealed class ColorPalette {
		internal System.Drawing.Imaging.ColorPalette source;

		internal ColorPalette(System.Drawing.Imaging.ColorPalette source) {
			this.source = source;
		}

		// Summary:
		//     Gets an array of colors that make up the color palette.
		//
		// Returns:
		//     An System.Drawing.Color[] that represents the colors in the color palette. Each element
		//     in the array represents one color.
		public System.Drawing.Color[] Entries { get { return source.Entries; } }
	}

}
