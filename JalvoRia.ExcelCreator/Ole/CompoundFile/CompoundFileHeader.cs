/*
 * Holds the fixed header of a compound file as separate fields and converts it to and from bytes.
 * GetBytes lays each field end to end in a buffer of Size bytes, and SetBytes reads them back in
 * the same order from a given offset. Both methods must walk the fields in the same order and
 * widths, because neither writes any offsets or tags. The fixed fields take 76 bytes and the 109
 * DIFAT slots take another 436, so the layout fills 512 bytes. SectorSize and MiniSectorSize turn
 * the stored shift exponents into byte counts.
 */
using System;

namespace JalvoRia.Ole.CompoundFile
{
    internal class CompoundFileHeader : Sector
    {
        internal byte[] HeaderSignature
        {
            get { return headerSignature; }
            set { headerSignature = value; }
        }

        internal byte[] HeaderClsid
        {
            get { return headerClsid; }
            set { headerClsid = value; }
        }

        internal ushort MinorVersion
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        internal ushort MajorVersion
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        internal byte[] ByteOrder
        {
            get { return byteOrder; }
            set { byteOrder = value; }
        }

        internal ushort SectorShift
        {
            get { return sectorShift; }
            set { sectorShift = value; }
        }

        internal ushort MiniSectorShift
        {
            get { return miniSectorShift; }
            set { miniSectorShift = value; }
        }

        internal byte[] Reserved
        {
            get { return reserved; }
            set { reserved = value; }
        }

        internal uint NumberOfDirectorySectors
        {
            get { return numberOfDirectorySectors; }
            set { numberOfDirectorySectors = value; }
        }

        internal uint NumberOfFatSectors
        {
            get { return numberOfFatSectors; }
            set { numberOfFatSectors = value; }
        }

        internal uint FirstDirectorySectorLocation
        {
            get { return firstDirectorySectorLocation; }
            set { firstDirectorySectorLocation = value; }
        }

        internal uint TransactionSignatureNumber
        {
            get { return transactionSignatureNumber; }
            set { transactionSignatureNumber = value; }
        }

        internal uint MiniStreamCutoffSize
        {
            get { return miniStreamCutoffSize; }
            set { miniStreamCutoffSize = value; }
        }

        internal uint FirstMiniFatSectorLocation
        {
            get { return firstMiniFatSectorLocation; }
            set { firstMiniFatSectorLocation = value; }
        }

        internal uint NumberOfMiniFatSectors
        {
            get { return numberOfMiniFatSectors; }
            set { numberOfMiniFatSectors = value; }
        }

        internal uint FirstDifatSectorLocation
        {
            get { return firstDifatSectorLocation; }
            set { firstDifatSectorLocation = value; }
        }

        internal uint NumberOfDifatSectors
        {
            get { return numberOfDifatSectors; }
            set { numberOfDifatSectors = value; }
        }

        internal uint[] Difat
        {
            get { return difat; }
            set { difat = value; }
        }

        /// <summary>
        /// Byte-array fields are copied at their own length, so replacing HeaderSignature,
        /// HeaderClsid, ByteOrder or Reserved with an array of another length shifts every
        /// following field. Size must be at least 512 or the DIFAT copy runs past the buffer.
        /// </summary>
        public override byte[] GetBytes()
        {
            var data = new byte[Size];
            int index = 0;

            Array.Copy(headerSignature, 0, data, 0, headerSignature.Length);
            index += headerSignature.Length;

            Array.Copy(headerClsid, 0, data, index, headerClsid.Length);
            index += headerClsid.Length;

            // BitConverter writes in host byte order, so these values come out little-endian, as
            // the format stores them, on little-endian hosts.
            Array.Copy(BitConverter.GetBytes(minorVersion), 0, data, index, 2);
            index += 2;

            Array.Copy(BitConverter.GetBytes(majorVersion), 0, data, index, 2);
            index += 2;

            Array.Copy(byteOrder, 0, data, index, byteOrder.Length);
            index += byteOrder.Length;

            Array.Copy(BitConverter.GetBytes(sectorShift), 0, data, index, 2);
            index += 2;

            Array.Copy(BitConverter.GetBytes(miniSectorShift), 0, data, index, 2);
            index += 2;

            Array.Copy(reserved, 0, data, index, reserved.Length);
            index += reserved.Length;

            // The nine 4-byte counts and locations start at offset 40 (8+16+2+2+2+2+2+6) and end
            // at offset 76.
            Array.Copy(BitConverter.GetBytes(numberOfDirectorySectors), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(numberOfFatSectors), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(firstDirectorySectorLocation), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(transactionSignatureNumber), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(miniStreamCutoffSize), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(firstMiniFatSectorLocation), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(numberOfMiniFatSectors), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(firstDifatSectorLocation), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(numberOfDifatSectors), 0, data, index, 4);
            index += 4;

            // All 109 slots are written whatever NumberOfDifatSectors says. Unused slots go out as
            // stored, which is 0 unless set.
            for (int i = 0; i < difat.Length; i++)
            {
                Array.Copy(BitConverter.GetBytes(difat[i]), 0, data, index, 4);
                index += 4;
            }

            return data;
        }

