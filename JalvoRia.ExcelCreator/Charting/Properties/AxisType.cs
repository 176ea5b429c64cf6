namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 系列が使う軸（主軸か第２軸か）
	/// </summary>
	public enum AxisType {
		/// <summary>主軸</summary>
		Primary,
		/// <summary>第２軸</summary>
		Secondary
	}
}
