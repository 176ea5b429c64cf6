// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared; fields are real fields, and each method body throws NotImplementedException.
using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Base of the BIFF / Escher record classes: the record bytes and the read position.
	/// </summary>
	internal class XlsBase
	{
		internal byte[] data;
		internal int index;

		internal virtual byte[] GetBytes()
		{
			throw new NotImplementedException();
		}

		internal virtual bool SetBytes(byte[] bytes)
		{
			throw new NotImplementedException();
		}

		internal virtual bool SetBytes(byte[] bytes, int index)
		{
			throw new NotImplementedException();
		}
	}
}
