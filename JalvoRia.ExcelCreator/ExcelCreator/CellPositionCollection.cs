namespace JalvoRia.ExcelCreator {
	using System.Collections.Generic;

	/// <summary>
	/// セルの座標リストを記憶します。
	/// 名前(Rangeメソッドで指定した文字列)も格納します。
	/// </summary>
	public class CellPositionCollection : List<CellPosition> {

		/// <summary>
		/// Null when built with the parameterless constructor. There is no setter, so the name is
		/// fixed at construction.
		/// </summary>
		private string cellName;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CellPositionCollection() : base() {
			cellName = null;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="name">名前</param>
		public CellPositionCollection( string name ) : base() {
			cellName = name;
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name {
			get { return cellName; }
		}
	}
}
