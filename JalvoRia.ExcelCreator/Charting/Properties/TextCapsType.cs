namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 文字の大文字表示（cap）
	/// </summary>
	public enum TextCapsType {
		/// <summary>なし (none)</summary>
		None,
		/// <summary>小型英大文字 (small)</summary>
		Small,
		/// <summary>すべて大文字 (all)</summary>
		All
	}
}
