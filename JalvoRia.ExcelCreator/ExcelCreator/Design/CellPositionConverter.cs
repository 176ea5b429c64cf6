namespace JalvoRia.ExcelCreator.Design {
	using System.ComponentModel;

	/// <summary>
	/// デザイナで CellPosition を展開して表示するためのコンバータ（表示文字列は CellPosition.ToString）
	/// </summary>
	internal class CellPositionConverter : ExpandableObjectConverter {
	}
}
