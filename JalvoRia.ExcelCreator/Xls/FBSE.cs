/*
 * Maps a fixed 36-byte structure of bytes, a 16-byte id, a 2-byte tag and three 4-byte counts to
 * fields and back. SetBytes reads the fields in a fixed order. GetBytes builds a new array in that
 * same order. Update writes the current field values over the parsed buffer in place, so that
 * edits reach the bytes they came from.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FBSE : XlsBase
	{
		internal byte btWin32;
		internal byte btMacOS;
		internal byte[] rgbUid = new byte[16];
		internal UInt16 tag;
		internal UInt32 size;
		internal UInt32 cRef;
		internal UInt32 foDelay;
		internal byte usage;
		internal byte cbName;
		internal byte unused2;
		internal byte unused3;

		/// <summary>
		/// Adds up to 36: 2 single bytes, 16 id bytes, 2 tag bytes, 12 bytes of counts and 4
		/// trailing single bytes.
		/// </summary>
		internal const byte RECORD_SIZE = sizeof(byte) + sizeof(byte) + 16 + sizeof(UInt16) + sizeof(UInt32) + sizeof(UInt32) + sizeof(UInt32) + sizeof(byte) + sizeof(byte) + sizeof(byte) + sizeof(byte);

		public FBSE() { }

		public FBSE(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FBSE(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		/// <summary>
		/// Returns null instead of throwing if a write fails. The caller in IMAGE copies the first
		/// RECORD_SIZE bytes of the result.
		/// </summary>
		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.WriteByte(this.btWin32);
					stm.WriteByte(this.btMacOS);
					stm.Write(this.rgbUid, 0, rgbUid.Length);
					stm.Write(BitConverter.GetBytes(this.tag), 0, 2);
					stm.Write(BitConverter.GetBytes(this.size), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cRef), 0, 4);
					stm.Write(BitConverter.GetBytes(this.foDelay), 0, 4);
					stm.WriteByte(this.usage);
					stm.WriteByte(this.cbName);
					stm.WriteByte(this.unused2);
					stm.WriteByte(this.unused3);

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Writes to this.data from this.index, the same buffer and offset passed to SetBytes.
		/// Without a parsed buffer it does nothing. The 36 bytes go in the same order GetBytes
		/// uses.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			this.data[index++] = this.btWin32;
			this.data[index++] = this.btMacOS;

			Array.Copy(this.rgbUid, 0, this.data, index, rgbUid.Length);
			index += rgbUid.Length;

			Array.Copy(BitConverter.GetBytes(this.tag), 0, this.data, index, 2);
			index += 2;

			Array.Copy(BitConverter.GetBytes(this.size), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.cRef), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.foDelay), 0, this.data, index, 4);
			index += 4;

			this.data[index++] = this.usage;
			this.data[index++] = this.cbName;
			this.data[index++] = this.unused2;
			this.data[index++] = this.unused3;
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		/// <summary>
		/// Fields are filled one by one, so a buffer that ends early throws partway through. Fields
		/// read before that keep their new values, and false is returned.
		/// </summary>
		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				btWin32 = bytes[index++];
				btMacOS = bytes[index++];

				Array.Copy(bytes, index, rgbUid, 0, rgbUid.Length);
				index += rgbUid.Length;

				tag = XlsBitConverter.ToUInt16(bytes, index);
				index += 2;

				size = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				cRef = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				foDelay = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				usage = bytes[index++];
				cbName = bytes[index++];
				unused2 = bytes[index++];
				unused3 = bytes[index];

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
