/*
 * Reads and writes a fixed 18-byte TXO record made of grbit, rot, 6 reserved bytes, cchText,
 * cbRuns and 4 reserved bytes. SetBytes parses the fields from an offset in that order, and
 * GetBytes writes them in the same order, so reserved bytes that were read are written back
 * unchanged.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
    /// <summary>
    /// テキスト属性レコードです。
    /// </summary>
    internal class TXO : XlsBase
    {
        internal ushort grbit;
        internal short rot;
        /// <summary>
        /// SetBytes copies into this existing array rather than replacing it, so it stays 6 bytes
        /// long.
        /// </summary>
        internal byte[] rsv = new byte[6];
        internal short cchText;
        internal short cbRuns;
        internal byte[] rsv2 = new byte[4];

        /// <summary>
        /// 18 bytes are 2+2+6+2+2+4.
        /// </summary>
        internal const byte RECORD_SIZE = 18;

        public TXO()
        {
        }

        public TXO(byte[] bytes)
        {
            SetBytes(bytes);
        }

        public TXO(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }




        /// <summary>
        /// 構造体のメンバからレコードのバイト情報を取得します。
        /// </summary>
        /// <returns>
        /// 構造体のレコードに対する情報を返します。
        /// </returns>
        internal override byte[] GetBytes()
        {
            // The stream wraps a fixed array and cannot grow. If rsv or rsv2 were replaced by
            // longer arrays, Write would throw, and the method would return null.
            using (var byteStream = new MemoryStream(new byte[18], 0, 18, true, true))
            {
                try
                {
                    byteStream.Write(BitConverter.GetBytes(grbit), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(rot), 0, 2);
                    byteStream.Write(rsv, 0, rsv.Length);
                    byteStream.Write(BitConverter.GetBytes(cchText), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(cbRuns), 0, 2);
                    byteStream.Write(rsv2, 0, rsv2.Length);

                    return byteStream.GetBuffer();
                }
                catch { return null; }
            }

        }

        /// <summary>
        /// 指定コードのバイト配列をこの構造体に展開し、レコードとして扱います。
        /// </summary>
        /// <param name="bytes">ワークシートのレコード情報 TXOレコード</param>
        /// <returns>展開が成功した場合 true を返します。</returns>
        internal override bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }

        internal override bool SetBytes(byte[] bytes, int index)
        {
            // Keeps the starting offset in the inherited index field, while the local index moves
            // through the record.
            this.index = index;
            try
            {
                grbit = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                rot = XlsBitConverter.ToInt16(bytes, index);
                index += 2;
                Array.Copy(bytes, index, rsv, 0, rsv.Length);
                index += rsv.Length;
                cchText = XlsBitConverter.ToInt16(bytes, index);
                index += 2;
                cbRuns = XlsBitConverter.ToInt16(bytes, index);
                index += 2;
                // If fewer than 18 bytes remain from the offset, a read or copy throws, and false
                // is returned. Fields read before that point keep their new values.
                Array.Copy(bytes, index, rsv2, 0, rsv2.Length);

                return true;
            }
            catch { return false; }
        }
    }
}
