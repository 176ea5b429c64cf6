/*
 * Converts a 24-byte record of six 32-bit values in both directions. SetBytes keeps the source
 * buffer and start offset and parses the values in order; GetBytes builds a new 24-byte array from
 * the current values. Update writes those values back over the same 24 bytes of the kept buffer,
 * so it has an effect only after a successful parse has set data.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
    /// <summary>
    /// この構造体はFConnectorRuleレコードのタイププロパティを表します.
    /// </summary>
    internal class FConnectorRule : XlsBase
    {
        internal uint ruid;
        internal uint spidA;
        internal uint spidB;
        internal uint spidC;
        internal uint cptiA;
        internal uint cptiB;
        internal const byte RECORD_SIZE = 24;
        public FConnectorRule()
        {
        }
        public FConnectorRule(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public FConnectorRule(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        internal override byte[] GetBytes()
        {
            // Six 32-bit values written in order, 24 bytes in all; ToArray returns only the bytes
            // written.
            using (var byteStream = new MemoryStream(24))
            {
                try
                {
                    // MemoryStream(24) sets only the starting capacity; the stream grows if more
                    // is written.
                    byteStream.Write(BitConverter.GetBytes(ruid), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(spidA), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(spidB), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(spidC), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(cptiA), 0, 4);
                    byteStream.Write(BitConverter.GetBytes(cptiB), 0, 4);
                    return byteStream.ToArray();
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Overwrites the 24 bytes in place at the offset recorded on read; does nothing when no
        /// source buffer is attached.
        /// </summary>
        internal void Update()
        {
            if (data == null) return;
            int offset = index;
            // Offsets run index, +4, +8, +12, +16 and +20, the same order SetBytes reads them.
            Array.Copy(BitConverter.GetBytes(ruid), 0, data, offset, 4);
            offset += 4;
            Array.Copy(BitConverter.GetBytes(spidA), 0, data, offset, 4);
            offset += 4;
            Array.Copy(BitConverter.GetBytes(spidB), 0, data, offset, 4);
            offset += 4;
            Array.Copy(BitConverter.GetBytes(spidC), 0, data, offset, 4);
            offset += 4;
            Array.Copy(BitConverter.GetBytes(cptiA), 0, data, offset, 4);
            offset += 4;
            Array.Copy(BitConverter.GetBytes(cptiB), 0, data, offset, 4);
        }
        internal override bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }
        /// <summary>
        /// Like the other records, this stores data and index, so Update can write back to the
        /// source buffer.
        /// </summary>
        internal override bool SetBytes(byte[] bytes, int index)
        {
            // A null buffer returns false before data, index or any field is touched, so earlier
            // values stay.
            if (bytes == null) return false;
            data = bytes;
            this.index = index;
            try
            {
                // Any exception during the reads is caught and returns false, by which point data
                // and index already refer to the new buffer.
                ruid = XlsBitConverter.ToUInt32(bytes, index);
                index += 4;
                spidA = XlsBitConverter.ToUInt32(bytes, index);
                index += 4;
                spidB = XlsBitConverter.ToUInt32(bytes, index);
                index += 4;
                spidC = XlsBitConverter.ToUInt32(bytes, index);
                index += 4;
                cptiA = XlsBitConverter.ToUInt32(bytes, index);
                index += 4;
                cptiB = XlsBitConverter.ToUInt32(bytes, index);
                return true;
            }
            catch { return false; }
        }
    }
}
