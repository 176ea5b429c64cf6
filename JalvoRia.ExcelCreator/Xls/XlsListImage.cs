/*
 * Builds a drawing block as a node list inherited from XlsList, while blockSize keeps the total
 * byte length the block will have. DrawFmtWrite adds headed records. DrawShapeFmtWrite keeps a run
 * of 6-byte property entries (node id 0xFF) sorted by pid. DrawBlockWrite appends raw bytes.
 * Records of type 0xF007 are held aside in blip, and GetBlockData copies them in after the record
 * of type 0xF001 when it flattens the list into one array. Every write path adds its bytes to
 * blockSize itself, since GetBlockData sizes its buffer from that value.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Xls
{
	internal class XlsListImage : XlsList
	{
		internal byte[] blockBuffer;
		internal int blockSize;

		internal const int SHAPE_PID_rotation = 4;
		internal const int SHAPE_PID_fLockAgainstGrouping = 127;
		internal const int SHAPE_PID_fFitTextToShape = 191;
		internal const int SHAPE_PID_pib = 260;
		internal const int SHAPE_PID_pibName = 261;
		internal const int SHAPE_PID_fillColor = 385;
		internal const int SHAPE_PID_NoFill = 447;
		internal const int SHAPE_PID_lineColor = 448;
		internal const int SHAPE_PID_lineStyle = 461;
		internal const int SHAPE_PID_lineDashing = 462;
		internal const int SHAPE_PID_lineWidth = 459;
		internal const int SHAPE_PID_lineDashStyle = 463;
		internal const int SHAPE_PID_lineStartArrowhead = 464;
		internal const int SHAPE_PID_lineEndArrowhead = 465;
		internal const int SHAPE_PID_lineStartArrowWidth = 466;
		internal const int SHAPE_PID_lineStartArrowLength = 467;
		internal const int SHAPE_PID_lineEndArrowWidth = 468;
		internal const int SHAPE_PID_lineEndArrowLength = 469;
		internal const int SHAPE_PID_lineJoinStyle = 470;
		internal const int SHAPE_PID_lineEndCapStyle = 471;
		internal List<byte[]> blip = new List<byte[]>();

		public XlsListImage() { }

		internal override void Clear()
		{
			base.Clear();
			this.blockBuffer = null;
			this.blockSize = 0;
			this.blip = new List<byte[]>();
		}

		/// <summary>
		/// Copies each node's bytes in list order into a buffer of blockSize bytes. Returns null
		/// when the list holds no data.
		/// </summary>
		internal byte[] GetBlockData()
		{
			blockBuffer = null;

			if (this.dataSize <= 0)
				return null;

			blockBuffer = new byte[this.blockSize];

			Int16 nId = -1;
			Int16 nLength = -1;
			byte[] data = null;
			int pos = 0;

			MSOFBH msofbh = new MSOFBH();

			this.Top();
			while (Read(ref nId, ref nLength, ref data) == 0)
			{
				Array.Copy(data, 0, this.blockBuffer, pos, nLength);
				pos += nLength;

				// The type sits in the top 16 bits of the first header word. After a 0xF001
				// record, each stored blip goes in whole as header plus body: a blip with cbLength
				// 36 adds 44 bytes.
				if ((XlsBitConverter.ToUInt32(data, 0) >> 16) == 0xF001)
				{
					msofbh.SetBytes(data);
					int blipCount = this.blip.Count;
					for (int i = 0; i < blipCount; i++)
					{
						msofbh.SetBytes(this.blip[i]);
						Array.Copy(this.blip[i], 0, this.blockBuffer, pos, msofbh.cbLength + 8);
						pos += ((int)msofbh.cbLength + 8);
					}
				}
			}

			return blockBuffer;
		}

		internal int GetDataLength()
		{
			return blockSize;
		}

		internal void Append(Int16 id, Int16 len, UInt16 data)
		{
			Append(id, len, BitConverter.GetBytes(data));
		}

		/// <summary>
		/// With no previous node it falls back to Append. At the head of the list the new node
		/// becomes firstNode. Otherwise it is linked after prevNode and before prevNode's old next
		/// node. blockSize is left alone, so callers add to it.
		/// </summary>
		protected int Insert(Int16 id, Int16 len, byte[] data)
		{
			XlsListNode node = new XlsListNode(data, 0, len);

			if (prevNode == null)
			{
				Append(id, len, data);
				return 0;
			}

			XlsListNode nextnode = prevNode.nextNode;

			if (nowNode == firstNode)
			{
				nextnode = firstNode;
				prevNode = firstNode = node;
			}
			else
			{
				prevNode.nextNode = node;
				if (appendNode == prevNode)
				{
					appendNode.nextNode = node;
				}
			}
			nowNode = node;
			nowNode.nextNode = nextnode;

			nowNode.id = id;
			nowNode.len = len;

			if (firstNode == null) firstNode = nextNode = nowNode;

			dataSize += len + 4;
			dataCount++;

			return 0;
		}

		internal bool DrawFmtWrite(UInt16 type, UInt16 verInst, UInt32 param, byte[] data, bool isInsert)
		{
			MSOFBH msofbh = new MSOFBH();
			msofbh.fbt = type;
			// verInst is split by MSOFBH.SetData: the low 4 bits become ver and the rest inst.
			// param is used as cbLength.
			msofbh.SetData(verInst);
			msofbh.cbLength = param;

			return DrawFmtWrite(msofbh, data, isInsert);
		}

		internal bool DrawFmtWrite(MSOFBH msofbh, byte[] data, bool isInsert)
		{
			return DrawFmtWrite(msofbh, data, 0, isInsert);
		}

		internal bool DrawFmtWrite(MSOFBH msofbh, byte[] data, int index, bool isInsert)
		{
			// For records that carry a body, cbLength bytes must be available from index on. If
			// not, false is returned before blockSize or the list changes.
			if (msofbh.ver != 0xF && data != null &&
				(index < 0 || index > data.Length || msofbh.cbLength > (uint)(data.Length - index)))
				return false;

			blockSize += MSOFBH.RECORD_SIZE;

			// A ver of 0xF, or no data, gives only the 8-byte header. Its cbLength is written as
			// given, and the records it covers are added by later calls.
			if (msofbh.ver == 0xF || data == null)
			{
				if (isInsert)
					Insert(0, MSOFBH.RECORD_SIZE, msofbh.GetHeaderBytes());
				else
					Append(0, MSOFBH.RECORD_SIZE, msofbh.GetHeaderBytes());
				return true;
			}

			blockSize += (int)msofbh.cbLength;

			byte[] outdata = new byte[msofbh.cbLength + MSOFBH.RECORD_SIZE];
			Array.Copy(msofbh.GetHeaderBytes(), outdata, MSOFBH.RECORD_SIZE);

			Array.Copy(data, index, outdata, MSOFBH.RECORD_SIZE, msofbh.cbLength);

			// Blips are counted in blockSize but kept off the node list. GetBlockData puts them
			// after the 0xF001 record, so without such a record the reserved bytes stay unused.
			if (msofbh.fbt == 0xF007)
			{
				this.blip.Add(outdata);
				return true;
			}
			else
			{
				if (isInsert)
					Insert(0, (Int16)(msofbh.cbLength + MSOFBH.RECORD_SIZE), outdata);
				else
					Append(0, (Int16)(msofbh.cbLength + MSOFBH.RECORD_SIZE), outdata);
			}

			return true;
		}

		internal bool DrawShapeFmtWrite(UInt16 fid, bool fBid, bool fComplex, UInt32 value)
		{
			FOPTE fopte = new FOPTE();

			fopte.pid = fid;
			fopte.fBid = (UInt16)(fBid ? 1 : 0);
			fopte.fComplex = (UInt16)(fComplex ? 1 : 0);
			fopte.op = value;

			Int16 nId = 0;
			Int16 nLength = 0;
			byte[] data = null;

			FOPTE fopte2 = new FOPTE();
			this.Top();
			// Scans only the leading run of 0xFF nodes. Example: with entries for pids 127 and
			// 385, a call for 260 reaches 385 first and inserts before it, keeping pids ascending.
			while (Read(ref nId, ref nLength, ref data) == 0)
			{
				if (nId != 0xFF) break;

				fopte2.SetBytes(data);

				if (fid < fopte2.pid)
				{
					this.blockSize += FOPTE.RECORD_SIZE;
					Insert(0xFF, FOPTE.RECORD_SIZE, fopte.GetBytes());
					return true;
				}
				else if (fid == fopte2.pid)
				{
					// An equal pid writes the new 6 bytes over the array Read returned, and
					// blockSize is unchanged because the count of entries is the same.
					Array.Copy(fopte.GetBytes(), 0, data, 0, data.Length);
					return true;
				}
			}

			// Reached when no entry has a larger or equal pid, or when the run ends at a non-0xFF
			// node. The entry is then appended at the end of the whole list.
			this.blockSize += FOPTE.RECORD_SIZE;
			Append(0xFF, FOPTE.RECORD_SIZE, fopte.GetBytes());

			return true;
		}

		/// <summary>
		/// The bytes go in unchanged with node id 0 and no header added, and len is counted into
		/// blockSize.
		/// </summary>
		internal bool DrawBlockWrite(UInt32 len, byte[] data)
		{
			this.blockSize += (int)len;
			Append(0, (Int16)len, data);

			return true;
		}

	}
}
