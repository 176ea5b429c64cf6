namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Metafile wrapper; the shadowing source property casts the base image's GDI+ object back to a
	/// metafile.
	/// </summary>
	public sealed class Metafile : Image {
		/// <summary>
		/// The cast is valid because every constructor passes a GDI+ Metafile to the base.
		/// </summary>
		private new System.Drawing.Imaging.Metafile source { get { return (System.Drawing.Imaging.Metafile)base.source; } }

		internal Metafile(System.Drawing.Imaging.Metafile source) : base(source) {
		}

		/// <summary>
		/// Wraps an enhanced-metafile handle; deleteEmf is passed straight to GDI+.
		/// </summary>
		public Metafile(nint henhmetafile, bool deleteEmf) : base(new System.Drawing.Imaging.Metafile(henhmetafile, deleteEmf)) {
		}

		// Summary:
		//     Initializes a new instance of the System.Drawing.Imaging.Metafile class from the
		//     specified data stream.
		//
		// Parameters:
		//   stream:
		//     System.IO.Stream that contains the data for this System.Drawing.Imaging.Metafile.
		//
		// Exceptions:
		//   System.ArgumentException:
		//     stream does not contain image data.
		public Metafile(System.IO.Stream stream) : base(new System.Drawing.Imaging.Metafile(stream)) {
		}

		//
		// Summary:
		//     Initializes a new instance of the System.Drawing.Imaging.Metafile class from the
		//     specified data stream, specifying the EMF+ type for the new metafile.
		//
		// Parameters:
		//   stream:
		//     System.IO.Stream that contains the data for this System.Drawing.Imaging.Metafile.
		//
		//   referenceHdc:
		//     Windows handle (HDC) to a device context.
		//
		//   type:
		//     One of the System.Drawing.Imaging.EmfType enumeration values.
		public Metafile(System.IO.Stream stream, nint referenceHdc, EmfType type) : base(new System.Drawing.Imaging.Metafile(stream, referenceHdc, (System.Drawing.Imaging.EmfType)type)) {
		}

		/// <summary>
		/// The frame unit is cast to the GDI+ enum, so its values must match the GDI+ values.
		/// </summary>
		public Metafile(System.IO.Stream stream, nint referenceHdc, System.Drawing.RectangleF frameRect, MetafileFrameUnit frameUnit) : base(new System.Drawing.Imaging.Metafile(stream, referenceHdc, frameRect, (System.Drawing.Imaging.MetafileFrameUnit)frameUnit)) {
		}

		/// <summary>
		/// Records onto a new metafile for the device context, with no stream; the enum casts rely
		/// on matching values.
		/// </summary>
		public Metafile(nint referenceHdc, System.Drawing.RectangleF frameRect, MetafileFrameUnit frameUnit, EmfType type) : base(new System.Drawing.Imaging.Metafile(referenceHdc, frameRect, (System.Drawing.Imaging.MetafileFrameUnit)frameUnit, (System.Drawing.Imaging.EmfType)type)) {
		}

		public Metafile(System.IO.Stream stream, nint referenceHdc, System.Drawing.RectangleF frameRect, MetafileFrameUnit frameUnit, EmfType type) : base(new System.Drawing.Imaging.Metafile(stream, referenceHdc, frameRect, (System.Drawing.Imaging.MetafileFrameUnit)frameUnit, (System.Drawing.Imaging.EmfType)type)) {
		}

		// Summary:
		//     Gets the System.Drawing.Imaging.MetafileHeader for this System.Drawing.Imaging.Metafile.
		//
		// Returns:
		//     The System.Drawing.Imaging.MetafileHeader for this System.Drawing.Imaging.Metafile.
		public MetafileHeader GetMetafileHeader() => new MetafileHeader(source.GetMetafileHeader());
	}
}
