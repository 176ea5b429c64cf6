/*
 * Reads the styles part into typed objects. CT_styleSheet holds the lists of number formats,
 * fonts, fills, borders, cell formats, cell styles, differential formats and colors, and each list
 * keeps its entries in mainNodeList. Every reader follows the same steps: attributes go into typed
 * fields or LearnAttribute, the reader returns to the element, a self-closing element returns
 * early, and otherwise child elements are read until the element's own end tag; anything without a
 * typed field goes to AppendDefaultNodeList. Font, fill, border and cell format entries also build
 * fontKey, fillKey, borderKey or xfKey from what they read, turning missing values into fixed
 * codes for lookup, and number formats fill numFmtKey. CT_property can replace its value with
 * SetData.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// スタイル (styleSheet)。各一覧を型付きで持ち、それ以外はそのまま保持する。
	/// </summary>
	internal class CT_styleSheet : XlsxBase {
		/// <summary>
		/// Each typed list stays null when the stylesheet has no such element.
		/// </summary>
		internal CT_numFmts numFmts;
		internal CT_fonts fonts;
		internal CT_fills fills;
		internal CT_borders borders;
		internal CT_xfs cellStyleXfs;
		internal CT_xfs cellXfs;
		internal CT_cellStyles cellStyles;
		internal CT_dxfs dxfs;
		internal CT_colors colors;

		public CT_styleSheet() {
		}

		/// <summary>
		/// The reader must be on the element to be read, because GetElementData starts by taking
		/// its name and attributes.
		/// </summary>
		public CT_styleSheet(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// The references to the child lists are dropped only on the first call with disposing
		/// true. The base Dispose runs every time.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					numFmts = null;
					fonts = null;
					fills = null;
					borders = null;
					cellStyleXfs = null;
					cellXfs = null;
					cellStyles = null;
					dxfs = null;
					colors = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// These are the children in schema order. "tableStyles" and "extLst" have no typed field
		/// and reach the default node list through the default branch of GetElementData.
		/// </summary>
		private static readonly string[] childOrder = {
			"numFmts", "fonts", "fills", "borders", "cellStyleXfs", "cellXfs", "cellStyles", "dxfs", "tableStyles",
			"colors", "extLst"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			// Every attribute of styleSheet itself, including namespace declarations reported as
			// attributes, is kept by LearnAttribute.
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			// A self-closing styleSheet leaves every typed list null.
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					// Each known list element is handed to the typed reader for its field; unknown
					// children keep their place in the default list.
					switch (reader.Name) {
					case "numFmts":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.numFmts, reader);
						break;
					case "fonts":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fonts, reader);
						break;
					case "fills":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fills, reader);
						break;
					case "borders":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.borders, reader);
						break;
					case "cellStyleXfs":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cellStyleXfs, reader);
						break;
					case "cellXfs":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cellXfs, reader);
						break;
					case "cellStyles":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cellStyles, reader);
						break;
					case "dxfs":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.dxfs, reader);
						break;
					case "colors":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.colors, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// スタイルを書き出す（常に書き直す）
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// The part is marked modified even when nothing was edited.
			SetModify();
			return SetDefaultElementData(entry, xml, namespaceURI);
		}
	}

	/// <summary>
	/// 表示形式の一覧 (numFmts)
	/// </summary>
	internal class CT_numFmts : CT_countList {

		public CT_numFmts() {
		}

		public CT_numFmts(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// Every list class below reads the same way; only the child element name and its class
			// differ.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					// Each numFmt child is read as a CT_numFmt, which carries its own numFmtId.
					// The position in this list is not that id.
					case "numFmt":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_numFmt>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// フォントの一覧 (fonts)
	/// </summary>
	internal class CT_fonts : CT_countList {

		public CT_fonts() {
		}

		public CT_fonts(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					// In the styles format, a font's position in this list is the number a cell
					// format's fontId points to.
					case "font":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_font>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 塗りつぶしの一覧 (fills)
	/// </summary>
	internal class CT_fills : CT_countList {

		public CT_fills() {
		}

		public CT_fills(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					// A fill's position in this list is the number a cell format's fillId points
					// to.
					case "fill":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_fill>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 罫線の一覧 (borders)
	/// </summary>
	internal class CT_borders : CT_countList {

		public CT_borders() {
		}

		public CT_borders(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					// A border's position in this list is the number a cell format's borderId
					// points to.
					case "border":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_border>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// セル書式の一覧 (cellXfs / cellStyleXfs)
	/// </summary>
	internal class CT_xfs : CT_countList {

		public CT_xfs() {
		}

		public CT_xfs(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					// The same class reads both cellXfs and cellStyleXfs. Which one it holds
					// depends on the CT_styleSheet field it is stored in.
					case "xf":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_xf>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// セルのスタイルの一覧 (cellStyles)
	/// </summary>
	internal class CT_cellStyles : CT_countList {

		public CT_cellStyles() {
		}

		public CT_cellStyles(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					case "cellStyle":
						// cellStyle entries have no typed class and are read as plain XlsxBase
						// nodes.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 差分書式の一覧 (dxfs)
	/// </summary>
	internal class CT_dxfs : CT_countList {

		public CT_dxfs() {
		}

		public CT_dxfs(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "^count":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.count, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					case "dxf":
						// Each dxf child is read as a CT_dxf with its own font, fill, border and
						// other parts.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_dxf>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 色の設定 (colors)
	/// </summary>
	internal class CT_colors : XlsxBase {
		internal CT_indexedColors indexedColors;
		/// <summary>
		/// mruColors has no typed class of its own and is held as a plain XlsxBase node.
		/// </summary>
		internal XlsxBase mruColors;

		public CT_colors() {
		}

		public CT_colors(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					indexedColors = null;
					mruColors = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Schema order: indexedColors comes before mruColors.
		/// </summary>
		private static readonly string[] childOrder = {
			"indexedColors", "mruColors"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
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
					switch (reader.Name) {
					case "indexedColors":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.indexedColors, reader);
						break;
					case "mruColors":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.mruColors, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// パレット (indexedColors)。mainNodeList に CT_rgbColor が入る。
	/// </summary>
	internal class CT_indexedColors : XlsxBase {

		public CT_indexedColors() {
		}

		public CT_indexedColors(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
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
					switch (reader.Name) {
					case "rgbColor":
						// Each rgbColor's position in this list is its palette index.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_rgbColor>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// パレットの色1つ (rgbColor)
	/// </summary>
	internal class CT_rgbColor : XlsxBase {
		/// <summary>
		/// Holds the raw rgb attribute text; nothing here parses it.
		/// </summary>
		internal XlsxBaseAttr rgb;

		public CT_rgbColor() {
		}

		public CT_rgbColor(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "rgb":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rgb, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 表示形式 (numFmt)。internalNumFmtId は numFmtId の数値。
	/// </summary>
	internal class CT_numFmt : XlsxBase {
		internal XlsxBaseAttr numFmtId;
		internal XlsxBaseAttr formatCode;
		internal XlsxBaseAttr sourceLinked;
		/// <summary>
		/// Stays 0 when numFmtId is missing, and TryParse also gives 0 when the text is not an
		/// integer.
		/// </summary>
		internal int internalNumFmtId;
		internal NumFmtKey numFmtKey = new NumFmtKey();

		public CT_numFmt() {
		}

		public CT_numFmt(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "numFmtId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.numFmtId, reader);
						break;
					case "formatCode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.formatCode, reader);
						break;
					case "sourceLinked":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sourceLinked, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			// The parsed id and the key are set before the self-closing check, so both return
			// paths leave them filled.
			if (XlsxBaseAttr.IsValid(numFmtId)) {
				int.TryParse(numFmtId.value, out internalNumFmtId);
			}
			// A missing formatCode gives a null key code, and two such keys compare equal in
			// NumFmtKey.IsEqual.
			numFmtKey.formatCode = XlsxBaseAttr.IsValid(formatCode) ? formatCode.value : null;
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}

		// 組み込みの表示形式 (日本語の環境のもの)
		private static readonly string[] builtinNumFmt = {
			"General", "0", "0.00", "#,##0", "#,##0.00",
			"\"\u00a5\"#,##0;\"\u00a5\"\\-#,##0", "\"\u00a5\"#,##0;[Red]\"\u00a5\"\\-#,##0",
			"\"\u00a5\"#,##0.00;\"\u00a5\"\\-#,##0.00", "\"\u00a5\"#,##0.00;[Red]\"\u00a5\"\\-#,##0.00",
			"0%", "0.00%", "0.00E+00", "# ?/?", "# ??/??", "yyyy/m/d", "d-mmm-yy", "d-mmm", "mmm-yy",
			"h:mm AM/PM", "h:mm:ss AM/PM", "h:mm", "h:mm:ss", "yyyy/m/d h:mm", null, null, null, null,
			"[$-411]ge.m.d", "[$-411]ggge\"年\"m\"月\"d\"日\"", "[$-411]ggge\"年\"m\"月\"d\"日\"", "m/d/yy",
			"yyyy\"年\"m\"月\"d\"日\"", "h\"時\"mm\"分\"", "h\"時\"mm\"分\"ss\"秒\"", "yyyy\"年\"m\"月\"", "m\"月\"d\"日\"",
			"[$-411]ge.m.d", "#,##0 ;(#,##0)", "#,##0 ;[Red](#,##0)", "#,##0.00;(#,##0.00)", "#,##0.00;[Red](#,##0.00)",
			"_ * #,##0_ ;_ * \\-#,##0_ ;_ * \"-\"_ ;_ @_ ",
			"_ \"\u00a5\"* #,##0_ ;_ \"\u00a5\"* \\-#,##0_ ;_ \"\u00a5\"* \"-\"_ ;_ @_ ",
			"_ * #,##0.00_ ;_ * \\-#,##0.00_ ;_ * \"-\"??_ ;_ @_ ",
			"_ \"\u00a5\"* #,##0.00_ ;_ \"\u00a5\"* \\-#,##0.00_ ;_ \"\u00a5\"* \"-\"??_ ;_ @_ ",
			"mm:ss", "[h]:mm:ss", "mm:ss.0", "##0.0E+0", "@",
			"[$-411]ge.m.d", "[$-411]ggge\"年\"m\"月\"d\"日\"", "yyyy\"年\"m\"月\"", "m\"月\"d\"日\"",
			"[$-411]ggge\"年\"m\"月\"d\"日\"", "yyyy\"年\"m\"月\"", "m\"月\"d\"日\"", "[$-411]ge.m.d",
			"[$-411]ggge\"年\"m\"月\"d\"日\"",
		};

		/// <summary>
		/// 組み込みの表示形式 (0 から 58)。定義のない番号は null
		/// </summary>
		internal static string GetBuiltinNumFmt(int numFmtId) {
			// The array position is the built-in id, so id 14 gives "yyyy/m/d" and id 49 gives
			// "@". Ids 23 to 26 are null slots, and any id below 0 or above 58 also gives null.
			if (numFmtId < 0 || numFmtId >= builtinNumFmt.Length) {
				return null;
			}
			return builtinNumFmt[numFmtId];
		}
	}

	/// <summary>
	/// フォント (font / rPr)。読み込んだ内容は fontKey にも入る。
	/// </summary>
	internal class CT_font : XlsxBase {
		/// <summary>
		/// Each child element field stays null when its element is absent; SetFontKey reads null as
		/// off or unspecified.
		/// </summary>
		internal CT_COMMON_has_val_only b;
		internal CT_COMMON_has_val_only i;
		internal CT_COMMON_has_val_only strike;
		internal CT_COMMON_has_val_only condense;
		internal CT_COMMON_has_val_only extend;
		internal CT_COMMON_has_val_only outline;
		internal CT_COMMON_has_val_only shadow;
		internal CT_COMMON_has_val_only u;
		internal CT_COMMON_has_val_only vertAlign;
		internal CT_COMMON_has_val_only sz;
		internal CT_color color;
		/// <summary>
		/// This field is filled by either a name child or an rFont child.
		/// </summary>
		internal CT_COMMON_has_val_only name;
		internal CT_COMMON_has_val_only family;
		internal CT_COMMON_has_val_only charset;
		internal CT_COMMON_has_val_only scheme;
		/// <summary>
		/// Rebuilt by SetFontKey at the end of every read. Later edits to the child fields do not
		/// reach it until SetFontKey runs again.
		/// </summary>
		internal FontKey fontKey = new FontKey();

		public CT_font() {
		}

		public CT_font(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Only the typed child references are dropped here; fontKey is left in place.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					b = null;
					i = null;
					strike = null;
					condense = null;
					extend = null;
					outline = null;
					shadow = null;
					u = null;
					vertAlign = null;
					sz = null;
					color = null;
					name = null;
					family = null;
					charset = null;
					scheme = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lists both "name" and "rFont", although both are read into the name field.
		/// </summary>
		private static readonly string[] childOrder = {
			"b", "i", "strike", "condense", "extend", "outline", "shadow", "u", "vertAlign", "sz", "color", "name",
			"rFont", "family", "charset", "scheme"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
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
			// A self-closing font still builds its key: no flags, underline 0, vertAlign 0, and
			// scheme, family and charset -1.
			if (reader.IsEmptyElement) {
				SetFontKey();
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "b":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.b, reader);
						break;
					case "i":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.i, reader);
						break;
					case "strike":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.strike, reader);
						break;
					case "condense":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.condense, reader);
						break;
					case "extend":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.extend, reader);
						break;
					case "outline":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.outline, reader);
						break;
					case "shadow":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.shadow, reader);
						break;
					case "u":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.u, reader);
						break;
					case "vertAlign":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.vertAlign, reader);
						break;
					case "sz":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.sz, reader);
						break;
					case "color":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.color, reader);
						break;
					case "name":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.name, reader);
						break;
					case "rFont":
						// rFont goes into the same field as name.
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.name, reader);
						break;
					case "family":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.family, reader);
						break;
					case "charset":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.charset, reader);
						break;
					case "scheme":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.scheme, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			// val="true"/"false" (xsd:boolean) as the "1"/"0" that XlsxCore reads in dxf fonts with Convert.ToInt32
			foreach (CT_COMMON_has_val_only f in new[] { b, i, strike }) if (f != null && f.val != null && (f.val.value == "true" || f.val.value == "false")) f.val.value = (f.val.value == "true") ? "1" : "0";
			// Called after the loop so the key sees every child. By then, b, i and strike values
			// of "true" or "false" have become "1" or "0".
			SetFontKey();
			return true;
		}

		// 読み込んだ内容を fontKey にする
		internal void SetFontKey() {
			// A fresh key is made each time, so nothing from a previous read carries over.
			fontKey = new FontKey();
			fontKey.name = (name != null && XlsxBaseAttr.IsValid(name.val)) ? name.val.value : null;
			FontAttr attr = fontKey.attr;
			if (sz != null && XlsxBaseAttr.IsValid(sz.val)) {
				// Parsed with invariant culture, so "10.5" reads as 10.5 in any locale. An
				// unparsable size gives 0 from TryParse.
				double.TryParse(sz.val.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out attr.sz);
			}
			attr.b = GetFlag(b);
			attr.i = GetFlag(i);
			attr.strike = GetFlag(strike);
			attr.outline = GetFlag(outline);
			attr.shadow = GetFlag(shadow);
			attr.condense = GetFlag(condense);
			attr.extend = GetFlag(extend);
			// A u element with no val counts as "single", and no u element at all gives 0.
			// FontKey.GetUnderlineNo decides the other codes.
			attr.u = (u != null) ? FontKey.GetUnderlineNo(XlsxBaseAttr.IsValid(u.val) ? u.val.value : "single") : 0;
			// A missing or unknown vertAlign value gives 0 from ST_VerticalAlignRun.
			attr.vertAlign = (vertAlign != null && XlsxBaseAttr.IsValid(vertAlign.val)) ? ST_VerticalAlignRun.GetIndex(vertAlign.val.value) : 0;
			if (color != null) {
				// The parsed color is copied into attr.col; with no color element, attr.col is
				// left as the new key made it.
				color.colorDefine.CopyTo(ref attr.col);
			}
			// -1 means there is no scheme element or no val; otherwise FontKey.GetSchemeNo decides
			// the code.
			attr.scheme = (scheme != null && XlsxBaseAttr.IsValid(scheme.val)) ? FontKey.GetSchemeNo(scheme.val.value) : -1;
			// With a missing family or charset, or one that is not an integer, the value is -1;
			// charset "128" gives 128.
			attr.family = GetInt(family, -1);
			attr.charset = GetInt(charset, -1);
		}

		// 真偽値の要素 (val がなければ真)
		private static int GetFlag(CT_COMMON_has_val_only node) {
			// There are three cases. No element gives 0. An element without val gives 1, so <b/>
			// means bold. Otherwise val "0" or "false" gives 0, and any other text gives 1.
			if (node == null) {
				return 0;
			}
			if (!XlsxBaseAttr.IsValid(node.val)) {
				return 1;
			}
			return (node.val.value == "0" || node.val.value == "false") ? 0 : 1;
		}

		// 数値の val (なければ既定値)
		private static int GetInt(CT_COMMON_has_val_only node, int defaultValue) {
			int value;
			// A missing element, missing val or non-integer text all fall back to defaultValue.
			if (node == null || !XlsxBaseAttr.IsValid(node.val) || !int.TryParse(node.val.value, out value)) {
				return defaultValue;
			}
			return value;
		}
	}

	/// <summary>
	/// 色 (color, fgColor, bgColor, tabColor)。属性の内容は colorDefine にも入る。
	/// </summary>
	internal class CT_color : XlsxBase {
		internal XlsxBaseAttr _auto;
		internal XlsxBaseAttr indexed;
		internal XlsxBaseAttr rgb;
		internal XlsxBaseAttr theme;
		internal XlsxBaseAttr tint;
		/// <summary>
		/// Filled from the raw attribute values as soon as the attributes are read, so self-closing
		/// colors get it too.
		/// </summary>
		internal ColorDefine colorDefine = new ColorDefine();

		public CT_color() {
		}

		public CT_color(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "auto":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this._auto, reader);
						break;
					case "indexed":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.indexed, reader);
						break;
					case "rgb":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rgb, reader);
						break;
					case "theme":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.theme, reader);
						break;
					case "tint":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tint, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			// A missing attribute is passed as null; a present one is passed as its raw text, even
			// if empty.
			colorDefine.SetFromAttributes(GetValue(_auto), GetValue(indexed), GetValue(rgb), GetValue(theme), GetValue(tint));
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}

		private static string GetValue(XlsxBaseAttr attr) {
			// Tests only whether the attribute object exists; it makes no IsValid check.
			return (attr != null) ? attr.value : null;
		}
	}

	/// <summary>
	/// 塗りつぶし (fill)。パターンの内容は fillKey にも入る。
	/// </summary>
	internal class CT_fill : XlsxBase {
		internal CT_patternFill patternFill;
		internal XlsxBase gradientFill;
		/// <summary>
		/// Rebuilt by SetFillKey after each read.
		/// </summary>
		internal FillKey fillKey = new FillKey();

		public CT_fill() {
		}

		public CT_fill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					patternFill = null;
					gradientFill = null;
				}
			}
			base.Dispose(disposing);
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
			// A self-closing fill still gets the empty key that SetFillKey leaves when there is no
			// patternFill.
			if (reader.IsEmptyElement) {
				SetFillKey();
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "patternFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.patternFill, reader);
						break;
					case "gradientFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.gradientFill, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			SetFillKey();
			return true;
		}

		// 読み込んだ内容を fillKey にする
		internal void SetFillKey() {
			fillKey = new FillKey();
			// A fill with only gradientFill has no patternFill, so its key is the same empty key
			// as a fill with nothing in it.
			if (patternFill == null) {
				return;
			}
			// A patternFill without patternType gives code 0, kept apart from an explicit "none"
			// at 1; "solid" gives 2.
			fillKey.attr.patternType = ST_PatternType.GetIndex(XlsxBaseAttr.IsValid(patternFill.patternType) ? patternFill.patternType.value : null);
			if (patternFill.fgColor != null) {
				// fgColor and bgColor are copied only when present; otherwise the key's colors
				// stay as the new key made them.
				patternFill.fgColor.colorDefine.CopyTo(ref fillKey.attr.fgcol);
			}
			if (patternFill.bgColor != null) {
				patternFill.bgColor.colorDefine.CopyTo(ref fillKey.attr.bgcol);
			}
		}
	}

	/// <summary>
	/// パターンの塗りつぶし (patternFill)
	/// </summary>
	internal class CT_patternFill : XlsxBase {
		/// <summary>
		/// Raw patternType text; CT_fill.SetFillKey turns it into an ST_PatternType code.
		/// </summary>
		internal XlsxBaseAttr patternType;
		internal CT_color fgColor;
		internal CT_color bgColor;

		public CT_patternFill() {
		}

		public CT_patternFill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					fgColor = null;
					bgColor = null;
				}
			}
			base.Dispose(disposing);
		}

		private static readonly string[] childOrder = {
			"fgColor", "bgColor"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "patternType":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.patternType, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					case "fgColor":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fgColor, reader);
						break;
					case "bgColor":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bgColor, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 罫線 (border)。内容は borderKey にも入る (pos: 0 left, 1 right, 2 top, 3 bottom, 4 diagonal)。
	/// </summary>
	internal class CT_border : XlsxBase {
		internal XlsxBaseAttr diagonalUp;
		internal XlsxBaseAttr diagonalDown;
		internal XlsxBaseAttr outline;
		internal CT_borderPr left;
		internal CT_borderPr right;
		internal CT_borderPr top;
		internal CT_borderPr bottom;
		internal CT_borderPr diagonal;
		internal CT_borderPr vertical;
		internal CT_borderPr horizontal;
		/// <summary>
		/// Built by SetBorderKey. vertical, horizontal and outline do not enter it.
		/// </summary>
		internal BorderKey borderKey = new BorderKey();

		public CT_border() {
		}

		public CT_border(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					left = null;
					right = null;
					top = null;
					bottom = null;
					diagonal = null;
					vertical = null;
					horizontal = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Includes "start" and "end", which GetElementData reads into left and right.
		/// </summary>
		private static readonly string[] childOrder = {
			"left", "start", "right", "end", "top", "bottom", "diagonal", "vertical", "horizontal"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "diagonalUp":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.diagonalUp, reader);
						break;
					case "diagonalDown":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.diagonalDown, reader);
						break;
					case "outline":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.outline, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				// A self-closing border still gets a key, with no sides set and diagonal 0.
				SetBorderKey();
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "left":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.left, reader);
						break;
					case "start":
						// start is stored as left, and end (below) as right.
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.left, reader);
						break;
					case "right":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.right, reader);
						break;
					case "end":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.right, reader);
						break;
					case "top":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.top, reader);
						break;
					case "bottom":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bottom, reader);
						break;
					case "diagonal":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.diagonal, reader);
						break;
					case "vertical":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.vertical, reader);
						break;
					case "horizontal":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.horizontal, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			SetBorderKey();
			return true;
		}

		// 読み込んだ内容を borderKey にする
		internal void SetBorderKey() {
			borderKey = new BorderKey();
			// The array order gives pos indices 0 to 4; vertical and horizontal are left out of
			// the key.
			CT_borderPr[] sides = { left, right, top, bottom, diagonal };
			for (int n = 0; n < sides.Length; n++) {
				if (sides[n] == null) {
					continue;
				}
				// A side without a style attribute keeps the key's default styleNo; an unknown
				// style name gives 0.
				if (XlsxBaseAttr.IsValid(sides[n].style)) {
					borderKey.pos[n].styleNo = ST_BorderStyle.GetIndex(sides[n].style.value);
				}
				if (sides[n].color != null) {
					sides[n].color.colorDefine.CopyTo(ref borderKey.pos[n].col);
				}
			}
			// Bit 1 is diagonalDown and bit 2 is diagonalUp, so both set to "1" gives 3. Any value
			// other than "1" or "true" leaves its bit clear.
			borderKey.diagonal = 0;
			if (XlsxBaseAttr.IsValid(diagonalDown) && (diagonalDown.value == "1" || diagonalDown.value == "true")) {
				borderKey.diagonal |= 1;
			}
			if (XlsxBaseAttr.IsValid(diagonalUp) && (diagonalUp.value == "1" || diagonalUp.value == "true")) {
				borderKey.diagonal |= 2;
			}
		}
	}

	/// <summary>
	/// 罫線の1辺 (left, right, top, bottom, diagonal ...)
	/// </summary>
	internal class CT_borderPr : XlsxBase {
		/// <summary>
		/// Raw style text; CT_border.SetBorderKey maps it through ST_BorderStyle.
		/// </summary>
		internal XlsxBaseAttr style;
		internal CT_color color;

		public CT_borderPr() {
		}

		public CT_borderPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					color = null;
				}
			}
			base.Dispose(disposing);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "style":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.style, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					switch (reader.Name) {
					case "color":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.color, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// セル書式 (xf)。内容は xfKey にも入る。
	/// </summary>
	internal class CT_xf : XlsxBase {
		/// <summary>
		/// Raw attribute values; SetXfKey turns the ids into numbers and the apply flags into bits
		/// in xfKey.
		/// </summary>
		internal XlsxBaseAttr numFmtId;
		internal XlsxBaseAttr fontId;
		internal XlsxBaseAttr fillId;
		internal XlsxBaseAttr borderId;
		internal XlsxBaseAttr xfId;
		internal XlsxBaseAttr quotePrefix;
		internal XlsxBaseAttr pivotButton;
		internal XlsxBaseAttr applyNumberFormat;
		internal XlsxBaseAttr applyFont;
		internal XlsxBaseAttr applyFill;
		internal XlsxBaseAttr applyBorder;
		internal XlsxBaseAttr applyAlignment;
		internal XlsxBaseAttr applyProtection;
		internal CT_alignment alignment;
		internal CT_protection protection;
		/// <summary>
		/// Rebuilt from the fields by SetXfKey after every read, including a self-closing xf.
		/// </summary>
		internal XFKey xfKey = new XFKey();

		public CT_xf() {
		}

		public CT_xf(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					alignment = null;
					protection = null;
				}
			}
			base.Dispose(disposing);
		}

		private static readonly string[] childOrder = {
			"alignment", "protection", "extLst"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "numFmtId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.numFmtId, reader);
						break;
					case "fontId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fontId, reader);
						break;
					case "fillId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fillId, reader);
						break;
					case "borderId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.borderId, reader);
						break;
					case "xfId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.xfId, reader);
						break;
					case "quotePrefix":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.quotePrefix, reader);
						break;
					case "pivotButton":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pivotButton, reader);
						break;
					case "applyNumberFormat":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyNumberFormat, reader);
						break;
					case "applyFont":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyFont, reader);
						break;
					case "applyFill":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyFill, reader);
						break;
					case "applyBorder":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyBorder, reader);
						break;
					case "applyAlignment":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyAlignment, reader);
						break;
					case "applyProtection":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.applyProtection, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				SetXfKey();
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "alignment":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.alignment, reader);
						break;
					case "protection":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.protection, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			SetXfKey();
			return true;
		}

		// 読み込んだ内容を xfKey にする
		internal void SetXfKey() {
			xfKey = new XFKey();
			// A missing id becomes 0, the same as an explicit 0, so fontId absent and fontId="0"
			// give the same key.
			xfKey.numFmtId = GetInt(numFmtId);
			xfKey.fontId = GetInt(fontId);
			xfKey.fillId = GetInt(fillId);
			xfKey.borderId = GetInt(borderId);
			xfKey.xfId = GetInt(xfId);
			// There is one bit per apply flag: number format 1, font 2, fill 4, border 8,
			// alignment 16 and protection 32. applyFont="1" with applyAlignment="true" gives 2 |
			// 16 = 18.
			xfKey.ApplyFlags = (GetBool(applyNumberFormat) ? 1 : 0) | (GetBool(applyFont) ? 2 : 0) | (GetBool(applyFill) ? 4 : 0)
				| (GetBool(applyBorder) ? 8 : 0) | (GetBool(applyAlignment) ? 16 : 0) | (GetBool(applyProtection) ? 32 : 0);
			// With no alignment child, the alignment key keeps its defaults. An alignment without
			// horizontal gives horizontal 0, "not specified".
			if (alignment != null) {
				AlignmentKey key = xfKey.alignmentKey;
				key.horizontal = ST_HorizontalAlignment.GetIndex(XlsxBaseAttr.IsValid(alignment.horizontal) ? alignment.horizontal.value : null);
				key.vertical = ST_VerticalAlignment.GetIndex(XlsxBaseAttr.IsValid(alignment.vertical) ? alignment.vertical.value : null);
				// A missing or non-integer numeric attribute becomes 0.
				key.textRotation = GetInt(alignment.textRotation);
				key.wrapText = GetBool(alignment.wrapText) ? 1 : 0;
				key.indent = GetInt(alignment.indent);
				key.shrinkToFit = GetBool(alignment.shrinkToFit) ? 1 : 0;
				key.readingOrder = GetInt(alignment.readingOrder);
				key.relativeIndent = GetInt(alignment.relativeIndent);
				key.justifyLastLine = GetBool(alignment.justifyLastLine) ? 1 : 0;
			}
			if (protection != null) {
				ProtectionKey key = xfKey.protectionKey;
				// valid 1 marks that a protection element was present; without one, valid stays 0
				// while locked still defaults to 1.
				key.valid = 1;
				// locked defaults to 1 when the attribute is missing, but hidden defaults to 0;
				// locked="false" gives 0.
				key.locked = XlsxBaseAttr.IsValid(protection.locked) ? (GetBool(protection.locked) ? 1 : 0) : 1;
				key.hidden = GetBool(protection.hidden) ? 1 : 0;
			}
		}

		/// <summary>
		/// A missing, invalid or non-integer value gives 0, so fontId="abc" and no fontId look the
		/// same.
		/// </summary>
		private static int GetInt(XlsxBaseAttr attr) {
			int value = 0;
			if (XlsxBaseAttr.IsValid(attr)) {
				int.TryParse(attr.value, out value);
			}
			return value;
		}

		/// <summary>
		/// Only "1" and "true" count as true. "0", "false", any other text and a missing attribute
		/// are all false.
		/// </summary>
		private static bool GetBool(XlsxBaseAttr attr) {
			return XlsxBaseAttr.IsValid(attr) && (attr.value == "1" || attr.value == "true");
		}
	}

	/// <summary>
	/// 配置 (alignment)
	/// </summary>
	internal class CT_alignment : XlsxBase {
		/// <summary>
		/// All values stay raw text. CT_xf.SetXfKey maps horizontal and vertical through the ST_
		/// tables and parses the rest as ints or flags.
		/// </summary>
		internal XlsxBaseAttr horizontal;
		internal XlsxBaseAttr vertical;
		internal XlsxBaseAttr textRotation;
		internal XlsxBaseAttr wrapText;
		internal XlsxBaseAttr indent;
		internal XlsxBaseAttr relativeIndent;
		internal XlsxBaseAttr justifyLastLine;
		internal XlsxBaseAttr shrinkToFit;
		internal XlsxBaseAttr readingOrder;

		public CT_alignment() {
		}

		public CT_alignment(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "horizontal":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.horizontal, reader);
						break;
					case "vertical":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.vertical, reader);
						break;
					case "textRotation":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.textRotation, reader);
						break;
					case "wrapText":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.wrapText, reader);
						break;
					case "indent":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.indent, reader);
						break;
					case "relativeIndent":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.relativeIndent, reader);
						break;
					case "justifyLastLine":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.justifyLastLine, reader);
						break;
					case "shrinkToFit":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.shrinkToFit, reader);
						break;
					case "readingOrder":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.readingOrder, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 保護 (protection)
	/// </summary>
	internal class CT_protection : XlsxBase {
		/// <summary>
		/// For locked and hidden, "true" and "false" are rewritten to "1" and "0" while the
		/// attributes are read, so later readers of value see digits for those two words.
		/// </summary>
		internal XlsxBaseAttr locked;
		internal XlsxBaseAttr hidden;

		public CT_protection() {
		}

		public CT_protection(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "locked":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.locked, reader);
						break;
					case "hidden":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidden, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				// "true"/"false" (LibreOffice) as the "1"/"0" that XlsxCore reads with Int16.TryParse
				foreach (XlsxBaseAttr a in new[] { locked, hidden }) if (a != null && (a.value == "true" || a.value == "false")) a.value = (a.value == "true") ? "1" : "0";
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
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 差分書式 (dxf)。条件付き書式などで使う。
	/// </summary>
	internal class CT_dxf : XlsxBase {
		/// <summary>
		/// Each part of the differential format stays null when absent. The font, fill and border
		/// children build their own keys as they are read, but the dxf itself has no key.
		/// </summary>
		internal CT_font font;
		internal CT_numFmt numFmt;
		internal CT_fill fill;
		internal CT_alignment alignment;
		internal CT_border border;
		internal CT_protection protection;

		public CT_dxf() {
		}

		public CT_dxf(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					font = null;
					numFmt = null;
					fill = null;
					alignment = null;
					border = null;
					protection = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Schema order; "extLst" has no field and is kept through the default branch.
		/// </summary>
		private static readonly string[] childOrder = {
			"font", "numFmt", "fill", "alignment", "border", "protection", "extLst"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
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
					switch (reader.Name) {
					case "font":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.font, reader);
						break;
					case "numFmt":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.numFmt, reader);
						break;
					case "fill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fill, reader);
						break;
					case "alignment":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.alignment, reader);
						break;
					case "border":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.border, reader);
						break;
					case "protection":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.protection, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 文書のユーザー設定のプロパティ (docProps/custom.xml の property)。値の要素 (vt:lpwstr など) は childNodeList に入る。
	/// </summary>
	internal class CT_property : XlsxBase {
		/// <summary>
		/// The value element is not typed; it sits in the child node list that SetData replaces.
		/// </summary>
		internal XlsxBaseAttr fmtid;
		internal XlsxBaseAttr pid;
		internal XlsxBaseAttr name;
		internal XlsxBaseAttr linkTarget;

		public CT_property() {
		}

		public CT_property(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "fmtid":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fmtid, reader);
						break;
					case "pid":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pid, reader);
						break;
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
						break;
					case "linkTarget":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.linkTarget, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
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
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}

		// 値を設定する。type は値の要素名 (null なら文字列 vt:lpwstr)
		internal void SetData(string value, string type) {
			// Clearing first leaves exactly one value element and drops any other children read
			// earlier.
			childNodeList.Clear();
			XlsxBase node = new XlsxBase();
			// The node gets its parent and element name before its text is set.
			node.SetParent(this, (type != null) ? type : "vt:lpwstr");
			node.nodeValue = value;
			AppendDefaultNodeList(null, node, -1, false);
			SetModify();
		}
	}
}
