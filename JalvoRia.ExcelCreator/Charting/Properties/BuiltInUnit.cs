namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// 数値軸の表示単位（c:builtInUnit）
	/// </summary>
	public enum BuiltInUnit {
		/// <summary>単位なし</summary>
		None,
		/// <summary>千</summary>
		Thousands,
		/// <summary>万</summary>
		TenThousands,
		/// <summary>十万</summary>
		HundredThousands,
		/// <summary>百万</summary>
		Millions,
		/// <summary>千万</summary>
		TenMillions,
		/// <summary>億</summary>
		HundredMillions,
		/// <summary>十億</summary>
		Billions,
		/// <summary>兆</summary>
		Trillions
	}
}
