/*
 * Models the DIFAT sector chain, whose sectors each list FAT sector locations followed by one link
 * to the next DIFAT sector. Difat maps a flat index over all listed locations onto a sector and a
 * slot. DifatSector serializes one sector as consecutive 4-byte values.
 */
using System;

namespace JalvoRia.Ole.CompoundFile
{
    internal class Difat : SectorChain<DifatSector>
    {
        internal uint GetFatSectorLocation(int index)
        {
            // Splits the flat index by the slot count of the first sector, so the chain needs at
            // least one sector and all sectors need arrays of equal length. With 127 slots, index
            // 130 reads sector 1, slot 3. The index counts only entries in this chain, not those
            // in the header.
            return this[Math.DivRem(index, this[0].FatSectorLocation.Length, out int difatSectorLocationIndex)].FatSectorLocation[difatSectorLocationIndex];
        }

        internal void SetFatSectorLocation(int index, uint value)
        {
            this[Math.DivRem(index, this[0].FatSectorLocation.Length, out int difatSectorLocationIndex)].FatSectorLocation[difatSectorLocationIndex] = value;
        }

        internal uint GetNextDifatSectorLocation(int index)
        {
            return this[index].NextDifatSectorLocation;
        }

        internal int FatSectorLocationCount
        {
            // The last 4-byte entry of each sector is the next-DIFAT link, so each sector holds
            // ArrayEntryCount - 1 FAT locations.
            get { return Count * (ArrayEntryCount - 1); }
        }

        internal int NextDifatSectorLocationCount
        {
            get { return Count; }
        }
    }

    internal class DifatSector : Sector
    {
        public DifatSector()
        {
            ArrayEntryLength = 4;
        }

        internal uint[] FatSectorLocation
        {
            get { return fatSectorLocation; }
            set { fatSectorLocation = value; }
        }

        internal uint NextDifatSectorLocation
        {
            get { return nextDifatSectorLocation; }
            set { nextDifatSectorLocation = value; }
        }

        public override byte[] GetBytes()
        {
            var data = new byte[Size];
            int index = 0;

            for (int i = 0; i < fatSectorLocation.Length; i++)
            {
                Array.Copy(BitConverter.GetBytes(fatSectorLocation[i]), 0, data, index, ArrayEntryLength);
                index += ArrayEntryLength;
            }

            // The link is written straight after the last location. That puts it in the final 4
            // bytes when the array has ArrayEntryCount - 1 entries.
            Array.Copy(BitConverter.GetBytes(nextDifatSectorLocation), 0, data, index, ArrayEntryLength);

            return data;
        }

        public override void SetBytes(byte[] bytes, int index, int length)
        {
            int position = index;

            // Reallocates the array on each call, so a sector read from bytes always has
            // ArrayEntryCount - 1 slots. The length argument is not used.
            fatSectorLocation = new uint[ArrayEntryCount - 1];
            for (int i = 0; i < fatSectorLocation.Length; i++)
            {
                fatSectorLocation[i] = BitConverter.ToUInt32(bytes, position);
                position += ArrayEntryLength;
            }

            nextDifatSectorLocation = BitConverter.ToUInt32(bytes, position);
        }

        internal override void Initialize()
        {
            // New sectors mark every slot with 0xFFFFFFFF and end the chain with 0xFFFFFFFE, the
            // format's free and end-of-chain markers.
            fatSectorLocation = new uint[ArrayEntryCount - 1];
            for (int i = 0; i < fatSectorLocation.Length; i++)
                fatSectorLocation[i] = uint.MaxValue;
            
            nextDifatSectorLocation = 0xFFFFFFFE;
        }

        private uint[] fatSectorLocation;
        private uint nextDifatSectorLocation;
    }
}
