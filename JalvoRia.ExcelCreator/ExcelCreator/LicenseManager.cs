namespace JalvoRia.ExcelCreator {

	using System;
	using System.Text;

	/// <summary>
	/// ライセンスを検証します。
	/// </summary>
	internal class LicenseManager {
		/// <summary>
		/// ライセンスキーの署名を検証する公開鍵
		/// </summary>
		internal RsaPublicKey RsaPublicKey { get; set; }

		/// <summary>
		/// The licence key must be an RSA signature (SHA-256, PKCS#1 v1.5) of the UTF-8 text
		/// "product name, line feed, serial number" that the public key verifies. Anything else,
		/// an empty licence included, is not valid.
		/// </summary>
		/// <returns>有効なら ErrorNo.NO_ERROR、無効なら ErrorNo.ER_FILE_ACCESS</returns>
		internal ErrorNo ValidateLicense(License license) {
			if (RsaPublicKey == null || license == null ||
				string.IsNullOrEmpty(license.SerialNumber) || string.IsNullOrEmpty(license.LicenseKey)) {
				return ErrorNo.ER_FILE_ACCESS;
			}

			byte[] signature;
			try {
				signature = Convert.FromBase64String(license.LicenseKey);
			} catch (FormatException) {
				return ErrorNo.ER_FILE_ACCESS;
			}

			var data = Encoding.UTF8.GetBytes(Product.ProductName + "\n" + license.SerialNumber);
			return RsaPublicKey.Verify(data, signature) ? ErrorNo.NO_ERROR : ErrorNo.ER_FILE_ACCESS;
		}
	}
}
