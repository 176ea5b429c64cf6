namespace JalvoRia.Compression.Libs.zlib
{
	/// <summary>
	/// Date of an entry given to Zip.zipOpenNewFileInZip.
	/// </summary>
	internal class zip_fileinfo
	{
		internal tm_zip tmz_date;       /* date in understandable format */
		internal uint dosDate;          /* if dos_date == 0, tmz_date is used */
	}
}
