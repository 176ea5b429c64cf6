namespace JalvoRia.Xls
{
	/// <summary>
	/// Singly linked list of records (id, length, bytes) with a read position. dataSize counts
	/// each record with a four-byte header, as a BIFF stream holds it.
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
			firstNode = nextNode = nowNode = prevNode = appendNode = null;
			dataCount = 0;
			dataSize = 0;
		}

		internal void Append(short id, short len, byte[] data)
		{
			XlsListNode node = new XlsListNode(data, 0, len);
			node.id = id;

			if (firstNode == null)
			{
				firstNode = nextNode = node;
			}
			else
			{
				appendNode.nextNode = node;
			}
			appendNode = node;

			dataSize += (ushort)len + 4;
			dataCount++;
		}

		/// <summary>
		/// Goes back to the first record. The read position then stands on the first node, so an
		/// insert after reading it goes in front of the list.
		/// </summary>
		internal void Top()
		{
			nextNode = firstNode;
			nowNode = prevNode = firstNode;
		}

		/// <summary>
		/// Reads the record at the read position and moves on; 0 while a record was read, -1 at
		/// the end. data is the node's own buffer, so a change to it changes the record.
		/// </summary>
		internal int Read(ref short id, ref short len, ref byte[] data)
		{
			if (nextNode == null)
			{
				return -1;
			}

			prevNode = nowNode;
			nowNode = nextNode;
			nextNode = nowNode.nextNode;

			id = nowNode.id;
			len = nowNode.len;
			data = nowNode.data;

			return 0;
		}
	}
}
