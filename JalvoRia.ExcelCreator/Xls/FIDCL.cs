/*
 * Keeps dgid and cspidCur as an 8-byte block, read from a buffer at an offset or written to a new
 * array.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FIDCL : XlsBase
	{
		internal UInt32 dgid;
		internal UInt32 cspidCur;

		internal const byte RECORD_SIZE = 8;

		public FIDCL() { }

		public FIDCL(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FIDCL(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(this.dgid), 0, 4);
					stm.Write(BitConverter.GetBytes(this.cspidCur), 0, 4);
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
		/// On a short buffer the conversion throws and false is returned, and dgid may already be
		/// set.
		/// </summary>
		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				this.dgid = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.cspidCur = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}

}
