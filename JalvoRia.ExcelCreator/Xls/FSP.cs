/*
 * Keeps spid and grfPersistent as an 8-byte block. SetBytes parses them from a buffer at an
 * offset. GetBytes writes them to a new array. Update puts edited values back at the position they
 * were parsed from, keeping the order spid then grfPersistent.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FSP : XlsBase
	{
		internal UInt32 spid;
		internal UInt32 grfPersistent;

		internal const byte RECORD_SIZE = 8;

		public FSP() { }

		public FSP(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FSP(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(this.spid), 0, 4);
					stm.Write(BitConverter.GetBytes(this.grfPersistent), 0, 4);
					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Uses the buffer and offset that SetBytes passed to the base class. If no buffer was
		/// parsed, the call does nothing. The last field is written without moving the index on,
		/// since the block ends there.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			Array.Copy(BitConverter.GetBytes(this.spid), 0, this.data, index, 4);
			index += 4;

			Array.Copy(BitConverter.GetBytes(this.grfPersistent), 0, this.data, index, 4);
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				this.spid = XlsBitConverter.ToUInt32(bytes, index);
				index += 4;

				this.grfPersistent = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
