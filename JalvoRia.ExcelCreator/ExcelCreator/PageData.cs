namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Identifies one printed page by its sheet and page number.
	/// </summary>
	public class PageData
	{
		/// <summary> シート番号 </summary>
		public int sheetNo;

		/// <summary> ページ番号 </summary>
		public int pageNo;
	}
}
