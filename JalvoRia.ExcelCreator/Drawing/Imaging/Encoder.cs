namespace JalvoRia.Drawing.Imaging {
	/// <summary>
	/// Only the Quality category is exposed, and the constructor is private, so no other category
	/// can be made.
	/// </summary>
	public sealed class Encoder {
		internal System.Drawing.Imaging.Encoder source;

		// Summary:
		//     Gets an System.Drawing.Imaging.EncoderParameter object that uses the System.Drawing.Imaging.Encoder.Quality
		//     parameter category.
		public static readonly Encoder Quality = new Encoder(System.Drawing.Imaging.Encoder.Quality);

		private Encoder(System.Drawing.Imaging.Encoder source) {
			this.source = source;
		}
	}

}
