/*
 * Computes an Adler-32 checksum that continues from a previous value. The low and high 16 bits of
 * adler seed the byte sum s1 and the sum-of-sums s2.
 */
namespace JalvoRia.Compression.Libs.zlib
{
	sealed class Adler32
	{
		// largest prime smaller than 65536
		private const int BASE = 65521;
		// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
		private const int NMAX = 5552;

		// The Art of Computer Programming, Vol 2 (Third Ed.), 1.2.4-22
		// Section 5.9.5.6, p.363
		internal long adler32(long adler, byte[] buf, int index, int len)
		{
			// A null buffer yields 1, the starting value of an empty checksum.
			if (buf == null)
			{
				return 1L;
			}
			long s1 = adler & 0xffff;
			long s2 = (long)(((ulong)adler >> 16) & 0xffff);
			while (len > 0)
			{
				// Bytes are taken in blocks of at most NMAX, so the sums cannot overflow before
				// the modulo reduction that ends each block. This avoids a modulo per byte.
				int k = len < NMAX?len:NMAX;
				len -= k;
				while (k >= 16)
				{
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					s1 += (buf[index++]&0xff); s2 += s1;
					k -= 16;
				}
				if (k != 0)
				{
					do 
					{
						s1 += (buf[index++]&0xff); s2 += s1;
					}
					while (--k != 0);
				}
				s1 %= BASE;
				s2 %= BASE;
			}
			// Packs s2 into the high 16 bits above s1.
			return (s2 << 16) | s1;
		}
	}
}
