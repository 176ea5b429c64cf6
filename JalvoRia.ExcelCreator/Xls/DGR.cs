/*
 * Reads and writes a 24-byte structure made of an FDGG block followed directly by an FIDCL block,
 * both taken from one buffer. SetBytes hands each child the same array at its own offset. GetBytes
 * writes all six 4-byte fields straight from the two children, so the children's own GetBytes are
 * not used.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class DGR : XlsBase
	{
		internal FDGG fdgg = new FDGG();
		internal FIDCL fidcl = new FIDCL();

		internal const byte RECORD_SIZE = FDGG.RECORD_SIZE + FIDCL.RECORD_SIZE;

		public DGR() { }

		public DGR(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public DGR(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(fdgg.spidMax), 0, 4);
					stm.Write(BitConverter.GetBytes(fdgg.cidcl), 0, 4);
					stm.Write(BitConverter.GetBytes(fdgg.cspSaved), 0, 4);
					stm.Write(BitConverter.GetBytes(fdgg.cdgSaved), 0, 4);
					stm.Write(BitConverter.GetBytes(fidcl.dgid), 0, 4);
					stm.Write(BitConverter.GetBytes(fidcl.cspidCur), 0, 4);

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		/// <summary>
		/// The FIDCL part starts 16 bytes later, so for index 100 it is read from 116. If FDGG
		/// parsing throws, FIDCL is not read and false is returned.
		/// </summary>
		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				fdgg.SetBytes(bytes, index);

				index += FDGG.RECORD_SIZE;

				fidcl.SetBytes(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
