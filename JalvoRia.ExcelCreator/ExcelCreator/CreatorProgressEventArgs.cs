namespace JalvoRia.ExcelCreator {

	using System;
	using System.ComponentModel;
	using JalvoRia.Drawing;

	/// <summary>
	/// 文書作成状態表示のためのイベントパラメータ
	/// </summary>
	public class CreatorProgressEventArgs : EventArgs {

		/// <summary>
		/// Type, Count and Total are fixed at construction. Only Stop can be changed, so it is the
		/// one value the raiser can read back from a handler.
		/// </summary>
		private readonly ProgressType progressType;
		private readonly int count;
		private readonly int total;
		private bool stop;
		/// <summary>
		/// Stored as object and cast back to Image in the Image getter. It stays null when the
		/// four-argument constructor is used.
		/// </summary>
		private object image;

		/// <summary>
		/// 出力状態を表示します
		/// </summary>
		/// <param name="_progressType">処理の状態</param>
		/// <param name="_count">現在の処理位置</param>
		/// <param name="_total">全体の処理数</param>
		/// <param name="_stop">終了フラグ</param>
		public CreatorProgressEventArgs( ProgressType _progressType, int _count, int _total, bool _stop ) {
			progressType = _progressType;
			count = _count;
			total = _total;
			stop = _stop;
		}

		/// <summary>
		/// 出力状態を表示します
		/// </summary>
		/// <param name="progressType">処理の状態</param>
		/// <param name="count">現在の処理位置</param>
		/// <param name="total">全体の処理数</param>
		/// <param name="stop">終了フラグ</param>
		/// <param name="image">イメージ</param>
		public CreatorProgressEventArgs( ProgressType progressType, int count, int total, bool stop, Image image ) {
			this.progressType = progressType;
			this.count = count;
			this.total = total;
			this.stop = stop;
			this.image = image;
		}

		/// <summary>
		/// 処理の状態を取得します
		/// </summary>
		public ProgressType Type {
			get { return progressType; }
		}

		/// <summary>
		/// Returns the same value as Type.
		/// </summary>
		public ProgressType _Type {
			get { return progressType; }
		}

		/// <summary>
		/// 現在の処理位置を取得します
		/// </summary>
		public int Count {
			get { return count; }
		}

		/// <summary>
		/// 全体の処理数を取得します
		/// </summary>
		public int Total {
			get { return total; }
		}

		/// <summary>
		/// 終了フラグ
		/// </summary>
		public bool Stop {
			get { return stop; }
			// The setter lets a handler request a stop. Whether the request is honoured is up to
			// the code that raised the event.
			set { stop = value; }
		}

		/// <summary>
		/// イメージを取得します
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public Image Image {
			get { return (Image)image; }
		}
	}
}
