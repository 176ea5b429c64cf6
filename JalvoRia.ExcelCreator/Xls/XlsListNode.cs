using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// One record of an XlsList: id, length and its own copy of the bytes.
	/// </summary>
	internal class XlsListNode
	{
		internal XlsListNode nextNode;
		internal short id;
		internal short len;
		internal byte[] data;

		/// <summary>
		/// Copies len bytes from index; len is read as unsigned, so a length cast down to short
		/// from up to 65535 still copies the whole record.
		/// </summary>
		internal XlsListNode(byte[] data, int index, short len)
		{
			this.len = len;
			this.data = new byte[(ushort)len];
			Array.Copy(data, index, this.data, 0, (ushort)len);
		}
	}
}
