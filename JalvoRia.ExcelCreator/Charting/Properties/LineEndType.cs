namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の端の矢印の種類（type）
	/// </summary>
	public enum LineEndType {
		/// <summary>なし (none)</summary>
		None,
		/// <summary>三角 (triangle)</summary>
		Triangle,
		/// <summary>鋭い矢印 (stealth)</summary>
		Stealth,
		/// <summary>ひし形 (diamond)</summary>
		Diamond,
		/// <summary>円 (oval)</summary>
		Oval,
		/// <summary>矢印 (arrow)</summary>
		Arrow
	}
}
