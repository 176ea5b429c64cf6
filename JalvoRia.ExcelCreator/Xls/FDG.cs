/*
 * Keeps two 4-byte values, csp and spidCur, as an 8-byte block. It can read them from a buffer at
 * an offset, produce a new 8-byte array, or write edited values back into the buffer it was parsed
 * from.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FDG : XlsBase
	{
		internal UInt32 csp;
		internal UInt32 spidCur;

		internal const byte RECORD_SIZE = 8;

		public FDG() { }

		public FDG(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FDG(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(this.csp), 0, 4);
					stm.Write(BitConverter.GetBytes(this.spidCur), 0, 4);
					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Writes back into the array and offset kept from SetBytes. On an instance that was never
		/// parsed, data is null and nothing happens, so edits then reach output only through
		/// GetBytes.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;
			Array.Copy(BitConverter.GetBytes(this.csp), 0, this.data, index, 4);
			index += 4;
			Array.Copy(BitConverter.GetBytes(this.spidCur), 0, this.data, index, 4);
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				this.csp = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.spidCur = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
