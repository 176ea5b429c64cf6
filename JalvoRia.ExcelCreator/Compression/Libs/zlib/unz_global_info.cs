namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Data about a whole zip file (from its end of central directory record).
	/// </summary>
	internal class unz_global_info
	{
		internal uint number_entry;     /* total number of entries in the central dir on this disk */
	}
}
