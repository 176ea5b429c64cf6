/*
 * Stores a bounding rectangle as four 4-byte signed values: left, top, right, bottom. SetBytes
 * turns them into a Rectangle, and GetBytes writes the Rectangle's edges back in the same order.
 */
using System;
using System.Drawing;
using System.IO;

namespace JalvoRia.Xls
{
	internal class FSPGR : XlsBase
	{
		internal Rectangle rcgBounds;

		internal const byte RECORD_SIZE = 16;

		public FSPGR() { }

		public FSPGR(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public FSPGR(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE))
			{
				try
				{
					stm.Write(BitConverter.GetBytes(this.rcgBounds.Left), 0, 4);
					stm.Write(BitConverter.GetBytes(this.rcgBounds.Top), 0, 4);
					stm.Write(BitConverter.GetBytes(this.rcgBounds.Right), 0, 4);
					stm.Write(BitConverter.GetBytes(this.rcgBounds.Bottom), 0, 4);

					return stm.ToArray();
				}
				catch
				{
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
				var left = XlsBitConverter.ToInt32(bytes, index);
				index += 4;

				var top = XlsBitConverter.ToInt32(bytes, index);
				index += 4;

				var right = XlsBitConverter.ToInt32(bytes, index);
				index += 4;

				var bottom = XlsBitConverter.ToInt32(bytes, index);

				// FromLTRB takes its size from the edges. For left 10, top 20, right 110, bottom
				// 70 the rectangle is at (10,20) with width 100 and height 50, and GetBytes writes
				// those four edge values back unchanged.
				this.rcgBounds = Rectangle.FromLTRB(left, top, right, bottom);

				return true;
			}
			catch
			{
				return false;
			}
		}

	}

}
