/*
 * Wraps System.Drawing.Imaging.EncoderParameter; the public constructor builds one from a wrapped
 * Encoder, such as Encoder.Quality, and a long value.
 */
namespace JalvoRia.Drawing.Imaging {
	public sealed class EncoderParameter {
		internal System.Drawing.Imaging.EncoderParameter source;

		internal EncoderParameter(System.Drawing.Imaging.EncoderParameter source) {
			this.source = source;
		}

		public EncoderParameter(Encoder encoder, long value) {
			source = new System.Drawing.Imaging.EncoderParameter(encoder.source, value);
		}
	}

}
