/*
 * Represents one 128-byte directory entry of a compound file: its name, type, colour flag, sibling
 * and child ids, class id, state bits, timestamps, starting sector and stream size. GetBytes and
 * SetBytes convert these fields to and from the fixed layout. Child, UserDefinedData, MiniStream
 * and Position are held only in memory and are never serialized. CompareTo orders entries by name
 * length first and then by characters compared case-insensitively.
 */
using System;
using System.Text;

namespace JalvoRia.Ole.CompoundFile
{
    internal class DirectoryEntry : IBinaryConvertible, IComparable<DirectoryEntry>
    {
        internal string DirectoryEntryName
        {
            // The stored name keeps its terminating null, and the getter strips it.
            get { return directoryEntryName.TrimEnd('\0'); }
            set
            {
                // Non-empty names get a terminator, and the byte length includes it. "Root Entry"
                // is 10 characters plus the null, which is 11 UTF-16 code units, so the length is
                // 22. An empty name stays empty with length 0.
                directoryEntryName = value == "" ? value : value + "\0";
                directoryEntryNameLength = (ushort)Encoding.Unicode.GetByteCount(directoryEntryName);
            }
        }

        internal ushort DirectoryEntryNameLength
        {
            get { return directoryEntryNameLength; }
        }

        internal ObjectType ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        internal ColorFlag ColorFlag
        {
            get { return colorFlag; }
            set { colorFlag = value; }
        }

        internal uint LeftSiblingId
        {
            get { return leftSiblingId; }
            set { leftSiblingId = value; }
        }

        internal uint RightSiblingId
        {
            get { return rightSiblingId; }
            set { rightSiblingId = value; }
        }

        internal uint ChildId
        {
            get { return childId; }
            set { childId = value; }
        }

        internal byte[] Clsid
        {
            get { return clsid; }
            set { clsid = value; }
        }

        internal byte[] StateBits
        {
            get { return stateBits; }
            set { stateBits = value; }
        }

        internal DateTimeOffset CreationTime
        {
            get { return creationTime; }
            set { creationTime = value; }
        }

        internal DateTimeOffset ModifiedTime
        {
            get { return modifiedTime; }
            set { modifiedTime = value; }
        }

        internal uint StartingSectorLocation
        {
            get { return startingSectorLocation; }
            set { startingSectorLocation = value; }
        }

        internal ulong StreamSize
        {
            get { return streamSize; }
            set { streamSize = value; }
        }

        internal UserDefinedData UserDefinedData
        {
            get { return userDefinedData; }
            set { userDefinedData = value; }
        }

        internal MiniStream MiniStream
        {
            get { return miniStream; }
            set { miniStream = value; }
        }

        internal RedBlackTree<DirectoryEntry> Child
        {
            get { return child; }
            set { child = value; }
        }

        internal ulong Position
        {
            get { return position; }
            set { position = value; }
        }

        public byte[] GetBytes()
        {
            int index = 0;
            var data = new byte[size];

            // The name field is always 64 bytes, zero-padded. directoryEntryNameLength bytes are
            // copied into it, so the length must not exceed 64, which means at most 31 characters
            // plus the terminator.
            byte[] directoryEntryNameBytes = new byte[directoryEntryNameMaxLength];
            Array.Copy(Encoding.Unicode.GetBytes(directoryEntryName), 0, directoryEntryNameBytes, 0, directoryEntryNameLength);
            Array.Copy(directoryEntryNameBytes, 0, data, 0, directoryEntryNameBytes.Length);
            index += directoryEntryNameBytes.Length;

            // The length sits at offset 64, the type at 66 and the colour at 67. The left, right
            // and child ids are at 68, 72 and 76, the class id at 80 and the state bits at 96. The
            // times are at 100 and 108, the start sector at 116 and the size at 120, ending at
            // 128.
            Array.Copy(BitConverter.GetBytes(directoryEntryNameLength), 0, data, index, 2);
            index += 2;

            data[index++] = (byte)objectType;
            data[index++] = (byte)colorFlag;

            Array.Copy(BitConverter.GetBytes(leftSiblingId), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(rightSiblingId), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(childId), 0, data, index, 4);
            index += 4;

            Array.Copy(clsid, 0, data, index, clsid.Length);
            index += clsid.Length;

            Array.Copy(stateBits, 0, data, index, stateBits.Length);
            index += stateBits.Length;

            // Times are stored as FILETIME values. ToFileTime works in UTC, so the
            // DateTimeOffset's offset is not kept.
            Array.Copy(BitConverter.GetBytes(creationTime.ToFileTime()), 0, data, index, 8);
            index += 8;

            Array.Copy(BitConverter.GetBytes(modifiedTime.ToFileTime()), 0, data, index, 8);
            index += 8;

            Array.Copy(BitConverter.GetBytes(startingSectorLocation), 0, data, index, 4);
            index += 4;

            Array.Copy(BitConverter.GetBytes(streamSize), 0, data, index, 8);

            return data;
        }

