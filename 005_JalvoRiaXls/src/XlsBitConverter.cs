// Placeholder until the issue that owns xls (BIFF8) books replaces it: only the members its callers
// use are declared; fields are real fields, and each method body throws NotImplementedException.
using System;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Reads little-endian values from record bytes.
	/// </summary>
	internal static class XlsBitConverter
	{
		internal static short ToInt16(byte[] value, int startIndex)
		{
			throw new NotImplementedException();
		}

		internal static ushort ToUInt16(byte[] value, int startIndex)
		{
			throw new NotImplementedException();
		}

		internal static int ToInt32(byte[] value, int startIndex)
		{
			throw new NotImplementedException();
		}

		internal static uint ToUInt32(byte[] value, int startIndex)
		{
			throw new NotImplementedException();
		}
	}
}
