namespace JalvoRia.ExcelCreator {

	using System;

	/// <summary>
	/// 文書作成中のエラー出力のためのイベントパラメータ
	/// </summary>
	public class CreatorErrorEventArgs : EventArgs {
		/// <summary>
		/// 文書作成中のエラー出力のためのイベントパラメータ
		/// </summary>
		/// <param name="_errorNo">エラー番号</param>
		public CreatorErrorEventArgs( ErrorNo _errorNo ) {
			errorNo = _errorNo;
		}

		/// <summary>
		/// エラー番号を取得します
		/// </summary>
		public ErrorNo ErrorNo {
			get { return errorNo; }
		}

		/// <summary>
		/// Set once in the constructor. These args carry only an error number, never message text.
		/// </summary>
		private readonly ErrorNo errorNo;
	}
}
