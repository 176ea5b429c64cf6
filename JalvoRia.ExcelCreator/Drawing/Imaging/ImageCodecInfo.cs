namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Wraps a GDI+ codec entry; MimeType reads and writes through to it.
	/// </summary>
	public sealed class ImageCodecInfo {
		internal System.Drawing.Imaging.ImageCodecInfo source;

		internal ImageCodecInfo(System.Drawing.Imaging.ImageCodecInfo source) {
			this.source = source;
		}

		// Summary:
		//     Gets the array of System.Drawing.Imaging.ImageCodecInfo objects that contains
		//     information about the image encoders built into GDI+.
		//
		// Returns:
		//     Array of ImageCodecInfo objects that contains information about the image encoders
		//     built into GDI+.
		public static ImageCodecInfo[] GetImageEncoders() {
			// Each GDI+ encoder gets a new wrapper, in the same order, on every call.
			var sources = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			var infos = new ImageCodecInfo[sources.Length];
			for (var i = 0; i < sources.Length; i++) {
				infos[i] = new ImageCodecInfo(sources[i]);
			}
			return infos;
		}

		// Summary:
		//     Gets or sets a string that contains the MIME (Multipurpose Internet Mail Extensions)
		//     type associated with this image encoder.
		//
		// Returns:
		//     A string that contains a MIME type.
		public string MimeType { get { return source.MimeType; } set { source.MimeType = value; } }
	}

}
