namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// CRC-32 (ISO 3309 / ITU-T V.42, reflected polynomial 0xEDB88320) used in zip headers.
	/// </summary>
	sealed class Crc32
	{
		private static readonly uint[] table = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				t[n] = c;
			}
			return t;
		}

		// crc is the running value (0 to start); the result is the value after buf[index..index+len).
		internal static uint crc32(uint crc, byte[] buf, int index, int len)
		{
			uint c = crc ^ 0xffffffff;
			while (len-- > 0)
			{
				c = table[(c ^ buf[index++]) & 0xff] ^ (c >> 8);
			}
			return c ^ 0xffffffff;
		}
	}
}
