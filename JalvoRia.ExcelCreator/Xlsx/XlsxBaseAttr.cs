namespace JalvoRia.Xlsx {
	/// <summary>
	/// XML要素の属性1つ分。要素の attributeList には同じオブジェクトが入るので、
	/// value を書き換えるとそのまま出力される。
	/// </summary>
	internal class XlsxBaseAttr {
		internal string name;  /* 属性名（プレフィックス付き） */
		internal string value; /* 属性値 (null は出力しない) */

		public XlsxBaseAttr() {
		}

		public XlsxBaseAttr(string name, string value) {
			this.name = name;
			this.value = value;
		}

		/// <summary>
		/// 値を持つ属性かどうか
		/// </summary>
		internal static bool IsValid(XlsxBaseAttr attr) {
			return attr != null && attr.value != null;
		}
	}
}
