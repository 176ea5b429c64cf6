using System.Drawing;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// One cell entry of a view; pos is -1 when there is no free-form data.
	/// </summary>
	public class CellData
	{
		/// <summary> セルデータの種類 </summary>
		public int type;

		/// <summary> 開始セル </summary>
		public Rectangle start;

		/// <summary> 終了セル </summary>
		public Rectangle end;

		/// <summary> 繰り返し行列の終了セル </summary>
		public Rectangle printTitleEnd;

		/// <summary> 自由形式データの位置 -1 = No Data</summary>
		public long pos;

		/// <summary> セルの書式文字列 nullは書式なし </summary>
		public string fmt;

		/// <summary> 自由形式の名前付きのセルか？ </summary>
		public bool isNamedCell;

		/// <summary> 計算式 </summary>
		public string formula;

		/// <summary> 計算式が有効か </summary>
		public bool isValidFormula;

		/// <summary> 正負の判定 0:正 1:0 -1:負 </summary>
		public short sign;
	}
}
