namespace JalvoRia.Xls
{
	/// <summary>
	/// Reads little-endian values from record bytes, whatever the byte order of the machine.
	/// A read past the end throws IndexOutOfRangeException, which the record classes catch.
	/// </summary>
	internal static class XlsBitConverter
	{
		internal static short ToInt16(byte[] value, int startIndex)
		{
			return (short)(value[startIndex] | (value[startIndex + 1] << 8));
		}

		internal static ushort ToUInt16(byte[] value, int startIndex)
		{
			return (ushort)(value[startIndex] | (value[startIndex + 1] << 8));
		}

		internal static int ToInt32(byte[] value, int startIndex)
		{
			return value[startIndex] | (value[startIndex + 1] << 8) | (value[startIndex + 2] << 16) | (value[startIndex + 3] << 24);
		}

		internal static uint ToUInt32(byte[] value, int startIndex)
		{
			return (uint)ToInt32(value, startIndex);
		}
	}
}
