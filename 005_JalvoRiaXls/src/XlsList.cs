// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared; fields are real fields, and each method body throws NotImplementedException.
using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Singly linked list of records (id, length, bytes) with a read position.
	/// </summary>
	internal class XlsList
	{
		internal XlsListNode firstNode;
		internal XlsListNode nextNode;
		internal XlsListNode nowNode;
		internal XlsListNode prevNode;
		internal XlsListNode appendNode;
		internal int dataCount;
		internal int dataSize;

		internal virtual void Clear()
		{
			throw new NotImplementedException();
		}

		internal void Append(short id, short len, byte[] data)
		{
			throw new NotImplementedException();
		}

		internal void Top()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Reads the record at the read position and moves on; 0 while a record was read.
		/// </summary>
		internal int Read(ref short id, ref short len, ref byte[] data)
		{
			throw new NotImplementedException();
		}
	}
}
