namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 文字の取り消し線（strike）
	/// </summary>
	public enum TextStrikeType {
		/// <summary>なし (noStrike)</summary>
		None,
		/// <summary>一重線 (sngStrike)</summary>
		Single,
		/// <summary>二重線 (dblStrike)</summary>
		Double
	}
}