        /// <summary>
        /// Reads into the existing arrays, so their lengths decide how many bytes each field takes.
        /// The length argument is not consulted, and bytes must hold 512 bytes from index onward.
        /// </summary>
        public override void SetBytes(byte[] bytes, int index, int length)
        {
            int position = index;

            Array.Copy(bytes, position, headerSignature, 0, headerSignature.Length);
            position += headerSignature.Length;

            Array.Copy(bytes, position, headerClsid, 0, headerClsid.Length);
            position += headerClsid.Length;

            minorVersion = BitConverter.ToUInt16(bytes, position);
            position += 2;

            majorVersion = BitConverter.ToUInt16(bytes, position);
            position += 2;

            Array.Copy(bytes, position, byteOrder, 0, byteOrder.Length);
            position += byteOrder.Length;

            sectorShift = BitConverter.ToUInt16(bytes, position);
            position += 2;

            miniSectorShift = BitConverter.ToUInt16(bytes, position);
            position += 2;

            Array.Copy(bytes, position, reserved, 0, reserved.Length);
            position += reserved.Length;

            numberOfDirectorySectors = BitConverter.ToUInt32(bytes, position);
            position += 4;

            numberOfFatSectors = BitConverter.ToUInt32(bytes, position);
            position += 4;

            firstDirectorySectorLocation = BitConverter.ToUInt32(bytes, position);
            position += 4;

            transactionSignatureNumber = BitConverter.ToUInt32(bytes, position);
            position += 4;

            miniStreamCutoffSize = BitConverter.ToUInt32(bytes, position);
            position += 4;

            firstMiniFatSectorLocation = BitConverter.ToUInt32(bytes, position);
            position += 4;

            numberOfMiniFatSectors = BitConverter.ToUInt32(bytes, position);
            position += 4;

            firstDifatSectorLocation = BitConverter.ToUInt32(bytes, position);
            position += 4;

            numberOfDifatSectors = BitConverter.ToUInt32(bytes, position);
            position += 4;

            // Fills all 109 header DIFAT slots, ending at byte 512 of the header.
            for (int i = 0; i < difat.Length; i++)
            {
                difat[i] = BitConverter.ToUInt32(bytes, position);
                position += 4;
            }
        }

        internal override void Initialize()
        {
            // ヘッダーの各項目は CompoundFile が設定するため、ここでは何もしない
        }

        /// <summary>
        /// Sector size is 2 to the power of the shift, so a shift of 9 gives 512 and a shift of 12
        /// gives 4096. A shift of 32 or more wraps, because C# masks int shift counts to five bits.
        /// </summary>
        internal int SectorSize
        {
            get { return 1 << sectorShift; }
        }

        /// <summary>
        /// Same rule for mini sectors: a shift of 6 gives 64 bytes.
        /// </summary>
        internal int MiniSectorSize
        {
            get { return 1 << miniSectorShift; }
        }

        /// <summary>
        /// The fields below are in serialized order, and the array sizes fix the widths of the byte
        /// fields.
        /// </summary>
        private byte[] headerSignature = new byte[8];
        private byte[] headerClsid = new byte[16];
        private ushort minorVersion;
        private ushort majorVersion;
        private byte[] byteOrder = new byte[2];
        private ushort sectorShift;
        private ushort miniSectorShift;
        private byte[] reserved = new byte[6];
        private uint numberOfDirectorySectors;
        private uint numberOfFatSectors;
        private uint firstDirectorySectorLocation;
        private uint transactionSignatureNumber;
        private uint miniStreamCutoffSize;
        private uint firstMiniFatSectorLocation;
        private uint numberOfMiniFatSectors;
        private uint firstDifatSectorLocation;
        private uint numberOfDifatSectors;
        /// <summary>
        /// 109 entries of 4 bytes fill the header's remaining 436 bytes.
        /// </summary>
        private uint[] difat = new uint[109];
    }
}
