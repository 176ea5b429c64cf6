namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Wraps a GDI+ image format and keeps only its GUID, so two instances are equal exactly when
	/// their GUIDs match.
	/// </summary>
	public sealed class ImageFormat {
		private readonly System.Guid _guid;

		// Summary:
		//     Specifies a Windows enhanced metafile (EMF) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Emf { get { return emf; } }
		/// <summary>
		/// Each well-known format is held as a single static instance, so FromSource can hand back
		/// the shared object rather than make a new one.
		/// </summary>
		private static ImageFormat emf = new ImageFormat(System.Drawing.Imaging.ImageFormat.Emf);

		//
		// Summary:
		//     Specifies the Windows bitmap (BMP) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Bmp { get { return bmp; } }
		private static ImageFormat bmp = new ImageFormat(System.Drawing.Imaging.ImageFormat.Bmp);

		//
		// Summary:
		//     Specifies a bitmap image format in which the bitmap is stored in main memory.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat MemoryBmp { get { return memoryBmp; } }
		private static ImageFormat memoryBmp = new ImageFormat(System.Drawing.Imaging.ImageFormat.MemoryBmp);

		//
		// Summary:
		//     Specifies the Graphics Interchange Format (GIF) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Gif { get { return gif; } }
		private static ImageFormat gif = new ImageFormat(System.Drawing.Imaging.ImageFormat.Gif);

		//
		// Summary:
		//     Specifies the Joint Photographic Experts Group (JPEG) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Jpeg { get { return jpg; } }
		private static ImageFormat jpg = new ImageFormat(System.Drawing.Imaging.ImageFormat.Jpeg);

		//
		// Summary:
		//     Specifies the W3C Portable Network Graphics (PNG) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Png { get { return png; } }
		private static ImageFormat png = new ImageFormat(System.Drawing.Imaging.ImageFormat.Png);

		//
		// Summary:
		//     Specifies the Windows metafile (WMF) image format.
		//
		// Returns:
		//     An ImageFormat.ImageFormat.
		public static ImageFormat Wmf { get { return wmf; } }
		private static ImageFormat wmf = new ImageFormat(System.Drawing.Imaging.ImageFormat.Wmf);

		//
		// Summary:
		//     Gets a GUID structure that represents this ImageFormat.ImageFormat.
		//
		// Returns:
		//     A GUID structure that represents this ImageFormat.ImageFormat.
		public System.Guid Guid { get { return _guid; } }

		/// <summary>
		/// Only the GUID is copied; the GDI+ object is not kept after construction.
		/// </summary>
		private ImageFormat(System.Drawing.Imaging.ImageFormat source) {
			_guid = source.Guid;
		}

		//
		// Summary:
		//     Indicates whether the specified object is an ImageFormat.ImageFormat equivalent to
		//     this ImageFormat.ImageFormat.
		//
		// Parameters:
		//   other:
		//     The object to test.
		//
		// Returns:
		//     This method returns true if obj is an ImageFormat.ImageFormat equivalent to this
		//     ImageFormat.ImageFormat; otherwise, false.
		public override bool Equals(object other) {
			var o = other as ImageFormat;
			if (o == null) 
				return false;
			// Equality compares GUIDs only, so a new instance from FromSource equals the matching
			// static one.
			return Guid == o.Guid;
		}

		// Summary:
		//     Converts the specified System.Drawing.Imaging.ImageFormat object to an ImageFormat.ImageFormat
		//     object.
		//
		// Returns:
		//     ImageFormat.ImageFormat object.
		public static ImageFormat FromSource(System.Drawing.Imaging.ImageFormat source) {
			// A null source throws here, because Equals is called on it.
			if (source.Equals(System.Drawing.Imaging.ImageFormat.Png)) {
				return png;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.Bmp)) {
				return bmp;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.Gif)) {
				return gif;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.Emf)) {
				return emf;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.Jpeg)) {
				return jpg;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.Wmf)) {
				return wmf;
			} else if (source.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp)) {
				return memoryBmp;
			}
			// A format outside the known seven gets a new wrapper on every call, so compare with
			// Equals rather than by reference.
			return new ImageFormat(source);
		}
	}

}
