namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Owns the GDI+ EncoderParameters it creates and releases it in Dispose.
	/// </summary>
	public sealed class EncoderParameters : System.IDisposable {
		internal System.Drawing.Imaging.EncoderParameters source;

		public EncoderParameters(int count) {
			source = new System.Drawing.Imaging.EncoderParameters(count);
		}

		// Summary:
		//     Stores an System.Drawing.Imaging.EncoderParameter object in the System.Drawing.Imaging.EncoderParameter
		//     array.
		//
		// Parameters:
		//   index:
		//     Starting index of the System.Drawing.Imaging.EncoderParameter array.
		//
		//   param:
		//     The System.Drawing.Imaging.EncoderParameter object to be stored.
		public void SetParam(int index, EncoderParameter param) {
			// The index must lie within the count given to the constructor, otherwise the array
			// access throws.
			source.Param[index] = param.source;
		}

		//
		// Summary:
		//     Releases all resources used by this System.Drawing.Imaging.EncoderParameters
		//     object.
		public void Dispose() {
			source.Dispose();
		}
	}

}
