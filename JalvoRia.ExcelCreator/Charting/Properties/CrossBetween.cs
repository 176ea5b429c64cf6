namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 数値軸が項目軸と交差する位置（c:crossBetween）
	/// </summary>
	public enum CrossBetween {
		/// <summary>項目の間 (between)</summary>
		Between,
		/// <summary>項目の中央 (midCat)</summary>
		MidCat
	}
}
