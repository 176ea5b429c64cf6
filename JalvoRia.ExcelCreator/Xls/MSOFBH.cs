/*
 * Packs an 8-byte record header: a first 32-bit word holding a 4-bit ver, a 12-bit inst and a
 * 16-bit fbt, then a 32-bit cbLength. SetBytes splits the word and GetHeaderBytes or Update join
 * it again. GetBytes also copies the cbLength body bytes that follow the header in the parsed
 * buffer. XlsListImage uses this header for every record it writes and to find record types in its
 * block.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class MSOFBH : XlsBase
	{
		internal uint ver;
		internal uint inst;
		internal uint fbt;
		internal uint cbLength;

		internal const byte RECORD_SIZE = 8;

		public MSOFBH() { }

		public MSOFBH(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public MSOFBH(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		/// <summary>
		/// Sets only ver and inst. Example: 0x0012 gives ver 2 and inst 1. fbt and cbLength have to
		/// be set separately.
		/// </summary>
		internal void SetData(UInt16 value)
		{
			this.ver = (uint)(value & 0x0F);
			this.inst = (uint)(value >> 4);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE + ((this.data != null) ? this.data.Length : 0)))
			{
				try
				{
					// Example: ver 0xF, inst 2 and fbt 0xF004 join to 0xF004002F. The masks keep
					// ver to 4 bits and inst to 12 bits so neither spills into the next field.
					var hd = (UInt32)((this.ver & 0x0F) | ((this.inst & 0x0FFF) << 4) | (this.fbt << 16));
					stm.Write(BitConverter.GetBytes(hd), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cbLength), 0, 4);

					if (this.data != null)
					{
						// data holds the buffer the record was read from, header included, so the
						// eight header bytes at the saved index are skipped and replaced by the header just written.
						stm.Write(this.data, this.index + RECORD_SIZE, (int)this.cbLength);
					}

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		internal byte[] GetHeaderBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					var hd = (UInt32)((this.ver & 0x0F) | ((this.inst & 0x0FFF) << 4) | (this.fbt << 16));
					stm.Write(BitConverter.GetBytes(hd), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cbLength), 0, 4);
					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			var data = (UInt32)((this.ver & 0x0F) | ((this.inst & 0x0FFF) << 4) | (this.fbt << 16));
			Array.Copy(BitConverter.GetBytes(data), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.cbLength), 0, this.data, index, 4);
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				// Reverses the packing: 0xF004002F gives ver 0xF, inst 2 and fbt 0xF004.
				var hd = XlsBitConverter.ToUInt32(bytes, index);
				ver = (hd & 0x0F);
				inst = (UInt32)((hd & 0xFFF0) >> 4);
				fbt = ((UInt32)hd >> 16);
				index += 4;

				this.cbLength = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}

}
