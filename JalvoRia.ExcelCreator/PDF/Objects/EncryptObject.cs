/*
 * Builds the encryption dictionary of the standard security handler and encrypts object data with
 * RC4. The caller sets the passwords, the method, the permissions and FileId, then calls MakeKey,
 * which fills the O and U entries, the /P value and the file key. Crypt and Dictionary both read
 * that state, so they work only after MakeKey has run. Crypt derives a separate key for each
 * object number from the file key, and Dictionary writes out the values MakeKey stored.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using JalvoRia.ExcelCreator;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Encryption dictionary of the standard security handler (RC4): passwords, method and
    /// permissions. RC4_40BIT is revision 2 (40-bit key), RC4_128 revision 3 (128-bit key).
    /// Without an owner password the user password serves as both.
    /// </summary>
    internal class EncryptObject
    {
        /// <summary>
        /// Fixed 32-byte table that Pad appends after any password shorter than 32 bytes, and from
        /// which the U entry is computed.
        /// </summary>
        private static readonly byte[] padding =
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };

        private string ownerPassword;
        private string userPassword;
        private PdfEncryptionType encryptionType = PdfEncryptionType.RC4_128;
        private PdfPermit permit;
        /// <summary>
        /// File key: the first KeyLength bytes of the last MD5 hash in MakeKey, so 5 bytes for
        /// revision 2 and 16 for revision 3.
        /// </summary>
        private byte[] key;
        private byte[] owner;
        /// <summary>
        /// Both O and U are 32 bytes; for revision 3 the last 16 bytes of user stay zero.
        /// </summary>
        private byte[] user;
        /// <summary>
        /// Computed once in MakeKey, so the value hashed into the key is the same one Dictionary
        /// writes.
        /// </summary>
        private int permissions;

        internal EncryptObject()
        {
        }

        /// <summary> First part of the document's file identifier (set by the document). </summary>
        internal byte[] FileId { get; set; }

        internal string OwnerPassword
        {
            set { ownerPassword = value; }
        }

        internal string UserPassword
        {
            set { userPassword = value; }
        }

        internal PdfEncryptionType PDFEncryptionType
        {
            set { encryptionType = value; }
        }

        /// <summary>
        /// What a reader may do without the owner password; null permits everything.
        /// </summary>
        internal PdfPermit PDFPermit
        {
            set { permit = value; }
        }

        private int Revision
        {
            // Any type other than RC4_40BIT, including the default RC4_128, gives revision 3.
            get { return encryptionType == PdfEncryptionType.RC4_40BIT ? 2 : 3; }
        }

        private int KeyLength
        {
            get { return Revision == 2 ? 5 : 16; }
        }

        /// <summary>
        /// The /P value: bits 3 to 6 print, modify, copy and annotate; revision 3 also sets bits 9
        /// to 12 (fill in forms, extract for accessibility, assemble, print in high quality) with
        /// the permission they belong to. The reserved bits are 1.
        /// </summary>
        private int Permissions()
        {
            PdfPermit allowed = permit ?? new PdfPermit();
            // Every bit starts set; the permission bits are then cleared so that only the granted
            // permissions turn them back on.
            uint p = 0xFFFFFFFF;
            p &= ~0x3Fu;
            if (Revision == 3)
            {
                p &= ~0xF00u;
            }
            if (allowed.Print)
            {
                p |= 0x4 | (Revision == 3 ? 0x800u : 0);
            }
            if (allowed.Modify)
            {
                p |= 0x8 | (Revision == 3 ? 0x400u : 0);
            }
            if (allowed.Copy)
            {
                p |= 0x10 | (Revision == 3 ? 0x200u : 0);
            }
            if (allowed.Annotation)
            {
                p |= 0x20 | (Revision == 3 ? 0x100u : 0);
            }
            // The unchecked cast writes the high bits as a negative int. Example: revision 3 with
            // only Print gives 0xFFFFF8C4, which becomes -1852.
            return unchecked((int)p);
        }

        private static byte[] Pad(string password)
        {
            byte[] result = new byte[32];
            // Code page 28591 turns each character into one byte; a null password is padded like
            // an empty one.
            byte[] text = Encoding.GetEncoding(28591).GetBytes(password ?? "");
            // Passwords longer than 32 bytes are cut off; a 5-byte password keeps its 5 bytes
            // followed by the first 27 bytes of the table.
            int length = Math.Min(32, text.Length);
            Array.Copy(text, result, length);
            Array.Copy(padding, 0, result, length, 32 - length);
            return result;
        }

        private static byte[] Md5(params byte[][] parts)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Hashes the parts in order as one message and needs at least one part; the last
                // part goes through TransformFinalBlock so that Hash is set.
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    md5.TransformBlock(parts[i], 0, parts[i].Length, null, 0);
                }
                md5.TransformFinalBlock(parts[parts.Length - 1], 0, parts[parts.Length - 1].Length);
                return md5.Hash;
            }
        }

        private static byte[] Rc4(byte[] key, byte[] data)
        {
            byte[] s = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
            }
            // RC4 key schedule: permutes the 256-byte state using the key bytes, repeating the key
            // as needed.
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xff;
                byte t = s[i];
                s[i] = s[j];
                s[j] = t;
            }
            byte[] result = new byte[data.Length];
            // Generates the keystream and XORs it with the data, so the same call both encrypts
            // and decrypts.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xff;
                j = (j + s[i]) & 0xff;
                byte t = s[i];
                s[i] = s[j];
                s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xff]);
            }
            return result;
        }

        private byte[] Truncate(byte[] data, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, result, length);
            return result;
        }

        /// <summary>
        /// Works out the O and U entries and the file key (PDF reference, algorithms 3.2 to 3.5).
        /// </summary>
        internal void MakeKey()
        {
            int n = KeyLength;
            // An empty or null owner password falls back to the user password, so O is then built
            // from the user password alone.
            string ownerText = string.IsNullOrEmpty(ownerPassword) ? userPassword : ownerPassword;
            permissions = Permissions();

            byte[] hash = Md5(Pad(ownerText));
            if (Revision == 3)
            {
                // Revision 3 hashes the first n bytes 50 more times.
                for (int i = 0; i < 50; i++)
                {
                    hash = Md5(Truncate(hash, n));
                }
            }
            byte[] ownerKey = Truncate(hash, n);
            owner = Rc4(ownerKey, Pad(userPassword));
            if (Revision == 3)
            {
                // Revision 3 runs RC4 19 more times, with the owner key XORed bytewise by the
                // round number 1 to 19.
                for (int i = 1; i <= 19; i++)
                {
                    owner = Rc4(XorKey(ownerKey, i), owner);
                }
            }

            // /P is hashed as four little-endian bytes whatever the byte order of the machine.
            byte[] p = BitConverter.GetBytes(permissions);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(p);
            }
            // FileId must be set before MakeKey runs, because it is the last part hashed into the
            // file key.
            hash = Md5(Pad(userPassword), owner, p, FileId);
            if (Revision == 3)
            {
                for (int i = 0; i < 50; i++)
                {
                    hash = Md5(Truncate(hash, n));
                }
            }
            key = Truncate(hash, n);

            if (Revision == 2)
            {
                user = Rc4(key, padding);
            }
            else
            {
                // Revision 3 hashes the table together with FileId, encrypts the hash 20 times,
                // and keeps 16 bytes followed by 16 zero bytes.
                byte[] value = Rc4(key, Md5(padding, FileId));
                for (int i = 1; i <= 19; i++)
                {
                    value = Rc4(XorKey(key, i), value);
                }
                user = new byte[32];
                Array.Copy(value, user, 16);
            }
        }

        private static byte[] XorKey(byte[] key, int value)
        {
            byte[] result = new byte[key.Length];
            for (int i = 0; i < key.Length; i++)
            {
                result[i] = (byte)(key[i] ^ value);
            }
            return result;
        }

        /// <summary>
        /// Encrypts (or decrypts) the strings or stream data of an object with the object's key.
        /// </summary>
        internal byte[] Crypt(byte[] data, int number)
        {
            // Key input is the low three bytes of the object number, little-endian, then two zero
            // bytes for generation 0. Example: object 300 (0x12C) gives 2C 01 00 00 00.
            byte[] extra = { (byte)number, (byte)(number >> 8), (byte)(number >> 16), 0, 0 };
            byte[] objectKey = Md5(key, extra);
            // The key is the file key plus 5 bytes, capped at 16: 10 bytes for revision 2 and 16
            // for revision 3.
            return Rc4(Truncate(objectKey, Math.Min(key.Length + 5, 16)), data);
        }

        internal string Dictionary()
        {
            // Writes /V 1 with revision 2 and /V 2 with revision 3; /Length is the key size in
            // bits, 40 or 128.
            return "<< /Filter /Standard /V " + (Revision == 2 ? 1 : 2) + " /R " + Revision + " /Length " + (KeyLength * 8) +
                " /O " + Writer.Hex(owner) + " /U " + Writer.Hex(user) + " /P " + permissions + " >>";
        }
    }
}
