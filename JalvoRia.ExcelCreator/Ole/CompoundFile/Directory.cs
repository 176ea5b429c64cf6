/*
 * Treats the directory sector chain as one flat array of 128-byte directory entries. Directory
 * maps an entry id to its sector and slot. DirectorySector serializes its entries back to back,
 * and each entry converts itself through DirectoryEntry.
 */
using System;
using System.Text;

namespace JalvoRia.Ole.CompoundFile
{
    internal class Directory : SectorChain<DirectorySector>
    {
        internal DirectoryEntry GetDirectoryEntry(uint index)
        {
            // With four entries per sector, id 5 falls in sector 1, slot 1. The divisor comes from
            // the first sector, so the chain must not be empty.
            return this[(int)Math.DivRem(index, this[0].DirectoryEntries.Length, out long directoryEntryIndex)].DirectoryEntries[directoryEntryIndex];
        }

        internal DirectoryEntry GetRootDirectoryEntry()
        {
            // Id 0 is the root entry.
            return GetDirectoryEntry(0);
        }

        internal DirectoryEntry[] GetAllDirectoryEntry()
        {
            // Includes every slot of every sector, unused slots too.
            var entries = new DirectoryEntry[DirectoryEntryCount];

            for (uint i = 0; i < DirectoryEntryCount; i++)
                entries[i] = GetDirectoryEntry(i);

            return entries;
        }

        internal int DirectoryEntryCount
        {
            get { return Count * ArrayEntryCount; }
        }
    }

    internal class DirectorySector : Sector
    {
        public DirectorySector()
        {
            ArrayEntryLength = 128;
        }

        internal DirectoryEntry[] DirectoryEntries
        {
            get { return directoryEntries; }
            set { directoryEntries = value; }
        }

        public override byte[] GetBytes()
        {
            var data = new byte[Size];

            for (int i = 0; i < directoryEntries.Length; i++)
                Array.Copy(directoryEntries[i].GetBytes(), 0, data, i * ArrayEntryLength, ArrayEntryLength);

            return data;
        }

        public override void SetBytes(byte[] bytes, int index, int length)
        {
            // Entries are read at index plus i*128, and the length argument is ignored.
            directoryEntries = new DirectoryEntry[ArrayEntryCount];

            for (int i = 0; i < directoryEntries.Length; i++)
            {
                directoryEntries[i] = new DirectoryEntry();
                directoryEntries[i].SetBytes(bytes, index + i * ArrayEntryLength, ArrayEntryLength);
            }                
        }

        internal override void Initialize()
        {
            directoryEntries = new DirectoryEntry[ArrayEntryCount];
            for (int i = 0; i < directoryEntries.Length; i++)
            {
                // Blank entries get 0xFFFFFFFF for both siblings and the child, the format's
                // no-stream marker. The name stays empty and the other fields keep their defaults.
                var template = new DirectoryEntry();
                template.LeftSiblingId = uint.MaxValue;
                template.RightSiblingId = uint.MaxValue;
                template.ChildId = uint.MaxValue;
                directoryEntries[i] = template;
            }
        }

        private DirectoryEntry[] directoryEntries;
    }
}
