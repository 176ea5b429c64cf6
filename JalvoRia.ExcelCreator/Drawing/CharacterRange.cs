namespace JalvoRia.Drawing {
	/// <summary>
	/// 文字列内の範囲（開始位置と文字数）。StringFormat.SetMeasurableCharacterRanges で
	/// System.Drawing.CharacterRange に写して使う。
	/// </summary>
	public struct CharacterRange {
		/// <summary>
		/// 開始位置と文字数を指定して初期化します。
		/// </summary>
		public CharacterRange(int First, int Length) {
			this.First = First;
			this.Length = Length;
		}

		/// <summary>
		/// 範囲の最初の文字の位置
		/// </summary>
		public int First { get; set; }

		/// <summary>
		/// 範囲の文字数
		/// </summary>
		public int Length { get; set; }
	}
}
