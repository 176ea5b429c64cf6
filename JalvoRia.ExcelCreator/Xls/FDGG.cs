/*
 * Keeps four 4-byte unsigned values as a 16-byte block, in the order spidMax, cidcl, cspSaved,
 * cdgSaved. SetBytes reads them from a buffer at an offset. GetBytes produces a fresh array.
 * Update writes the current values over the parsed bytes, using the same order in all three.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FDGG : XlsBase
	{
		internal uint spidMax;
		internal uint cidcl;
		internal uint cspSaved;
		internal uint cdgSaved;

		internal const byte RECORD_SIZE = 16;

		public FDGG() { }

		public FDGG(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FDGG(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(this.spidMax), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cidcl), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cspSaved), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cdgSaved), 0, 4);

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Overwrites the 16 bytes at the saved offset in the parsed buffer. With no parsed buffer
		/// nothing is written.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			Array.Copy(BitConverter.GetBytes(this.spidMax), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.cidcl), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.cspSaved), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.cdgSaved), 0, this.data, index, 4);
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		/// <summary>
		/// DGR calls this with its own index and then reads FIDCL 16 bytes further on, so the field
		/// order here sets where that block begins.
		/// </summary>
		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				this.spidMax = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.cidcl = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.cspSaved = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.cdgSaved = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