        public void SetBytes(byte[] bytes, int index, int length)
        {
            // The length stored after the name field is read first, so only that many bytes of the
            // name are decoded. A value above 64 is clamped to 64. The decoded string keeps its
            // null terminator, matching what the setter stores.
            directoryEntryNameLength = BitConverter.ToUInt16(bytes, index + directoryEntryNameMaxLength);
            if (directoryEntryNameLength > directoryEntryNameMaxLength)
                directoryEntryNameLength = directoryEntryNameMaxLength;
            directoryEntryName = Encoding.Unicode.GetString(bytes, index, directoryEntryNameLength);
            // Skips the whole 64-byte name field and the 2-byte length, whatever the actual name
            // length.
            index += directoryEntryNameMaxLength;
            index += 2;

            objectType = (ObjectType)bytes[index];
            index += 1;

            colorFlag = (ColorFlag)bytes[index];
            index += 1;

            leftSiblingId = BitConverter.ToUInt32(bytes, index);
            index += 4;

            rightSiblingId = BitConverter.ToUInt32(bytes, index);
            index += 4;

            childId = BitConverter.ToUInt32(bytes, index);
            index += 4;

            Array.Copy(bytes, index, clsid, 0, clsid.Length);
            index += clsid.Length;

            Array.Copy(bytes, index, stateBits, 0, stateBits.Length);
            index += stateBits.Length;

            creationTime = DateTimeOffset.FromFileTime(BitConverter.ToInt64(bytes, index));
            index += 8;

            modifiedTime = DateTimeOffset.FromFileTime(BitConverter.ToInt64(bytes, index));
            index += 8;

            startingSectorLocation = BitConverter.ToUInt32(bytes, index);
            index += 4;

            streamSize = BitConverter.ToUInt64(bytes, index);
        }

        public int CompareTo(DirectoryEntry other)
        {
            // Shorter names sort first whatever their characters: "B" (4 bytes with the
            // terminator) comes before "AA" (6 bytes).
            int compare = directoryEntryNameLength - other.directoryEntryNameLength;

            if (compare != 0)
                return compare;

            // Equal byte lengths mean equal UTF-16 lengths, so indexing the other name here stays
            // in range.
            for (int i = 0; i < directoryEntryName.Length; i++)
            {
                // Characters are compared after invariant upper-casing, so names that differ only
                // in case compare equal.
                compare = Char.ToUpperInvariant(directoryEntryName[i]) - Char.ToUpperInvariant(other.directoryEntryName[i]);

                if (compare != 0)
                    return compare;
            }

            return 0;
        }

        /// <summary>
        /// The serialized size of each entry, which matches the 128 bytes per entry that
        /// DirectorySector uses.
        /// </summary>
        internal const int size = 128;
        private const int directoryEntryNameMaxLength = 64;
        private string directoryEntryName = "";
        private ushort directoryEntryNameLength;
        private ObjectType objectType;
        private ColorFlag colorFlag;
        private uint leftSiblingId;
        private uint rightSiblingId;
        private uint childId;
        private byte[] clsid = new byte[16];
        private byte[] stateBits = new byte[4];
        private DateTimeOffset creationTime = DateTimeOffset.FromFileTime(0);
        private DateTimeOffset modifiedTime = DateTimeOffset.FromFileTime(0);
        private uint startingSectorLocation;
        private ulong streamSize;
        /// <summary>
        /// Each entry starts with its own empty child tree.
        /// </summary>
        private RedBlackTree<DirectoryEntry> child = new RedBlackTree<DirectoryEntry>();
        private UserDefinedData userDefinedData;
        private MiniStream miniStream;
        private ulong position;
    }
}
