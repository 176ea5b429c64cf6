/*
 * An IOException subtype for zlib stream errors, with or without a message.
 */
using System.IO;

namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Zlib相关异常
	/// </summary>
	public class ZStreamException : IOException
	{
		public ZStreamException() : base()
		{
		}

		public ZStreamException(string s) : base(s)
		{
		}
	}
}
