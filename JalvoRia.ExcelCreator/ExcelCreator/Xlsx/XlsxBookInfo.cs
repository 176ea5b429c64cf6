using System.IO;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx {

	/// <summary>
	/// Xlsx用DataInfo
	/// </summary>
	internal class XlsxBookInfo {

		/// <summary>
		/// ZipのデータのXMLデータ
		/// </summary>
		internal XlsxZip xlsxZip;

		/// <summary>
		/// Workbookの情報
		/// </summary>
		internal XlsxBookData xlsxBookData;

		/// <summary>
		/// Sheetの情報
		/// </summary>
		internal XlsxSheetData xlsxSheetData;

		/// <summary>
		/// 参照/更新/新規作成モード
		/// </summary>
		internal OpenMode openMode;

		/// <summary>
		/// 使っているシート数
		/// </summary>
		internal int sheetNo;

		/// <summary>
		/// Excelファイル名
		/// </summary>
		internal string fileName;

		internal string embedName;

		/// <summary>
		/// フォント名（使用されてないかも）
		/// </summary>
		internal string defaultFontName;

		/// <summary>
		/// フォントのポイント（使用されてないかも）
		/// </summary>
		internal double defaultFontPoint;

		/// <summary>
		/// セルの幅のデフォルト値
		/// </summary>
		internal int defaultColWidth;

		/// <summary>
		/// セルの最小幅
		/// </summary>
		internal int defaultCharWidth;

		/// <summary>
		/// ファイルストリーム宛先
		/// </summary>
		internal Stream outStream;

		/// <summary>
		/// Both flags start false and stay false unless set by the code that fills this object.
		/// </summary>
		internal bool initFormulaAnswer;

		internal bool fullCalcOnLoad;
	}

}
