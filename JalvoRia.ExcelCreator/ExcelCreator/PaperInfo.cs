namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Paper size description; Kind, PaperName, Width and Height are read as one set.
	/// </summary>
	public class PaperInfo
	{
		/// <summary> 用紙サイズ </summary>
		public int Kind;

		/// <summary> 用紙名 </summary>
		public string PaperName;

		/// <summary> 幅 </summary>
		public int Width;

		/// <summary> 高さ </summary>
		public int Height;
	}
}
