/*
 * Reads and writes Compound File Binary (structured storage) files by holding the whole file in
 * memory as a list of sector-sized byte arrays, where slot 0 is the header and file sector N is
 * slot N+1. Opening parses the header, DIFAT, standard FAT, mini FAT, directory, mini stream and
 * each stream's sector chain, then builds every storage's red-black tree of children from the
 * on-disk sibling links. Storage and Stream objects route their calls here, and allocation and
 * freeing edit FAT entries and set the modify flag. Commit copies every chain back into the cache
 * and rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// 複合ファイルを扱うためのアプリケーションプログラムインターフェイスを提供します。
    /// </summary>
    public class CompoundFile
    {
        /// <summary>複合ファイルヘッダを保持します。</summary>
        private CompoundFileHeader compoundFileHeader;

        /// <summary>キャッシュされたセクションのリストを保持します。</summary>
        // ReSharper disable once InconsistentNaming
        private List<byte[]> sectors;

        /// <summary>複合ファイルのパスを保持します。</summary>
        // ReSharper disable once InconsistentNaming
        private string path;

        /// <summary>複合ファイルが修正されたかどうかを示す値を保持します。</summary>
        private bool modify;

        /// <summary>DIFAT を保持します。</summary>
        private Difat difat;

        /// <summary>標準 FAT を保持します。</summary>
        private StandardFat standardFat;

        /// <summary>ディレクトリを保持します。</summary>
        private Directory directory;

        /// <summary>ミニ FAT を保持します。</summary>
        private MiniFat miniFat;

        /// <summary>
        /// 指定されたパスの既存複合ファイルを開きます。
        /// </summary>
        /// <param name="path">複合ファイルのパスです。</param>
        /// <returns>ルートディレクトリエントリを表すストレージを返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable InconsistentNaming
        public Storage StgOpenStorage(string path)
        // ReSharper restore InconsistentNaming
        {
            // Opening clears the dirty flag, so nothing is written back unless a later call marks
            // a change and Commit is then called.
            this.path = path;
            modify = false;
            byte[] fileBytes;

            // The whole file is read into memory at once, and FileShare.ReadWrite lets the open
            // succeed while another process has the file open for reading or writing.
            using (var fileStream = new FileStream(
                path, 
                FileMode.Open, 
                FileAccess.Read, 
                FileShare.ReadWrite))
            {
                fileBytes = new byte[fileStream.Length];
                fileStream.Read(fileBytes, 0, fileBytes.Length);
            }

            // A compound file header is 512 bytes long, so anything shorter cannot hold the fields
            // read below.
            if (fileBytes.Length < 512)
            {
                throw new CompoundFileException("複合ファイルのヘッダが不正です。");
            }

            // The sector shift is read straight from the raw bytes because the header object needs
            // the sector size before it can parse itself.
            var sectorShift = BitConverter.ToUInt16(fileBytes, 0x1E);

            // Only shifts 9 and 12 are accepted, which give 512-byte or 4096-byte sectors.
            if (sectorShift != 9 && sectorShift != 12)
            {
                throw new CompoundFileException("複合ファイルのセクションサイズが不正です。");
            }

            // Example: shift 9 gives 1 << 9 = 512.
            var sectorSize = 1 << sectorShift;
            sectors = new List<byte[]>();

            // The file is cut into sector-sized blocks. Slot 0 is the header block, so file sector
            // N lands in slot N+1, and ReadSector and WriteSector add that same offset.
            for (var i = 0; i < fileBytes.Length; i += sectorSize)
            {
                var sector = new byte[sectorSize];
                // A trailing partial block is kept and padded with zeros because each new array
                // starts zeroed. Example: a 1300-byte file with 512-byte sectors gives three
                // slots, and the last one holds 276 real bytes.
                Array.Copy(fileBytes, i, sector, 0, Math.Min(sectorSize, fileBytes.Length - i));
                sectors.Add(sector);
            }

            // Size is set before SetBytes so that the header parses a full sector. With 4096-byte
            // sectors the header block is 4096 bytes long.
            compoundFileHeader = new CompoundFileHeader { Size = sectorSize };
            compoundFileHeader.SetBytes(sectors[0], 0, sectorSize);

            // A mini sector shift of 6 fixes mini sectors at 64 bytes, and every other value is
            // rejected.
            if (compoundFileHeader.MiniSectorShift != 6)
            {
                throw new CompoundFileException("複合ファイルのミニセクションサイズが不正です。");
            }

            // A DIFAT sector count larger than the number of sectors in the file cannot be valid,
            // so it is rejected before the chain is walked.
            if (compoundFileHeader.NumberOfDifatSectors > (uint)sectors.Count)
            {
                throw new CompoundFileException("複合ファイルの DIFAT セクション数が不正です。");
            }

            // The DIFAT chain is linked through each DIFAT sector's own NextDifatSectorLocation
            // field, not through the FAT. The chain is followed exactly NumberOfDifatSectors
            // times.
            if (compoundFileHeader.NumberOfDifatSectors != 0)
            {
                // DIFAT セクションを取得する。
                difat = new Difat();
                var difatSectorLocation = compoundFileHeader.FirstDifatSectorLocation;

                for (uint i = 0; i < compoundFileHeader.NumberOfDifatSectors; i++)
                {
                    var difatSector = ReadSector<DifatSector>(difatSectorLocation, false);
                    difat.Add(difatSector);
                    difatSectorLocation = difatSector.NextDifatSectorLocation;
                }
            }

            // FAT sector locations are taken first from the header's DIFAT array and then from
            // each DIFAT sector, in that order. This keeps standardFat in the order in which its
            // entries are numbered.
            if (compoundFileHeader.NumberOfFatSectors != 0)
            {
                // 標準 FAT セクションを取得する。
                standardFat = new StandardFat();

                foreach (var fatSectorLocation in compoundFileHeader.Difat)
                {
                    // 0xFFFFFFFF marks an unused slot, and the first one ends the header list.
                    if (fatSectorLocation == 0xFFFFFFFF)
                    {
                        break;
                    }

                    var fatSector = ReadSector<FatSector>(fatSectorLocation, false);
                    standardFat.Add(fatSector);
                }

                if (difat != null)
                {
                    foreach (var difatSector in difat)
                    {
                        foreach (var fatSectorLocation in difatSector.FatSectorLocation)
                        {
                            // This break leaves only the current DIFAT sector; the outer loop
                            // still visits the next DIFAT sector.
                            if (fatSectorLocation == 0xFFFFFFFF)
                            {
                                break;
                            }

                            var fatSector = ReadSector<FatSector>(fatSectorLocation, false);
                            standardFat.Add(fatSector);
                        }
                    }
                }
            }

            // 0xFFFFFFFE is the end-of-chain marker, so here it means there is no mini FAT chain.
            // The mini FAT itself lives in regular sectors, which is why isMiniSector is false.
            if (compoundFileHeader.FirstMiniFatSectorLocation != 0xFFFFFFFE)
            {
                // ミニ FAT セクションを取得する。
                miniFat = ReadSectorChain<MiniFat, FatSector>(
                    compoundFileHeader.FirstMiniFatSectorLocation, 
                    false);
            }

            // The directory has to be read before the mini stream and the stream data, because
            // both are located through directory entries.
            if (compoundFileHeader.FirstDirectorySectorLocation != 0xFFFFFFFE)
            {
                // ディレクトリセクションを取得する。
                directory = ReadSectorChain<Directory, DirectorySector>(
                    compoundFileHeader.FirstDirectorySectorLocation, 
                    false);
            }

            // Without at least one directory sector there is no root entry, and every later step
            // and the returned Storage need one.
            if (directory == null || directory.Count == 0)
            {
                throw new CompoundFileException("複合ファイルのディレクトリが存在しません。");
            }

            // The root entry's starting sector names the mini stream, a chain of regular sectors
            // that holds the mini sectors. It must be loaded before any mini-sized stream below,
            // because ReadSector takes mini sectors from it.
            if (directory.GetRootDirectoryEntry().StartingSectorLocation != 0xFFFFFFFE)
            {
                // ミニストリームを取得する。
                directory.GetRootDirectoryEntry().MiniStream =
                    ReadSectorChain<MiniStream, MiniStreamSector>(
                        directory.GetRootDirectoryEntry().StartingSectorLocation, 
                        false);
            }

            // Each stream with data gets its sector chain loaded: from the mini stream when its
            // size is below the cutoff, and from regular sectors otherwise. Storages and empty
            // streams get no data chain here.
            foreach (var directoryEntry in directory.GetAllDirectoryEntry())
            {
                if (directoryEntry.ObjectType == ObjectType.Stream && directoryEntry.StreamSize > 0)
                {
                    directoryEntry.UserDefinedData = ReadSectorChain<UserDefinedData, UserDefinedDataSector>(
                        directoryEntry.StartingSectorLocation, 
                        IsMiniStreamObject(directoryEntry));

                    var dataSectorSize = IsMiniStreamObject(directoryEntry)
                        ? compoundFileHeader.MiniSectorSize
                        : compoundFileHeader.SectorSize;

                    // The loaded chain must cover the declared size. Example: a 1000-byte
                    // mini-sized stream needs at least 16 sectors of 64 bytes (1024 bytes), so a
                    // chain of 15 (960 bytes) is rejected. The ulong casts keep the product from
                    // overflowing.
                    if ((ulong)directoryEntry.UserDefinedData.Count * (ulong)dataSectorSize < directoryEntry.StreamSize)
                    {
                        throw new CompoundFileException("ストリームのサイズが不正です。");
                    }
                }
            }

            // Starting from the root's ChildId, the red-black child trees of every storage are
            // built from the sibling links. This must run after all entries are loaded, and it
            // throws if a link revisits an entry or points outside the directory.
            AddDescendantReferences(
                directory.GetRootDirectoryEntry().ChildId, 
                directory.GetRootDirectoryEntry().Child);

            // The returned Storage wraps the root entry and routes all further calls back to this
            // instance.
            return new Storage(this, directory.GetRootDirectoryEntry());
        }

        /// <summary>
        /// 指定した名前で新しい複合ファイルを作成します。
        /// </summary>
        /// <param name="path">複合ファイルのパスです。</param>
        /// <returns>ルートディレクトリエントリを表すストレージを返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        public Storage StgCreateDocfile(string path)
        {
            // Creating clears the dirty flag and starts an empty sector cache, whose slot 0 will
            // receive the header.
            this.path = path;
            modify = false;
            sectors = new List<byte[]>();

            // The header describes a version 3 file with 512-byte sectors (shift 9), 64-byte mini
            // sectors (shift 6) and a 4096-byte mini stream cutoff. It has one FAT sector and a
            // directory starting at sector 1. There is no mini FAT and no DIFAT, and 0xFFFFFFFE
            // ends each empty chain.
            compoundFileHeader = new CompoundFileHeader
                {
                    // CFB Header Signature
                    HeaderSignature = new byte[]
                        {
                            0xD0, 0xCF, 0x11, 0xE0, 
                            0xA1, 0xB1, 0x1A, 0xE1
                        }, 

                    // CFB Header CLSID
                    HeaderClsid = new byte[16], 

                    // CFB Minor Version
                    MinorVersion = 0x003E, 

                    // CFB Major Version
                    MajorVersion = 0x0003, 

                    // CFB Byte Order
                    ByteOrder = new byte[] { 0xFE, 0xFF }, 

                    // CFB Sector Shift
                    SectorShift = 0x0009, 

                    // CFB Mini Sector Shift
                    MiniSectorShift = 0x0006, 

                    // CFB Reserved
                    Reserved = new byte[6], 

                    // CFB Number of Directory Sectors
                    NumberOfDirectorySectors = 0,

                    // CFB Number of FAT Sectors
                    NumberOfFatSectors = 1, 

                    // CFB First Directory Sector Location
                    FirstDirectorySectorLocation = 1, 

                    // CFB Transaction Signature Number
                    TransactionSignatureNumber = 0, 

                    // CFB Mini Stream Cutoff Size
                    MiniStreamCutoffSize = 0x00001000,

                    // CFP First Mini FAT Sector Location
                    FirstMiniFatSectorLocation = 0xFFFFFFFE,

                    // CFB Number of Mini FAT Sectors
                    NumberOfMiniFatSectors = 0, 

                    // CFB First DIFAT Sector Location
                    FirstDifatSectorLocation = 0xFFFFFFFE, 

                    // CFB Number of DIFAT Sectors
                    NumberOfDifatSectors = 0,
                };

            // CFB DIFAT
            for (var i = 1; i < compoundFileHeader.Difat.Length; i++)
            {
                // Slot 0 is left out of this loop because it is the slot for the FAT sector
                // created at location 0 below. Every other header DIFAT slot is marked unused with
                // 0xFFFFFFFF.
                compoundFileHeader.Difat[i] = 0xFFFFFFFF;
            }

            // The header block is one full sector, so the header is serialized at 512 bytes into
            // slot 0 before any other sector is appended.
            compoundFileHeader.Size = compoundFileHeader.SectorSize;
            sectors.Add(compoundFileHeader.GetBytes());

            // 標準 FAT セクションを作成する。
            standardFat = new StandardFat();
            // The FAT sector sits at location 0, which is cache slot 1. Its entry 0 becomes
            // 0xFFFFFFFD, marking sector 0 as a FAT sector. Its entry 1 becomes 0xFFFFFFFE, ending
            // the one-sector directory chain at location 1.
            var fatSector = CreateSector<FatSector>(compoundFileHeader.SectorSize, 0);
            fatSector.NextSectorInChain[0] = 0xFFFFFFFD;
            fatSector.NextSectorInChain[1] = 0xFFFFFFFE;
            standardFat.Add(fatSector);
            // The order of appending matters: slots 1 and 2 must hold locations 0 and 1 to match
            // the +1 offset used everywhere else.
            sectors.Add(fatSector.GetBytes());

            // ディレクトリセクションを作成する。
            directory = new Directory();
            // The directory sector goes at location 1, as the header states, and only its first
            // entry is filled in, as the root storage.
            var directorySector = CreateSector<DirectorySector>(
                compoundFileHeader.SectorSize, 
                1);
            directorySector.DirectoryEntries[0].DirectoryEntryName = "Root Entry";
            directorySector.DirectoryEntries[0].ObjectType = ObjectType.RootStorage;
            // The root is marked red and has no siblings, no child (0xFFFFFFFF), no mini stream
            // (0xFFFFFFFE) and zero timestamps.
            directorySector.DirectoryEntries[0].ColorFlag = ColorFlag.Red;
            directorySector.DirectoryEntries[0].LeftSiblingId = 0xFFFFFFFF;
            directorySector.DirectoryEntries[0].RightSiblingId = 0xFFFFFFFF;
            directorySector.DirectoryEntries[0].ChildId = 0xFFFFFFFF;
            directorySector.DirectoryEntries[0].Clsid = new byte[16];
            directorySector.DirectoryEntries[0].StateBits = new byte[4];
            directorySector.DirectoryEntries[0].CreationTime = DateTimeOffset.FromFileTime(0);
            directorySector.DirectoryEntries[0].ModifiedTime = DateTimeOffset.FromFileTime(0);
            directorySector.DirectoryEntries[0].StartingSectorLocation = 0xFFFFFFFE;
            directorySector.DirectoryEntries[0].StreamSize = 0;
            directory.Add(directorySector);
            sectors.Add(directorySector.GetBytes());

            // The root's ChildId is 0xFFFFFFFF, so this adds nothing and the root's child tree
            // stays empty.
            AddDescendantReferences(
                directory.GetRootDirectoryEntry().ChildId, 
                directory.GetRootDirectoryEntry().Child);

            // The new file is written to disk right away, before any element is created in it.
            WriteFile();

            return new Storage(this, directory.GetRootDirectoryEntry());
        }

        /// <summary>
        /// 指定した CLSID に対応する拡張子でファイルを保存するユーザー定義のアプリケーションにデータを関連付けます。
        /// </summary>
        /// <param name="storage">データを格納した正しくない初期化をしていない IStorage ポインタです。</param>
        /// <param name="guid">指定した IStorage オブジェクトに格納されているデータを解釈するアプリケーションを表す CLSID です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        public void WriteClassStg(Storage storage, Guid guid)
        {
            // The CLSID is stored in the entry as the Guid's 16-byte array. It reaches disk only
            // through a later Commit, which the modify flag enables.
            storage.directoryEntry.Clsid = guid.ToByteArray();
            modify = true;
        }

        /// <summary>
        /// 変更内容を複合ファイルに保存します。
        /// </summary>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        // ReSharper disable once InconsistentNaming
        internal void Commit(DirectoryEntry directoryEntry)
        {
            // If nothing has changed since opening or creating, Commit writes nothing at all, not
            // even the modified time.
            if (!modify)
            {
                return;
            }

            // ストレージの更新日時を設定する。
            if (directoryEntry.ObjectType == ObjectType.RootStorage || 
                directoryEntry.ObjectType == ObjectType.Storage)
            {
                // Only storage entries get a new modified time; streams keep theirs.
                directoryEntry.ModifiedTime = DateTimeOffset.Now;
            }

            // The header object is serialized over slot 0 first. This way the counts and start
            // locations changed by sector allocation (FAT, mini FAT and DIFAT) reach the file.
            Array.Copy(
                compoundFileHeader.GetBytes(), 
                0, 
                sectors[0], 
                0, 
                compoundFileHeader.SectorSize);

            // DIFAT をシリアル化する。
            if (difat != null)
            {
                // Each chain's sectors are copied into the cache slots given by their locations.
                WriteSectorChain(difat, false);
            }

            // 標準 FAT をシリアル化する。
            if (standardFat != null)
            {
                WriteSectorChain(standardFat, false);
            }

            // ミニ FAT をシリアル化する。
            if (miniFat != null)
            {
                WriteSectorChain(miniFat, false);
            }

            // ディレクトリをシリアル化する。
            if (directory != null)
            {
                WriteSectorChain(directory, false);
            }

            // ミニストリームをシリアル化する。
            if (directory.GetRootDirectoryEntry().MiniStream != null)
            {
                // The mini stream already carries the bytes of every mini-sized stream, copied
                // into it by Write, so writing its regular sectors saves those streams.
                WriteSectorChain(directory.GetRootDirectoryEntry().MiniStream, false);
            }

            // ユーザー定義データをシリアル化する。
            foreach (var entry in directory.GetAllDirectoryEntry())
            {
                // Mini-sized streams are skipped here because their data lives inside the mini
                // stream written above.
                if (entry.UserDefinedData != null && !IsMiniStreamObject(entry))
                {
                    WriteSectorChain(entry.UserDefinedData, false);
                }
            }

            // The whole cache is then written out, with the header slot first.
            WriteFile();
        }

        /// <summary>
        /// 複合ファイルを書き込みます。
        /// </summary>
        private void WriteFile()
        {
            // FileMode.Create truncates any existing file, and every cached sector is written in
            // slot order. The file is therefore rebuilt in full rather than patched.
            using (var fileStream = new FileStream(path, FileMode.Create))
            {
                foreach (var sector in sectors)
                {
                    fileStream.Write(sector, 0, sector.Length);
                }
            }
        }

        /// <summary>
        /// 指定の親ディレクトリを探索して指定の要素を削除します。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">破棄したい要素の名前です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void DestroyElement(DirectoryEntry parentElement, string name)
        {
            // The lookup probes the parent's red-black tree with an entry that carries only the
            // name, so the match is by name alone.
            var node = parentElement.Child.Search(new DirectoryEntry { DirectoryEntryName = name });

            if (node == null)
            {
                throw new CompoundFileException("指定した要素が存在しません。");
            }

            var directoryEntry = node.value;

            // Children are destroyed first, depth first, so a storage's whole subtree is released
            // before the storage itself.
            foreach (var childNode in directoryEntry.Child.Nodes)
            {
                DestroyElement(directoryEntry, childNode.value.DirectoryEntryName);
            }

            // Freeing only marks the chain's FAT or mini FAT entries as free (0xFFFFFFFF), and the
            // sector bytes stay in the cache until the sectors are reused. Which FAT is used
            // follows the entry's current size.
            if (directoryEntry.UserDefinedData != null)
            {
                // Stream に対するすべてのセクションを解放する。
                FreeSectorChain(directoryEntry.UserDefinedData, IsMiniStreamObject(directoryEntry));
                directoryEntry.StartingSectorLocation = 0xFFFFFFFE;
                directoryEntry.UserDefinedData = null;
            }

            // The node is removed from the tree before its name is cleared, because the tree was
            // searched by name.
            parentElement.Child.Delete(directoryEntry);

            // Resetting the entry to Unknown with no links turns its directory slot into a free
            // slot that CreateElement can reuse. The slot itself stays in the directory.
            directoryEntry.DirectoryEntryName = "";
            directoryEntry.ObjectType = ObjectType.Unknown;
            directoryEntry.LeftSiblingId = 0xFFFFFFFF;
            directoryEntry.RightSiblingId = 0xFFFFFFFF;
            directoryEntry.ChildId = 0xFFFFFFFF;

            // A removal can rebalance the tree. So every remaining child's sibling IDs and color
            // are rewritten from the tree's current shape, and the parent's ChildId is pointed at
            // the new root. unchecked((uint)-1) is 0xFFFFFFFF, meaning no sibling.
            if (parentElement.Child.Count != 0)
            {
                foreach (var childNode in parentElement.Child.Nodes)
                {
                    childNode.value.LeftSiblingId = childNode.left != null
                                                        ? GetStreamId(childNode.left.value)
                                                        : unchecked((uint)-1);
                    childNode.value.RightSiblingId = childNode.right != null
                                                         ? GetStreamId(childNode.right.value)
                                                         : unchecked((uint)-1);
                    childNode.value.ColorFlag = childNode.color;
                }

                parentElement.ChildId = GetStreamId(parentElement.Child.Root.value);
            }
            else
            {
                // An empty tree leaves the parent with no child.
                parentElement.ChildId = 0xFFFFFFFF;
            }

            // The change stays in memory until Commit is called.
            modify = true;
        }

        /// <summary>
        /// 指定の親ディレクトリを探索してストリームを開きます。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <returns>存在する場合は要素を返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal DirectoryEntry OpenStream(DirectoryEntry parentElement, string name)
        {
            // Both open methods share OpenElement, so the lookup is by name only.
            return OpenElement(parentElement, name);
        }

        /// <summary>
        /// 指定の親ディレクトリを探索してストレージを開きます。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <returns>存在する場合は要素を返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal DirectoryEntry OpenStorage(DirectoryEntry parentElement, string name)
        {
            return OpenElement(parentElement, name);
        }

        /// <summary>
        /// 指定の親ディレクトリを探索して要素を開きます。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <returns>存在する場合は要素を返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        private DirectoryEntry OpenElement(DirectoryEntry parentElement, string name)
        {
            // Throws if no child of the parent has that name; otherwise returns the live entry.
            // Its Position is shared by every Stream opened on it.
            var node = parentElement.Child.Search(new DirectoryEntry { DirectoryEntryName = name });

            if (node == null)
            {
                throw new CompoundFileException("指定した要素が存在しません。");
            }

            return node.value;
        }

        /// <summary>
        /// 指定の親ディレクトリ内にストリームを作成します。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void CreateStream(DirectoryEntry parentElement, string name)
        {
            // Both create methods go through CreateElement, so an existing element with the same
            // name is replaced.
            CreateElement(parentElement, name, ObjectType.Stream);
        }

        /// <summary>
        /// 指定の親ディレクトリ内にストレージを作成します。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void CreateStorage(DirectoryEntry parentElement, string name)
        {
            CreateElement(parentElement, name, ObjectType.Storage);
        }

        /// <summary>
        /// 指定の親ディレクトリ内に要素を作成します。
        /// </summary>
        /// <param name="parentElement">親ディレクトリです。</param>
        /// <param name="name">名前です。</param>
        /// <param name="objectType">オブジェクトの種類です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        private void CreateElement(DirectoryEntry parentElement, string name, ObjectType objectType)
        {
            // An existing element with this name is destroyed first, together with its subtree and
            // data, so creating acts as a replace.
            var node = parentElement.Child.Search(new DirectoryEntry { DirectoryEntryName = name });
            var directoryEntry = node != null ? node.value : null;

            if (directoryEntry != null)
            {
                DestroyElement(parentElement, directoryEntry.DirectoryEntryName);
            }

            // The first Unknown directory slot, counted from stream ID 0, is reused. When the scan
            // reaches the end, Expand appends a directory sector and the scan continues into its
            // new entries.
            uint index = 0;

            while (true)
            {
                if (index == directory.DirectoryEntryCount)
                {
                    Expand(directory);
                }

                directoryEntry = directory.GetDirectoryEntry(index);
                
                // Unknown オブジェクトを格納している場合
                if (directoryEntry.ObjectType == ObjectType.Unknown)
                {
                    directoryEntry.DirectoryEntryName = name;
                    directoryEntry.ObjectType = objectType;
                    directoryEntry.ChildId = 0xFFFFFFFF;
                    directoryEntry.Clsid.Fill((byte)0);
                    directoryEntry.StateBits.Fill((byte)0);
                    // Storages get the current time and StartingSectorLocation 0. Streams get zero
                    // times and 0xFFFFFFFE (unchecked((uint)-2)), which means no data yet.
                    directoryEntry.CreationTime = objectType == ObjectType.Storage 
                        ? DateTimeOffset.Now
                        : DateTimeOffset.FromFileTime(0);
                    directoryEntry.ModifiedTime = objectType == ObjectType.Storage
                        ? DateTimeOffset.Now
                        : DateTimeOffset.FromFileTime(0);
                    directoryEntry.StartingSectorLocation = objectType == ObjectType.Storage ? 0 : unchecked((uint)-2);
                    directoryEntry.StreamSize = 0;

                    // Sibling IDs are not set on the new entry here. The loop below rewrites them
                    // for every child, the new one included, after the insert has rebalanced the
                    // tree.
                    parentElement.Child.Insert(directoryEntry);

                    foreach (var childNode in parentElement.Child.Nodes)
                    {
                        childNode.value.LeftSiblingId = childNode.left != null
                                                            ? GetStreamId(childNode.left.value)
                                                            : unchecked((uint)-1);
                        childNode.value.RightSiblingId = childNode.right != null
                                                             ? GetStreamId(childNode.right.value)
                                                             : unchecked((uint)-1);
                        childNode.value.ColorFlag = childNode.color;
                    }

                    // The parent's ChildId follows the tree root, which may change on each insert.
                    parentElement.ChildId = GetStreamId(parentElement.Child.Root.value);

                    modify = true;
                    return;
                }

                index++;
            }
        }

        /// <summary>
        /// 情報の書き込みを行います。
        /// </summary>
        /// <param name="writeElement">書き込みを行う要素です。</param>
        /// <param name="bytes">書き込まれたバイト配列です。</param>
        /// <param name="length">書き込む情報へのポインタです。</param>
        /// <param name="writeLength">実際に書き込まれたバイト数です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void Write(DirectoryEntry writeElement, byte[] bytes, uint length, out uint writeLength)
        {
            // At most the buffer's length is written. Example: a length of 300 with a 200-byte
            // buffer writes 200 bytes.
            writeLength = (uint)Math.Min(length, bytes.Length);
            var isMiniSector = IsMiniStreamObject(writeElement);
            // The mini decision is taken on the size before and after the write, and the size can
            // only grow here. Example: with a 4096-byte cutoff, a stream growing from 4000 to 4200
            // bytes leaves the mini stream.
            writeElement.StreamSize = Math.Max(writeElement.StreamSize, writeElement.Position + writeLength);
            var isNextMiniSector = IsMiniStreamObject(writeElement);
            byte[] userDefinedDataBytes = null;

            // When a mini-sized stream grows past the cutoff, its current bytes are saved, its
            // mini sectors are freed and its chain is dropped. A fresh chain of regular sectors is
            // then allocated below, and the saved bytes are copied in first. Example: 4000 bytes
            // in 63 mini sectors carry 4032 bytes over.
            if (!isNextMiniSector)
            {
                // 書き込み後のサイズがミニストリームの上限を超える
                if (isMiniSector && writeElement.UserDefinedData != null)
                {
                    // 通常セクションへ移行するため、全てのミニセクションを解放する。
                    userDefinedDataBytes = writeElement.UserDefinedData.GetAllBytes();
                    FreeSectorChain(writeElement.UserDefinedData, isMiniSector);
                    writeElement.StartingSectorLocation = 0xFFFFFFFE;
                    writeElement.UserDefinedData = null;
                }
            }

            // This is the sector count for the new size, rounded up. Example: 100 bytes in mini
            // sectors gives 2, and 4200 bytes in 512-byte sectors gives 9. The count is zero only
            // when the new size is zero, and then nothing is allocated.
            var sectorCount = CalculateSectorCount((long)writeElement.StreamSize, isNextMiniSector);

            if (sectorCount == 0)
            {
                return;
            }

            // A stream with no chain yet gets the whole count at once and takes its starting
            // location from the first sector. Otherwise the chain is extended by just the missing
            // sectors.
            if (writeElement.UserDefinedData == null)
            {
                writeElement.UserDefinedData = AllocateSectorChain<UserDefinedData, UserDefinedDataSector>(
                    sectorCount, 
                    isNextMiniSector);
                writeElement.StartingSectorLocation = writeElement.UserDefinedData[0].Location;
            }

            if (writeElement.UserDefinedData.Count < sectorCount)
            {
                Expand(writeElement.UserDefinedData, sectorCount - writeElement.UserDefinedData.Count, isNextMiniSector);
            }

            // The data is edited on the chain's full byte image. Saved bytes go first, then the
            // new bytes at Position, and the image is written back into the sector objects.
            var allBytes = writeElement.UserDefinedData.GetAllBytes();

            if (userDefinedDataBytes != null)
            {
                Array.Copy(userDefinedDataBytes, 0, allBytes, 0, userDefinedDataBytes.Length);
            }

            Array.Copy(bytes, 0, allBytes, (int)writeElement.Position, (int)writeLength);
            writeElement.UserDefinedData.SetAllBytes(allBytes);

            ulong newPosition;
            // Position advances by the number of bytes written.
            Seek(writeElement, writeLength, StreamSeek.Current, out newPosition);

            // ミニ FAT が全て空きセクションだった場合
            if (miniFat != null && 
                miniFat.IsAllFreeSector &&
                directory.GetRootDirectoryEntry().MiniStream != null)
            {
                // ミニストリームを全て破棄する。
                FreeSectorChain(directory.GetRootDirectoryEntry().MiniStream, false);
                directory.GetRootDirectoryEntry().StartingSectorLocation = 0xFFFFFFFE;
                directory.GetRootDirectoryEntry().StreamSize = 0;
                directory.GetRootDirectoryEntry().MiniStream = null;
            }

            modify = true;

            // Regular-sector data is copied into the cache only at Commit. Mini-sector data must
            // be copied into the mini stream now, because Commit serializes the mini stream and
            // skips mini-sized streams' chains.
            if (!isNextMiniSector)
            {
                return;
            }

            foreach (var userDefinedDataSector in writeElement.UserDefinedData)
            {
                WriteSector(userDefinedDataSector, true);
            }
        }

        /// <summary>
        /// 情報の読み込みを行います。
        /// </summary>
        /// <param name="readElement">読み込みを行う要素です。</param>
        /// <param name="bytes">読み込んだバイト配列です。</param>
        /// <param name="length">読み込むバイト数です。</param>
        /// <param name="readLength">実際に読み込まれたバイト数です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void Read(DirectoryEntry readElement, byte[] bytes, uint length, out uint readLength)
        {
            // Nothing is read when Position is at or past the end, which Seek allows.
            readLength = 0;

            if (readElement.StreamSize <= readElement.Position)
            {
                return;
            }

            // Example: with StreamSize 100, Position 90 and length 50, 10 bytes are read.
            readLength = (uint)Math.Min(readElement.StreamSize - readElement.Position, length);

            if (readLength == 0)
            {
                return;
            }

            // Data is copied from the chain's full byte image, starting at Position, into the
            // caller's array from index 0.
            Array.Copy(
                readElement.UserDefinedData.GetAllBytes(), 
                (int)readElement.Position, 
                bytes, 
                0, 
                (int)readLength);

            ulong newPosition;
            // Position advances so that the next Read continues where this one stopped.
            Seek(readElement, readLength, StreamSeek.Current, out newPosition);
        }

        /// <summary>
        /// 場所を特定し、次の Read メソッドまたは Write メソッドが起動したとき 
        /// ストリームを読み取るか、またはストリームに書き込みを行う位置にストリーム内 
        /// を移動します。
        /// </summary>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        /// <param name="offset">移動するバイト数です。</param>
        /// <param name="streamSeek">オフセットに追加された origin です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void Seek(DirectoryEntry directoryEntry, long offset, StreamSeek streamSeek, out ulong newPosition)
        {
            // The position lives on the directory entry, so every Stream object on the same entry
            // shares it.
            newPosition = 0;
            long position = 0;

            // Example: Position 10 with Current and offset -4 gives 6, and End with offset 0 gives
            // StreamSize. An origin not listed leaves the target at 0.
            switch (streamSeek)
            {
                case StreamSeek.Set:
                    position = offset;
                    break;
                case StreamSeek.Current:
                    position = (long)directoryEntry.Position + offset;
                    break;
                case StreamSeek.End:
                    position = (long)directoryEntry.StreamSize + offset;
                    break;
            }

            // Negative targets throw. Positions past the end are allowed and only change what the
            // next Read and Write do.
            if (position < 0)
            {
                throw new CompoundFileException("ストリームの先頭より前の位置にシークすることはできません。");
            }

            newPosition = directoryEntry.Position = (ulong)position;
        }

        /// <summary>
        /// この Element のために STATSTG 構造を返却します。
        /// </summary>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        /// <returns>STATSTG を返却します。</returns>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal STATSTG Stat(DirectoryEntry directoryEntry)
        {
            // Only the size is filled in, and storages report their StreamSize field.
            return new STATSTG { CbSize = (long)directoryEntry.StreamSize };
        }

        /// <summary>
        /// 再帰的に要素を複製します。
        /// </summary>
        /// <param name="sourceElement">複製元の要素です。</param>
        /// <param name="destinationElement">複製先の要素です。</param>
        /// <exception cref="CompoundFileException">複合ファイルの操作でエラーが発生しました。</exception>
        // ReSharper disable once InconsistentNaming
        internal void CopyTo(DirectoryEntry sourceElement, DirectoryEntry destinationElement)
        {
            // Storages copy their CLSID and state bits into the destination and stamp it with the
            // current time. Streams copy their content.
            switch (sourceElement.ObjectType)
            {
                case ObjectType.RootStorage:
                case ObjectType.Storage:
                    sourceElement.Clsid.CopyTo(destinationElement.Clsid, 0);
                    sourceElement.StateBits.CopyTo(destinationElement.StateBits, 0);
                    destinationElement.ModifiedTime = DateTimeOffset.Now;
                    break;
                case ObjectType.Stream:
                    // The read starts at the source's current Position and the write at the
                    // destination's, and both positions advance. So the whole content is copied
                    // only when the source stands at 0.
                    if (sourceElement.UserDefinedData != null)
                    {
                        var bytes = new byte[sourceElement.StreamSize];
                        uint readLength;
                        Read(sourceElement, bytes, (uint)bytes.Length, out readLength);
                        uint writeLength;
                        Write(destinationElement, bytes, readLength, out writeLength);
                    }

                    break;
            }

            // Each child is created in the destination, replacing any same-named element there,
            // and is then filled recursively, so the whole subtree is copied.
            foreach (var node in sourceElement.Child.Nodes)
            {
                CreateElement(destinationElement, node.value.DirectoryEntryName, node.value.ObjectType);
                CopyTo(node.value, OpenElement(destinationElement, node.value.DirectoryEntryName));
            }
        }

        /// <summary>
        /// 指定したセクションサイズ、セクション位置でセクションを作成します。
        /// </summary>
        /// <typeparam name="T">セクションの型です。</typeparam>
        /// <param name="sectorSize">キャッシュするセクションのセクションサイズです。</param>
        /// <param name="sectorLocation">キャッシュするセクションのセクション位置です。</param>
        /// <returns>セクションを返却します。</returns>
        private T CreateSector<T>(int sectorSize, uint sectorLocation)
            where T : Sector, new()
        {
            // Initialize runs only after Size, Location and, for mini stream sectors,
            // ArrayEntryLength are set. A mini stream sector is a regular sector seen as an array
            // of 64-byte mini sectors, so a 512-byte sector holds 8 of them (Size /
            // ArrayEntryLength).
            var sector = new T { Size = sectorSize, Location = sectorLocation };

            if (sector is MiniStreamSector)
            {
                sector.ArrayEntryLength = compoundFileHeader.MiniSectorSize;
            }

            sector.Initialize();
            return sector;
        }

        /// <summary>
        /// 指定したセクション位置、ミニストリームかどうかを指定してセクションを取得します。
        /// </summary>
        /// <typeparam name="T">セクションの型です。</typeparam>
        /// <param name="sectorLocation">取得するセクションのセクション位置です。</param>
        /// <param name="isMiniSector">取得するセクションがミニストリームかどうかを示す値です。</param>
        /// <returns>セクションを返却します。</returns>
        private T ReadSector<T>(uint sectorLocation, bool isMiniSector)
            where T : Sector, new()
        {
            var sectorSize = 0;
            byte[] sectorBytes = null;

            if (!isMiniSector)
            {
                // Regular locations map to cache slot location+1, so the valid range is 0 to
                // sectors.Count-2. Example: location 3 reads slot 4.
                if (sectorLocation >= sectors.Count - 1)
                {
                    throw new CompoundFileException("セクション位置が不正です。");
                }

                sectorSize = compoundFileHeader.SectorSize;
                sectorBytes = sectors[(int)sectorLocation + 1];
            }
            else
            {
                // Mini locations index 64-byte mini sectors inside the root's mini stream and are
                // bounded by its sector count.
                var miniStream = directory.GetRootDirectoryEntry().MiniStream;

                if (miniStream == null || sectorLocation >= miniStream.SectorCount)
                {
                    throw new CompoundFileException("ミニセクション位置が不正です。");
                }

                sectorSize = compoundFileHeader.MiniSectorSize;
                sectorBytes = miniStream.GetSector((int)sectorLocation);
            }

            // A new sector object is built and parsed from the cached bytes.
            var sector = CreateSector<T>(sectorSize, sectorLocation);
            sector.SetBytes(sectorBytes, 0, sectorSize);
            return sector;
        }

        /// <summary>
        /// 指定した開始セクション位置、ミニストリームかどうかを指定してセクションチェインを取得します。
        /// </summary>
        /// <typeparam name="TSectorChain">セクションチェインの型です。</typeparam>
        /// <typeparam name="TSector">セクションの型です。</typeparam>
        /// <param name="startingSectorLocation">セクションチェインから取得するセクション開始位置です。</param>
        /// <param name="isMiniSector">取得するセクションがミニストリームかどうかを示す値です。</param>
        /// <returns>セクションチェインを返却します。</returns>
        private TSectorChain ReadSectorChain<TSectorChain, TSector>(uint startingSectorLocation, bool isMiniSector)
            where TSectorChain : SectorChain<TSector>, new()
            where TSector : Sector, new() 
        {
            // The FAT that links the chain is chosen by sector kind, and a mini chain throws when
            // no mini FAT is loaded.
            Fat fat = null;

            if (!isMiniSector)
            {
                fat = standardFat;
            }
            else
            {
                fat = miniFat;
            }

            if (fat == null)
            {
                throw new CompoundFileException("FAT が存在しません。");
            }

            // A chain cannot be longer than the sectors that exist, so this bound stops the walk
            // on a looping FAT. For mini chains the bound is the mini stream's sector count once
            // the mini stream is loaded.
            long maxSectorCount = sectors.Count;

            if (isMiniSector && directory.GetRootDirectoryEntry().MiniStream != null)
            {
                maxSectorCount = directory.GetRootDirectoryEntry().MiniStream.SectorCount;
            }

            // Example: a start of 5 with FAT[5]=7 and FAT[7]=0xFFFFFFFE gives a chain of sectors 5
            // and 7.
            var sectorLocation = startingSectorLocation;
            var sectorChain = new TSectorChain();

            // ENDOFCHAIN まで、標準 FAT エントリを辿りながら、標準 FAT セクションを取得する。
            while (sectorLocation != 0xFFFFFFFE)
            {
                if (sectorChain.Count >= maxSectorCount)
                {
                    throw new CompoundFileException("セクションチェインが不正です。");
                }

                // 指定したセクション位置、ミニストリームかどうかを指定してもとにセクションを取得する。
                var sector = ReadSector<TSector>(sectorLocation, isMiniSector);
                sectorChain.Add(sector);

                // Each location must lie inside the FAT before its entry is followed, and the walk
                // ends at 0xFFFFFFFE.
                if (sectorLocation >= fat.NextSectorInChainCount)
                {
                    throw new CompoundFileException("セクション位置が不正です。");
                }

                sectorLocation = fat.GetNextSectorInChain(sectorLocation);
            }

            return sectorChain;
        }

        /// <summary>
        /// セクションを複合ファイルへ書き込みます。
        /// </summary>
        /// <param name="sector">書き込むセクションです。</param>
        /// <param name="isMiniSector">書き込むセクションがミニストリームかどうかを示す値です。</param>
        // ReSharper disable once InconsistentNaming
        private void WriteSector(Sector sector, bool isMiniSector)
        {
            int sectorSize;
            byte[] sectorBytes;

            if (!isMiniSector)
            {
                // A regular sector is copied into cache slot Location+1, and a mini sector into
                // the array the mini stream returns for that mini location. Only sector-size bytes
                // are copied.
                sectorSize = compoundFileHeader.SectorSize;
                sectorBytes = sectors[(int)sector.Location + 1];
            }
            else
            {
                sectorSize = compoundFileHeader.MiniSectorSize;
                sectorBytes = directory.GetRootDirectoryEntry().MiniStream.GetSector((int)sector.Location);
            }

            Array.Copy(sector.GetBytes(), 0, sectorBytes, 0, sectorSize);
        }

        /// <summary>
        /// セクションチェインを複合ファイルへ書き込みます。
        /// </summary>
        /// <param name="sectorChain">書き込むセクションチェインです。</param>
        /// <param name="isMiniSector">書き込むセクションチェインがミニストリームかどうかを示す値です。</param>
        // ReSharper disable once InconsistentNaming
        private void WriteSectorChain(IEnumerable<Sector> sectorChain, bool isMiniSector)
        {
            // Sectors are written in chain order, and each goes to its own location.
            foreach (var sector in sectorChain)
            {
                WriteSector(sector, isMiniSector);
            }
        }

        /// <summary>
        /// 指定したセクションチェインが持つセクションをすべて解放します。
        /// </summary>
        /// <param name="sectorChain">解放するセクションチェインです。</param>
        /// <param name="isMiniSector">解放するセクションがミニストリームかどうかを示す値です。</param>
        // ReSharper disable once InconsistentNaming
        private void FreeSectorChain(IEnumerable<Sector> sectorChain, bool isMiniSector)
        {
            // The mini FAT is used for mini chains and the standard FAT otherwise.
            Fat fat = null;

            if (!isMiniSector)
            {
                fat = standardFat;
            }
            else
            {
                fat = miniFat;
            }

            foreach (var sector in sectorChain)
            {
                // 0xFFFFFFFF marks an entry free, and AllocateSectorChain picks up exactly these
                // entries again.
                fat.SetNextSectorInChain(sector.Location, 0xFFFFFFFF);
            }
        }

        /// <summary>
        /// 指定したセクションチェインにセクションを割り当てます。
        /// </summary>
        /// <typeparam name="TSectorChain">セクションチェインの型です。</typeparam>
        /// <typeparam name="TSector">セクションの型です。</typeparam>
        /// <param name="sectorCount">割り当てるセクション数です。</param>
        /// <param name="isMiniSector">割り当てるセクションがミニストリームかどうかを示す値です。</param>
        /// <returns>セクションチェインを返却します。</returns>
        private TSectorChain AllocateSectorChain<TSectorChain, TSector>(long sectorCount, bool isMiniSector)
            where TSectorChain : SectorChain<TSector>, new()
            where TSector : Sector, new()
        {
            Fat fat = null;
            var sectorSize = 0;

            if (!isMiniSector)
            {
                fat = standardFat;
                sectorSize = compoundFileHeader.SectorSize;
            }
            else
            {
                // The first mini allocation creates the mini FAT as one regular sector and records
                // it in the header.
                if (miniFat == null)
                {
                    miniFat = AllocateSectorChain<MiniFat, FatSector>(1, false);
                    compoundFileHeader.FirstMiniFatSectorLocation = miniFat[0].Location;
                    compoundFileHeader.NumberOfMiniFatSectors = (uint)miniFat.Count;
                }

                fat = miniFat;
                sectorSize = compoundFileHeader.MiniSectorSize;
            }
            
            var sectorChain = new TSectorChain();
            uint maxLocation;
            uint location = 0;

            // Free entries are collected in ascending location order until the chain has
            // sectorCount of them, so the chain need not be contiguous. Example: with entries 0 to
            // 3 in use and 4 and 6 free, a request for 2 returns locations 4 and 6.
            while (sectorChain.Count < sectorCount)
            {
                // Reaching the end of the FAT grows it by one sector. The scan then restarts from
                // 0 with an empty chain, because growing the FAT can itself take one of the free
                // entries collected so far.
                if (location == fat.NextSectorInChainCount)
                {
                    if (!isMiniSector)
                    {
                        Expand(standardFat);
                    }
                    else
                    {
                        Expand(miniFat);
                    }

                    location = 0;
                    sectorChain.Clear();
                }
                else if (fat.GetNextSectorInChain(location) == 0xFFFFFFFF)
                {
                    // A free entry (0xFFFFFFFF) becomes a new sector object at that location. It
                    // is not marked as used until the linking loop below.
                    var sector = CreateSector<TSector>(sectorSize, location);
                    sectorChain.Add(sector);
                }

                location++;
            }

            // Entries are linked in order: each points to the next location, and the last points
            // to 0xFFFFFFFE. FAT sectors are marked 0xFFFFFFFD and DIFAT sectors 0xFFFFFFFC
            // instead. Example: locations 4 and 6 for stream data give FAT[4]=6 and
            // FAT[6]=0xFFFFFFFE.
            maxLocation = 0;

            for (var i = 0; i < sectorChain.Count; i++)
            {
                var nextSectorInChain = (uint)0xFFFFFFFE;

                if (i + 1 < sectorChain.Count)
                {
                    nextSectorInChain = sectorChain[i + 1].Location;
                }

                if (sectorChain is StandardFat)
                {
                    nextSectorInChain = 0xFFFFFFFD;
                }

                if (sectorChain is Difat)
                {
                    nextSectorInChain = 0xFFFFFFFC;
                }

                fat.SetNextSectorInChain(sectorChain[i].Location, nextSectorInChain);

                // maxLocation keeps the highest location taken, so the backing storage below can
                // be grown to reach it.
                if (maxLocation < sectorChain[i].Location)
                {
                    maxLocation = sectorChain[i].Location;
                }
            }

            if (!isMiniSector)
            {
                // The cache is grown with zeroed sectors until slot maxLocation+1 exists. Example:
                // maxLocation 5 needs slot 6, so the cache grows to 7 slots.
                while (sectors.Count <= maxLocation + 1)
                {
                    sectors.Add(new byte[sectorSize]);
                }
            }
            else
            {
                // For mini sectors, the mini stream is created on first use as one regular sector,
                // whose location becomes the root's starting sector. It is then extended until it
                // covers the highest mini location.
                if (directory.GetRootDirectoryEntry().MiniStream == null)
                {
                    directory.GetRootDirectoryEntry().MiniStream = AllocateSectorChain<MiniStream, MiniStreamSector>(1, false);
                    directory.GetRootDirectoryEntry().StartingSectorLocation = directory.GetRootDirectoryEntry().MiniStream[0].Location;
                }

                while (directory.GetRootDirectoryEntry().MiniStream.SectorCount <= maxLocation)
                {
                    Expand(directory.GetRootDirectoryEntry().MiniStream);
                }

                // The root's StreamSize grows to cover the highest mini sector. Example:
                // maxLocation 9 gives (9+1) × 64 = 640 bytes when the size was smaller.
                directory.GetRootDirectoryEntry().StreamSize = 
                    Math.Max(
                        directory.GetRootDirectoryEntry().StreamSize, 
                        (maxLocation + 1) * (ulong)compoundFileHeader.MiniSectorSize);
            }

            // UserDefinedData の場合か MiniStream の場合
            if (sectorChain is UserDefinedData ||
                sectorChain is MiniStream)
            {
                // Data chains are reread from the cache, so each sector object carries the bytes
                // at its location instead of a freshly initialized sector. FAT, DIFAT and
                // directory chains keep their initialized sectors, which overwrite the cache at
                // Commit.
                for (var i = 0; i < sectorChain.Count; i++)
                {
                    sectorChain[i] = ReadSector<TSector>(sectorChain[i].Location, isMiniSector);
                }
            }

            return sectorChain;
        }

        /// <summary>
        /// 指定したデータ量からセクション数を計算します。
        /// </summary>
        /// <param name="length">指定したデータ量です。</param>
        /// <param name="isMiniSector">指定したデータ量がミニストリームかどうかを示す値です。</param>
        /// <returns>切り上げを行ったセクション数を返却します。</returns>
        private long CalculateSectorCount(long length, bool isMiniSector)
        {
            // This is ceiling division. Example: 4200 bytes at 512 per sector gives 8 remainder
            // 104, rounded up to 9. 128 bytes at 64 gives exactly 2, and 0 gives 0.
            var sectorSize = !isMiniSector ? compoundFileHeader.SectorSize : compoundFileHeader.MiniSectorSize;
            long remainder;
            var sectorCount = Math.DivRem(length, sectorSize, out remainder);

            if (remainder != 0)
            {
                sectorCount++;
            }

            return sectorCount;
        }

        /// <summary>
        /// 指定したディレクトリを拡張します。
        /// </summary>
        /// <param name="directory">拡張するディレクトリです。</param>
        private void Expand(Directory directory)
        {
            // The parameter hides the field of the same name. One regular sector is allocated, and
            // the FAT entry of the previous last directory sector, which held 0xFFFFFFFE, is
            // pointed at it. The new sector's entry is already the end of chain.
            var directorySectorChain = AllocateSectorChain<Directory, DirectorySector>(1, false);
            standardFat.SetNextSectorInChain(
                directory[directory.Count - 1].Location,
                directorySectorChain[0].Location);
            directory.AddRange(directorySectorChain);
        }

        /// <summary>
        /// 指定した標準 FAT を拡張します。
        /// </summary>
        /// <param name="standardFat">拡張する標準 FAT です。</param>
        private void Expand(StandardFat standardFat)
        {
            FatSector fatSector = null;

            // When IsNotAllFreeSector holds, the new FAT sector is placed at the first location
            // the FAT cannot yet describe. It is added before its own entry is set to 0xFFFFFFFD,
            // so that entry falls inside the FAT. Example: a FAT of 128 entries puts the sector at
            // 128 and marks entry 128. Otherwise a free entry is allocated and marked as a FAT
            // sector.
            if (standardFat.IsNotAllFreeSector)
            {
                fatSector = CreateSector<FatSector>(
                    compoundFileHeader.SectorSize, 
                    (uint)standardFat.NextSectorInChainCount);
                standardFat.Add(fatSector);
                standardFat.SetNextSectorInChain(fatSector.Location, 0xFFFFFFFD);
            }
            else
            {
                fatSector = AllocateSectorChain<StandardFat, FatSector>(
                    1, 
                    false)[0];
                standardFat.Add(fatSector);
            }

            // The header's FAT count follows the chain length after each growth.
            compoundFileHeader.NumberOfFatSectors = (uint)standardFat.Count;

            int difatEntry;
            // The new FAT sector's location goes into the first unused header DIFAT slot. Only
            // when all header slots are taken does it go into a DIFAT sector.
            for (difatEntry = 0;
                difatEntry < compoundFileHeader.Difat.Length;
                difatEntry++)
            {
                // 4294967295
                if (compoundFileHeader.Difat[difatEntry] == 0xFFFFFFFF)
                {
                    compoundFileHeader.Difat[difatEntry] = fatSector.Location;
                    return;
                }
            }

            // The DIFAT is created when first needed, as one sector that the allocation marks
            // 0xFFFFFFFC. Its start and count are then recorded in the header.
            if (difat == null)
            {
                difat =
                    AllocateSectorChain<Difat, DifatSector>(
                        1,
                        false);
                compoundFileHeader.FirstDifatSectorLocation = difat[0].Location;
                compoundFileHeader.NumberOfDifatSectors = (uint)difat.Count;
            }

            var i = 0;

            while (true)
            {
                // When every slot of the existing DIFAT sectors is taken, a DIFAT sector is
                // appended and the scan continues into its slots.
                if (i == difat.FatSectorLocationCount)
                {
                    Expand(difat);
                }

                if (difat.GetFatSectorLocation(i) == 0xFFFFFFFF)
                {
                    difat.SetFatSectorLocation(i, fatSector.Location);
                    return;
                }

                i++;
            }
        }

        /// <summary>
        /// 指定した DIFAT を拡張します。
        /// </summary>
        /// <param name="difat">拡張する DIFAT です。</param>
        private void Expand(Difat difat)
        {
            // DIFAT sectors are chained through their own NextDifatSectorLocation field rather
            // than the FAT, so the previous last sector's link is set directly and the header
            // count is updated.
            var difatSectorChain = AllocateSectorChain<Difat, DifatSector>(
                1, 
                false);
            difat[difat.Count - 1].NextDifatSectorLocation = difatSectorChain[0].Location;
            difat.AddRange(difatSectorChain);
            compoundFileHeader.NumberOfDifatSectors = (uint)difat.Count;
        }

        /// <summary>
        /// 指定したミニ FAT を拡張します。
        /// </summary>
        /// <param name="miniFat">拡張するミニ FAT です。</param>
        private void Expand(MiniFat miniFat)
        {
            // The mini FAT lives in regular sectors, so its new sector is linked through the
            // standard FAT, and the header's mini FAT count is updated.
            var miniFatSectorChain = AllocateSectorChain<MiniFat, FatSector>(
                1,
                false);
            standardFat.SetNextSectorInChain(
                miniFat[miniFat.Count - 1].Location,
                miniFatSectorChain[0].Location);
            miniFat.AddRange(miniFatSectorChain);
            compoundFileHeader.NumberOfMiniFatSectors = (uint)miniFat.Count;
        }

        /// <summary>
        /// 指定したストリームの情報を拡張します。
        /// </summary>
        /// <param name="userDefinedData">拡張するストリームです。</param>
        /// <param name="sectorCount">拡張するセクション数です。</param>
        /// <param name="isMiniSector">拡張するセクションがミニストリームかどうかを示す値です。</param>
        private void Expand(UserDefinedData userDefinedData, long sectorCount, bool isMiniSector)
        {
            // The new sectors are allocated in the same FAT as the stream. The old tail's entry,
            // which was 0xFFFFFFFE, is then pointed at the first new sector, joining the two
            // chains.
            var userDefinedDataSectorChain =
                    AllocateSectorChain<UserDefinedData, UserDefinedDataSector>(
                        sectorCount,
                        isMiniSector);
            if (!isMiniSector)
            {
                standardFat.SetNextSectorInChain(
                    userDefinedData[userDefinedData.Count - 1].Location,
                    userDefinedDataSectorChain[0].Location);
            }
            else
            {
                miniFat.SetNextSectorInChain(
                    userDefinedData[userDefinedData.Count - 1].Location,
                    userDefinedDataSectorChain[0].Location);
            }

            userDefinedData.AddRange(userDefinedDataSectorChain);
        }

        /// <summary>
        /// 指定したミニストリームを拡張します。
        /// </summary>
        /// <param name="miniStream">拡張するミニストリームです。</param>
        private void Expand(MiniStream miniStream)
        {
            // The mini stream grows by one regular sector, linked after its current last sector in
            // the standard FAT. The root's StreamSize is set by the caller.
            var miniStreamSectorChain =
                AllocateSectorChain<MiniStream, MiniStreamSector>(
                    1,
                    false);
            standardFat.SetNextSectorInChain(
                miniStream[miniStream.Count - 1].Location,
                miniStreamSectorChain[0].Location);
            miniStream.AddRange(miniStreamSectorChain);
        }

        /// <summary>
        /// 指定したストリームオブジェクトがミニストリームかどうか判断します。
        /// </summary>
        /// <param name="directoryEntry">ストリームのディレクトリエントリです。</param>
        /// <returns>指定したストリームオブジェクトがミニストリームの場合は true。それ以外の場合は false。</returns>
        private bool IsMiniStreamObject(DirectoryEntry directoryEntry)
        {
            // A size strictly below the cutoff counts as mini. Example: with a 4096-byte cutoff,
            // 4095 bytes is mini and 4096 is not. The result depends on the current StreamSize, so
            // Write asks both before and after changing the size.
            return directoryEntry.StreamSize < compoundFileHeader.MiniStreamCutoffSize;
        }

        /// <summary>
        /// 指定したストリームより下の階層のディレクトリツリーに子要素を追加します。
        /// </summary>
        /// <param name="streamId">ストリームのストリーム ID です。</param>
        /// <param name="child">ストリームの子を表す赤黒木です。</param>
        private void AddDescendantReferences(uint streamId, RedBlackTree<DirectoryEntry> child)
        {
            // The visited set starts with 0, the root's stream ID, so any link back to the root
            // throws instead of looping.
            AddDescendantReferences(streamId, child, new HashSet<uint> { 0 });
        }

        /// <summary>
        /// 指定したストリームより下の階層のディレクトリツリーに子要素を追加します。
        /// </summary>
        /// <param name="streamId">ストリームのストリーム ID です。</param>
        /// <param name="child">ストリームの子を表す赤黒木です。</param>
        /// <param name="visitedStreamIds">追加済みのストリーム ID です。</param>
        private void AddDescendantReferences(uint streamId, RedBlackTree<DirectoryEntry> child, HashSet<uint> visitedStreamIds)
        {
            // The visited set is shared across the whole recursion, so an entry reached from two
            // parents also throws.
            AddChildReferences(streamId, child, visitedStreamIds);

            // After a storage's own children are in its tree, each child's subtree is built from
            // that child's ChildId. A ChildId of 0xFFFFFFFF adds nothing.
            foreach (var node in child.Nodes)
            {
                AddDescendantReferences(node.value.ChildId, node.value.Child, visitedStreamIds);
            }
        }

        /// <summary>
        /// 指定したストリームの子要素を指定した赤黒木に追加します。
        /// </summary>
        /// <param name="streamId">ストリーム ID です。</param>
        /// <param name="child">子要素を格納する赤黒木です。</param>
        private void AddChildReferences(uint streamId, RedBlackTree<DirectoryEntry> child)
        {
            AddChildReferences(streamId, child, new HashSet<uint>());
        }

        /// <summary>
        /// 指定したストリームの子要素を指定した赤黒木に追加します。
        /// </summary>
        /// <param name="streamId">ストリーム ID です。</param>
        /// <param name="child">子要素を格納する赤黒木です。</param>
        /// <param name="visitedStreamIds">追加済みのストリーム ID です。</param>
        private void AddChildReferences(uint streamId, RedBlackTree<DirectoryEntry> child, HashSet<uint> visitedStreamIds)
        {
            // 0xFFFFFFFF ends a branch of the on-disk sibling tree.
            if (streamId == 0xFFFFFFFF)
            {
                return;
            }

            // An ID beyond the directory, or one already seen, means a broken or cyclic tree.
            if (streamId >= directory.DirectoryEntryCount || !visitedStreamIds.Add(streamId))
            {
                throw new CompoundFileException("ディレクトリツリーが不正です。");
            }

            var directoryEntry = directory.GetDirectoryEntry(streamId);
            // The walk visits the left sibling, then the entry, then the right sibling, an
            // in-order walk of the on-disk sibling tree that inserts each entry into the red-black
            // tree.
            AddChildReferences(directoryEntry.LeftSiblingId, child, visitedStreamIds);
            child.Insert(directoryEntry);
            AddChildReferences(directoryEntry.RightSiblingId, child, visitedStreamIds);
        }

        /// <summary>
        /// 指定したディレクトリエントリからストリーム ID を取得します。
        /// </summary>
        /// <param name="directoryEntry">ディレクトリエントリです。</param>
        /// <returns>ストリーム ID を返却します。</returns>
        private uint GetStreamId(DirectoryEntry directoryEntry)
        {
            // This is a linear scan by reference identity, not by name, and the index of the
            // matching slot is the stream ID. 0xFFFFFFFF is returned for an entry that is not in
            // the directory.
            for (uint i = 0; i < directory.DirectoryEntryCount; i++)
            {
                if ((object)directory.GetDirectoryEntry(i) == (object)directoryEntry)
                {
                    return i;
                }
            }

            // ストリーム ID が存在しない
            return 0xFFFFFFFF;
        }
    }
}
