/*
 * Divides the sectors of a chain into fixed-size chunks. Each MiniStreamSector splits its bytes
 * into pieces of ArrayEntryLength bytes, and MiniStream addresses those pieces across all sectors
 * by one flat index. ArrayEntryLength, the chunk size, is not set in this class.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Ole.CompoundFile
{
    internal class MiniStream : SectorChain<MiniStreamSector>
    {
        internal byte[] GetSector(int index)
        {
            // With 64-byte chunks in 512-byte sectors there are 8 chunks per sector, so chunk 10
            // is sector 1, chunk 2. The returned array is the stored one, so writing into it
            // changes the sector's data.
            return this[Math.DivRem(index, this[0].Sectors.Count, out int SectorIndex)].Sectors[SectorIndex];
        }

        internal int SectorCount
        {
            get { return base.Count * this.ArrayEntryCount; }
        }
        
        internal int ByteCount
        {
            // Counts whole sectors, so it includes chunks that are not yet used.
            get { return base.Count * this.SectorSize; }
        }
    }

    internal class MiniStreamSector : Sector
    {
        internal List<byte[]> Sectors
        {
            get { return sectors; }
            set { sectors = value; }
        }

        public override byte[] GetBytes()
        {
            var data = new byte[Size];

            for (int i = 0; i < sectors.Count; i++)
                Array.Copy(sectors[i], 0, data, i * ArrayEntryLength, ArrayEntryLength);

            return data;
        }

        public override void SetBytes(byte[] bytes, int index, int length)
        {
            sectors = new List<byte[]>();

            // Cuts the given range into chunks of ArrayEntryLength bytes, so length should be a
            // multiple of that size.
            for (int i = index; i < index + length; i += ArrayEntryLength)
            {
                var sector = new byte[ArrayEntryLength];
                Array.Copy(bytes, i, sector, 0, ArrayEntryLength);
                sectors.Add(sector);
            }
        }

        internal override void Initialize()
        {
            sectors = new List<byte[]>();
            
            // Fills the list with Size / ArrayEntryLength zeroed chunks, rounded up.
            for (int i = 0; i < Size; i += ArrayEntryLength)
                sectors.Add(new byte[ArrayEntryLength]);
        }

        private List<byte[]> sectors;
    }
}
