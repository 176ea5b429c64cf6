/*
 * Holds a 16-byte id followed by one tag byte, 17 bytes in all. It can read from a buffer at an
 * offset, write a new array, or write both back to where it was parsed from. IMAGE parses it after
 * its FBSE and MSOFBH headers.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class ImageFileID : XlsBase
	{
		internal byte[] rgbUid = new byte[16];
		internal byte xtag;

		internal const byte RECORD_SIZE = 17;

		public ImageFileID() { }

		public ImageFileID(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public ImageFileID(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(this.rgbUid, 0, this.rgbUid.Length);
					stm.WriteByte(this.xtag);

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Writes into the parsed buffer at the saved offset. If nothing was parsed, there is no
		/// buffer and the call returns without writing.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			Array.Copy(this.rgbUid, 0, this.data, index, rgbUid.Length);
			index += rgbUid.Length;

			this.data[index] = this.xtag;
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				Array.Copy(bytes, index, this.rgbUid, 0, rgbUid.Length);

				index += rgbUid.Length;

				xtag = bytes[index];

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
