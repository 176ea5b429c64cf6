namespace JalvoRia.Charting.Properties {
	/// <summary>
	/// データラベルの位置（c:dLblPos）
	/// </summary>
	public enum DataLabelPosition {
		/// <summary>自動 (bestFit)</summary>
		BestFit,
		/// <summary>下 (b)</summary>
		Bottom,
		/// <summary>中央 (ctr)</summary>
		Center,
		/// <summary>内側軸寄り (inBase)</summary>
		InsideBase,
		/// <summary>内側外寄り (inEnd)</summary>
		InsideEnd,
		/// <summary>左 (l)</summary>
		Left,
		/// <summary>外側 (outEnd)</summary>
		OutsideEnd,
		/// <summary>右 (r)</summary>
		Right,
		/// <summary>上 (t)</summary>
		Top,
		/// <summary>自動（BestFit と同じ値）</summary>
		bestFit = BestFit
	}
}
