/*
 * Holds a stream's raw bytes as a chain of sectors, each UserDefinedDataSector keeping one byte
 * buffer. UserDefinedData copies data into a single sector, gathers all sectors into one array, or
 * spreads one array across the sectors in order.
 */
using System;

namespace JalvoRia.Ole.CompoundFile
{
    internal class UserDefinedData : SectorChain<UserDefinedDataSector>
    {
        internal void SetBytes(int sectorIndex, byte[] bytes, long index, long length)
        {
            // Copies into the start of the chosen sector's buffer, so length must not exceed that
            // buffer.
            Array.Copy(bytes, index, this[sectorIndex].Bytes, 0, length);
        }

        internal byte[] GetAllBytes()
        {
            // Joins the sector buffers in chain order, so three 512-byte sectors give 1536 bytes.
            // Each buffer must hold at least SectorSize bytes.
            byte[] bytes = new byte[SectorSize * Count];

            for (int i = 0; i < Count; i++)
                Array.Copy(this[i].Bytes, 0, bytes, i * SectorSize, SectorSize);

            return bytes;
        }

        internal void SetAllBytes(byte[] bytes)
        {
            // Fills sectors from the start in SectorSize steps. With 512-byte sectors, 1000 bytes
            // fill sector 0 and the first 488 bytes of sector 1, leaving the tail of sector 1
            // unchanged. The chain must already have enough sectors.
            for (int i = 0; i < bytes.Length; i += SectorSize)
                Array.Copy(bytes, i, this[i / SectorSize].Bytes, 0, Math.Min(SectorSize, bytes.Length - i));
        }

        internal int ByteCount
        {
            get { return Count * SectorSize; }
        }
    }

    internal class UserDefinedDataSector : Sector
    {
        internal byte[] Bytes
        {
            get { return bytes; }
            set { bytes = value; }
        }

        public override byte[] GetBytes()
        {
            // Returns a copy, so callers cannot change the stored buffer through it.
            return (byte[])bytes.Clone();
        }

        public override void SetBytes(byte[] bytes, int index, int length)
        {
            // Replaces the buffer with one of exactly length bytes.
            this.bytes = new byte[length];
            Array.Copy(bytes, index, this.bytes, 0, length);
        }

        internal override void Initialize()
        {
            // New sectors start as Size zero bytes.
            this.bytes = new byte[Size];
        }

        private byte[] bytes;
    }
}
