using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Writes a zip file (minizip-style zip* calls): a local header and the data of each entry,
	/// then the central directory and the end of central directory record.
	/// Entries are stored (method 0) or deflated (method 8); the deflate work is done by DeflateStream.
	/// </summary>
	internal class Zip
	{
		internal const int ZIP_OK = 0;
		internal const int ZIP_ERRNO = -1;
		internal const int ZIP_PARAMERROR = -102;

		private const uint LOCALHEADERMAGIC = 0x04034b50;
		private const uint CENTRALHEADERMAGIC = 0x02014b50;
		private const uint ENDHEADERMAGIC = 0x06054b50;
		/// <summary>
		/// Written as both "version made by" and "version needed to extract".
		/// </summary>
		private const ushort VERSION = 20;     /* 2.0: deflate */

		private FileStream file;

		// Central directoryに書く内容（エントリごと）
		private MemoryStream centralDir = new MemoryStream();
		private int number_entry;

		// 書き込み中のエントリ
		private bool in_opened_file_inzip;
		private Stream currentStream;
		private long pos_local_header;
		private long pos_data;
		private byte[] currentName;
		private byte[] currentExtraGlobal;
		private byte[] currentComment;
		private ushort currentFlag;
		private ushort currentMethod;
		private uint currentDosDate;
		private uint crc32;
		private uint uncompressed_size;

		/// <summary>
		/// Creates the zip file (append: 0 = APPEND_STATUS_CREATE, the only mode used).
		/// </summary>
		internal bool zipOpen(string pathname, int append)
		{
			try
			{
				// FileMode.Create truncates an existing file. Read access is kept because
				// zipCloseFileInZip seeks back to patch headers.
				this.file = new FileStream(pathname, FileMode.Create, FileAccess.ReadWrite);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Starts a new entry: writes its local header; the data follows by zipWriteInFileInZip.
		/// method is 0 (stored) or Z_DEFLATED; level is the zlib level (0-9).
		/// </summary>
		internal int zipOpenNewFileInZip(string filename, zip_fileinfo zipfi,
			byte[] extrafield_local, int size_extrafield_local,
			byte[] extrafield_global, int size_extrafield_global,
			string comment, int method, int level)
		{
			if (this.file == null || (method != 0 && method != UnZip.Z_DEFLATED))
			{
				return ZIP_PARAMERROR;
			}

			if (this.in_opened_file_inzip)
			{
				// Starting an entry finishes the open one first; if that fails, the new entry is
				// not started.
				int err = zipCloseFileInZip();

				if (err != ZIP_OK)
				{
					return err;
				}
			}

			// A null name or comment becomes empty. The UTF-8 byte count differs from the char
			// count only when the name or comment holds non-ASCII text, which the flag below
			// tests.
			this.currentName = Encoding.UTF8.GetBytes(filename ?? "");
			this.currentComment = Encoding.UTF8.GetBytes(comment ?? "");
			this.currentExtraGlobal = Slice(extrafield_global, size_extrafield_global);
			byte[] extraLocal = Slice(extrafield_local, size_extrafield_local);

			// 名前がASCII以外を含む時は、UTF-8であることを示す（bit 11）
			this.currentFlag = (ushort)(this.currentName.Length != (filename ?? "").Length
				|| this.currentComment.Length != (comment ?? "").Length ? 0x800 : 0);
			this.currentMethod = (ushort)method;
			this.currentDosDate = 0;

			if (zipfi != null)
			{
				// A nonzero dosDate is used as it is. Without zipfi the date is 0.
				this.currentDosDate = zipfi.dosDate != 0 ? zipfi.dosDate : TmzDateToDosDate(zipfi.tmz_date);
			}

			this.crc32 = 0;
			this.uncompressed_size = 0;

			try
			{
				// Kept so that zipCloseFileInZip can write the CRC and sizes at offset 14 of this
				// header.
				this.pos_local_header = this.file.Position;

				// crc・サイズは zipCloseFileInZip で書き直す
				var header = new BinaryWriter(new MemoryStream());
				header.Write(LOCALHEADERMAGIC);
				header.Write(VERSION);
				header.Write(this.currentFlag);
				header.Write(this.currentMethod);
				header.Write(this.currentDosDate);
				header.Write((uint)0);          /* crc 32 */
				header.Write((uint)0);          /* compressed size */
				header.Write((uint)0);          /* uncompressed size */
				header.Write((ushort)this.currentName.Length);
				header.Write((ushort)extraLocal.Length);
				header.Write(this.currentName);
				header.Write(extraLocal);
				header.Flush();

				((MemoryStream)header.BaseStream).WriteTo(this.file);
				// The compressed size is the end position minus this.
				this.pos_data = this.file.Position;
			}
			catch (IOException)
			{
				return ZIP_ERRNO;
			}

			if (method == UnZip.Z_DEFLATED)
			{
				// Levels 2 to 9 all map to Optimal. Level 0 still gives a method 8 entry.
				CompressionLevel compressionLevel =
					level == 0 ? CompressionLevel.NoCompression
					: level == 1 ? CompressionLevel.Fastest
					: CompressionLevel.Optimal;

				// leaveOpen is true, so disposing the deflater when the entry ends keeps the zip
				// file open.
				this.currentStream = new DeflateStream(this.file, compressionLevel, true);
			}
			else
			{
				this.currentStream = this.file;
			}

			this.in_opened_file_inzip = true;

			return ZIP_OK;
		}

		/// <summary>
		/// Writes len bytes of buf to the current entry (compressing them for a deflated entry).
		/// </summary>
		internal int zipWriteInFileInZip(byte[] buf, uint len)
		{
			if (!this.in_opened_file_inzip)
			{
				return ZIP_PARAMERROR;
			}

			// minizipと同じく、0バイトの時はbufに触れない（nullでもよい）
			if (len == 0)
			{
				return ZIP_OK;
			}

			try
			{
				this.currentStream.Write(buf, 0, (int)len);
			}
			catch (IOException)
			{
				return ZIP_ERRNO;
			}

			// The CRC and size cover the uncompressed bytes. The 32-bit total wraps past 4 GiB,
			// matching the 32-bit header fields.
			this.crc32 = Crc32.crc32(this.crc32, buf, 0, (int)len);
			this.uncompressed_size += len;

			return ZIP_OK;
		}

		/// <summary>
		/// Ends the current entry: sets its crc and sizes in the local header and keeps its central directory header.
		/// </summary>
		internal int zipCloseFileInZip()
		{
			if (!this.in_opened_file_inzip)
			{
				return ZIP_PARAMERROR;
			}

			// Cleared first, so after an I/O error no entry stays open and none is added to the
			// central directory.
			this.in_opened_file_inzip = false;

			uint compressed_size;

			try
			{
				if (this.currentStream != this.file)
				{
					// Disposing the DeflateStream writes its last block into the file before the
					// end position is read.
					this.currentStream.Dispose();
				}

				this.currentStream = null;

				// データの無いエントリでもDeflateの最終ブロック（空）は必要
				if (this.currentMethod == UnZip.Z_DEFLATED && this.file.Position == this.pos_data)
				{
					// Only reached when the deflater wrote nothing, which leaves a compressed size
					// of 2.
					this.file.Write(new byte[] { 0x03, 0x00 }, 0, 2);
				}

				long end = this.file.Position;
				// Example: data from 130 to 1130 gives a compressed size of 1000.
				compressed_size = (uint)(end - this.pos_data);

				var sizes = new BinaryWriter(new MemoryStream());
				sizes.Write(this.crc32);
				sizes.Write(compressed_size);
				sizes.Write(this.uncompressed_size);
				sizes.Flush();

				// Offset 14 skips signature 4, version 2, flag 2, method 2 and date-time 4; the
				// CRC and the two sizes follow as 12 bytes.
				this.file.Seek(this.pos_local_header + 14, SeekOrigin.Begin);
				((MemoryStream)sizes.BaseStream).WriteTo(this.file);
				// Returns to the end so that the next entry or the central directory is appended
				// there.
				this.file.Seek(end, SeekOrigin.Begin);
			}
			catch (IOException)
			{
				return ZIP_ERRNO;
			}

			// This writer is not disposed, since that would close centralDir, which gathers every
			// entry's header until zipClose.
			var central = new BinaryWriter(this.centralDir);
			central.Write(CENTRALHEADERMAGIC);
			central.Write(VERSION);                     /* version made by (MS-DOS, 2.0) */
			central.Write(VERSION);                     /* version needed to extract */
			central.Write(this.currentFlag);
			central.Write(this.currentMethod);
			central.Write(this.currentDosDate);
			central.Write(this.crc32);
			central.Write(compressed_size);
			central.Write(this.uncompressed_size);
			central.Write((ushort)this.currentName.Length);
			central.Write((ushort)this.currentExtraGlobal.Length);
			central.Write((ushort)this.currentComment.Length);
			central.Write((ushort)0);                   /* disk number start */
			central.Write((ushort)0);                   /* internal file attributes */
			central.Write((uint)0);                     /* external file attributes */
			// The offset is 32-bit; positions past 4 GiB are truncated.
			central.Write((uint)this.pos_local_header);
			central.Write(this.currentName);
			central.Write(this.currentExtraGlobal);
			central.Write(this.currentComment);
			central.Flush();

			++this.number_entry;

			return ZIP_OK;
		}

		/// <summary>
		/// Writes the central directory and the end record (with global_comment) and closes the file.
		/// </summary>
		internal int zipClose(string global_comment)
		{
			if (this.file == null)
			{
				return ZIP_PARAMERROR;
			}

			int err = ZIP_OK;

			if (this.in_opened_file_inzip)
			{
				// An error from closing the open entry is kept, but the directory is still
				// written; a later I/O error replaces it.
				err = zipCloseFileInZip();
			}

			byte[] comment = Encoding.UTF8.GetBytes(global_comment ?? "");

			try
			{
				long centraldir_pos_inzip = this.file.Position;
				this.centralDir.WriteTo(this.file);

				var end = new BinaryWriter(new MemoryStream());
				end.Write(ENDHEADERMAGIC);
				end.Write((ushort)0);                               /* number of this disk */
				end.Write((ushort)0);                               /* number of the disk with the start of the central directory */
				// The count is written as 16 bits, so more than 65535 entries wrap.
				end.Write((ushort)this.number_entry);               /* total number of entries in the central dir on this disk */
				end.Write((ushort)this.number_entry);               /* total number of entries in the central dir */
				end.Write((uint)this.centralDir.Length);            /* size of the central directory */
				end.Write((uint)centraldir_pos_inzip);              /* offset of start of central directory */
				end.Write((ushort)comment.Length);
				end.Write(comment);
				end.Flush();

				((MemoryStream)end.BaseStream).WriteTo(this.file);
				this.file.Close();
			}
			catch (IOException)
			{
				err = ZIP_ERRNO;
			}

			this.file = null;

			return err;
		}

		// tmz_date をDOS形式の日時（上位16bit 日付、下位16bit 時刻）にする
		private static uint TmzDateToDosDate(tm_zip ptm)
		{
			// Both a full year (1980 or later) and a year since 1900 (80 or later) become an
			// offset from 1980; smaller values are used unchanged.
			uint year = (uint)ptm.tm_year;

			if (year >= 1980)
			{
				year -= 1980;
			}
			else if (year >= 80)
			{
				year -= 80;
			}

			// Example: tm_mday 15, tm_mon 2 and year offset 40 give a date part of 15 + 96 + 20480
			// = 20591; seconds are stored halved.
			return (uint)(((ptm.tm_mday) + (32 * (ptm.tm_mon + 1)) + (512 * year)) << 16)
				| (uint)((ptm.tm_sec / 2) + (32 * ptm.tm_min) + (2048 * ptm.tm_hour));
		}

		/// <summary>
		/// Null or count &lt;= 0 gives an empty array. count must not exceed buf.Length, or
		/// Array.Copy throws.
		/// </summary>
		private static byte[] Slice(byte[] buf, int count)
		{
			if (buf == null || count <= 0)
			{
				return new byte[0];
			}

			byte[] result = new byte[count];
			Array.Copy(buf, result, count);
			return result;
		}
	}
}
