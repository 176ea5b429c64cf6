namespace JalvoRia.ExcelCreator {
	/// <summary>
	/// データの入力規則の制限情報
	/// </summary>
	public class DataValidation {
		/// <summary>
		/// 制限条件のタイプ
		/// </summary>
		public DataValidationType type;

		/// <summary>
		/// 制限条件の演算子
		/// </summary>
		public DataValidationOperator _operator;

		/// <summary>
		/// 空白を認めるか認めないか
		/// </summary>
		public int allowBlank;

		/// <summary>
		/// 入力時のメッセージを表示するかしないか
		/// </summary>
		public int showInputMessage;

		/// <summary>
		/// エラーメッセージを有効にするかしないか
		/// </summary>
		public int showErrorMessage;

		/// <summary>
		/// 入力内容が不正であるとみなすときに表示するウィンドウのタイトル
		/// </summary>
		public string errorTitle;

		/// <summary>
		/// 入力内容が不正であるとみなすときの表示するウィンドウの内容
		/// </summary>
		public string error;

		/// <summary>
		/// 入力メッセージを表示させるときのウィンドウのタイトル
		/// </summary>
		public string promptTitle;

		/// <summary>
		/// 入力メッセージを表示させるときのウィンドウの内容
		/// </summary>
		public string prompt;

		/// <summary>
		/// ドロップダウンリストを格納するセルアドレスのリスト
		/// </summary>
		public CellPositionCollection cellPositions;

		/// <summary>
		/// 数値入力規制時、最小値
		/// </summary>
		public double min;

		/// <summary>
		/// 数値入力規制時、最大値
		/// </summary>
		public double max;

		/// <summary>
		/// 文字列入力規制時、候補文字列
		/// </summary>
		public string[] data;
	}
}
