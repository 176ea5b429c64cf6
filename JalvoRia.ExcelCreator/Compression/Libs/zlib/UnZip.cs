/*
 * Reads a zip archive whose records are little-endian byte fields. unzOpen finds the end record by
 * scanning backwards from the end of the file, then parses each central directory header into
 * parallel lists indexed by num_file. Callers step through entries with unzGoToNextFile, query
 * them with unzGetCurrentFileInfo, and read data with unzOpenCurrentFile, repeated
 * unzReadCurrentFile calls, then unzCloseCurrentFile. Opening an entry seeks the shared FileStream
 * to the entry's data and wraps it in a length-limited SubStream, with a DeflateStream on top for
 * deflated entries. The remaining byte count and running CRC-32 are kept between reads and checked
 * at close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Reads the entries of a zip file (minizip-style unz* calls).
	/// Entries are stored (method 0) or deflated (method 8); the deflate work is done by DeflateStream.
	/// </summary>
	internal class UnZip
	{
		/// <summary>
		/// The int-returning methods return one of these codes; unzReadCurrentFile returns a
		/// non-negative byte count on success.
		/// </summary>
		internal const int UNZ_OK = 0;
		internal const int UNZ_END_OF_LIST_OF_FILE = -100;
		internal const int UNZ_ERRNO = -1;
		internal const int UNZ_PARAMERROR = -102;
		internal const int UNZ_BADZIPFILE = -103;
		internal const int UNZ_CRCERROR = -105;

		internal const int ZIP_OK = 0;

		internal const int Z_NO_COMPRESSION = 0;
		internal const int Z_DEFLATED = 8;

		private const uint CENTRALHEADERMAGIC = 0x02014b50;
		private const uint LOCALHEADERMAGIC = 0x04034b50;
		private const uint ENDHEADERMAGIC = 0x06054b50;

		/// <summary>
		/// Shared by ReadBytes and by the open entry stream, and both rely on its current position.
		/// </summary>
		private FileStream file;
		private unz_global_info gi = new unz_global_info();
		/// <summary>
		/// The five lists are parallel: index i in each belongs to the i-th central directory
		/// header, and num_file selects among them.
		/// </summary>
		private List<unz_file_info> infos = new List<unz_file_info>();
		private List<unz_file_info_internal> infosInternal = new List<unz_file_info_internal>();
		private List<byte[]> names = new List<byte[]>();
		private List<byte[]> extras = new List<byte[]>();
		private List<byte[]> comments = new List<byte[]>();
		/// <summary>
		/// Set to infos.Count once unzGoToNextFile passes the last entry. From then on the info and
		/// open calls return UNZ_PARAMERROR.
		/// </summary>
		private int num_file;           /* number of the current file in the zipfile */

		// 読み込み中のファイル
		private Stream currentStream;
		/// <summary>
		/// Bytes of the open entry not yet returned. It counts down from uncompressed_size, and
		/// reaching zero enables the CRC check at close.
		/// </summary>
		private uint rest_read_uncompressed;
		/// <summary>
		/// Running CRC-32 of the bytes returned so far, started from 0 as Crc32.crc32 expects.
		/// </summary>
		private uint crc32;

		/// <summary>
		/// Opens a zip file and reads its central directory; the first entry becomes the current one.
		/// </summary>
		internal bool unzOpen(string path)
		{
			try
			{
				this.file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

				long central_pos = SearchCentralDir();
				if (central_pos < 0)
				{
					unzClose();
					return false;
				}

				// The end record is 22 bytes before its comment. Its fields used here are the
				// entry count at 10, the directory size at 12 and the directory offset at 16.
				byte[] end = ReadBytes(central_pos, 22);
				this.gi.number_entry = ToUInt16(end, 10);
				uint size_central_dir = ToUInt32(end, 12);
				uint offset_central_dir = ToUInt32(end, 16);

				// 前に余分なデータがある場合（自己解凍形式等）のずれ
				long byte_before_the_zipfile = central_pos - (offset_central_dir + size_central_dir);
				// Example: the end record is found at 1000 and the directory is stored at offset
				// 600 with size 300. That gives 100 bytes before the archive, so every stored
				// offset is moved by 100. A negative value means the stored numbers cannot fit
				// before the record.
				if (byte_before_the_zipfile < 0)
				{
					unzClose();
					return false;
				}

				// The whole directory is read at once and parsed from memory, with pos as the
				// cursor.
				byte[] dir = ReadBytes(offset_central_dir + byte_before_the_zipfile, (int)size_central_dir);
				int pos = 0;

				for (uint i = 0; i < this.gi.number_entry; ++i)
				{
					// Each header has a 46-byte fixed part. It is bounds-checked before any field
					// is read, so a short or mismatched directory gives false.
					if (pos + 46 > dir.Length || ToUInt32(dir, pos) != CENTRALHEADERMAGIC)
					{
						unzClose();
						return false;
					}

					var info = new unz_file_info();
					info.flag = ToUInt16(dir, pos + 8);
					info.compression_method = ToUInt16(dir, pos + 10);
					info.crc = ToUInt32(dir, pos + 16);
					info.compressed_size = ToUInt32(dir, pos + 20);
					info.uncompressed_size = ToUInt32(dir, pos + 24);
					info.size_filename = ToUInt16(dir, pos + 28);
					info.size_file_extra = ToUInt16(dir, pos + 30);
					info.size_file_comment = ToUInt16(dir, pos + 32);

					var infoInternal = new unz_file_info_internal();
					// The local header offset sits at 42 and is moved by the same prefix length.
					infoInternal.offset_curfile = (uint)(ToUInt32(dir, pos + 42) + byte_before_the_zipfile);

					pos += 46;
					// The name, the extra field and the comment follow in that order, and all
					// three must fit inside the directory.
					if (pos + info.size_filename + info.size_file_extra + info.size_file_comment > dir.Length)
					{
						unzClose();
						return false;
					}

					this.names.Add(Slice(dir, pos, (int)info.size_filename));
					pos += (int)info.size_filename;
					this.extras.Add(Slice(dir, pos, (int)info.size_file_extra));
					pos += (int)info.size_file_extra;
					this.comments.Add(Slice(dir, pos, (int)info.size_file_comment));
					pos += (int)info.size_file_comment;

					this.infos.Add(info);
					this.infosInternal.Add(infoInternal);
				}

				this.num_file = 0;
				return true;
			}
			catch (Exception)
			{
				// 開けない・zipでない
				unzClose();
				// Reached for any exception, such as a missing file, a short read or a bad slice,
				// after closing the file.
				return false;
			}
		}

		/// <summary>
		/// Closes the zip file (and the current entry if it is open).
		/// </summary>
		internal int unzClose()
		{
			// Any open entry is closed first. Its result, including a CRC error, is dropped, and
			// unzClose returns UNZ_OK.
			unzCloseCurrentFile();

			if (this.file != null)
			{
				this.file.Close();
				this.file = null;
			}

			return UNZ_OK;
		}

		/// <summary>
		/// Number of entries.
		/// </summary>
		internal int unzGetGlobalInfo(ref unz_global_info pglobal_info)
		{
			if (this.file == null)
			{
				return UNZ_PARAMERROR;
			}

			if (pglobal_info == null)
			{
				// When the caller passes null, a new object is handed back through the ref.
				pglobal_info = new unz_global_info();
			}

			pglobal_info.number_entry = this.gi.number_entry;

			return UNZ_OK;
		}

		/// <summary>
		/// Data, name, extra field and comment of the current entry
		/// (each copied up to its buffer size, as minizip does).
		/// </summary>
		internal int unzGetCurrentFileInfo(ref unz_file_info pfile_info,
			ref string szFileName, int fileNameBufferSize,
			byte[] extraField, int extraFieldBufferSize,
			ref string szComment, int commentBufferSize)
		{
			if (this.file == null || this.num_file >= this.infos.Count)
			{
				return UNZ_PARAMERROR;
			}

			var info = this.infos[this.num_file];

			if (pfile_info == null)
			{
				pfile_info = new unz_file_info();
			}

			pfile_info.flag = info.flag;
			pfile_info.compression_method = info.compression_method;
			pfile_info.crc = info.crc;
			pfile_info.compressed_size = info.compressed_size;
			pfile_info.uncompressed_size = info.uncompressed_size;
			pfile_info.size_filename = info.size_filename;
			pfile_info.size_file_extra = info.size_file_extra;
			pfile_info.size_file_comment = info.size_file_comment;

			// The name and comment are decoded only for a positive buffer size; otherwise the
			// caller's strings are left as they were.
			if (fileNameBufferSize > 0)
			{
				szFileName = DecodeString(this.names[this.num_file], fileNameBufferSize);
			}

			if (extraField != null && extraFieldBufferSize > 0)
			{
				var extra = this.extras[this.num_file];
				// Copies the smallest of the stored length, the stated buffer size and the array's
				// real length.
				Array.Copy(extra, extraField, Math.Min(Math.Min(extra.Length, extraFieldBufferSize), extraField.Length));
			}

			if (commentBufferSize > 0)
			{
				szComment = DecodeString(this.comments[this.num_file], commentBufferSize);
			}

			return UNZ_OK;
		}

		/// <summary>
		/// Makes the next entry the current one; UNZ_END_OF_LIST_OF_FILE after the last one.
		/// </summary>
		internal int unzGoToNextFile()
		{
			if (this.file == null)
			{
				return UNZ_PARAMERROR;
			}

			// Example with 3 entries: the calls move num_file from 0 to 1 to 2. The next call sets
			// it to 3 and returns UNZ_END_OF_LIST_OF_FILE, as every later call does.
			if (this.num_file + 1 >= this.infos.Count)
			{
				this.num_file = this.infos.Count;
				return UNZ_END_OF_LIST_OF_FILE;
			}

			++this.num_file;
			return UNZ_OK;
		}

		/// <summary>
		/// Opens the current entry for reading by unzReadCurrentFile.
		/// </summary>
		internal int unzOpenCurrentFile()
		{
			if (this.file == null || this.num_file >= this.infos.Count)
			{
				return UNZ_PARAMERROR;
			}

			// Closing any open entry first means only one entry stream exists at a time; its CRC
			// result is ignored here.
			unzCloseCurrentFile();

			var info = this.infos[this.num_file];

			// 暗号化されたエントリは扱わない
			if ((info.flag & 1) != 0
				|| (info.compression_method != 0 && info.compression_method != Z_DEFLATED))
			{
				// Bit 0 of the flag marks an encrypted entry, which is refused along with any
				// method other than 0 or 8.
				return UNZ_BADZIPFILE;
			}

			try
			{
				long offset = this.infosInternal[this.num_file].offset_curfile;
				// The local header's own name and extra lengths decide where the data starts, and
				// they can differ from the central directory's values.
				byte[] local = ReadBytes(offset, 30);

				if (ToUInt32(local, 0) != LOCALHEADERMAGIC)
				{
					return UNZ_BADZIPFILE;
				}

				// データの位置はローカルヘッダーの名前と拡張フィールドの長さで決まる
				this.file.Seek(offset + 30 + ToUInt16(local, 26) + ToUInt16(local, 28), SeekOrigin.Begin);
			}
			catch (IOException)
			{
				// A truncated local header also lands here, because EndOfStreamException derives
				// from IOException.
				return UNZ_ERRNO;
			}

			// The window is limited to compressed_size, so decompression cannot run into the next
			// entry's header.
			Stream data = new SubStream(this.file, info.compressed_size);

			if (info.compression_method == Z_DEFLATED)
			{
				// Zip stores method 8 as raw deflate data without a zlib header, which is what
				// DeflateStream decodes.
				data = new DeflateStream(data, CompressionMode.Decompress);
			}

			this.currentStream = data;
			this.rest_read_uncompressed = info.uncompressed_size;
			this.crc32 = 0;

			return UNZ_OK;
		}

		/// <summary>
		/// Reads up to len bytes of the current entry into buf;
		/// returns the number of bytes read (0 at the end, &lt; 0 on error).
		/// </summary>
		internal int unzReadCurrentFile(ref byte[] buf, uint len)
		{
			if (this.currentStream == null)
			{
				return UNZ_PARAMERROR;
			}

			if (len > this.rest_read_uncompressed)
			{
				// Example: with 10 bytes left, a request for 4096 reads at most 10, and once
				// nothing is left every call returns 0.
				len = this.rest_read_uncompressed;
			}

			int read = 0;

			try
			{
				// Loops because one Read may return fewer bytes than asked. It stops early if the
				// stream ends.
				while (read < len)
				{
					int n = this.currentStream.Read(buf, read, (int)len - read);

					if (n <= 0)
					{
						break;
					}

					read += n;
				}
			}
			catch (InvalidDataException)
			{
				// DeflateStream reports malformed compressed data with InvalidDataException.
				return UNZ_BADZIPFILE;
			}
			catch (IOException)
			{
				return UNZ_ERRNO;
			}

			// The CRC covers only the bytes actually read into the start of buf, so buf must hold
			// at least len bytes.
			this.crc32 = Crc32.crc32(this.crc32, buf, 0, read);
			this.rest_read_uncompressed -= (uint)read;

			return read;
		}

		/// <summary>
		/// Closes the current entry; UNZ_CRCERROR if it was read to its end and the CRC-32 does not match.
		/// </summary>
		internal int unzCloseCurrentFile()
		{
			if (this.currentStream == null)
			{
				return UNZ_PARAMERROR;
			}

			int err = UNZ_OK;

			// The check is made only when every byte was read. An entry closed part way returns
			// UNZ_OK.
			if (this.rest_read_uncompressed == 0 && this.crc32 != this.infos[this.num_file].crc)
			{
				err = UNZ_CRCERROR;
			}

			this.currentStream.Dispose();
			this.currentStream = null;

			return err;
		}

		// 末尾からEnd of central directory recordを探す（コメントは最大65535バイト）
		private long SearchCentralDir()
		{
			long size = this.file.Length;

			if (size < 22)
			{
				return -1;
			}

			// Example: a 100-byte file is searched whole, while a 200000-byte file is searched
			// only in its last 65557 bytes (a 65535-byte comment plus the 22-byte record).
			int back = (int)Math.Min(size, 0xffff + 22);
			byte[] buf = ReadBytes(size - back, back);

			// Searching backwards from the last place a full record fits finds the occurrence
			// nearest the end first.
			for (int i = back - 22; i >= 0; --i)
			{
				if (ToUInt32(buf, i) == ENDHEADERMAGIC)
				{
					return size - back + i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Reads exactly count bytes from offset. If the file ends first it throws
		/// EndOfStreamException, which callers turn into false or UNZ_ERRNO.
		/// </summary>
		private byte[] ReadBytes(long offset, int count)
		{
			byte[] buf = new byte[count];
			this.file.Seek(offset, SeekOrigin.Begin);

			int read = 0;
			while (read < count)
			{
				int n = this.file.Read(buf, read, count - read);

				if (n <= 0)
				{
					throw new EndOfStreamException();
				}

				read += n;
			}

			return buf;
		}

		private static byte[] Slice(byte[] buf, int index, int count)
		{
			byte[] result = new byte[count];
			Array.Copy(buf, index, result, 0, count);
			return result;
		}

		// 名前・コメントはUTF-8（ASCIIを含む）として読む
		private static string DecodeString(byte[] bytes, int bufferSize)
		{
			// The buffer size limits bytes, not characters.
			return Encoding.UTF8.GetString(bytes, 0, Math.Min(bytes.Length, bufferSize));
		}

		private static uint ToUInt16(byte[] buf, int index)
		{
			// Little-endian: the bytes 0x34, 0x12 give 0x1234.
			return (uint)(buf[index] | (buf[index + 1] << 8));
		}

		private static uint ToUInt32(byte[] buf, int index)
		{
			// The top byte's shift can make the int negative, but the cast to uint keeps all 32
			// bits.
			return (uint)(buf[index] | (buf[index + 1] << 8) | (buf[index + 2] << 16) | (buf[index + 3] << 24));
		}

		/// <summary>
		/// Read-only window of the zip file from its current position, count bytes long.
		/// </summary>
		private sealed class SubStream : Stream
		{
			private Stream baseStream;
			/// <summary>
			/// Number of bytes still allowed; it drops by whatever the base stream actually
			/// returns.
			/// </summary>
			private long remain;

			internal SubStream(Stream baseStream, long count)
			{
				this.baseStream = baseStream;
				this.remain = count;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (count > this.remain)
				{
					// Clamping to remain makes the window end at the entry's compressed size even
					// though the file continues.
					count = (int)this.remain;
				}

				if (count <= 0)
				{
					return 0;
				}

				int n = this.baseStream.Read(buffer, offset, count);
				this.remain -= n;
				return n;
			}

			public override bool CanRead { get { return true; } }
			/// <summary>
			/// Only forward reading is supported; Length, Position and Seek throw.
			/// </summary>
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
