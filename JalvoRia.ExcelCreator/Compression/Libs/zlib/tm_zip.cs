namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Date parts of a zip entry (used when zip_fileinfo.dosDate is 0).
	/// </summary>
	internal struct tm_zip
	{
		internal int tm_sec;            /* seconds after the minute - [0,59] */
		internal int tm_min;            /* minutes after the hour - [0,59] */
		internal int tm_hour;           /* hours since midnight - [0,23] */
		internal int tm_mday;           /* day of the month - [1,31] */
		internal int tm_mon;            /* months since January - [0,11] */
		internal int tm_year;           /* years - [1980..2107] */
	}
}
