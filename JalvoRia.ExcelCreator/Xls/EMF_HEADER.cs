using System;
using System.IO;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Metafile header of an EMF picture stored in a BLIP record (34 bytes: size, bounds, size in
	/// EMU, saved size, compression, filter), followed by the picture bytes.
	/// </summary>
	internal class EMF_HEADER
	{
		internal const int RECORD_SIZE = 34;

		internal uint cbSize;
		internal int rcBoundsLeft;
		internal int rcBoundsTop;
		internal int rcBoundsRight;
		internal int rcBoundsBottom;
		internal int ptSizeX;
		internal int ptSizeY;
		internal uint cbSave;
		internal byte fCompression;
		internal byte fFilter;
		internal byte[] pvBits;

		internal byte[] GetBytes()
		{
			using (MemoryStream stm = new MemoryStream(RECORD_SIZE + pvBits.Length))
			{
				stm.Write(BitConverter.GetBytes(cbSize), 0, 4);
				stm.Write(BitConverter.GetBytes(rcBoundsLeft), 0, 4);
				stm.Write(BitConverter.GetBytes(rcBoundsTop), 0, 4);
				stm.Write(BitConverter.GetBytes(rcBoundsRight), 0, 4);
				stm.Write(BitConverter.GetBytes(rcBoundsBottom), 0, 4);
				stm.Write(BitConverter.GetBytes(ptSizeX), 0, 4);
				stm.Write(BitConverter.GetBytes(ptSizeY), 0, 4);
				stm.Write(BitConverter.GetBytes(cbSave), 0, 4);
				stm.WriteByte(fCompression);
				stm.WriteByte(fFilter);
				stm.Write(pvBits, 0, pvBits.Length);

				return stm.ToArray();
			}
		}

		/// <summary>
		/// Reads the header at index; everything after it to the end of the array is the picture.
		/// A short array throws, which IMAGE catches.
		/// </summary>
		internal void SetBytes(byte[] bytes, int index)
		{
			cbSize = XlsBitConverter.ToUInt32(bytes, index);
			rcBoundsLeft = XlsBitConverter.ToInt32(bytes, index + 4);
			rcBoundsTop = XlsBitConverter.ToInt32(bytes, index + 8);
			rcBoundsRight = XlsBitConverter.ToInt32(bytes, index + 12);
			rcBoundsBottom = XlsBitConverter.ToInt32(bytes, index + 16);
			ptSizeX = XlsBitConverter.ToInt32(bytes, index + 20);
			ptSizeY = XlsBitConverter.ToInt32(bytes, index + 24);
			cbSave = XlsBitConverter.ToUInt32(bytes, index + 28);
			fCompression = bytes[index + 32];
			fFilter = bytes[index + 33];
			index += RECORD_SIZE;

			pvBits = new byte[bytes.Length - index];
			Array.Copy(bytes, index, pvBits, 0, pvBits.Length);
		}
	}
}
