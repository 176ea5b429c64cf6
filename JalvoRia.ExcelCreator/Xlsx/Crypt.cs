/*
 * Decrypts a password-protected workbook held in an OLE compound file and writes the plain zip
 * package to disk. DecryptToPackage reads the EncryptionInfo and EncryptedPackage streams and
 * picks the Agile or Standard path from the version in the first four bytes. Every failure,
 * including a wrong password, becomes false rather than an exception. Both paths stretch the
 * password by salted repeated hashing and check it against an encrypted verifier before touching
 * the package. They then AES-decrypt the package, whose first eight bytes hold the plain length.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// パスワード付きブック（ECMA-376 の暗号化、OLE 複合ファイル）の復号
    /// EncryptionInfo の Agile 形式（4.4）と Standard 形式（x.2, AES）に対応する
    /// </summary>
    internal class Crypt
    {
        /// <summary>
        /// Agile packages are decrypted in chunks of this many bytes, each with its own IV.
        /// </summary>
        private const int SegmentLength = 4096;
        /// <summary>
        /// Iteration count used by the Standard path; the Agile path reads its count from the XML
        /// instead.
        /// </summary>
        private const int StandardSpinCount = 50000;

        /// <summary>
        /// Fixed block keys, each hashed with the stretched password hash in DeriveAgileKey to give
        /// the three separate keys: verifier input, verifier hash and package key.
        /// </summary>
        private static readonly byte[] BlockKeyVerifierInput = { 0xfe, 0xa7, 0xd2, 0x76, 0x3b, 0x4b, 0x9e, 0x79 };
        private static readonly byte[] BlockKeyVerifierValue = { 0xd7, 0xaa, 0x0f, 0x6d, 0x30, 0x61, 0x34, 0x4e };
        private static readonly byte[] BlockKeyEncryptedKey = { 0x14, 0x6e, 0x0b, 0xe7, 0xab, 0xac, 0xd0, 0xd6 };

        /// <summary>
        /// 暗号化されたファイルを復号して、zip（xlsx）ファイルに出力する
        /// </summary>
        internal bool DecryptToPackage(string encryptedFileName, string packageFileName, string password)
        {
            // A null password fails at once; an empty string is still tried.
            if (password == null)
            {
                return false;
            }

            byte[] info;
            byte[] package;

            // A file that cannot be opened or that lacks either stream ends up at the catch and
            // returns false.
            try
            {
                var compoundFile = new JalvoRia.Ole.CompoundFile.CompoundFile();
                var storage = compoundFile.StgOpenStorage(encryptedFileName);
                info = ReadStream(storage, "EncryptionInfo");
                package = ReadStream(storage, "EncryptedPackage");
            }
            catch
            {
                return false;
            }

            // Each stream needs at least 8 bytes: the version header in one, the plain-length
            // prefix in the other.
            if (info == null || package == null || info.Length < 8 || package.Length < 8)
            {
                return false;
            }

            byte[] output;

            try
            {
                // The version is read as two little-endian 16-bit values: 4.4 selects Agile, and
                // minor 2 with major 2 to 4 selects Standard.
                int major = BitConverter.ToUInt16(info, 0);
                int minor = BitConverter.ToUInt16(info, 2);

                if (major == 4 && minor == 4)
                {
                    output = DecryptAgile(info, package, password);
                }
                else if ((major == 2 || major == 3 || major == 4) && minor == 2)
                {
                    output = DecryptStandard(info, package, password);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Malformed headers, bad base64, unknown hash names and invalid AES key lengths
                // all end here as false.
                return false;
            }

            if (output == null)
            {
                return false;
            }

            try
            {
                // Overwrites any existing file at packageFileName.
                File.WriteAllBytes(packageFileName, output);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private static byte[] ReadStream(JalvoRia.Ole.CompoundFile.Storage storage, string name)
        {
            // Reads the whole stream in one call; a short read yields null, which the caller
            // treats as failure.
            var stream = storage.OpenStream(name);
            long size = stream.Stat().CbSize;
            var data = new byte[size];
            uint read;
            stream.Read(data, (uint)size, out read);
            if (read != size)
            {
                return null;
            }
            return data;
        }

        #region Agile

        /// <summary>
        /// Attributes shared by the keyData and encryptedKey elements; the verifier and key-value
        /// fields are filled only for the password key.
        /// </summary>
        private class KeyParams
        {
            internal int saltSize;
            internal int blockSize;
            internal int keyBits;
            internal int hashSize;
            internal string cipherAlgorithm;
            internal string cipherChaining;
            internal string hashAlgorithm;
            internal byte[] saltValue;
            internal int spinCount;
            internal byte[] encryptedVerifierHashInput;
            internal byte[] encryptedVerifierHashValue;
            internal byte[] encryptedKeyValue;
        }

        private static KeyParams ReadKeyParams(XmlReader reader)
        {
            var p = new KeyParams();
            // A missing or unparsable numeric attribute becomes 0, and a missing base64 attribute
            // becomes null.
            p.saltSize = ToInt(reader.GetAttribute("saltSize"));
            p.blockSize = ToInt(reader.GetAttribute("blockSize"));
            p.keyBits = ToInt(reader.GetAttribute("keyBits"));
            p.hashSize = ToInt(reader.GetAttribute("hashSize"));
            p.cipherAlgorithm = reader.GetAttribute("cipherAlgorithm");
            p.cipherChaining = reader.GetAttribute("cipherChaining");
            p.hashAlgorithm = reader.GetAttribute("hashAlgorithm");
            p.saltValue = FromBase64(reader.GetAttribute("saltValue"));
            p.spinCount = ToInt(reader.GetAttribute("spinCount"));
            p.encryptedVerifierHashInput = FromBase64(reader.GetAttribute("encryptedVerifierHashInput"));
            p.encryptedVerifierHashValue = FromBase64(reader.GetAttribute("encryptedVerifierHashValue"));
            p.encryptedKeyValue = FromBase64(reader.GetAttribute("encryptedKeyValue"));
            return p;
        }

        private static int ToInt(string s)
        {
            int v;
            return int.TryParse(s, out v) ? v : 0;
        }

        private static byte[] FromBase64(string s)
        {
            // Malformed base64 throws FormatException, which DecryptToPackage turns into false.
            return string.IsNullOrEmpty(s) ? null : Convert.FromBase64String(s);
        }

        /// <summary>
        /// Parses the XML descriptor, derives the key-encryption keys from the password, confirms
        /// the password, unwraps the package key and then decrypts the package segment by segment,
        /// returning null on any mismatch.
        /// </summary>
        private static byte[] DecryptAgile(byte[] info, byte[] package, string password)
        {
            KeyParams keyData = null;
            KeyParams passwordKey = null;

            // 8バイト目（Version 4 + Reserved 4）以降が XML
            using (var ms = new MemoryStream(info, 8, info.Length - 8))
            {
                var settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                // Prohibiting DTDs keeps the descriptor from declaring entities.
                settings.DtdProcessing = DtdProcessing.Prohibit;

                using (var reader = XmlReader.Create(ms, settings))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        // A later keyData element overwrites an earlier one, but only the first
                        // encryptedKey that carries encryptedKeyValue is kept.
                        if (reader.LocalName == "keyData")
                        {
                            keyData = ReadKeyParams(reader);
                        }
                        else if (reader.LocalName == "encryptedKey" && passwordKey == null
                            && reader.GetAttribute("encryptedKeyValue") != null)
                        {
                            passwordKey = ReadKeyParams(reader);
                        }
                    }
                }
            }

            if (keyData == null || passwordKey == null)
            {
                return null;
            }

            // Only AES in CBC mode is handled; any other combination returns null rather than
            // throwing.
            if (passwordKey.cipherAlgorithm != "AES" || keyData.cipherAlgorithm != "AES"
                || passwordKey.cipherChaining != "ChainingModeCBC" || keyData.cipherChaining != "ChainingModeCBC")
            {
                return null;
            }

            // パスワードから鍵を作る
            byte[] hash;
            using (var h = CreateHash(passwordKey.hashAlgorithm))
            {
                // H0 is hash(salt + UTF-16LE password); each of the spinCount rounds then hashes a
                // 4-byte little-endian counter followed by the previous hash, so round 0 hashes 00
                // 00 00 00 + H0.
                hash = h.ComputeHash(Concat(passwordKey.saltValue, Encoding.Unicode.GetBytes(password)));
                var buffer = new byte[4 + hash.Length];
                for (int i = 0; i < passwordKey.spinCount; ++i)
                {
                    WriteInt32(buffer, 0, i);
                    Buffer.BlockCopy(hash, 0, buffer, 4, hash.Length);
                    hash = h.ComputeHash(buffer);
                }
            }

            // keyBits 256 gives 32-byte keys; DeriveAgileKey cuts the hash to that length or pads
            // it.
            int keyLength = passwordKey.keyBits / 8;
            byte[] verifierInputKey = DeriveAgileKey(passwordKey.hashAlgorithm, hash, BlockKeyVerifierInput, keyLength);
            byte[] verifierValueKey = DeriveAgileKey(passwordKey.hashAlgorithm, hash, BlockKeyVerifierValue, keyLength);
            byte[] encryptedKeyKey = DeriveAgileKey(passwordKey.hashAlgorithm, hash, BlockKeyEncryptedKey, keyLength);
            // The salt is cut to one cipher block, or padded with 0x36 to fill one, and serves as
            // the IV for all three key-encryptor decryptions.
            byte[] iv = FixSize(passwordKey.saltValue, passwordKey.blockSize, 0x36);

            // パスワードの確認
            byte[] verifierInput = AesDecrypt(verifierInputKey, iv, passwordKey.encryptedVerifierHashInput, CipherMode.CBC);
            byte[] verifierHash = AesDecrypt(verifierValueKey, iv, passwordKey.encryptedVerifierHashValue, CipherMode.CBC);
            byte[] inputHash;
            using (var h = CreateHash(passwordKey.hashAlgorithm))
            {
                // Only the first saltSize bytes are hashed, because the decrypted verifier input
                // is a whole number of blocks and can be longer.
                inputHash = h.ComputeHash(verifierInput, 0, passwordKey.saltSize);
            }
            // Only hashSize bytes are compared, since the decrypted hash carries block padding; a
            // mismatch means a wrong password.
            if (!BytesEqual(inputHash, verifierHash, passwordKey.hashSize))
            {
                return null;
            }

            byte[] intermediateKey = AesDecrypt(encryptedKeyKey, iv, passwordKey.encryptedKeyValue, CipherMode.CBC);
            // The decrypted key may be padded to the block size, so it is cut to keyData.keyBits /
            // 8 bytes.
            intermediateKey = FixSize(intermediateKey, keyData.keyBits / 8, 0);

            // パッケージの復号（4096バイトごとに IV を作り直す）
            long size = BitConverter.ToInt64(package, 0);
            // The plain length must be non-negative and no larger than the encrypted stream.
            if (size < 0 || size > package.Length)
            {
                return null;
            }

            var output = new byte[size];
            int offset = 8;
            long written = 0;
            using (var h = CreateHash(keyData.hashAlgorithm))
            {
                for (int segment = 0; written < size && offset < package.Length; ++segment)
                {
                    // Each segment is at most 4096 bytes and is rounded down to whole blocks; a
                    // trailing partial block is dropped and ends the loop.
                    int length = Math.Min(SegmentLength, package.Length - offset);
                    length -= length % keyData.blockSize;
                    if (length <= 0)
                    {
                        break;
                    }

                    var blockKey = new byte[4];
                    // The segment index is written as 4 little-endian bytes, e.g. segment 2 gives
                    // 02 00 00 00, and hashed with the keyData salt to form that segment's IV.
                    WriteInt32(blockKey, 0, segment);
                    byte[] segmentIv = FixSize(h.ComputeHash(Concat(keyData.saltValue, blockKey)), keyData.blockSize, 0x36);

                    var encrypted = new byte[length];
                    Buffer.BlockCopy(package, offset, encrypted, 0, length);
                    byte[] plain = AesDecrypt(intermediateKey, segmentIv, encrypted, CipherMode.CBC);

                    // Copying stops at the plain length, which trims the last segment's padding;
                    // for size 5000, segment 0 copies 4096 bytes and segment 1 copies 904.
                    int copy = (int)Math.Min(plain.Length, size - written);
                    Buffer.BlockCopy(plain, 0, output, (int)written, copy);
                    written += copy;
                    offset += length;
                }
            }

            // If the encrypted data runs out before size bytes have been produced, the result is
            // null.
            return written == size ? output : null;
        }

        private static byte[] DeriveAgileKey(string hashAlgorithm, byte[] hash, byte[] blockKey, int keyLength)
        {
            using (var h = CreateHash(hashAlgorithm))
            {
                // The key is hash(password hash + block key), cut to keyLength or padded with
                // 0x36.
                return FixSize(h.ComputeHash(Concat(hash, blockKey)), keyLength, 0x36);
            }
        }

        /// <summary>
        /// An unlisted name throws NotSupportedException, which DecryptToPackage turns into false.
        /// </summary>
        private static HashAlgorithm CreateHash(string name)
        {
            switch (name)
            {
                case "SHA1": return SHA1.Create();
                case "SHA256": return SHA256.Create();
                case "SHA384": return SHA384.Create();
                case "SHA512": return SHA512.Create();
                case "MD5": return MD5.Create();
                default: throw new NotSupportedException(name);
            }
        }

        #endregion

        #region Standard

        /// <summary>
        /// Parses the binary header and verifier, requires AES with SHA-1, derives the key with a
        /// fixed 50000 SHA-1 rounds, checks the verifier, then decrypts the whole package in ECB
        /// mode.
        /// </summary>
        private static byte[] DecryptStandard(byte[] info, byte[] package, string password)
        {
            int pos = 4;
            pos += 4; // Flags
            // headerSize is the byte length of the header that starts at offset 12; the fields
            // read at header offsets 8, 12, 16 and 20 are the algorithm, hash algorithm, key size
            // and provider type.
            int headerSize = BitConverter.ToInt32(info, pos);
            pos += 4;

            int headerStart = pos;
            var algId = (AlgId)BitConverter.ToInt32(info, headerStart + 8);
            var algHashId = (AlgHashId)BitConverter.ToInt32(info, headerStart + 12);
            int keySize = BitConverter.ToInt32(info, headerStart + 16);
            var providerType = (ProviderType)BitConverter.ToInt32(info, headerStart + 20);
            pos = headerStart + headerSize;

            if (algId != AlgId.AES128 && algId != AlgId.AES192 && algId != AlgId.AES256)
            {
                return null;
            }
            if (algHashId != AlgHashId.SHA1 && algHashId != AlgHashId.Any)
            {
                return null;
            }
            if (providerType != ProviderType.AES && providerType != ProviderType.Any)
            {
                return null;
            }
            if (keySize == 0)
            {
                // A key size of 0 is inferred from the algorithm, e.g. AES192 gives 192 bits.
                keySize = algId == AlgId.AES256 ? 256 : algId == AlgId.AES192 ? 192 : 128;
            }

            // EncryptionVerifier
            int saltSize = BitConverter.ToInt32(info, pos);
            pos += 4;
            var salt = new byte[saltSize];
            Buffer.BlockCopy(info, pos, salt, 0, saltSize);
            pos += saltSize;
            var encryptedVerifier = new byte[16];
            Buffer.BlockCopy(info, pos, encryptedVerifier, 0, 16);
            pos += 16;
            int verifierHashSize = BitConverter.ToInt32(info, pos);
            pos += 4;
            var encryptedVerifierHash = new byte[32];
            // Copies no more than the bytes left in info; any bytes missing from the 32-byte
            // buffer stay zero.
            Buffer.BlockCopy(info, pos, encryptedVerifierHash, 0, Math.Min(32, info.Length - pos));

            // 鍵を作る
            byte[] key;
            using (var sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Concat(salt, Encoding.Unicode.GetBytes(password)));
                var buffer = new byte[4 + hash.Length];
                for (int i = 0; i < StandardSpinCount; ++i)
                {
                    WriteInt32(buffer, 0, i);
                    Buffer.BlockCopy(hash, 0, buffer, 4, hash.Length);
                    hash = sha1.ComputeHash(buffer);
                }
                // After the loop, one more hash is taken with four zero bytes appended.
                hash = sha1.ComputeHash(Concat(hash, new byte[4]));

                // Each hash byte is XORed with 0x36 and 0x5c into two 64-byte buffers, using 0
                // past the end of the hash. Their SHA-1 digests are joined into 40 bytes, of which
                // the first keySize / 8 are kept; AES-128 keeps 16.
                var x1Source = new byte[64];
                var x2Source = new byte[64];
                for (int i = 0; i < 64; ++i)
                {
                    byte b = i < hash.Length ? hash[i] : (byte)0;
                    x1Source[i] = (byte)(0x36 ^ b);
                    x2Source[i] = (byte)(0x5c ^ b);
                }
                byte[] x3 = Concat(sha1.ComputeHash(x1Source), sha1.ComputeHash(x2Source));
                key = FixSize(x3, keySize / 8, 0);
            }

            // パスワードの確認
            byte[] verifier = AesDecrypt(key, null, encryptedVerifier, CipherMode.ECB);
            byte[] verifierHash = AesDecrypt(key, null, encryptedVerifierHash, CipherMode.ECB);
            byte[] calculated;
            using (var sha1 = SHA1.Create())
            {
                calculated = sha1.ComputeHash(verifier);
            }
            // Only verifierHashSize bytes are compared, because the decrypted hash ends in block
            // padding.
            if (!BytesEqual(calculated, verifierHash, verifierHashSize))
            {
                return null;
            }

            long size = BitConverter.ToInt64(package, 0);
            int length = package.Length - 8;
            // ECB works on whole 16-byte blocks, so the data is rounded down, and the plain length
            // must fit in what remains.
            length -= length % 16;
            if (size < 0 || size > length)
            {
                return null;
            }

            var encrypted = new byte[length];
            Buffer.BlockCopy(package, 8, encrypted, 0, length);
            // Decrypts the whole package in one call, unlike the segmented Agile path.
            byte[] plain = AesDecrypt(key, null, encrypted, CipherMode.ECB);

            var output = new byte[size];
            Buffer.BlockCopy(plain, 0, output, 0, (int)size);
            return output;
        }

        #endregion

        /// <summary>
        /// With no padding, any bytes past the last full 16-byte block are ignored, so the output
        /// is the input length rounded down to a multiple of 16. A key of the wrong length throws.
        /// </summary>
        private static byte[] AesDecrypt(byte[] key, byte[] iv, byte[] data, CipherMode mode)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = mode;
                aes.Padding = PaddingMode.None;
                aes.Key = key;
                if (iv != null)
                {
                    aes.IV = iv;
                }

                int length = data.Length - data.Length % 16;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, 0, length);
                }
            }
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var r = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, r, 0, a.Length);
            Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
            return r;
        }

        /// <summary>
        /// 指定の長さに切り詰める、または pad で埋める
        /// </summary>
        private static byte[] FixSize(byte[] data, int size, byte pad)
        {
            var r = new byte[size];
            int n = Math.Min(size, data.Length);
            Buffer.BlockCopy(data, 0, r, 0, n);
            for (int i = n; i < size; ++i)
            {
                r[i] = pad;
            }
            return r;
        }

        private static bool BytesEqual(byte[] a, byte[] b, int length)
        {
            // An array shorter than the compared length counts as unequal rather than throwing.
            if (a.Length < length || b.Length < length)
            {
                return false;
            }
            for (int i = 0; i < length; ++i)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the value little-endian, e.g. 1 becomes 01 00 00 00, the counter and block-index
        /// format both hashing loops use.
        /// </summary>
        private static void WriteInt32(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }
    }
}
