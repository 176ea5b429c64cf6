/*
 * Parses and rebuilds an image entry laid out as an FBSE block, an 8-byte MSOFBH header, a 17-byte
 * ImageFileID, and then the picture data. The three headers are parsed at consecutive offsets of
 * one buffer. When fbse.btWin32 is 2, the rest is read into emfHeader. Otherwise every remaining
 * byte goes into img. GetBytes and Update follow the same layout and branch, so these offsets must
 * stay in step.
 */
using System;
using System.IO;

namespace JalvoRia.Xls
{
	internal class IMAGE : XlsBase
	{
		internal FBSE fbse = new FBSE();
		internal MSOFBH blipHdr = new MSOFBH();
		internal ImageFileID blipID = new ImageFileID();

		internal byte[] img;
		internal EMF_HEADER emfHeader;

		public IMAGE() { }

		public IMAGE(byte[] bytes)
		{
			this.SetBytes(bytes);
		}

		public IMAGE(byte[] bytes, int index)
		{
			this.SetBytes(bytes, index);
		}

		internal override byte[] GetBytes()
		{
			int size = 0;

			// Only sets the stream's starting capacity. For a non-EMF image of 1000 bytes it is 36
			// + 8 + 17 + 1000 = 1061.
			if (fbse.btWin32 == 2)
				size = FBSE.RECORD_SIZE + MSOFBH.RECORD_SIZE + ImageFileID.RECORD_SIZE + 36 + (emfHeader.pvBits.Length - 2);
			else
				size = FBSE.RECORD_SIZE + MSOFBH.RECORD_SIZE + ImageFileID.RECORD_SIZE + (img.Length - 0);

			using (MemoryStream stm = new MemoryStream(size))
			{
				try
				{
					var bin = fbse.GetBytes();
					stm.Write(bin, 0, FBSE.RECORD_SIZE);

					bin = blipHdr.GetHeaderBytes();
					stm.Write(bin, 0, MSOFBH.RECORD_SIZE);

					bin = blipID.GetBytes();
					stm.Write(bin, 0, ImageFileID.RECORD_SIZE);

					if (fbse.btWin32 == 2)
					{
						// Moves back one byte so the EMF header overwrites the xtag byte just
						// written. This matches the index-- in SetBytes, so a parsed EMF entry
						// comes out with the same layout.
						stm.Seek(-1, SeekOrigin.Current);
						bin = emfHeader.GetBytes();
						stm.Write(bin, 0, bin.Length);
					}
					else
					{
						stm.Write(img, 0, img.Length);
					}

					return stm.ToArray();
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Each child writes into the buffer it was parsed from. The image bytes go right after the
		/// 61 header bytes at this.index. For the btWin32 == 2 case only the headers are written
		/// back.
		/// </summary>
		internal void Update()
		{
			if (this.data == null)
				return;

			int index = this.index;

			fbse.Update();
			blipHdr.Update();
			blipID.Update();

			if (fbse.btWin32 != 2)
			{
				Array.Copy(this.img, 0, this.data, FBSE.RECORD_SIZE + MSOFBH.RECORD_SIZE + ImageFileID.RECORD_SIZE + index, img.Length);
			}
		}

		internal override bool SetBytes(byte[] bytes) { return this.SetBytes(bytes, 0); }

		internal override bool SetBytes(byte[] bytes, int index)
		{
			base.SetBytes(bytes, index);

			try
			{
				fbse.SetBytes(bytes, index);
				index += FBSE.RECORD_SIZE;

				blipHdr.SetBytes(bytes, index);
				index += MSOFBH.RECORD_SIZE;

				blipID.SetBytes(bytes, index);
				index += ImageFileID.RECORD_SIZE;

				if (fbse.btWin32 == 2)
				{
					index--;  // ImageFileID.XTagは利用しないようですが、EMFヘッダ情報を取得できない不具合の対処
					// emfHeader is not created here, so it has to be assigned before parsing an
					// EMF entry, otherwise parsing stops with false.
					if (emfHeader == null)
						return false;
					emfHeader.SetBytes(bytes, index);
				}
				else
				{
					// img takes every byte from the current index to the end of the buffer, so the
					// entry has to be the last thing in the array passed in.
					this.img = new byte[bytes.Length - index];
					Array.Copy(bytes, index, this.img, 0, bytes.Length - index);
				}

				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
