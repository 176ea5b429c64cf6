namespace JalvoRia.ExcelCreator {

	using System;
	using System.IO;
	using JalvoRia.Drawing;
	using JalvoRia.Drawing.Imaging;

	/// <summary>
	/// 画像のバイナリと、その画像の型
	/// </summary>
	public class ImageBinary {
		internal readonly byte[] imageData;
		internal readonly Type imageType;

		private MemoryStream stream;
		private Image image;

		/// <summary>
		/// 画像のバイナリと型から作ります。
		/// </summary>
		/// <param name="data">画像のバイナリ</param>
		/// <param name="type">画像の型 (Bitmap または Metafile)</param>
		public ImageBinary(byte[] data, Type type) {
			imageData = data;
			imageType = type;
		}

		/// <summary>
		/// Decodes the binary as a Metafile when the type is one, otherwise as a Bitmap. The stream
		/// stays open until CloseImage, because the image reads from it while it is in use.
		/// </summary>
		public Image ReadImage() {
			CloseImage();
			stream = new MemoryStream(imageData);
			if (imageType != null && typeof(Metafile).IsAssignableFrom(imageType)) {
				image = new Metafile(stream);
			} else {
				image = new Bitmap(stream);
			}
			return image;
		}

		/// <summary>
		/// ReadImage で作った画像を破棄します。
		/// </summary>
		public void CloseImage() {
			if (image != null) {
				image.Dispose();
				image = null;
			}
			if (stream != null) {
				stream.Dispose();
				stream = null;
			}
		}
	}
}
