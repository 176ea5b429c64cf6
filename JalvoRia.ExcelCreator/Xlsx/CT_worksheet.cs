/*
 * Parses a worksheet element into one typed field per known child; other children take the default
 * branch. sheetData is read from the entry's own reader when that reader is the one in use, or
 * through the generic path otherwise. Repeating conditionalFormatting elements go through the
 * array path. mc:AlternateContent keeps a single instance and prefers one whose choice has
 * controls. Before writing, the dimension reference is recomputed from the cells that exist, and
 * SetElementData marks the sheet modified so the sheet is always rewritten.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// ワークシート (worksheet)。シートの子要素を型付きで持ち、それ以外の要素はそのまま保持する。
	/// 条件付き書式 (conditionalFormatting) は繰り返すので mainNodeList に入る。
	/// </summary>
	internal class CT_worksheet : XlsxBase {
		internal XlsxSheetData xlsxSheetData;   /* このシートのデータ */
		internal XlsxBookData xlsxBookData;     /* ブックのデータ */
		internal int ownSheetIndex;             /* workbook上にあるシートのインデックスが入る */
		internal XmlsEntry xmlsEntry;           /* 読み込み元のエントリ */

		internal CT_sheetPr sheetPr;
		internal CT_dimension dimension;
		internal CT_sheetViews sheetViews;
		internal CT_sheetFormatPr sheetFormatPr;
		internal CT_cols cols;
		internal CT_sheetData sheetData;
		internal CT_sheetProtection sheetProtection;
		internal CT_mergeCells mergeCells;
		internal CT_dataValidations dataValidations;
		internal CT_hyperlinks hyperlinks;
		internal CT_printOptions printOptions;
		internal CT_pageMargins pageMargins;
		internal CT_pageSetup pageSetup;
		internal CT_headerFooter headerFooter;
		internal CT_rowBreaks rowBreaks;
		internal CT_colBreaks colBreaks;
		internal CT_drawing drawing;
		internal CT_legacyDrawing legacyDrawing;
		internal CT_legacyDrawing legacyDrawingHF;
		internal CT_AlternateContent alternateContent;
		internal CT_extLst extLst;

		// CT_Worksheet の子要素の順序
		private static readonly string[] childOrder = {
			"sheetPr", "dimension", "sheetViews", "sheetFormatPr", "cols", "sheetData", "sheetCalcPr", "sheetProtection",
			"protectedRanges", "scenarios", "autoFilter", "sortState", "dataConsolidate", "customSheetViews", "mergeCells",
			"phoneticPr", "conditionalFormatting", "dataValidations", "hyperlinks", "printOptions", "pageMargins", "pageSetup",
			"headerFooter", "rowBreaks", "colBreaks", "customProperties", "cellWatches", "ignoredErrors", "smartTags",
			"drawing", "legacyDrawing", "legacyDrawingHF", "drawingHF", "picture", "oleObjects", "controls",
			"webPublishItems", "tableParts", "extLst"
		};

		public CT_worksheet() {
		}

		public CT_worksheet(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// エントリの XML からシートを読み込む
		/// </summary>
		public CT_worksheet(XmlsEntry entry, XlsxSheetData sheetData) {
			// xmlsEntry is assigned before parsing because the sheetData case compares the entry's
			// reader with the reader being parsed.
			xmlsEntry = entry;
			xlsxSheetData = sheetData;
			if (sheetData != null) {
				xlsxBookData = sheetData.xlsxBookData;
			}
			GetElementData(entry.xlsxXml.reader);
		}

		/// <summary>
		/// Only sheetData is disposed explicitly; the other child fields are simply released.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					if (sheetData != null) {
						sheetData.Dispose();
					}
					sheetPr = null;
					dimension = null;
					sheetViews = null;
					sheetFormatPr = null;
					cols = null;
					sheetData = null;
					sheetProtection = null;
					mergeCells = null;
					dataValidations = null;
					hyperlinks = null;
					printOptions = null;
					pageMargins = null;
					pageSetup = null;
					headerFooter = null;
					rowBreaks = null;
					colBreaks = null;
					drawing = null;
					legacyDrawing = null;
					legacyDrawingHF = null;
					alternateContent = null;
					extLst = null;
				}
			}
			base.Dispose(disposing);
		}

		// 子要素の並び順
		internal override string[] ChildOrder {
			// The order also lists elements that have no typed field in this class, such as
			// autoFilter and tableParts.
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					// Cases match the qualified name, so mc:AlternateContent must carry that
					// prefix. Any child that is not listed takes the default branch.
					switch (reader.Name) {
					case "sheetPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref sheetPr, reader);
						break;
					case "dimension":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dimension, reader);
						break;
					case "sheetViews":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref sheetViews, reader);
						break;
					case "sheetFormatPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref sheetFormatPr, reader);
						break;
					case "cols":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref cols, reader);
						break;
					case "sheetData":
						// 行データはエントリの設定（ストリームモード）を引き継いで読む
						if (xmlsEntry != null && xmlsEntry.xlsxXml.reader == reader) {
							sheetData = new CT_sheetData(xmlsEntry, this);
						} else {
							sheetData = new CT_sheetData();
							sheetData.SetParent(this, null);
							sheetData.GetElementData(reader);
						}
						// Book data, sheet data and sheet index are copied onto sheetData after it
						// is built, so they take the worksheet's values as they are at that point
						// in the parse.
						sheetData.xlsxBookData = xlsxBookData;
						sheetData.xlsxSheetData = xlsxSheetData;
						sheetData.ownSheetIndex = ownSheetIndex;
						AppendDefaultNodeList(null, sheetData, -1, false);
						break;
					case "sheetProtection":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref sheetProtection, reader);
						break;
					case "mergeCells":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref mergeCells, reader);
						break;
					case "conditionalFormatting":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_conditionalFormatting>(reader);
						break;
					case "dataValidations":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataValidations, reader);
						break;
					case "hyperlinks":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref hyperlinks, reader);
						break;
					case "printOptions":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref printOptions, reader);
						break;
					case "pageMargins":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pageMargins, reader);
						break;
					case "pageSetup":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref pageSetup, reader);
						break;
					case "headerFooter":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref headerFooter, reader);
						break;
					case "rowBreaks":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref rowBreaks, reader);
						break;
					case "colBreaks":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref colBreaks, reader);
						break;
					case "drawing":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref drawing, reader);
						break;
					case "legacyDrawing":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref legacyDrawing, reader);
						break;
					case "legacyDrawingHF":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref legacyDrawingHF, reader);
						break;
					case "mc:AlternateContent": {
							// コントロールを持つものをフィールドに残す（oleObjects 用のものもある）
							CT_AlternateContent content = null;
							GET_ELEMNTDATA_MACRO_CHILD_NODE(ref content, reader);
							// The first AlternateContent is always kept. A later one replaces it
							// only when its choice has controls, so one without controls never
							// displaces an earlier one.
							if (alternateContent == null || (content.choice != null && content.choice.controls != null)) {
								alternateContent = content;
							}
						}
						break;
					case "extLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref extLst, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// シートを書き出す（シートは常に書き直す）
		/// </summary>
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// SetModify runs before SetDefaultElementData, so the sheet counts as modified even
			// when nothing was edited.
			SetModify();
			return SetDefaultElementData(entry, xml, namespaceURI);
		}

		// 書き出す前に使用範囲を合わせる
		internal override void WriteElement(XmlWriter writer) {
			// The dimension is refreshed first so that the written ref matches the cells present
			// at write time.
			UpdateDimension();
			base.WriteElement(writer);
		}

		// dimension の範囲をセルのある範囲にする
		private void UpdateDimension() {
			if (dimension == null || sheetData == null) {
				return;
			}
			// sx starts at int.MaxValue so that the first non-empty row always lowers it. sy stays
			// -1 until a row with cells is found, which marks a sheet with no cells.
			int sx = int.MaxValue;
			int sy = -1;
			int ex = -1;
			int ey = -1;
			// Rows are taken in list order: the first non-empty row sets sy and the last sets ey.
			// Because cells within a row are sorted, only each row's first and last cell are
			// checked for the column bounds. Rows with no cells are skipped.
			for (int i = 0; i < sheetData.mainNodeList.Count; i++) {
				CT_row row = (CT_row)sheetData.mainNodeList[i];
				int count = row.mainNodeList.Count;
				if (count == 0) {
					continue;
				}
				if (sy < 0) {
					sy = row.ry;
				}
				ey = row.ry;
				int first = ((CT_c)row.mainNodeList[0]).rx;
				int last = ((CT_c)row.mainNodeList[count - 1]).rx;
				if (first < sx) {
					sx = first;
				}
				if (last > ex) {
					ex = last;
				}
			}
			// A sheet with no cells gets "A1". Cells at (column 1, row 2) and (column 3, row 5)
			// give the range from Cells(1,2) to Cells(3,5), and a single cell gives just its own
			// name.
			string value = "A1";
			if (sy >= 0) {
				value = new XlsxShared.Cells(sx, sy).GetName();
				if (sx != ex || sy != ey) {
					value += ":" + new XlsxShared.Cells(ex, ey).GetName();
				}
			}
			// When dimension has no ref attribute, one is created and registered, so the computed
			// value always has an attribute to go into.
			if (dimension.reference == null) {
				dimension.reference = new XlsxBaseAttr();
				dimension.LearnAttribute("ref", null, dimension.reference, true);
			}
			dimension.reference.value = value;
		}
	}
}
