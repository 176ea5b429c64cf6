/*
 * Holds one property entry as a 14-bit id, two one-bit flags and a 32-bit value, stored as six
 * bytes. SetBytes unpacks the first two bytes into the id and flags and the next four into op;
 * GetBytes packs them back and appends any trailing data.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FOPTE : XlsBase
	{
		internal UInt16 pid;
		internal UInt16 fBid;
		internal UInt16 fComplex;
		internal UInt32 op;

		internal const byte RECORD_SIZE = 6;

		public FOPTE() { }

		public FOPTE(UInt16 pid, UInt16 fBid, UInt16 fComplex, UInt32 op)
		{
			this.pid = pid;
			this.fBid = fBid;
			this.fComplex = fComplex;
			this.op = op;
		}

		public FOPTE(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FOPTE(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal void SetData(UInt16 value)
		{
			// The low 14 bits are the id, bit 14 is fBid and bit 15 is fComplex; for example
			// 0xC005 gives pid 5, fBid 1 and fComplex 1.
			pid = (UInt16)(value & 0x3FFF);
			fBid = (UInt16)((value >> 14) & 0x0001);
			fComplex = (UInt16)(value >> 15);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE + ((this.data != null) ? this.data.Length : 0)))
			{
				try
				{
					// Repacks the same layout that SetData reads; masking keeps a pid above 0x3FFF
					// from spilling into the flag bits.
					var pid = (UInt16)(this.pid & 0x3FFF | ((this.fBid & 0x0001) << 14) | this.fComplex << 15);
					stm.Write(BitConverter.GetBytes(pid), 0, 2);
					stm.Write(BitConverter.GetBytes(this.op), 0, 4);

					if (this.data != null)
					{
						// Any bytes of data past the property's first six, from its saved index, are appended after it.
						stm.Write(this.data, this.index + RECORD_SIZE, this.data.Length - this.index - RECORD_SIZE);
					}

					return stm.ToArray();
				}
				catch
				{
					// Any failure in packing or writing returns null instead of throwing.
					return null;
				}
			}
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				var pid = XlsBitConverter.ToUInt16(bytes, index);
				index += 2;

				this.pid = (UInt16)(pid & 0x3FFF);
				this.fBid = (UInt16)((pid >> 14) & 0x0001);
				this.fComplex = (UInt16)(pid >> 15);

				this.op = XlsBitConverter.ToUInt32(bytes, index);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}
}
