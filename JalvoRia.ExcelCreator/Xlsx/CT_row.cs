/*
 * Represents one worksheet row, with its cells kept in ascending order of zero-based column rx so
 * that BinarySearch and SortedAddChild can find them. Parsing takes the row number from the r
 * attribute, or from the previous row when r is absent. A cell without its own column follows the
 * previous cell, and every cell is given the row's ry. The editing methods look up, create, clear,
 * remove and shift cells and mark the row modified. WriteElement resets spans from the first and
 * last cell before output.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// 1行分のセル (row)。セル (CT_c) は mainNodeList に列の昇順で並ぶ。
	/// ry は 0 始まりの行番号。
	/// </summary>
	internal class CT_row : XlsxBase {
		internal XlsxBaseAttr r;
		internal XlsxBaseAttr spans;
		internal XlsxBaseAttr s;
		internal XlsxBaseAttr customFormat;
		internal XlsxBaseAttr ht;
		internal XlsxBaseAttr hidden;
		internal XlsxBaseAttr customHeight;
		internal XlsxBaseAttr outlineLevel;
		internal XlsxBaseAttr collapsed;
		internal XlsxBaseAttr thickTop;
		internal XlsxBaseAttr thickBot;
		internal XlsxBaseAttr ph;

		internal int ry = -1;   /* 行番号 (0始まり) */

		public CT_row() {
		}

		public CT_row(XmlReader reader, XlsxBase parent) {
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
					case "r":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r, reader);
						break;
					case "spans":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref spans, reader);
						break;
					case "s":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref s, reader);
						break;
					case "customFormat":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref customFormat, reader);
						break;
					case "ht":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref ht, reader);
						break;
					case "hidden":
						// hidden="0" / "false" (LibreOffice) is the default and is dropped: a present hidden means hidden
						if (reader.Value != "0" && reader.Value != "false") GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref hidden, reader);
						break;
					case "customHeight":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref customHeight, reader);
						break;
					case "outlineLevel":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref outlineLevel, reader);
						break;
					case "collapsed":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref collapsed, reader);
						break;
					case "thickTop":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref thickTop, reader);
						break;
					case "thickBot":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref thickBot, reader);
						break;
					case "ph":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref ph, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}

			// 行番号。r がない行は前の行の次
			if (XlsxBaseAttr.IsValid(r) && int.TryParse(r.value, out ry)) {
				ry--;
			} else {
				ry = 0;
				if (parent != null && parent.mainNodeList.Count > 0) {
					CT_row last = parent.mainNodeList[parent.mainNodeList.Count - 1] as CT_row;
					if (last != null) {
						ry = last.ry + 1;
					}
				}
			}

			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					if (reader.Name == "c") {
						CT_c c = new CT_c();
						c.SetParent(this, null);
						c.GetElementData(reader);
						// r がないセルは前のセルの次
						if (c.rx < 0) {
							c.rx = (mainNodeList.Count > 0) ? ((CT_c)mainNodeList[mainNodeList.Count - 1]).rx + 1 : 0;
						}
						// The row's number replaces whatever the cell parsed, so every cell's ry
						// matches its row.
						c.ry = ry;
						mainNodeList.Add(c);
						readMainCount = mainNodeList.Count;
					} else {
						AppendDefaultNodeList(reader);
					}
				}
			}
			return true;
		}

		//コンパレータ（セルの列順）
		internal override int ChildCompare(XlsxBase item1, XlsxBase item2) {
			return ((CT_c)item1).rx - ((CT_c)item2).rx;
		}

		//指定列のセルを選択する
		//引数  sx・・・列(0start)
		//      create・・・存在しなかったら生成するかのどうか
		internal CT_c SelectCell(int sx, bool create) {
			// Only rx is set on the probe cell, because the comparer reads nothing else.
			CT_c key = new CT_c();
			key.rx = sx;
			int pos = BinarySearch(key, SearchMode.FindOnly, null);
			if (pos >= 0) {
				return (CT_c)mainNodeList[pos];
			}
			if (!create) {
				return null;
			}

			// A new cell gets an r attribute built from (sx, ry) and is inserted in column order,
			// which keeps the list sorted.
			CT_c c = new CT_c();
			c.SetParent(this, "c");
			c.rx = sx;
			c.ry = ry;
			c.r = new XlsxBaseAttr("r", new XlsxShared.Cells(sx, ry).GetName());
			c.LearnAttribute("r", null, c.r, true, 0);
			SortedAddChild(c, null);
			SetModify();
			return c;
		}

		// セルの削除
		internal bool RemoveCell(int sx) {
			CT_c key = new CT_c();
			key.rx = sx;
			int pos = BinarySearch(key, SearchMode.FindOnly, null);
			if (pos < 0) {
				return false;
			}
			return RemoveChild(pos, 1);
		}

		//値を保存
		internal void WriteValue(int sx, XlsxCellValue cellValue) {
			// Clear はセルごと削除する
			if (cellValue.valueType == XlsxCellValueType.Clear) {
				RemoveCell(sx);
				return;
			}
			CT_c c = SelectCell(sx, true);
			c.SetCellValue(cellValue);
		}

		//列の挿入
		internal void ColumnInsert(int rx, int count) {
			// Walks from the right end and stops at the first cell left of rx, since the cells are
			// sorted. For rx=2 and count=3, a cell at column 5 moves to column 8. A cell pushed
			// past index 16383 is removed instead of moved. Removing at i is harmless because
			// every index above i has already been handled.
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_c c = (CT_c)mainNodeList[i];
				if (c.rx < rx) {
					break;
				}
				c.rx += count;
				if (c.rx > 16383) {
					RemoveChild(i, 1);
					continue;
				}
				c.SetPosition(c.rx, c.ry);
			}
			SetModify();
		}

		//列の削除
		// condense -- false:アドレスを変更しない, true:アドレスを変更する。
		internal void ColumnDelete(int rx, int count, bool condense) {
			// Cells in [rx, rx+count) are removed. With condense, the cells to their right shift
			// left by count: for rx=2 and count=2, columns 2 and 3 are removed and column 5
			// becomes 3. Without condense, the cells to the right keep their columns.
			for (int i = mainNodeList.Count - 1; i >= 0; i--) {
				CT_c c = (CT_c)mainNodeList[i];
				if (c.rx < rx) {
					break;
				}
				if (c.rx < rx + count) {
					RemoveChild(i, 1);
				} else if (condense) {
					c.rx -= count;
					c.SetPosition(c.rx, c.ry);
				}
			}
			SetModify();
		}

		// 行の複写（セルも複写する）
		internal void Copy(CT_row source) {
			base.Copy(source);
			ry = source.ry;
			// The existing cells are dropped, and each source cell is copied into a new CT_c whose
			// parent is this row, so the two rows share no cell objects.
			mainNodeList.Clear();
			for (int i = 0; i < source.mainNodeList.Count; i++) {
				CT_c c = new CT_c();
				c.SetParent(this, null);
				c.Copy((CT_c)source.mainNodeList[i]);
				mainNodeList.Add(c);
			}
		}

		// 書き出す前に spans をセルの範囲に合わせる
		internal override void WriteElement(XmlWriter writer) {
			// spans is refreshed only when the row already has one. It becomes the one-based first
			// and last column, so cells at columns 0 and 4 give "1:5". An empty row clears its
			// value.
			if (XlsxBaseAttr.IsValid(spans)) {
				int count = mainNodeList.Count;
				if (count == 0) {
					spans.value = null;
				} else {
					spans.value = (((CT_c)mainNodeList[0]).rx + 1).ToString() + ":" + (((CT_c)mainNodeList[count - 1]).rx + 1).ToString();
				}
			}
			base.WriteElement(writer);
		}
	}
}
