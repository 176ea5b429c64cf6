namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 文字の下線（u）
	/// </summary>
	public enum TextUnderlineType {
		/// <summary>なし (none)</summary>
		None,
		/// <summary>一重線 (sng)</summary>
		Single,
		/// <summary>二重線 (dbl)</summary>
		Double,
		/// <summary>太線 (heavy)</summary>
		Heavy,
		/// <summary>点線 (dotted)</summary>
		Dotted,
		/// <summary>太点線 (dottedHeavy)</summary>
		DottedHeavy,
		/// <summary>破線 (dash)</summary>
		Dash,
		/// <summary>太破線 (dashHeavy)</summary>
		DashHeavy,
		/// <summary>長破線 (dashLong)</summary>
		DashLong,
		/// <summary>太長破線 (dashLongHeavy)</summary>
		DashLongHeavy,
		/// <summary>一点鎖線 (dotDash)</summary>
		DotDash,
		/// <summary>太一点鎖線 (dotDashHeavy)</summary>
		DotDashHeavy,
		/// <summary>二点鎖線 (dotDotDash)</summary>
		DotDotDash,
		/// <summary>太二点鎖線 (dotDotDashHeavy)</summary>
		DotDotDashHeavy,
		/// <summary>波線 (wavy)</summary>
		Wavy,
		/// <summary>太波線 (wavyHeavy)</summary>
		WavyHeavy,
		/// <summary>二重波線 (wavyDbl)</summary>
		WavyDouble
	}
}
