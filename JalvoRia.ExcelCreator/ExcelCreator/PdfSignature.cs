namespace JalvoRia.ExcelCreator {

	using System;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// PDF のデジタル署名の設定
	/// </summary>
	public class PdfSignature {
		/// <summary>
		/// 署名のために確保する領域のバイト数
		/// </summary>
		public int Capacity { get; set; } = 16384;

		/// <summary>
		/// 署名に使う証明書 (PKCS#12) のバイナリ
		/// </summary>
		public byte[] CertificateData { get; set; }

		/// <summary>
		/// 証明書のパスワード
		/// </summary>
		public string CertificatePassword { get; set; }

		/// <summary>
		/// 署名に使う Windows の証明書ストアの証明書
		/// </summary>
		public X509Certificate2 WindowsCertificate { get; set; }

		/// <summary>
		/// 署名者の連絡先
		/// </summary>
		public string Contact { get; set; }

		/// <summary>
		/// 署名の日時 (DateTime.MinValue は署名した時刻)
		/// </summary>
		public DateTime Date { get; set; } = DateTime.MinValue;

		/// <summary>
		/// 署名の理由
		/// </summary>
		public string Reason { get; set; }

		/// <summary>
		/// 署名した場所
		/// </summary>
		public string Location { get; set; }

		/// <summary>
		/// タイムスタンプサーバーの URL (空ならタイムスタンプなし)
		/// </summary>
		public string TimeStampUrl { get; set; }

		/// <summary>
		/// タイムスタンプサーバーのユーザー名
		/// </summary>
		public string TimeStampUser { get; set; }

		/// <summary>
		/// タイムスタンプサーバーのパスワード
		/// </summary>
		public string TimeStampPassword { get; set; }

		/// <summary>
		/// Copies every setting. The certificate objects are shared with the source, not cloned.
		/// No signature (PdfCreator's default) stays null.
		/// </summary>
		public static PdfSignature Copy(PdfSignature source) {
			return source == null ? null : (PdfSignature)source.MemberwiseClone();
		}

		/// <summary>
		/// A PDF is signed when an external signing handler is attached or a certificate is set.
		/// </summary>
		public static bool IsAction(PdfSignature signature, PdfSignatureExternalOperationEventHandler externalOperation) {
			if (signature == null) {
				return false;
			}
			return externalOperation != null
				|| (signature.CertificateData != null && signature.CertificateData.Length > 0)
				|| signature.WindowsCertificate != null;
		}
	}
}
