namespace JalvoRia.ExcelCreator {

	using System;
	using System.IO;
	using System.Security.Cryptography;

	/// <summary>
	/// RSA 公開鍵 (PEM の "PUBLIC KEY"、X.509 SubjectPublicKeyInfo)
	/// </summary>
	internal class RsaPublicKey {
		private RSAParameters parameters;

		/// <summary>
		/// PEM の文字列から公開鍵を読み込みます。形式が違う場合は例外になります。
		/// </summary>
		/// <param name="pem">PEM の文字列</param>
		internal void Load(string pem) {
			const string begin = "-----BEGIN PUBLIC KEY-----";
			const string end = "-----END PUBLIC KEY-----";
			int start = pem.IndexOf(begin, StringComparison.Ordinal);
			int stop = pem.IndexOf(end, StringComparison.Ordinal);
			if (start < 0 || stop < start) {
				throw new InvalidDataException("No PEM public key.");
			}
			start += begin.Length;
			var der = Convert.FromBase64String(pem.Substring(start, stop - start));

			// SubjectPublicKeyInfo ::= SEQUENCE { SEQUENCE { OID, params }, BIT STRING }, and the
			// bit string holds RSAPublicKey ::= SEQUENCE { INTEGER modulus, INTEGER exponent }.
			int pos = 0;
			ReadHeader(der, ref pos, 0x30);
			int algorithmLength = ReadHeader(der, ref pos, 0x30);
			pos += algorithmLength;
			ReadHeader(der, ref pos, 0x03);
			// The first byte of the bit string counts the unused bits, which is 0 for a key.
			pos++;
			ReadHeader(der, ref pos, 0x30);
			var modulus = ReadInteger(der, ref pos);
			var exponent = ReadInteger(der, ref pos);
			parameters = new RSAParameters { Modulus = modulus, Exponent = exponent };
		}

		/// <summary>
		/// SHA-256 と PKCS#1 v1.5 の署名を検証します。
		/// </summary>
		internal bool Verify(byte[] data, byte[] signature) {
			if (parameters.Modulus == null) {
				return false;
			}
			using (var rsa = new RSACryptoServiceProvider()) {
				rsa.ImportParameters(parameters);
				try {
					return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				} catch (CryptographicException) {
					// A signature of the wrong size is rejected by some runtimes with an exception.
					return false;
				}
			}
		}

		/// <summary>
		/// Reads a DER tag and length, checks the tag and returns the length of the contents.
		/// </summary>
		private static int ReadHeader(byte[] der, ref int pos, byte tag) {
			if (der[pos++] != tag) {
				throw new InvalidDataException("Unexpected DER tag.");
			}
			int length = der[pos++];
			// Lengths of 128 and more use the long form: the low bits count the length bytes.
			if ((length & 0x80) != 0) {
				int count = length & 0x7f;
				length = 0;
				for (int i = 0; i < count; i++) {
					length = (length << 8) | der[pos++];
				}
			}
			return length;
		}

		/// <summary>
		/// DER integers carry a leading zero byte when the top bit is set; RSAParameters wants the
		/// bare big-endian value.
		/// </summary>
		private static byte[] ReadInteger(byte[] der, ref int pos) {
			int length = ReadHeader(der, ref pos, 0x02);
			int offset = pos;
			pos += length;
			while (length > 1 && der[offset] == 0) {
				offset++;
				length--;
			}
			var value = new byte[length];
			Array.Copy(der, offset, value, 0, length);
			return value;
		}
	}
}
