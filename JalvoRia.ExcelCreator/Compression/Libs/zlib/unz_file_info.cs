namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Data about one entry of a zip file (from its central directory header).
	/// </summary>
	internal class unz_file_info
	{
		/// <summary>
		/// Bit 0 marks encryption, which unzOpenCurrentFile refuses.
		/// </summary>
		internal uint flag;                 /* general purpose bit flag        2 bytes */
		internal uint compression_method;   /* compression method              2 bytes */
		internal uint crc;                  /* crc-32                          4 bytes */
		internal uint compressed_size;      /* compressed size                 4 bytes */
		internal uint uncompressed_size;    /* uncompressed size               4 bytes */
		/// <summary>
		/// The lengths count bytes of the stored field, not characters.
		/// </summary>
		internal uint size_filename;        /* filename length                 2 bytes */
		internal uint size_file_extra;      /* extra field length              2 bytes */
		internal uint size_file_comment;    /* file comment length             2 bytes */
	}
}
