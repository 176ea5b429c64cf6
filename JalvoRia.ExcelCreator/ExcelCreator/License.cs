namespace JalvoRia.ExcelCreator {

	using System;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// ライセンスファイルの内容
	/// </summary>
	/// <remarks>
	/// The file is XML: a root element holding a SerialNumber element and a LicenseKey element.
	/// Loading only reads the two values; LicenseManager.ValidateLicense decides whether they are
	/// valid.
	/// </remarks>
	internal class License {
		/// <summary>
		/// シリアル番号
		/// </summary>
		internal string SerialNumber { get; set; }

		/// <summary>
		/// ライセンスキー (シリアル番号への署名、Base64)
		/// </summary>
		internal string LicenseKey { get; set; }

		/// <summary>
		/// ライセンスファイルを読み込みます。
		/// </summary>
		/// <param name="path">ライセンスファイルの位置</param>
		internal ErrorNo Load(string path) {
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
				return ErrorNo.ER_NO_FOLDER;
			}
			try {
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
					return Load(stream);
				}
			} catch (UnauthorizedAccessException) {
				return ErrorNo.ER_NO_ACCESS;
			} catch (IOException) {
				return ErrorNo.ER_NO_ACCESS;
			}
		}

		/// <summary>
		/// ストリームからライセンスを読み込みます。null は、ライセンスが見つからないエラーです。
		/// </summary>
		/// <param name="stream">ライセンスファイルの内容を格納したストリーム</param>
		internal ErrorNo Load(Stream stream) {
			if (stream == null) {
				return ErrorNo.ER_NO_FOLDER;
			}
			var document = new XmlDocument();
			try {
				document.Load(stream);
			} catch (XmlException) {
				return ErrorNo.ER_FILE_LOAD;
			}
			var serialNumber = document.DocumentElement["SerialNumber"];
			var licenseKey = document.DocumentElement["LicenseKey"];
			// The values are taken only from a complete file, so a failed load keeps the licence
			// loaded before.
			if (serialNumber == null || licenseKey == null) {
				return ErrorNo.ER_FILE_LOAD;
			}
			SerialNumber = serialNumber.InnerText.Trim();
			LicenseKey = licenseKey.InnerText.Trim();
			return ErrorNo.NO_ERROR;
		}
	}
}
