/*
 * Models the child elements of an XLSX worksheet part as XlsxBase nodes, each filling its typed
 * fields from an XmlReader positioned on its start tag. Every class reads the same way: known
 * attributes go to typed XlsxBaseAttr fields and any other attribute to LearnAttribute, then child
 * elements are either parsed into typed nodes or handed to AppendDefaultNodeList. Besides reading,
 * a few classes edit the tree. CT_cols splits, shifts and trims column ranges for inserts and
 * deletes, and CT_mergeCells and CT_hyperlinks rewrite or drop their cell references when cells
 * move. CT_rowBreaks recounts manual breaks just before writing, and CT_formula parses, shifts and
 * writes back formula text, in the order LoadCtrlString, ChangeCtrlAddress, FlashString.
 */
using System;
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// シートのプロパティ (sheetPr)。tabColor / outlinePr / pageSetUpPr 以外の子要素はそのまま保持する。
	/// </summary>
	internal class CT_sheetPr : XlsxBase {
		/// <summary>
		/// Each attribute field stays null unless the element carried that attribute; within this
		/// class only GetElementData fills them, storing the text as read.
		/// </summary>
		internal XlsxBaseAttr codeName;
		internal XlsxBaseAttr filterMode;
		internal XlsxBaseAttr published;
		internal XlsxBaseAttr syncHorizontal;
		internal XlsxBaseAttr syncRef;
		internal XlsxBaseAttr syncVertical;
		internal XlsxBaseAttr transitionEvaluation;
		internal XlsxBaseAttr transitionEntry;
		internal XlsxBaseAttr enableFormatConditionsCalculation;
		/// <summary>
		/// tabColor is read into a typed CT_color, while outlinePr and pageSetUpPr are kept as
		/// plain XlsxBase nodes with no typed fields of their own.
		/// </summary>
		internal CT_color tabColor;
		internal XlsxBase outlinePr;
		internal XlsxBase pageSetUpPr;

		public CT_sheetPr() {
		}

		/// <summary>
		/// The reader must be on the sheetPr start tag. On return it is on this element's end tag,
		/// or still on the start tag if the element is self-closing.
		/// </summary>
		public CT_sheetPr(XmlReader reader, XlsxBase parent) {
			// The parent is attached before any attribute or child is read.
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears the references to the typed children only on an explicit dispose and only while
		/// not yet disposed; the base Dispose is called afterwards in every case.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					tabColor = null;
					outlinePr = null;
					pageSetUpPr = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Names of the typed children in the order the sheetPr schema places them: tabColor, then
		/// outlinePr, then pageSetUpPr.
		/// </summary>
		private static readonly string[] childOrder = {
			"tabColor", "outlinePr", "pageSetUpPr"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// Reading pattern shared by every class in this file: on entry the reader must be on
			// this element's start tag.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					// Attributes are visited by index. reader.Name is the qualified name and is
					// matched exactly, so a name with a different prefix falls to the default
					// branch.
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "codeName":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.codeName, reader);
						break;
					case "filterMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.filterMode, reader);
						break;
					case "published":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.published, reader);
						break;
					case "syncHorizontal":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.syncHorizontal, reader);
						break;
					case "syncRef":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.syncRef, reader);
						break;
					case "syncVertical":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.syncVertical, reader);
						break;
					case "transitionEvaluation":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.transitionEvaluation, reader);
						break;
					case "transitionEntry":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.transitionEntry, reader);
						break;
					case "enableFormatConditionsCalculation":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.enableFormatConditionsCalculation, reader);
						break;
					default:
						// Attributes with no typed field are passed to LearnAttribute with their
						// raw name and value.
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				// MoveToElement takes the reader from the last attribute back to the element
				// itself, which IsEmptyElement below needs in order to report correctly.
				reader.MoveToElement();
			}
			// A self-closing element has no end tag, so returning here keeps the loop below from
			// reading into the following sibling.
			if (reader.IsEmptyElement) {
				return true;
			}
			// The first EndElement seen ends this element. That holds only if each child handler
			// leaves the reader on its child's own end tag, or on a self-closing child. Text,
			// whitespace and comments between children are skipped because only Element nodes are
			// handled.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "tabColor":
						// A typed child is handed the reader on its start tag, and the resulting
						// node is stored in the matching field.
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tabColor, reader);
						break;
					case "outlinePr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.outlinePr, reader);
						break;
					case "pageSetUpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.pageSetUpPr, reader);
						break;
					default:
						// Any child element without a typed field is passed to
						// AppendDefaultNodeList together with the reader.
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// シートの既定の行高・列幅 (sheetFormatPr)
	/// </summary>
	internal class CT_sheetFormatPr : XlsxBase {
		/// <summary>
		/// Default column width, row height and outline depths of the sheet, stored as raw text;
		/// nothing here parses them into numbers.
		/// </summary>
		internal XlsxBaseAttr baseColWidth;
		internal XlsxBaseAttr defaultColWidth;
		internal XlsxBaseAttr defaultRowHeight;
		internal XlsxBaseAttr customHeight;
		internal XlsxBaseAttr zeroHeight;
		internal XlsxBaseAttr thickTop;
		internal XlsxBaseAttr thickBottom;
		internal XlsxBaseAttr outlineLevelRow;
		internal XlsxBaseAttr outlineLevelCol;

		public CT_sheetFormatPr() {
		}

		public CT_sheetFormatPr(XmlReader reader, XlsxBase parent) {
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
					case "baseColWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.baseColWidth, reader);
						break;
					case "defaultColWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.defaultColWidth, reader);
						break;
					case "defaultRowHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.defaultRowHeight, reader);
						break;
					case "customHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.customHeight, reader);
						break;
					case "zeroHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.zeroHeight, reader);
						break;
					case "thickTop":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.thickTop, reader);
						break;
					case "thickBottom":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.thickBottom, reader);
						break;
					case "outlineLevelRow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.outlineLevelRow, reader);
						break;
					case "outlineLevelCol":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.outlineLevelCol, reader);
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
					// sheetFormatPr has no typed children, so every nested element goes to
					// AppendDefaultNodeList.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 列情報 (cols)。mainNodeList に CT_col が min の昇順で並ぶ。
	/// </summary>
	internal class CT_cols : XlsxBase {

		public CT_cols() {
		}

		public CT_cols(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// cols has no typed attributes, so every attribute is passed to LearnAttribute as is.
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
					case "col":
						// Each col element is parsed into a CT_col child of this list.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_col>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		//コンパレータ（列の開始位置順）
		internal override int ChildCompare(XlsxBase item1, XlsxBase item2) {
			// Orders children by their 0-based start column. For ranges starting at columns 2 and
			// 5 the result is -3, so the one starting at 2 comes first. A col read without min has
			// internalMin -1 and sorts ahead of all others.
			return ((CT_col)item1).internalMin - ((CT_col)item2).internalMin;
		}

		// 指定列を含む列情報（なければ null）
		internal CT_col SelectColumn(int x) {
			// Linear scan that returns the first range containing the 0-based column x. It returns
			// null when x falls in a gap or the list is empty.
			for (int i = 0; i < mainNodeList.Count; i++) {
				CT_col col = (CT_col)mainNodeList[i];
				if (col.internalMin <= x && x <= col.internalMax) {
					return col;
				}
			}
			return null;
		}

		// 指定列を含む列情報。create が真なら指定列だけの列情報にする（なければ作る）
		internal CT_col SelectColumn(int x, bool create) {
			// With create false the result can be null; with create true CreateColumn always
			// returns a col covering exactly column x.
			return create ? CreateColumn(x) : SelectColumn(x);
		}

		// 指定列だけの列情報を返す。範囲で定義されていれば分割し、なければ作る
		internal CT_col CreateColumn(int x) {
			// Gives column x a col of its own. For a col spanning 2..6 and x = 4, a left clone
			// 2..3 and a right clone 5..6 are added and the original becomes 4..4, so three cols
			// with the same settings cover the old span.
			CT_col col = SelectColumn(x);
			if (col == null) {
				// No range covers x, so a new col is created for x alone. It has a parent, the
				// node name "col" and a range, but no width or style.
				col = new CT_col();
				col.SetParent(this, "col");
				col.SetRange(x, x);
				SortedAddChild(col, null);
				SetModify();
				return col;
			}
			// The col already covers only x: nothing is split and, since nothing changed,
			// SetModify is not called.
			if (col.internalMin == x && col.internalMax == x) {
				return col;
			}
			// 前後を切り出す
			if (col.internalMin < x) {
				// Clones are taken before col's range changes, so each starts with the original
				// settings and range; SetRange then overwrites the copied range.
				CT_col left = col.Clone();
				left.SetRange(col.internalMin, x - 1);
				SortedAddChild(left, null);
			}
			if (x < col.internalMax) {
				CT_col right = col.Clone();
				right.SetRange(x + 1, col.internalMax);
				SortedAddChild(right, null);
			}
			// The col is removed and re-added because its sort key, internalMin, changes when its
			// range shrinks, and reinserting keeps mainNodeList ordered. When x is at the start of
			// the range (4..6 with x = 4), only the right piece 5..6 is created.
			mainNodeList.Remove(col);
			col.SetRange(x, x);
			SortedAddChild(col, null);
			SetModify();
			return col;
		}

		//列の挿入
		internal void ColumnInsert(int rx, int count) {
			// Shifts ranges for count columns inserted before the 0-based column rx. With rx = 3
			// and count = 2, a col 5..7 becomes 7..9, a col 1..4 that spans the insertion point
			// widens to 1..6, and a col 0..2 is untouched. No re-sort is needed: untouched starts
			// stay below rx and shifted ones move to rx + count or later.
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_col col = (CT_col)mainNodeList[i];
				int min = col.internalMin;
				int max = col.internalMax;
				if (min >= rx) {
					min += count;
					max += count;
				} else if (max >= rx) {
					max += count;
				} else {
					continue;
				}
				// 16383 is the last 0-based column of a worksheet, which has 16384 columns. A
				// range pushed wholly past it is dropped and one pushed partly past it is cut at
				// 16383. The list is walked from the end so RemoveAt does not skip an entry.
				if (min > 16383) {
					mainNodeList.RemoveAt(i);
					continue;
				}
				col.SetRange(min, Math.Min(max, 16383));
			}
			// SetModify is called even when no range changed, for example on an empty list.
			SetModify();
		}

		//列の削除
		// condense -- false:アドレスを変更しない, true:アドレスを変更する。
		internal void ColumnDelete(int rx, int count, bool condense) {
			// With condense false the addresses are kept, so nothing changes and the node is not
			// marked modified.
			if (!condense) {
				return;
			}
			// ex is the last deleted column, inclusive: rx = 3 with count = 2 deletes columns 3
			// and 4, so ex = 4.
			int ex = rx + count - 1;
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_col col = (CT_col)mainNodeList[i];
				int min = col.internalMin;
				int max = col.internalMax;
				// Ranges wholly left of the deleted span are untouched.
				if (max < rx) {
					continue;
				}
				// Ranges wholly right of the deleted span slide left by count: 6..8 becomes 4..6
				// in the example.
				if (min > ex) {
					min -= count;
					max -= count;
				} else {
					// 削除範囲と重なる部分を除く
					int keep = Math.Max(0, rx - min) + Math.Max(0, max - ex);
					if (keep == 0) {
						mainNodeList.RemoveAt(i);
						continue;
					}
					// The kept columns close up into one run starting at the smaller of min and
					// rx, because the deleted columns are taken out from between them.
					min = Math.Min(min, rx);
					max = min + keep - 1;
				}
				col.SetRange(min, max);
			}
			SetModify();
		}
	}

	/// <summary>
	/// 1つ以上の列の幅と書式 (col)。internalMin / internalMax は 0 始まりの列番号。
	/// </summary>
	internal class CT_col : XlsxBase {
		/// <summary>
		/// min and max hold 1-based column numbers as text. internalMin and internalMax hold the
		/// same range 0-based and must stay in step with them, which SetRange ensures.
		/// </summary>
		internal XlsxBaseAttr min;
		internal XlsxBaseAttr max;
		internal XlsxBaseAttr width;
		internal XlsxBaseAttr style;
		internal XlsxBaseAttr hidden;
		internal XlsxBaseAttr bestFit;
		internal XlsxBaseAttr customWidth;
		internal XlsxBaseAttr phonetic;
		internal XlsxBaseAttr outlineLevel;
		internal XlsxBaseAttr collapsed;
		/// <summary>
		/// -1 marks a range not yet set, as for a col made with the parameterless constructor
		/// before SetRange is called.
		/// </summary>
		internal int internalMin = -1;
		internal int internalMax = -1;

		public CT_col() {
		}

		public CT_col(XmlReader reader, XlsxBase parent) {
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
					case "min":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.min, reader);
						break;
					case "max":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.max, reader);
						break;
					case "width":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.width, reader);
						break;
					case "style":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.style, reader);
						break;
					// Any value other than "0" and "false", such as "1" or "true", is stored; the
					// two dropped values leave the field null, the same as when the attribute is
					// absent.
					case "hidden":
						// hidden="0" / "false" (LibreOffice) is the default and is dropped: a present hidden means hidden
						if (reader.Value != "0" && reader.Value != "false") GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidden, reader);
						break;
					case "bestFit":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bestFit, reader);
						break;
					case "customWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.customWidth, reader);
						break;
					case "phonetic":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.phonetic, reader);
						break;
					case "outlineLevel":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.outlineLevel, reader);
						break;
					case "collapsed":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.collapsed, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			// 0始まりの列番号
			if (XlsxBaseAttr.IsValid(min)) {
				int.TryParse(min.value, out internalMin);
				internalMin--;
			}
			if (XlsxBaseAttr.IsValid(max)) {
				int.TryParse(max.value, out internalMax);
				internalMax--;
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			// col has no typed children; anything nested is passed to AppendDefaultNodeList.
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

		// 列範囲の設定（0始まり）
		internal void SetRange(int sx, int ex) {
			// Takes 0-based bounds and writes them back 1-based: SetRange(2, 4) stores min="3" and
			// max="5". A missing min or max attribute is created and registered through
			// LearnAttribute before it is written, so a col made in code gains both.
			internalMin = sx;
			internalMax = ex;
			if (min == null) {
				min = new XlsxBaseAttr();
				LearnAttribute("min", null, min, true, 0);
			}
			if (max == null) {
				max = new XlsxBaseAttr();
				LearnAttribute("max", null, max, true, 1);
			}
			min.value = (sx + 1).ToString();
			max.value = (ex + 1).ToString();
			SetModify();
		}

		// 同じ内容の列情報を作る
		internal CT_col Clone() {
			// The clone gets the same parent and node name but is not added to any list;
			// CreateColumn adds it. internalMin and internalMax are copied explicitly in addition
			// to Copy.
			CT_col col = new CT_col();
			col.SetParent(parent, nodeName);
			col.Copy(this);
			col.internalMin = internalMin;
			col.internalMax = internalMax;
			return col;
		}
	}

	/// <summary>
	/// シートの保護 (sheetProtection)
	/// </summary>
	internal class CT_sheetProtection : XlsxBase {
		/// <summary>
		/// Every protection setting is kept as raw text. Nothing in this class computes or compares
		/// password, hashValue or saltValue.
		/// </summary>
		internal XlsxBaseAttr password;
		internal XlsxBaseAttr algorithmName;
		internal XlsxBaseAttr hashValue;
		internal XlsxBaseAttr saltValue;
		internal XlsxBaseAttr spinCount;
		internal XlsxBaseAttr sheet;
		internal XlsxBaseAttr objects;
		internal XlsxBaseAttr scenarios;
		internal XlsxBaseAttr formatCells;
		internal XlsxBaseAttr formatColumns;
		internal XlsxBaseAttr formatRows;
		internal XlsxBaseAttr insertColumns;
		internal XlsxBaseAttr insertRows;
		internal XlsxBaseAttr insertHyperlinks;
		internal XlsxBaseAttr deleteColumns;
		internal XlsxBaseAttr deleteRows;
		internal XlsxBaseAttr selectLockedCells;
		internal XlsxBaseAttr sort;
		internal XlsxBaseAttr autoFilter;
		internal XlsxBaseAttr pivotTables;
		internal XlsxBaseAttr selectUnlockedCells;

		public CT_sheetProtection() {
		}

		public CT_sheetProtection(XmlReader reader, XlsxBase parent) {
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
					case "password":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.password, reader);
						break;
					case "algorithmName":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.algorithmName, reader);
						break;
					case "hashValue":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hashValue, reader);
						break;
					case "saltValue":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.saltValue, reader);
						break;
					case "spinCount":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.spinCount, reader);
						break;
					case "sheet":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sheet, reader);
						break;
					case "objects":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.objects, reader);
						break;
					case "scenarios":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.scenarios, reader);
						break;
					case "formatCells":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.formatCells, reader);
						break;
					case "formatColumns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.formatColumns, reader);
						break;
					case "formatRows":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.formatRows, reader);
						break;
					case "insertColumns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.insertColumns, reader);
						break;
					case "insertRows":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.insertRows, reader);
						break;
					case "insertHyperlinks":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.insertHyperlinks, reader);
						break;
					case "deleteColumns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.deleteColumns, reader);
						break;
					case "deleteRows":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.deleteRows, reader);
						break;
					case "selectLockedCells":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.selectLockedCells, reader);
						break;
					case "sort":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sort, reader);
						break;
					case "autoFilter":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.autoFilter, reader);
						break;
					case "pivotTables":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pivotTables, reader);
						break;
					case "selectUnlockedCells":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.selectUnlockedCells, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			// Besides its attributes, sheetProtection keeps any nested element only through
			// AppendDefaultNodeList.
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
	/// 結合セルの一覧 (mergeCells)。mainNodeList に CT_mergeCell が入る。
	/// </summary>
	internal class CT_mergeCells : CT_countList {

		public CT_mergeCells() {
		}

		public CT_mergeCells(XmlReader reader, XlsxBase parent) {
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
						// The "^count" case fills the count field inherited from CT_countList;
						// attributes under any other name go to LearnAttribute.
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
					case "mergeCell":
						// Each mergeCell element becomes a CT_mergeCell in mainNodeList, in
						// document order.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_mergeCell>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// セル範囲の移動・削除に合わせて結合範囲を変更する。範囲が消えた結合は削除する
		internal void ChangeAddress(int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount) {
			// Rewrites every merge range through ChangeRangeAddress using the same six shift
			// arguments. A null result removes the merge, a different string replaces the
			// reference, and an equal string leaves the node unmodified. The list is walked from
			// the end so RemoveAt does not skip an entry.
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_mergeCell mergeCell = (CT_mergeCell)mainNodeList[i];
				// A merge without a valid ref is kept unchanged.
				if (!XlsxBaseAttr.IsValid(mergeCell.reference)) {
					continue;
				}
				string value = ChangeRangeAddress(mergeCell.reference.value, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount);
				if (value == null) {
					mainNodeList.RemoveAt(i);
					SetModify();
				} else if (value != mergeCell.reference.value) {
					mergeCell.reference.value = value;
					SetModify();
				}
			}
		}
	}

	/// <summary>
	/// 結合セル1つ (mergeCell)
	/// </summary>
	internal class CT_mergeCell : XlsxBase {
		/// <summary>
		/// reference holds the ref attribute, the merged range that CT_mergeCells.ChangeAddress
		/// rewrites.
		/// </summary>
		internal XlsxBaseAttr reference;

		public CT_mergeCell() {
		}

		public CT_mergeCell(XmlReader reader, XlsxBase parent) {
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
					case "ref":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.reference, reader);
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
	/// ハイパーリンクの一覧 (hyperlinks)。mainNodeList に CT_hyperlink が入る。
	/// </summary>
	internal class CT_hyperlinks : XlsxBase {

		public CT_hyperlinks() {
		}

		public CT_hyperlinks(XmlReader reader, XlsxBase parent) {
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
					case "hyperlink":
						// Each hyperlink element becomes a CT_hyperlink in mainNodeList.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_hyperlink>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// セル範囲の移動・削除に合わせてリンク位置を変更する。位置が消えたリンクは削除する
		internal void ChangeAddress(int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount) {
			// Follows the same rule as merged cells. ChangeRangeAddress is called through the
			// CT_countList class name because this list derives from XlsxBase. A null result
			// deletes the link, a new string replaces its ref, and SetModify runs only when
			// something changed.
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_hyperlink hyperlink = (CT_hyperlink)mainNodeList[i];
				if (!XlsxBaseAttr.IsValid(hyperlink.reference)) {
					continue;
				}
				string value = CT_countList.ChangeRangeAddress(hyperlink.reference.value, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount);
				if (value == null) {
					mainNodeList.RemoveAt(i);
					SetModify();
				} else if (value != hyperlink.reference.value) {
					hyperlink.reference.value = value;
					SetModify();
				}
			}
		}
	}

	/// <summary>
	/// ハイパーリンク1つ (hyperlink)。外部リンクは r:id でリレーションを参照する。
	/// </summary>
	internal class CT_hyperlink : XlsxBase {
		/// <summary>
		/// reference is the cell or range the link sits on, which ChangeAddress rewrites. r_id
		/// holds the r:id attribute, and location, tooltip and display are kept as raw text.
		/// </summary>
		internal XlsxBaseAttr reference;
		internal XlsxBaseAttr r_id;
		internal XlsxBaseAttr location;
		internal XlsxBaseAttr tooltip;
		internal XlsxBaseAttr display;

		public CT_hyperlink() {
		}

		public CT_hyperlink(XmlReader reader, XlsxBase parent) {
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
					case "ref":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.reference, reader);
						break;
					// The attribute is matched by its qualified name, so it is recognized only
					// under the prefix r.
					case "r:id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_id, reader);
						break;
					case "location":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.location, reader);
						break;
					case "tooltip":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tooltip, reader);
						break;
					case "display":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.display, reader);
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
	/// 入力規則の一覧 (dataValidations)。mainNodeList に CT_dataValidation が入る。
	/// </summary>
	internal class CT_dataValidations : CT_countList {
		/// <summary>
		/// Besides the inherited count, the list keeps disablePrompts and the xWindow and yWindow
		/// values as raw text.
		/// </summary>
		internal XlsxBaseAttr disablePrompts;
		internal XlsxBaseAttr xWindow;
		internal XlsxBaseAttr yWindow;

		public CT_dataValidations() {
		}

		public CT_dataValidations(XmlReader reader, XlsxBase parent) {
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
					case "disablePrompts":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.disablePrompts, reader);
						break;
					case "xWindow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.xWindow, reader);
						break;
					case "yWindow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.yWindow, reader);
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
					case "dataValidation":
						// Each dataValidation element becomes a CT_dataValidation in mainNodeList.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_dataValidation>(reader);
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
	/// 入力規則1つ (dataValidation)
	/// </summary>
	internal class CT_dataValidation : XlsxBase {
		/// <summary>
		/// _operator holds the attribute named operator, which is a reserved word in C#. sqref
		/// holds the cells the rule applies to.
		/// </summary>
		internal XlsxBaseAttr type;
		internal XlsxBaseAttr errorStyle;
		internal XlsxBaseAttr imeMode;
		internal XlsxBaseAttr _operator;
		internal XlsxBaseAttr allowBlank;
		internal XlsxBaseAttr showDropDown;
		internal XlsxBaseAttr showInputMessage;
		internal XlsxBaseAttr showErrorMessage;
		internal XlsxBaseAttr errorTitle;
		internal XlsxBaseAttr error;
		internal XlsxBaseAttr promptTitle;
		internal XlsxBaseAttr prompt;
		internal XlsxBaseAttr sqref;
		/// <summary>
		/// formula1 and formula2 are typed CT_formula children, so their references can be parsed
		/// and shifted through FormulaCtrl.
		/// </summary>
		internal CT_formula formula1;
		internal CT_formula formula2;

		public CT_dataValidation() {
		}

		public CT_dataValidation(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					formula1 = null;
					formula2 = null;
				}
			}
			base.Dispose(disposing);
		}

		private static readonly string[] childOrder = {
			"formula1", "formula2"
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
					case "type":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.type, reader);
						break;
					case "errorStyle":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.errorStyle, reader);
						break;
					case "imeMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.imeMode, reader);
						break;
					case "operator":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this._operator, reader);
						break;
					case "allowBlank":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.allowBlank, reader);
						break;
					case "showDropDown":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showDropDown, reader);
						break;
					case "showInputMessage":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showInputMessage, reader);
						break;
					case "showErrorMessage":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.showErrorMessage, reader);
						break;
					case "errorTitle":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.errorTitle, reader);
						break;
					case "error":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.error, reader);
						break;
					case "promptTitle":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.promptTitle, reader);
						break;
					case "prompt":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.prompt, reader);
						break;
					case "sqref":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sqref, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				// "true"/"false" (LibreOffice) as the "1"/"0" that XlsxCore.GetDataValidation reads with Convert.ToInt32
				foreach (XlsxBaseAttr a in new[] { allowBlank, showInputMessage, showErrorMessage }) if (a != null && (a.value == "true" || a.value == "false")) a.value = (a.value == "true") ? "1" : "0";
				// The true/false rewrite above runs once, after every attribute is read and only
				// when the element has attributes. A null field, or any other value such as "1",
				// is left as it is.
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
					case "formula1":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.formula1, reader);
						break;
					case "formula2":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.formula2, reader);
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
	/// 印刷オプション (printOptions)
	/// </summary>
	internal class CT_printOptions : XlsxBase {
		/// <summary>
		/// Centering, heading and grid line flags for printing, all stored as raw text.
		/// </summary>
		internal XlsxBaseAttr horizontalCentered;
		internal XlsxBaseAttr verticalCentered;
		internal XlsxBaseAttr headings;
		internal XlsxBaseAttr gridLines;
		internal XlsxBaseAttr gridLinesSet;

		public CT_printOptions() {
		}

		public CT_printOptions(XmlReader reader, XlsxBase parent) {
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
					case "horizontalCentered":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.horizontalCentered, reader);
						break;
					case "verticalCentered":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.verticalCentered, reader);
						break;
					case "headings":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.headings, reader);
						break;
					case "gridLines":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.gridLines, reader);
						break;
					case "gridLinesSet":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.gridLinesSet, reader);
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
	/// ページ設定 (pageSetup)
	/// </summary>
	internal class CT_pageSetup : XlsxBase {
		/// <summary>
		/// Paper, scaling, fitting and printer settings, stored as raw text. r_id holds the r:id
		/// attribute, matched with that exact prefix.
		/// </summary>
		internal XlsxBaseAttr paperSize;
		internal XlsxBaseAttr paperHeight;
		internal XlsxBaseAttr paperWidth;
		internal XlsxBaseAttr scale;
		internal XlsxBaseAttr firstPageNumber;
		internal XlsxBaseAttr fitToWidth;
		internal XlsxBaseAttr fitToHeight;
		internal XlsxBaseAttr pageOrder;
		internal XlsxBaseAttr orientation;
		internal XlsxBaseAttr usePrinterDefaults;
		internal XlsxBaseAttr blackAndWhite;
		internal XlsxBaseAttr draft;
		internal XlsxBaseAttr cellComments;
		internal XlsxBaseAttr useFirstPageNumber;
		internal XlsxBaseAttr errors;
		internal XlsxBaseAttr horizontalDpi;
		internal XlsxBaseAttr verticalDpi;
		internal XlsxBaseAttr copies;
		internal XlsxBaseAttr r_id;

		public CT_pageSetup() {
		}

		public CT_pageSetup(XmlReader reader, XlsxBase parent) {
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
					case "paperSize":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.paperSize, reader);
						break;
					case "paperHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.paperHeight, reader);
						break;
					case "paperWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.paperWidth, reader);
						break;
					case "scale":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.scale, reader);
						break;
					case "firstPageNumber":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.firstPageNumber, reader);
						break;
					case "fitToWidth":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fitToWidth, reader);
						break;
					case "fitToHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fitToHeight, reader);
						break;
					case "pageOrder":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pageOrder, reader);
						break;
					case "orientation":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.orientation, reader);
						break;
					case "usePrinterDefaults":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.usePrinterDefaults, reader);
						break;
					case "blackAndWhite":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.blackAndWhite, reader);
						break;
					case "draft":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.draft, reader);
						break;
					case "cellComments":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cellComments, reader);
						break;
					case "useFirstPageNumber":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.useFirstPageNumber, reader);
						break;
					case "errors":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.errors, reader);
						break;
					case "horizontalDpi":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.horizontalDpi, reader);
						break;
					case "verticalDpi":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.verticalDpi, reader);
						break;
					case "copies":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.copies, reader);
						break;
					case "r:id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_id, reader);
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
	/// ヘッダー・フッター (headerFooter)。各文字列は子要素の nodeValue。
	/// </summary>
	internal class CT_headerFooter : XlsxBase {
		/// <summary>
		/// The four flags are raw text. The six header and footer children are untyped XlsxBase
		/// nodes, each held in its own field rather than in the default list.
		/// </summary>
		internal XlsxBaseAttr differentOddEven;
		internal XlsxBaseAttr differentFirst;
		internal XlsxBaseAttr scaleWithDoc;
		internal XlsxBaseAttr alignWithMargins;
		internal XlsxBase oddHeader;
		internal XlsxBase oddFooter;
		internal XlsxBase evenHeader;
		internal XlsxBase evenFooter;
		internal XlsxBase firstHeader;
		internal XlsxBase firstFooter;

		public CT_headerFooter() {
		}

		public CT_headerFooter(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Drops the six child references only on an explicit dispose, then calls the base Dispose
		/// in every case.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					oddHeader = null;
					oddFooter = null;
					evenHeader = null;
					evenFooter = null;
					firstHeader = null;
					firstFooter = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Child order follows the headerFooter schema: odd pages, then even pages, then the first
		/// page, with each header before its footer.
		/// </summary>
		private static readonly string[] childOrder = {
			"oddHeader", "oddFooter", "evenHeader", "evenFooter", "firstHeader", "firstFooter"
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
					case "differentOddEven":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.differentOddEven, reader);
						break;
					case "differentFirst":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.differentFirst, reader);
						break;
					case "scaleWithDoc":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.scaleWithDoc, reader);
						break;
					case "alignWithMargins":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.alignWithMargins, reader);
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
					case "oddHeader":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.oddHeader, reader);
						break;
					case "oddFooter":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.oddFooter, reader);
						break;
					case "evenHeader":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.evenHeader, reader);
						break;
					case "evenFooter":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.evenFooter, reader);
						break;
					case "firstHeader":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.firstHeader, reader);
						break;
					case "firstFooter":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.firstFooter, reader);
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
	/// 改ページの一覧 (rowBreaks / colBreaks)。mainNodeList に CT_brk が入る。
	/// </summary>
	internal class CT_rowBreaks : CT_countList {
		/// <summary>
		/// The value read from the file is later replaced in WriteElement by a count taken from the
		/// brk children.
		/// </summary>
		internal XlsxBaseAttr manualBreakCount;

		public CT_rowBreaks() {
		}

		public CT_rowBreaks(XmlReader reader, XlsxBase parent) {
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
					case "manualBreakCount":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.manualBreakCount, reader);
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
					case "brk":
						// Each brk element becomes a CT_brk in mainNodeList.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_brk>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		//コンパレータ（位置順）
		internal override int ChildCompare(XlsxBase item1, XlsxBase item2) {
			// Orders breaks by their id. With ids 12 and 5 the result is 7, so id 5 comes first. A
			// brk with a missing or unparseable id counts as 0 and sorts first.
			return ((CT_brk)item1).GetId() - ((CT_brk)item2).GetId();
		}

		// 書き出す前に数を合わせる
		internal override void WriteElement(XmlWriter writer) {
			// The count is refreshed only if the attribute already exists or there are breaks, so
			// an empty list without it stays without it. A brk counts as manual when man is "1" or
			// "true": breaks with man="1", man="true" and no man give "2". With the attribute
			// present and no breaks, the value becomes "0".
			if (manualBreakCount != null || mainNodeList.Count > 0) {
				int manual = 0;
				foreach (CT_brk brk in mainNodeList) {
					if (XlsxBaseAttr.IsValid(brk.man) && (brk.man.value == "1" || brk.man.value == "true")) {
						manual++;
					}
				}
				if (manualBreakCount == null) {
					// An absent attribute is created and registered with LearnAttribute before its
					// value is set.
					manualBreakCount = new XlsxBaseAttr();
					LearnAttribute("manualBreakCount", null, manualBreakCount, true);
				}
				manualBreakCount.value = manual.ToString();
			}
			// The base writer is called only after manualBreakCount has been updated.
			base.WriteElement(writer);
		}
	}

	/// <summary>
	/// 列の改ページの一覧 (colBreaks)
	/// </summary>
	internal class CT_colBreaks : CT_rowBreaks {

		/// <summary>
		/// Reading, ordering and the manualBreakCount refresh all come from CT_rowBreaks. The
		/// reader constructor implicitly calls the parameterless base constructor, so parsing
		/// happens once, in the explicit GetElementData call.
		/// </summary>
		public CT_colBreaks() {
		}

		public CT_colBreaks(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}
	}

	/// <summary>
	/// 改ページ1つ (brk)
	/// </summary>
	internal class CT_brk : XlsxBase {
		/// <summary>
		/// id is the break position that GetId parses, and man marks a manual break for the count
		/// in CT_rowBreaks. All fields are kept as raw text.
		/// </summary>
		internal XlsxBaseAttr id;
		internal XlsxBaseAttr min;
		internal XlsxBaseAttr max;
		internal XlsxBaseAttr man;
		internal XlsxBaseAttr pt;

		public CT_brk() {
		}

		public CT_brk(XmlReader reader, XlsxBase parent) {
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
					case "id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.id, reader);
						break;
					case "min":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.min, reader);
						break;
					case "max":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.max, reader);
						break;
					case "man":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.man, reader);
						break;
					case "pt":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pt, reader);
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

		// 改ページ位置
		internal int GetId() {
			// Returns id as an int, or 0 when id is missing or not a whole number;
			// CT_rowBreaks.ChildCompare orders breaks by this value.
			int no = 0;
			if (XlsxBaseAttr.IsValid(id)) {
				int.TryParse(id.value, out no);
			}
			return no;
		}
	}

	/// <summary>
	/// 描画パートの参照 (drawing)
	/// </summary>
	internal class CT_drawing : XlsxBase {
		/// <summary>
		/// r_id holds the r:id attribute, matched with that exact prefix; all other attributes go
		/// to LearnAttribute.
		/// </summary>
		internal XlsxBaseAttr r_id;

		public CT_drawing() {
		}

		public CT_drawing(XmlReader reader, XlsxBase parent) {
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
					case "r:id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_id, reader);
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
	/// VML描画パートの参照 (legacyDrawing / legacyDrawingHF)
	/// 内容 (r:id) は drawing と同じ。
	/// </summary>
	internal class CT_legacyDrawing : CT_drawing {
		public CT_legacyDrawing() {
		}

		/// <summary>
		/// Chains to the CT_drawing reader constructor, so parent setup and reading, including
		/// r:id, run through the same code.
		/// </summary>
		public CT_legacyDrawing(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// mc:AlternateContent (シートのコントロールなど)
	/// </summary>
	internal class CT_AlternateContent : XlsxBase {
		/// <summary>
		/// choice is read into a typed CT_Choice, while fallback keeps the mc:Fallback subtree as a
		/// plain XlsxBase.
		/// </summary>
		internal CT_Choice choice;
		internal XlsxBase fallback;

		public CT_AlternateContent() {
		}

		public CT_AlternateContent(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					choice = null;
					fallback = null;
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
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					// Names are matched with the mc prefix, so these branches apply only when the
					// markup-compatibility namespace is bound to that prefix.
					case "mc:Choice":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.choice, reader);
						break;
					case "mc:Fallback":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fallback, reader);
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
	/// mc:Choice。controls (シート直下) か control (controls 内) を持つ。
	/// </summary>
	internal class CT_Choice : XlsxBase {
		/// <summary>
		/// requires holds the Requires attribute, capitalized as in markup compatibility. A Choice
		/// may carry controls, a single control or oleObjects, and whichever is absent stays null.
		/// </summary>
		internal XlsxBaseAttr requires;
		internal CT_controls controls;
		internal CT_control control;
		internal XlsxBase oleObjects;

		public CT_Choice() {
		}

		public CT_Choice(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					controls = null;
					control = null;
					oleObjects = null;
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
					case "Requires":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.requires, reader);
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
					case "controls":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.controls, reader);
						break;
					case "control":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.control, reader);
						break;
					case "oleObjects":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.oleObjects, reader);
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
	/// コントロールの一覧 (controls)。mc:AlternateContent は childNodeList の customClass に入る。
	/// </summary>
	internal class CT_controls : XlsxBase {

		public CT_controls() {
		}

		public CT_controls(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for (int i = 0; i < count; i++) {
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
					case "mc:AlternateContent":
						// A nested mc:AlternateContent or a bare control is parsed into a typed
						// node with this list as parent, then appended through the four-argument
						// AppendDefaultNodeList with no reader.
						AppendDefaultNodeList(null, new CT_AlternateContent(reader, this), -1, false);
						break;
					case "control":
						AppendDefaultNodeList(null, new CT_control(reader, this), -1, false);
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
	/// コントロール1つ (control)
	/// </summary>
	internal class CT_control : XlsxBase {
		/// <summary>
		/// shapeId, r_id (from r:id) and name are kept as raw text; all other attributes go to
		/// LearnAttribute.
		/// </summary>
		internal XlsxBaseAttr shapeId;
		internal XlsxBaseAttr r_id;
		internal XlsxBaseAttr name;

		public CT_control() {
		}

		public CT_control(XmlReader reader, XlsxBase parent) {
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
					case "shapeId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.shapeId, reader);
						break;
					case "r:id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_id, reader);
						break;
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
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
	/// シートの拡張リスト (extLst)。mainNodeList に CT_ext が入る。
	/// </summary>
	internal class CT_extLst : XlsxBase {

		public CT_extLst() {
		}

		public CT_extLst(XmlReader reader, XlsxBase parent) {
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
					case "ext":
						// Each ext element becomes a CT_ext in mainNodeList, whatever its uri.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_ext>(reader);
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
	/// 拡張1つ (ext)。x14:conditionalFormattings を型付きで読む。
	/// </summary>
	internal class CT_ext : XlsxBase {
		/// <summary>
		/// uri is kept as raw text. Only an x14:conditionalFormattings child is parsed into a typed
		/// node; other children go to AppendDefaultNodeList.
		/// </summary>
		internal XlsxBaseAttr uri;
		internal CT_EXT_conditionalFormattings conditionalFormattings;

		public CT_ext() {
		}

		public CT_ext(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					conditionalFormattings = null;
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
					case "uri":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.uri, reader);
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
					case "x14:conditionalFormattings":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.conditionalFormattings, reader);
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
	/// x14:conditionalFormattings。CT_EXT_conditionalFormatting の親はシート (CT_worksheet) にする。
	/// </summary>
	internal class CT_EXT_conditionalFormattings : XlsxBase {

		public CT_EXT_conditionalFormattings() {
		}

		public CT_EXT_conditionalFormattings(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for (int i = 0; i < count; i++) {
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
					if (reader.Name == "x14:conditionalFormatting") {
						// アドレス変更処理が親をシートとして扱うため、親はシートにする
						CT_EXT_conditionalFormatting node = new CT_EXT_conditionalFormatting();
						// If GetOwnerWorksheet returns null, this list becomes the parent instead.
						// Otherwise the node is held in this list but its parent is the sheet, so
						// following parents upward from it skips this list and the ext.
						XlsxBase owner = GetOwnerWorksheet();
						node.SetParent(owner != null ? owner : this, null);
						// The node gets its parent before parsing and is then added straight to
						// mainNodeList; readMainCount is reset to the list size after each
						// addition.
						node.GetElementData(reader);
						mainNodeList.Add(node);
						readMainCount = mainNodeList.Count;
					} else {
						AppendDefaultNodeList(reader);
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 数式を持つ要素 (formula, formula1, formula2)。formulaCtrl で参照位置を変える。
	/// </summary>
	internal class CT_formula : XlsxBase {
		/// <summary>
		/// Starts as an empty FormulaCtrl and holds parsed content only after LoadCtrlString, which
		/// replaces this instance.
		/// </summary>
		internal FormulaCtrl formulaCtrl = new FormulaCtrl();

		public CT_formula() {
		}

		public CT_formula(XmlReader reader, XlsxBase parent) {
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
			// テキストを値として読む（子要素は保持する）
			GetElementValue(reader);
			return true;
		}

		// 数式を解析する
		internal void LoadCtrlString() {
			// Parses nodeValue against the owning sheet's xlsxSheetData and xlsxBookData; with no
			// owning worksheet, both are passed as null. Calling it again discards any changes not
			// yet written back by FlashString.
			CT_worksheet worksheet = GetOwnerWorksheet();
			formulaCtrl = new FormulaCtrl();
			formulaCtrl.AnalysString(nodeValue, worksheet != null ? worksheet.xlsxSheetData : null, worksheet != null ? worksheet.xlsxBookData : null);
		}

		// 参照位置を変更する
		internal void ChangeCtrlAddress(int sheetIndex, int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, bool absoluteChange, bool isChangeRefSheet) {
			// Passes the shift to formulaCtrl unchanged. If LoadCtrlString was never called, it
			// works on the empty initial FormulaCtrl. The result stays inside formulaCtrl until
			// FlashString writes it back.
			formulaCtrl.ChangeCtrlAddress(sheetIndex, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, isChangeRefSheet);
		}

		// 解析した内容を文字列に戻す
		internal void FlashString() {
			// Writes the formula text back into nodeValue and marks the node modified only when
			// formulaCtrl reports a change, so an unchanged formula keeps its text as read.
			if (formulaCtrl.isModify) {
				formulaCtrl.FlashString(ref nodeValue);
				SetModify();
			}
		}
	}

	/// <summary>
	/// 拡張条件付き書式の数式 (xm:f)
	/// </summary>
	internal class CT_xm_f : CT_formula {

		/// <summary>
		/// Reading and formula handling come unchanged from CT_formula; only a parameterless
		/// constructor is declared here.
		/// </summary>
		public CT_xm_f() {
		}
	}
}
