/*
 * Six record classes convert fixed layouts of small integer fields and byte runs to and from byte
 * arrays. SetBytes parses from a buffer at a given offset, reading with XlsBitConverter, and any
 * exception is caught and reported as false, possibly after some fields were already set. GetBytes
 * writes with BitConverter into a new array sized for the output and returns null if writing
 * throws. NAME and XTI also offer Update, which overwrites the base class's data buffer at index
 * and returns at once while data is null, so it is only useful after a parse. EXTERNSHEET holds a
 * list of XTI entries laid out exactly like a lone XTI.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
    /// <summary>
    /// この構造体はNAMEレコードのタイププロパティを表します.
    /// </summary>
    internal class NAME : XlsBase
    {
        /// <summary>
        /// Fields follow the byte layout in order: grbit 2 bytes, chKey and cch 1 each, then cce,
        /// ixals and itab 2 each, making the 10-byte fixed part.
        /// </summary>
        internal ushort grbit;
        internal byte chKey;
        internal byte cch;
        internal ushort cce;
        internal ushort ixals;
        internal ushort itab;
        /// <summary>
        /// After SetBytes or the parameterless constructor etcs is 4 bytes; rgch holds all bytes
        /// left after it and stays null until SetBytes runs.
        /// </summary>
        internal byte[] etcs;
        internal byte[] rgch;

        internal const byte RECORD_SIZE = 15;

        /// <summary>
        /// Leaves rgch null, so GetBytes on a new instance emits 14 bytes: the 10 fixed bytes plus
        /// the 4 zero bytes of etcs.
        /// </summary>
        public NAME()
        {
            etcs = new byte[4];
        }
        public NAME(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public NAME(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }


        internal override byte[] GetBytes()
        {
            // Size is the 10-byte fixed part plus the optional extra and name bytes, matching
            // exactly what is written below.
            int size = 10 + (etcs != null ? etcs.Length : 0) + (rgch != null ? rgch.Length : 0);
            using (var byteStream
                = new MemoryStream(new byte[size], 0, size, true, true))
            {
                try
                {

                    byteStream.Write(BitConverter.GetBytes(grbit), 0, 2);
                    byteStream.WriteByte(chKey);
                    byteStream.WriteByte(cch);
                    byteStream.Write(BitConverter.GetBytes(cce), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(ixals), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(itab), 0, 2);
                    if (etcs != null)
                        byteStream.Write(etcs, 0, etcs.Length);
                    if (rgch != null)
                        byteStream.Write(rgch, 0, rgch.Length);

                    // GetBuffer hands back the whole backing array, which equals the written bytes
                    // because it was sized to match; e.g. 4 extra and 5 name bytes give 19 bytes.
                    return byteStream.GetBuffer();
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Writes the fields back in place into the shared data buffer at the offset recorded when
        /// the record was read; rgch and etcs must not have grown, or Array.Copy throws past the
        /// buffer end.
        /// </summary>
        internal void Update()
        {
            if (data == null) return;
            int offset = index;
            Array.Copy(BitConverter.GetBytes(grbit), 0, data, offset, 2);
            offset += 2;
            data[offset++] = chKey;
            data[offset++] = cch;
            Array.Copy(BitConverter.GetBytes(cce), 0, data, offset, 2);
            offset += 2;
            Array.Copy(BitConverter.GetBytes(ixals), 0, data, offset, 2);
            offset += 2;
            Array.Copy(BitConverter.GetBytes(itab), 0, data, offset, 2);
            offset += 2;
            // Uses the current etcs and rgch lengths, so the write-back spans the same bytes that
            // GetBytes would produce for these fields.
            Array.Copy(etcs, 0, data, offset, etcs.Length);
            offset += etcs.Length;
            Array.Copy(rgch, 0, data, offset, rgch.Length);
        }

        internal override bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }

        internal override bool SetBytes(byte[] bytes, int index)
        {
            // The base call records the source buffer and offset used later by Update.
            base.SetBytes(bytes, index);
            try
            {
                // The parameter index shadows the field and is advanced only locally, so the index
                // field is not moved past the start of the record by this method.
                grbit = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                chKey = bytes[index++];
                cch = bytes[index++];
                cce = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                ixals = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                itab = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                // A buffer that ends before these 4 bytes throws into the catch, leaving the
                // earlier fields set and returning false.
                etcs = new byte[4];
                for (int i = 0; i < etcs.Length; i++)
                    etcs[i] = bytes[index++];
                // Everything after the 4 extra bytes is taken as the name, so trailing bytes of
                // the record are included; the division by 1 does not change the count.
                rgch = new byte[(bytes.Length - index) / 1];
                for (int i = 0; i < rgch.Length; i++)
                    rgch[i] = bytes[index++];



                // E.g. 20 bytes read from offset 0: the fixed fields end at 10 and etcs at 14, so
                // rgch receives the last 6 bytes.
                return true;
            }
            catch { return false; }
        }
    }
    /// <summary>
    /// この構造体はXTIレコードのタイププロパティを表します.
    /// </summary>
    internal class XTI : XlsBase
    {
        /// <summary>
        /// Three 16-bit values, 6 bytes in the order iSUPBOOK, itabFirst, itabLast; EXTERNSHEET
        /// writes each of its entries in the same order.
        /// </summary>
        internal ushort iSUPBOOK;
        internal ushort itabFirst;
        internal ushort itabLast;

        internal const byte RECORD_SIZE = 6;

        public XTI()
        {
        }
        public XTI(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public XTI(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }

        /// <summary>
        /// Builds an entry directly from values instead of parsing it from bytes.
        /// </summary>
        public XTI(UInt16 iSUPBOOK, UInt16 itabFirst, UInt16 itabLast)
        {
            this.iSUPBOOK = iSUPBOOK;
            this.itabFirst = itabFirst;
            this.itabLast = itabLast;
        }

        internal override byte[] GetBytes()
        {
            // The 6-byte array is filled exactly, so GetBuffer returns only the written bytes.
            using (var byteStream = new MemoryStream(new byte[6], 0, 6, true, true))
            {
                try
                {

                    byteStream.Write(BitConverter.GetBytes(iSUPBOOK), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(itabFirst), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(itabLast), 0, 2);

                    return byteStream.GetBuffer();
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Only the sheet range is written back; the first two bytes (iSUPBOOK) are skipped and
        /// stay as read.
        /// </summary>
        internal void Update()
        {
            if (data == null) return;
            int offset = index;
            offset += 2;
            Array.Copy(BitConverter.GetBytes(itabFirst), 0, data, offset, 2);
            offset += 2;
            Array.Copy(BitConverter.GetBytes(itabLast), 0, data, offset, 2);
        }

        internal override bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }

        internal override bool SetBytes(byte[] bytes, int index)
        {
            base.SetBytes(bytes, index);
            try
            {
                // Reads at index, index+2 and index+4; an exception from any read returns false
                // with the earlier fields already set.
                iSUPBOOK = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                itabFirst = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                itabLast = XlsBitConverter.ToUInt16(bytes, index);

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Copies the three values into an existing destination, which must be non-null; the
        /// reference itself is not replaced.
        /// </summary>
        internal void CopyTo(ref XTI destination)
        {
            destination.iSUPBOOK = iSUPBOOK;
            destination.itabFirst = itabFirst;
            destination.itabLast = itabLast;

        }

    }
    /// <summary>
    /// この構造体はEXTERNSHEETレコードのタイププロパティを表します.
    /// </summary>
    internal class EXTERNSHEET : XlsBase
    {

        /// <summary>
        /// cXTI is the entry count read from the record; after a full parse rgXTI has exactly that
        /// many entries.
        /// </summary>
        internal ushort cXTI;
        internal XTI[] rgXTI;

        internal const byte RECORD_SIZE = 2;

        /// <summary>
        /// Leaves rgXTI null, so it must be assigned before GetBytes, which sizes its buffer from
        /// rgXTI.Length.
        /// </summary>
        public EXTERNSHEET()
        {
        }
        public EXTERNSHEET(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public EXTERNSHEET(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        internal override byte[] GetBytes()
        {
            // Each entry takes 6 bytes after the 2-byte count; e.g. 3 entries give 20 bytes. cXTI
            // is written as stored and is not checked against rgXTI.Length.
            using (var byteStream = new MemoryStream(new byte[2 + 6 * rgXTI.Length], 0, 2 + 6 * rgXTI.Length, true, true))
            {
                try
                {
                    byteStream.Write(BitConverter.GetBytes(cXTI), 0, 2);
                    // Entries are written inline rather than through XTI.GetBytes, keeping the
                    // same field order.
                    foreach (XTI xti in rgXTI)
                    {
                        byteStream.Write(BitConverter.GetBytes(xti.iSUPBOOK), 0, 2);
                        byteStream.Write(BitConverter.GetBytes(xti.itabFirst), 0, 2);
                        byteStream.Write(BitConverter.GetBytes(xti.itabLast), 0, 2);
                    }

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
            // Only the offset is stored; this method does not call the base SetBytes, and the
            // class has no Update.
            this.index = index;
            try
            {

                cXTI = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                // A count larger than the data makes a read throw partway; the method then returns
                // false with rgXTI partly filled.
                rgXTI = new XTI[cXTI];
                // A count of 0 yields an empty array and consumes only the 2 count bytes.
                for (int i = 0; i < cXTI; i++)
                {
                    // Each entry is created with the parameterless XTI constructor and filled from
                    // the next 6 bytes.
                    rgXTI[i] = new XTI();
                    rgXTI[i].iSUPBOOK = XlsBitConverter.ToUInt16(bytes, index);
                    index += 2;
                    rgXTI[i].itabFirst = XlsBitConverter.ToUInt16(bytes, index);
                    index += 2;
                    rgXTI[i].itabLast = XlsBitConverter.ToUInt16(bytes, index);
                    index += 2;
                }


                return true;
            }
            catch { return false; }
        }
    }
    /// <summary>
    /// この構造体はGUTSレコードのタイププロパティを表します.
    /// </summary>
    internal class GUTS : XlsBase
    {

        /// <summary>
        /// Four 16-bit values kept in this order, matching both GetBytes and SetBytes.
        /// </summary>
        internal ushort dxRowGut;
        internal ushort dyColGut;
        internal ushort iRowLevelMac;
        internal ushort iColLevelMac;

        internal const byte RECORD_SIZE = 8;

        public GUTS()
        {
        }
        public GUTS(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public GUTS(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        /// <summary>
        /// Fixed 8-byte record of four 16-bit values.
        /// </summary>
        internal override byte[] GetBytes()
        {
            using (var byteStream = new MemoryStream(new byte[8], 0, 8, true, true))
            {
                try
                {

                    byteStream.Write(BitConverter.GetBytes(dxRowGut), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(dyColGut), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(iRowLevelMac), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(iColLevelMac), 0, 2);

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
            // Stores the start offset only; the parameter is then advanced locally through offsets
            // +0, +2, +4 and +6.
            this.index = index;
            try
            {
                dxRowGut = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                dyColGut = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                iRowLevelMac = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                iColLevelMac = XlsBitConverter.ToUInt16(bytes, index);

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Copies all four values into an existing destination, which must be non-null.
        /// </summary>
        internal void CopyTo(ref GUTS destination)
        {
            destination.dxRowGut = dxRowGut;
            destination.dyColGut = dyColGut;
            destination.iRowLevelMac = iRowLevelMac;
            destination.iColLevelMac = iColLevelMac;

        }

    }
    /// <summary>
    /// この構造体はPALETTEレコードのタイププロパティを表します.
    /// </summary>
    internal class PALETTE : XlsBase
    {

        /// <summary>
        /// ccv is kept as read but sets none of the sizes used; rgch is a 256-byte table allocated
        /// with each object.
        /// </summary>
        internal ushort ccv;
        internal byte[] rgch = new byte[256];

        /// <summary>
        /// Equals the 2-byte count plus the 256-byte table that GetBytes writes.
        /// </summary>
        internal const short RECORD_SIZE = 258;

        public PALETTE()
        {
        }
        public PALETTE(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public PALETTE(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        internal override byte[] GetBytes()
        {
            // Always 258 bytes: 2-byte count plus the 256-byte colour table, regardless of ccv.
            using (var byteStream = new MemoryStream(new byte[258], 0, 258, true, true))
            {
                try
                {
                    byteStream.Write(BitConverter.GetBytes(ccv), 0, 2);
                    byteStream.Write(rgch, 0, rgch.Length);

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
            // Stores the start offset only; the base SetBytes is not called and the class has no
            // Update.
            this.index = index;
            try
            {
                ccv = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                // Copies at most 256 bytes, fewer if the record is short; untouched entries keep
                // their previous contents.
                Array.Copy(bytes, index, rgch, 0, Math.Min(rgch.Length, bytes.Length - index));

                // E.g. 102 bytes from offset 0 copy 100 table bytes into rgch[0..99]; if exactly 2
                // bytes remain the copy length is 0.
                return true;
            }
            catch { return false; }
        }
    }
    /// <summary>
    /// この構造体はSELECTIONレコードのタイププロパティを表します.
    /// </summary>
    internal class SELECTION : XlsBase
    {

        /// <summary>
        /// pnn is 1 byte and rwAct, colAct, irefAct and cref are 2 bytes each, giving the 9-byte
        /// fixed part.
        /// </summary>
        internal byte pnn;
        internal ushort rwAct;
        internal ushort colAct;
        internal ushort irefAct;
        internal ushort cref;
        /// <summary>
        /// One Rectangle per 6-byte range; it must be non-null before GetBytes, which sizes its
        /// buffer from rgref.Length.
        /// </summary>
        internal System.Drawing.Rectangle[] rgref;

        internal const byte RECORD_SIZE = 9;

        public SELECTION()
        {
        }
        public SELECTION(byte[] bytes)
        {
            SetBytes(bytes);
        }

        public SELECTION(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        internal override byte[] GetBytes()
        {
            // 9 fixed bytes plus 6 per range; Rectangle maps Y/Height to the first and last row
            // and X/Width to the first and last column, not to a size.
            using (var byteStream = new MemoryStream(new byte[9 + rgref.Length * 6], 0, 9 + rgref.Length * 6, true, true))
            {
                try
                {
                    byteStream.WriteByte(pnn);
                    byteStream.Write(BitConverter.GetBytes(rwAct), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(colAct), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(irefAct), 0, 2);
                    // cref is written as stored and is not checked against rgref.Length.
                    byteStream.Write(BitConverter.GetBytes(cref), 0, 2);
                    // E.g. 2 ranges give 9 + 12 = 21 bytes; the casts keep only the low 16 bits of
                    // Y and Height and the low 8 bits of X and Width, so a column of 300 is
                    // written as 44.
                    for (int i = 0; i < rgref.Length; i++)
                    {
                        byteStream.Write(BitConverter.GetBytes((UInt16)rgref[i].Y), 0, 2);
                        byteStream.Write(BitConverter.GetBytes((UInt16)rgref[i].Height), 0, 2);
                        byteStream.WriteByte((byte)rgref[i].X);
                        byteStream.WriteByte((byte)rgref[i].Width);
                    }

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
            // Stores the start offset only; the parameter is then advanced locally through the
            // fixed fields and ranges.
            this.index = index;
            try
            {
                pnn = bytes[index];
                index++;
                rwAct = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                colAct = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                irefAct = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                cref = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;

                // The range count comes from the remaining length, not from cref; a trailing
                // partial entry of under 6 bytes makes the last read throw and returns false.
                rgref = new System.Drawing.Rectangle[(bytes.Length - index) / 6];
                int start = index;
                // The slot number comes from the distance travelled; e.g. 21 bytes from offset 0
                // put index at 9 for rgref[0] and 15 for rgref[1], and 21 ends the loop.
                for (int i; index < bytes.Length; index += 6)
                {
                    i = ((index - start) / 6);
                    // Rectangle is a struct, so the array slots already exist and are filled in
                    // place.
                    rgref[i].Y = XlsBitConverter.ToUInt16(bytes, index);
                    rgref[i].Height = XlsBitConverter.ToUInt16(bytes, index + 2);
                    rgref[i].X = bytes[index + 4];
                    rgref[i].Width = bytes[index + 5];
                }

                return true;
            }
            catch { return false; }
        }
    }
}
