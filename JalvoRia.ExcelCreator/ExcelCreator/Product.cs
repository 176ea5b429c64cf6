namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 製品の情報
	/// </summary>
	internal static class Product {
		/// <summary>
		/// 会社名
		/// </summary>
		internal const string CompanyName = "JalvoRia Co., Ltd.";

		/// <summary>
		/// 製品名
		/// </summary>
		internal const string ProductName = "ExcelCreator 12";
	}
}
