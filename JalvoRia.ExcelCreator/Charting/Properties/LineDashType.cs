namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 線の破線の種類（a:prstDash）
	/// </summary>
	public enum LineDashType {
		/// <summary>実線 (solid)</summary>
		Solid,
		/// <summary>点線 (dot)</summary>
		Dot,
		/// <summary>破線 (dash)</summary>
		Dash,
		/// <summary>長破線 (lgDash)</summary>
		LongDash,
		/// <summary>一点鎖線 (dashDot)</summary>
		DashDot,
		/// <summary>長一点鎖線 (lgDashDot)</summary>
		LongDashDot,
		/// <summary>長二点鎖線 (lgDashDotDot)</summary>
		LongDashDotDot,
		/// <summary>破線 (sysDash)</summary>
		SystemDash,
		/// <summary>点線 (sysDot)</summary>
		SystemDot,
		/// <summary>一点鎖線 (sysDashDot)</summary>
		SystemDashDot,
		/// <summary>二点鎖線 (sysDashDotDot)</summary>
		SystemDashDotDot
	}
}
