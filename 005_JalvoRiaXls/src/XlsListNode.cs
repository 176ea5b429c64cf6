// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared; fields are real fields, and each method body throws NotImplementedException.
using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// One record of an XlsList.
	/// </summary>
	internal class XlsListNode
	{
		internal XlsListNode nextNode;
		internal short id;
		internal short len;

		internal XlsListNode(byte[] data, int index, short len)
		{
			throw new NotImplementedException();
		}
	}
}
