/*
 * Models a file allocation table split across sectors. Each FatSector holds an array of 4-byte
 * next-sector links, and Fat addresses them as one flat table in which entry n gives the sector
 * that follows sector n in its chain. StandardFat and MiniFat add no members, so they behave the
 * same and differ only by type. Free entries hold 0xFFFFFFFF: new sectors start with that value,
 * and the free counts look for it.
 */
using System;

namespace JalvoRia.Ole.CompoundFile
{
    internal class Fat : SectorChain<FatSector>
    {
        internal uint GetNextSectorInChain(uint index)
        {
            // The divisor is the first sector's entry count. With 128 entries per sector, index
            // 300 reads sector 2, entry 44.
            return this[(int)Math.DivRem(index, this[0].NextSectorInChain.Length, out long fatSectorLocationIndex)].NextSectorInChain[fatSectorLocationIndex];
        }

        internal void SetNextSectorInChain(uint index, uint value)
        {
            this[(int)Math.DivRem(index, this[0].NextSectorInChain.Length, out long fatSectorLocationIndex)].NextSectorInChain[fatSectorLocationIndex] = value;
        }

        internal int NextSectorInChainCount
        {
            get { return Count * ArrayEntryCount; }
        }

        internal int FreeSectorCount
        {
            get
            {
                int count = 0;
                // Scans every entry of every sector on each call, so the cost grows with the size
                // of the table.
                for (uint i = 0; i < NextSectorInChainCount; i++)
                {
                    if (GetNextSectorInChain(i) == 0xFFFFFFFF)
                        count++;
                }
                return count;
            }
        }

        internal bool IsAllFreeSector
        {
            get { return FreeSectorCount == NextSectorInChainCount; }
        }

        internal bool IsNotAllFreeSector
        {
            // True when no entry is free, meaning every slot is in use.
            get { return FreeSectorCount == 0; }
        }
    }

    internal class StandardFat : Fat
    {
    }

    internal class MiniFat : Fat
    {
    }

    internal class FatSector : Sector
    {
        public FatSector()
        {
            ArrayEntryLength = 4;
        }

        internal uint[] NextSectorInChain
        {
            get { return nextSectorInChain; }
            set { nextSectorInChain = value; }
        }

        public override byte[] GetBytes()
        {
            var data = new byte[Size];

            for (int i = 0; i < nextSectorInChain.Length; i++)
                Array.Copy(BitConverter.GetBytes(nextSectorInChain[i]), 0, data, i * ArrayEntryLength, ArrayEntryLength);

            return data;
        }

        public override void SetBytes(byte[] bytes, int index, int length)
        {
            // Entries are read at index plus i*4, and the length argument is not used.
            nextSectorInChain = new uint[ArrayEntryCount];

            for (int i = 0; i < nextSectorInChain.Length; i++)
                nextSectorInChain[i] = BitConverter.ToUInt32(bytes, index + i * ArrayEntryLength);
        }

        internal override void Initialize()
        {
            nextSectorInChain = new uint[ArrayEntryCount];

            for (int i = 0; i < nextSectorInChain.Length; i++)
                nextSectorInChain[i] = 0xFFFFFFFF;
        }

        private uint[] nextSectorInChain;
    }
}
