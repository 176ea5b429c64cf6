using JalvoRia.ExcelCreator;
using JalvoRia.Compression.Libs.zlib;
using JalvoRia.Xlsx;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// xlsxの情報
	/// </summary>
	internal class XmlsEntry : XlsxDisposable {
		/// <summary>
		/// Zipの使用
		/// </summary>
		internal string fullName;

		/// <summary>
		/// Zipの使用（予備情報）
		/// </summary>
		internal string fileName;

		/// <summary>
		/// Zipの情報
		/// </summary>
		internal unz_file_info fileInfo = new unz_file_info();

		/// <summary>
		/// Zipのデータ（メモリ取得する場合）
		/// </summary>
		internal byte[] fileData;

		/// <summary>
		/// Zipのデータサイズ（メモリ取得する場合）
		/// </summary>
		internal uint fileDataSize;

		/// <summary>
		/// XML情報
		/// </summary>
		internal XlsxXml xlsxXml = new XlsxXml();

		/// <summary>
		/// 作成場所
		/// </summary>
		internal string temporaryPath;

		/// <summary>
		/// Sheet要素（別Streamに出力する）
		/// </summary>
		internal TemporaryFile searchStream;

		/// <summary>
		/// Sheet要素を別ファイルに書き出すかどうか
		/// </summary>
		internal StreamMode streamMode;

		public XmlsEntry() {
			// Deflate by default, so entries created in code are compressed on save. LoadXlsx
			// replaces fileInfo with the one read from the zip.
			fileInfo.compression_method = 8; /* Z_DEFLATED */
		}


		protected override void Dispose(bool disposing) {

			if (!disposed) {

				if (disposing) {
					// temporaryFile may be shared with another XlsxXml through CopyTo; it is
					// disposed here regardless.
					if (this.xlsxXml != null
					 && this.xlsxXml.temporaryFile != null) {
						this.xlsxXml.temporaryFile.Dispose();
					}
					// searchStream is only ever created together with StreamFiles mode, so this
					// check matches how it was set.
					if (this.streamMode == StreamMode.StreamFiles
					 && this.searchStream != null) {
						this.searchStream.Dispose();
					}
				}

				disposed = true;
			}
		}
	}
}
