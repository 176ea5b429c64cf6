// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared; fields are real fields, and each method body throws NotImplementedException.
using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Header of an EMF picture stored in a BLIP record, with the picture bytes.
	/// </summary>
	internal class EMF_HEADER
	{
		internal byte[] pvBits;

		internal byte[] GetBytes()
		{
			throw new NotImplementedException();
		}

		internal void SetBytes(byte[] bytes, int index)
		{
			throw new NotImplementedException();
		}
	}
}
