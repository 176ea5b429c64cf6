/*
 * Reads and writes one named stream inside an OLE compound document by one of two back ends,
 * chosen by operationMode. In Compound mode it uses the managed CompoundFile classes; otherwise it
 * calls the native ole32 storage API through the COM interfaces declared below. A caller opens or
 * creates a storage, then opens a stream, which records its size in cbSize. In Memory mode,
 * LoadMemory pulls the whole stream into a MemoryStream, ReadStream/WriteStream/Seek work on that
 * buffer, and SaveMemory writes it back. In Chunk mode those three memory steps do nothing and
 * every read, write and seek goes straight to the stream. CloseStorage(commit) saves, releases and
 * commits in that order, and Dispose closes without committing.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using JalvoRia.ExcelCreator;
using JalvoRia.Ole.CompoundFile;

namespace JalvoRia.Ole
{
	class OleStorage : IDisposable
	{
		#region OLE全局常量表示
		protected const int STGC_DEFAULT = 0;
		internal const int STREAM_SEEK_SET = 0;    //更改从存储流开头起的搜索指针。
		internal const int STREAM_SEEK_CUR = 1;    //从搜索指针的当前位置开始，更改从存储流的搜索指针。
		internal const int STREAM_SEEK_END = 2;    //从存储流末尾起，更改搜索指针。
		internal const int STATFLAG_DEFAULT = 0;   //返回统计信息里的所有字段。
		#endregion

		#region 公开DLL函数
		[DllImport("ole32.dll")]
		protected static extern int StgIsStorageFile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);

		/// <summary>
		/// Returns an HRESULT; OpenStorage treats any nonzero result as failure and leaves the out
		/// storage unused.
		/// </summary>
		[DllImport("ole32.dll")]
		protected static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, STGM grfMode, IntPtr snbExclude, uint reserved, out IStorage ppstgOpen);

		[DllImport("ole32.dll")]
		protected static extern int StgCreateDocfile([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, uint reserved, out IStorage ppstgOpen);

		/// <summary>
		/// With PreserveSig = false, a failing HRESULT is raised as an exception instead of being
		/// returned.
		/// </summary>
		[DllImport("ole32.dll", ExactSpelling = true, PreserveSig = false)]
		protected static extern void WriteClassStg(IStorage pStg, [In, MarshalAs(UnmanagedType.LPStruct)] Guid rclsid);

		[DllImport("ole32.dll")]
		protected static extern int CLSIDFromString([MarshalAs(UnmanagedType.LPWStr)] string lpsz, out Guid clsid);

		#endregion

		/// <summary>
		/// Used only when operationMode is Compound, to open or create the managed storage held in
		/// originalStorage.
		/// </summary>
		protected CompoundFile.CompoundFile compoundFile = new CompoundFile.CompoundFile();

		#region 导入COM接口
		/// <summary>
		/// InterfaceIsIUnknown interfaces are called by vtable slot, so the method order here must
		/// match the native IStorage layout exactly; reordering or removing a member calls the
		/// wrong function.
		/// </summary>
		[ComImportAttribute()]
		[GuidAttribute("0000000b-0000-0000-C000-000000000046")]
		[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IStorage
		{
			void CreateStream(
					/* [string][in] */ string pwcsName, 
					/* [in] */ uint grfMode, 
					/* [in] */ uint reserved1, 
					/* [in] */ uint reserved2, 
					/* [out] */ out IStream ppstm);
			
			void OpenStream(
					/* [string][in] */ string pwcsName, 
					/* [unique][in] */ IntPtr reserved1, 
					/* [in] */ uint grfMode, 
					/* [in] */ uint reserved2, 
					/* [out] */ out IStream ppstm);
			
			void CreateStorage(
					/* [string][in] */ string pwcsName, 
					/* [in] */ uint grfMode, 
					/* [in] */ uint reserved1, 
					/* [in] */ uint reserved2, 
					/* [out] */ out IStorage ppstg);
			
			void OpenStorage(
					/* [string][unique][in] */ string pwcsName, 
					/* [unique][in] */ IStorage pstgPriority, 
					/* [in] */ uint grfMode, 
					/* [unique][in] */ IntPtr snbExclude, 
					/* [in] */ uint reserved, 
					/* [out] */ out IStorage ppstg);
			
			void CopyTo(
					/* [in] */ uint ciidExclude, 
					/* [size_is][unique][in] */ Guid[] rgiidExclude, 
					/* [unique][in] */ IntPtr snbExclude, 
					/* [unique][in] */ IStorage pstgDest);
			
			void MoveElementTo(
					/* [string][in] */ string pwcsName, 
					/* [unique][in] */ IStorage pstgDest, 
					/* [string][in] */ string pwcsNewName, 
					/* [in] */ uint grfFlags);
			
			void Commit(
					/* [in] */ uint grfCommitFlags);
			
			void Revert();
			
			void EnumElements(
					/* [in] */ uint reserved1, 
					/* [size_is][unique][in] */ IntPtr reserved2, 
					/* [in] */ uint reserved3, 
					/* [out] */ out IEnumSTATSTG ppenum);
			
			void DestroyElement(
					/* [string][in] */ string pwcsName);
			
			void RenameElement(
					/* [string][in] */ string pwcsOldName, 
					/* [string][in] */ string pwcsNewName);
			
			void SetElementTimes(
					/* [string][in] */ string pwcsName, 
					/* [unique][in] */ FILETIME pctime, 
					/* [unique][in] */ FILETIME patime, 
					/* [unique][in] */ FILETIME pmtime);

			void SetClass(
					/* [in] */ Guid clsid);

			void SetStateBits(
					/* [in] */ uint grfStateBits, 
					/* [in] */ uint grfMask);

			void Stat(
					/* [out] */ out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, 
					/* [in] */ uint grfStatFlag);
		}

		[ComImportAttribute()]
		[GuidAttribute("0000000c-0000-0000-C000-000000000046")]
		[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IStream
		{
			/// <summary>
			/// SizeParamIndex = 1 makes the marshaller size the pv array from cb, so cb must not
			/// exceed pv.Length.
			/// </summary>
			void Read(
					/* [size_is][out] */ [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, 
					/* [in] */ uint cb, 
					/* [out] */ out uint pcbRead);
			
			void Write(
					/* [size_is][in] */ [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, 
					/* [in] */ uint cb, 
					/* [out] */ out uint pcbWritten);
			
			void Seek(
					/* [in] */ long dlibMove, 
					/* [in] */ uint dwOrigin, 
					/* [out] */ out long plibNewPosition);
			
			void SetSize(
					/* [in] */ long libNewSize);
			
			void CopyTo(
					/* [unique][in] */ IStream pstm, 
					/* [in] */ long cb, 
					/* [out] */ out long pcbRead, 
					/* [out] */ out long pcbWritten);
			
			void Commit(
					/* [in] */ uint grfCommitFlags);
			
			void Revert();
			
			void LockRegion(
					/* [in] */ long libOffset, 
					/* [in] */ long cb, 
					/* [in] */ uint dwLockType);
			
			void UnlockRegion(
					/* [in] */ long libOffset, 
					/* [in] */ long cb, 
					/* [in] */ uint dwLockType);
			
			void Stat(
					/* [out] */ out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, 
					/* [in] */ uint grfStatFlag);
			
			void Clone(
					/* [out] */ out IStream ppstm);
		}

		[ComImportAttribute()]
		[GuidAttribute("0000000d-0000-0000-C000-000000000046")]
		[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IEnumSTATSTG
		{
			/// <summary>
			/// PreserveSig keeps the raw HRESULT, so reaching the end of the enumeration (S_FALSE)
			/// comes back as a return value, not an exception.
			/// </summary>
			[MethodImplAttribute(MethodImplOptions.PreserveSig)]
			uint Next(
					/* [in] */ uint celt,
					/* [size_is][length_is][out] */ [Out, MarshalAs(UnmanagedType.LPArray)] System.Runtime.InteropServices.ComTypes.STATSTG[] rgelt,
					/* [out] */ out uint pceltFetched);
		
			void Skip(
					/* [in] */ uint celt);
		
			void Reset();
		
			[return: MarshalAs(UnmanagedType.Interface)]
			IEnumSTATSTG Clone();
		}

		/// <summary>
		/// DIRECT, READ and FAILIFTHERE are all 0, so they cannot be detected by testing bits; they
		/// are simply the meaning of an unset field.
		/// </summary>
		[FlagsAttribute()]
		internal enum STGM : int
		{
			/* Access flags */
			DIRECT            = 0x00000000,
			TRANSACTED        = 0x00010000,
			SIMPLE            = 0x08000000,

			READ              = 0x00000000,
			WRITE             = 0x00000001,
			READWRITE         = 0x00000002,
		
			/* Sharing flags */
			SHARE_DENY_NONE   = 0x00000040,
			SHARE_DENY_READ   = 0x00000030,
			SHARE_DENY_WRITE  = 0x00000020,
			SHARE_EXCLUSIVE   = 0x00000010,
		
			/* Other flags */	
			PRIORITY          = 0x00040000,
			DELETEONRELEASE   = 0x04000000,
			NOSCRATCH         = 0x00100000,
			CREATE            = 0x00001000,
			CONVERT           = 0x00020000,

			/* Opening flags */
			FAILIFTHERE       = 0x00000000,

			/*Snapshot flags*/
			NOSNAPSHOT        = 0x00200000,
			/*Direct swmr flag*/
			DIRECT_SWMR       = 0x00400000,
		}
		#endregion
		/// <summary>
		/// Native handles used when operationMode is not Compound; each is released with
		/// Marshal.ReleaseComObject on close.
		/// </summary>
		internal IStorage storage;
		protected IStream stream;
		/// <summary>
		/// Stream size captured by OpenStream; later writes do not update it, and LoadMemory
		/// allocates exactly this many bytes.
		/// </summary>
		protected long cbSize;

		protected bool disposed;
		/// <summary>
		/// Whole-stream buffer used only in Memory mode; null means nothing is loaded.
		/// </summary>
		protected MemoryStream memoryStream;
		protected JalvoRia.ExcelCreator.StreamMode streamMode;
		/// <summary>
		/// Set by a rejected or failed Seek in Memory mode; while true, buffered ReadStream and
		/// WriteStream return 0 until a successful Seek or LoadMemory clears it.
		/// </summary>
		protected bool isIrregularSeek;

		protected JalvoRia.ExcelCreator.OperationMode operationMode;
		/// <summary>
		/// Managed counterparts of storage and stream, used only in Compound mode.
		/// </summary>
		internal JalvoRia.Ole.CompoundFile.Storage originalStorage;
		protected JalvoRia.Ole.CompoundFile.Stream originalStream;

		public OleStorage()
		{

		}

		/// <summary>
		/// Opens at construction, so the storage is opened with whatever operationMode the field
		/// holds by default.
		/// </summary>
		public OleStorage(string pwcsName)
		{
			this.OpenStorage(pwcsName);
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closing here passes commit = false, so disposing never commits pending storage changes;
		/// only CloseStream's own stream commit runs. disposed is set even when disposing is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					CloseStream();
					CloseStorage(false);
				}
			}
			this.disposed = true;
		}

		/// <summary>
		/// Any storage already open is closed without commit first, and cbSize is reset because no
		/// stream is open yet.
		/// </summary>
		internal virtual bool OpenStorage(string pwcsName)
		{
			if (this.operationMode == OperationMode.Compound)
			{
				if (originalStorage != null)
				{
					CloseStorage(false);
				}

				this.cbSize = 0;

				this.originalStorage = this.compoundFile.StgOpenStorage(pwcsName);

				if (this.originalStorage == null)
				{
					return false;
				}

				return true;
			}

			if (this.storage != null)
			{
				CloseStorage(false);
			}

			this.cbSize = 0;

			// TRANSACTED means changes stay pending until CloseStorage(true) calls Commit.
			if (StgOpenStorage(pwcsName, null, STGM.TRANSACTED, IntPtr.Zero, 0, out this.storage) != 0)
			{
				return false;
			}

			if (this.storage == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same flow as OpenStorage, but creates a new file; the native path uses CREATE, so an
		/// existing file is overwritten, and opens it for exclusive read/write.
		/// </summary>
		internal virtual bool CreateStorage(string pwcsName)
		{
			if (operationMode == OperationMode.Compound)
			{
				if (originalStorage != null)
				{
                    CloseStorage(false);
				}

				cbSize = 0;

				originalStorage = compoundFile.StgCreateDocfile(pwcsName);

				if (originalStorage == null)
				{
					return false;
				}
				
				return true;
			}

			if (storage != null)
			{
				CloseStorage(false);
			}

			cbSize = 0;

			if (StgCreateDocfile(pwcsName,
                STGM.READWRITE | STGM.SHARE_EXCLUSIVE | STGM.CREATE,
                0, out storage) != 0)
			{
				return false;
			}

			if (storage == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Must follow OpenStorage or CreateStorage; it returns false if no storage is open. On
		/// success, cbSize is set from the stream's statistics, which LoadMemory relies on.
		/// </summary>
		internal bool OpenStream(string pwcsName)
		{
            if (operationMode == OperationMode.Compound)
            {
				if (originalStorage == null)
				{
					return false;
				}

                originalStream = originalStorage.OpenStream(pwcsName);

                if (originalStream == null)
				{
					return false;
				}

				CompoundFile.STATSTG ss = originalStream.Stat();

				this.cbSize = ss.CbSize;

                return true;
            }
            else
            {
				if (storage == null)
				{
					return false;
				}

				// 16 is STGM.SHARE_EXCLUSIVE combined with READ (0), so the stream is opened
				// read-only and exclusively.
				storage.OpenStream(pwcsName, IntPtr.Zero, 16, 0, out stream);

				if (stream == null)
				{
					return false;
				}
			
				System.Runtime.InteropServices.ComTypes.STATSTG ss = new System.Runtime.InteropServices.ComTypes.STATSTG();

				stream.Stat(out ss, STATFLAG_DEFAULT);
				
				cbSize = ss.cbSize;

                return true;
            }
		}

		/// <summary>
		/// Chunk mode needs no buffer, so it reports success without reading. A second call while a
		/// buffer exists returns false rather than reloading.
		/// </summary>
		internal bool LoadMemory()
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Chunk)
			{
				return true;
			}

			if (memoryStream != null)
			{
				return false;
			}
			
			byte[] pv;

            if (operationMode == OperationMode.Compound)
            {
                if (originalStream == null)
				{
					return false;
				}

				// Reads the whole stream in one call; with cbSize 0 the buffer is empty and the
				// MemoryStream has length 0.
				pv = new byte[cbSize];

				uint cbRead = 0;

				try
				{
					this.originalStream.Read(pv, (uint)cbSize, out cbRead);
				}
				catch
				{
					return false;
				}
            }
            else
            {
				if (stream == null)
				{
					return false;
				}

				pv = new byte[cbSize];

				uint cbRead = 0;

				try
				{
					stream.Read(pv, (uint)cbSize, out cbRead);
				}
				catch
				{
					return false;
				}
			}

			// publiclyVisible = true lets SaveMemory call GetBuffer on this stream; writable =
			// true lets WriteStream modify it in place.
			memoryStream = new MemoryStream(pv, 0, pv.Length, true, true);

			this.isIrregularSeek = false;

			return true;
		}

		/// <summary>
		/// Writes back the first Position bytes of the buffer, not Length: after writing 100 bytes
		/// from position 0, Position is 100 and 100 bytes are sent. The write goes to the
		/// underlying stream's current position, and the buffer's Position is then reset to 0.
		/// Returns false if nothing is buffered or the write throws.
		/// </summary>
		internal bool SaveMemory()
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Chunk)
			{
				return true;
			}

			if (memoryStream == null)
			{
				return false;
			}

			if (operationMode == OperationMode.Compound)
			{
				if (originalStream == null)
				{
					return false;
				}

				if (this.memoryStream.Length > 0)
				{
					uint pos = (uint)this.memoryStream.Position;

					uint cbWritten = 0;

					try
					{
						this.originalStream.Write(this.memoryStream.GetBuffer(), pos, out cbWritten);
					}
					catch
					{
						return false;
					}

					this.memoryStream.Position = 0;
				}
			}
			else
			{
				if (stream == null)
				{
					return false;
				}

				if (this.memoryStream.Length > 0)
				{
					uint pos = (uint)this.memoryStream.Position;

					uint cbWritten = 0;

					try
					{
						this.stream.Write(this.memoryStream.GetBuffer(),pos, out cbWritten);
					}
					catch
					{
						return false;
					}

					this.memoryStream.Position = 0;
				}
			}

			return true;
		}

		/// <summary>
		/// Drops the buffer so the next WriteStream starts a fresh MemoryStream and LoadMemory can
		/// load again. A full GC runs afterwards because the buffer can be as large as the whole
		/// stream.
		/// </summary>
		internal bool ReleaseMemory()
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Chunk)
			{
				return true;
			}

			if (memoryStream == null)
			{
				return false;
			}

			memoryStream.Close();
			memoryStream.Dispose();
			memoryStream = null;

            GC.Collect();

			return true;
		}

		/// <summary>
		/// Returns the number of bytes read, and 0 on any failure, so a caller cannot tell an error
		/// from end of stream. In Memory mode with no buffer loaded, it falls through and reads the
		/// underlying stream directly.
		/// </summary>
		internal int ReadStream(byte[] pv, int cb)
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Memory)
			{
				if (memoryStream != null)
				{
					// After an irregular seek, the buffer position is not meaningful, so the read
					// is refused.
					if (this.isIrregularSeek)
					{
						return 0;
					}

					int read = 0;

					try
					{
						read = this.memoryStream.Read(pv, 0, cb);
					}
					catch
					{
						return 0;
					}

					return read;
				}
			}

            // Direct path, used in Chunk mode or when no buffer exists; pv must hold at least cb
            // bytes.
            if (operationMode == OperationMode.Compound)
            {
                if (originalStream == null)
                {
					return 0;
                }

				uint cbRead = 0;

				try
				{
					this.originalStream.Read(pv, (uint)cb, out cbRead);
				}
				catch
				{
					return 0;
				}

				return (int)cbRead;
            }
            else
            {
                if (stream == null)
				{
					return 0;
				}

				uint cbRead = 0;
				
				try
				{
					stream.Read(pv, (uint)cb, out cbRead);
				}
				catch
				{
					return 0;
				}

				return (int)cbRead;
            }
		}


		/// <summary>
		/// In Memory mode, writing with no buffer creates an empty growable MemoryStream, so data
		/// can be built up and later flushed by SaveMemory. That path returns cb on success, while
		/// direct writes return the count the stream reports.
		/// </summary>
		internal int WriteStream(byte[] pv, int cb)
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Memory)
			{
				if (memoryStream == null)
				{
					memoryStream = new MemoryStream();
				}
				else
				{
					if (this.isIrregularSeek)
					{
						return 0;
					}
				}

				try
				{
					memoryStream.Write(pv, 0, cb);
				}
				catch
				{
					return 0;
				}

				return cb;
			}

            if (operationMode == OperationMode.Compound)
            {
                if (originalStream == null)
				{
					return 0;
				}

				uint cbWritten = 0;

				try
				{
					this.originalStream.Write(pv, (uint)cb, out cbWritten);
				}
				catch
				{
					return 0;
				}

				return (int)cbWritten;
            }
            else
            {
				if (stream == null)
				{
					return 0;
				}

				uint cbWritten = 0;

				try
				{
					stream.Write(pv, (uint)cb, out cbWritten);
				}
				catch
				{
					return 0;
				}

				return (int)cbWritten;
            }
		}

		/// <summary>
		/// Rewinds to the start.
		/// </summary>
		internal long Seek()
		{
			return this.Seek(0, STREAM_SEEK_SET);
		}

		internal long Seek(long dlibMove)
		{
			return this.Seek(dlibMove, STREAM_SEEK_SET);
		}

		/// <summary>
		/// STREAM_SEEK_SET, STREAM_SEEK_END and any other dwOrigin value map to Begin, End and
		/// Current on the buffer. It returns the new position, or 0 when the seek is rejected or
		/// fails.
		/// </summary>
		internal long Seek(long dlibMove, int dwOrigin)
		{
			if (streamMode == JalvoRia.ExcelCreator.StreamMode.Memory)
			{
				if (memoryStream != null)
				{
					SeekOrigin actionOrigin;

					switch (dwOrigin)
					{
						case OleStorage.STREAM_SEEK_SET:
							actionOrigin = SeekOrigin.Begin;

							// A negative absolute target is refused without moving: the call
							// returns 0 and blocks buffered reads and writes until the next good
							// seek.
							if (dlibMove < 0)
							{
								this.isIrregularSeek = true;
								return 0;
							}

							break;
						case OleStorage.STREAM_SEEK_END:
							actionOrigin = SeekOrigin.End;
							break;
						default:
							actionOrigin = SeekOrigin.Current;
							break;
					}

					long seek = 0;

					// Cleared before the attempt so that a successful seek lifts an earlier block.
					this.isIrregularSeek = false;
					
					try
					{
						seek = memoryStream.Seek(dlibMove, actionOrigin);
					}
					catch
					{
						// For example, End with a move of -200 on a 100-byte buffer throws; the
						// flag is set and 0 is returned.
						this.isIrregularSeek = true;
					}

					return seek;
				}
			}

            if (operationMode == OperationMode.Compound)
            {
                if (originalStream == null)
				{
					return 0;
				}

				ulong lPos = 0;

				// The STREAM_SEEK_* values are passed on unchanged as StreamSeek, so the two
				// numberings must agree.
				this.originalStream.Seek(dlibMove, (StreamSeek)dwOrigin, out lPos);

				return (long)lPos;
            }
            else
            {
				if (stream == null)
				{
					return 0;
				}

				long lPos = 0;

				stream.Seek(dlibMove, (uint)dwOrigin, out lPos);

				return lPos;
            }
		}

		internal virtual void CloseStorage(bool commit)
		{
			CloseStorage(commit, false);
		}

		/// <summary>
		/// Order matters: SaveMemory needs the stream still open, so it runs before CloseStream.
		/// The buffer is released unless ignoreMemoryStream is true, which keeps its contents for
		/// later use. Commit exceptions are swallowed, so a failed commit is silent and the storage
		/// is still dropped.
		/// </summary>
		internal virtual void CloseStorage(bool commit, bool ignoreMemoryStream)
		{
			if (commit)
			{
				SaveMemory();
			}

			if (!ignoreMemoryStream)
			{
				ReleaseMemory();
			}

            if (operationMode == OperationMode.Compound)
            {
                if (this.originalStorage != null)
                {
                    CloseStream();

                    try
                    {
                        if (commit)
                        {
                            originalStorage.Commit();
                        }
                    }
                    catch
                    {
                    }

                    originalStorage = null;
                }
            }
            else
            {
				if (this.storage != null)
				{
					CloseStream();

					try
					{
						if (commit)
						{
							storage.Commit(0);
						}
					}
					catch
					{
					}

					// Releases the runtime wrapper so the native storage and its file are freed at
					// once, not at finalization.
					Marshal.ReleaseComObject(storage);
					storage = null;
				}
            }
		}

		/// <summary>
		/// Commits the stream each time it closes, whatever the storage-level commit flag, and
		/// ignores any exception from that commit.
		/// </summary>
		internal void CloseStream()
		{
            if (operationMode == OperationMode.Compound)
            {
                if (originalStream != null)
                {
					try
					{
						originalStream.Commit();
					}
					catch
					{
					}

                    originalStream = null;
                }
            }
            else
            {
                if (stream != null)
                {
					try
					{
						stream.Commit(0);
					}
					catch
					{
					}

					Marshal.ReleaseComObject(stream);
					stream = null;
                }
            }
        }

		#region Properties

		/// <summary>
		/// Size recorded when the stream was opened, not the current buffer length.
		/// </summary>
		public long Length
		{
			get
			{
				return cbSize;
			}
		}

		public JalvoRia.ExcelCreator.StreamMode StreamMode
		{
			get
			{
				return streamMode;
			}
			set
			{
				streamMode = value;
			}
		}

		public JalvoRia.ExcelCreator.OperationMode OperationMode
		{
			get
			{
				return operationMode;
			}
		}

		#endregion

		/// <summary>
		/// Copies every element of this storage into the target's storage, with no exclusions in
		/// the native path. Both objects must be open in the same operationMode; otherwise the
		/// target's field for this mode is null.
		/// </summary>
		internal void StorageCopyTo(OleStorage oleStorage)
		{
            if (operationMode == OperationMode.Compound)
            {
                originalStorage.CopyTo(oleStorage.originalStorage);
            }
            else
            {
                storage.CopyTo(0, null, IntPtr.Zero, oleStorage.storage);
            }
		}
	}
}
