/*
 * Reads and writes an ARRAY record. The record holds a cell range, given as first and last row (2
 * bytes each) and first and last column (1 byte each), then grbit, chn and cce. The
 * variable-length byte array rgce comes last. SetBytes parses the fields in order from an offset,
 * and GetBytes writes them back in the same order, so a parsed record can be written out again.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
    /// <summary>
    /// この構造体はARRAYレコードのタイププロパティを表します.
    /// </summary>
    internal class ARRAY: XlsBase
    {
        internal ushort rwFirst;
        internal ushort rwLast;
        internal byte colFirst;
        internal byte colLast;
        internal short grbit;
        internal int chn;
        internal short cce;
        internal byte[] rgce;

        /// <summary>
        /// 14 is the fixed part: 2+2+1+1+2+4+2 bytes before rgce.
        /// </summary>
        internal const byte RECORD_SIZE = 14;

        public ARRAY()
        {
        }
        public ARRAY(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public ARRAY(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }



        internal override byte[] GetBytes()
        {
            // rgce is read here, outside the try, to size the buffer, so it must be set before
            // calling. The buffer is exactly 14 + rgce.Length bytes; for example, 5 token bytes
            // give 19.
            using (var byteStream = new MemoryStream(new byte[14 + rgce.Length], 0, 14 + rgce.Length, true, true))
            {
                try
                {
                    byteStream.Write(BitConverter.GetBytes(rwFirst), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(rwLast), 0, 2);
                    byteStream.WriteByte(colFirst);
                    byteStream.WriteByte(colLast);
                    byteStream.Write(BitConverter.GetBytes(grbit), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(chn), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(cce), 0, 2);
                    byteStream.Write(rgce, 0, rgce.Length);

                    // GetBuffer is allowed because the stream was made publicly visible. The
                    // buffer is sized exactly, so it holds only the record bytes.
                    return byteStream.GetBuffer();
                }
                catch { return null; }
            }

        }
        internal override bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }
        internal override bool SetBytes(byte[] bytes, int index)
        {
            // Keeps the starting offset in the inherited index field, while the local index
            // advances past each field.
            this.index = index;
            try
            {
                rwFirst = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                rwLast = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                colFirst = bytes[index++];
                colLast = bytes[index++];
                grbit = XlsBitConverter.ToInt16(bytes, index);
                index += 2;
                chn = XlsBitConverter.ToInt32(bytes, index);
                index += 4;
                cce = XlsBitConverter.ToInt16(bytes, index);
                index += 2;
                // rgce is clamped to the bytes that remain. For example, with a 20-byte input at
                // offset 0, index is 14 here, so cce = 10 yields only 6 bytes. A negative cce
                // makes the allocation throw, so the method returns false, and fields read before
                // the failure keep their new values.
                rgce = new byte[Math.Min(cce, bytes.Length - index)];
                Array.Copy(bytes, index, rgce, 0, Math.Min(cce, bytes.Length - index));

                return true;
            }
            catch { return false; }
        }
    }
}
