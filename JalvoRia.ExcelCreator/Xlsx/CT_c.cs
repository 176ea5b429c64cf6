/*
 * Models a worksheet cell element with its formula, value and inline-string children, and converts
 * between that XML and an XlsxCellValue. GetElementData fills the attribute fields and children
 * while reading, turning r into zero-based rx/ry and s into the style number. GetCellValue chooses
 * a value type from the t attribute and the children present, and looks up shared strings through
 * the owning book. SetCellValue works the other way, removing children that conflict with the new
 * value before writing it. vMode records what was last written so a number reads back with the
 * same type. CT_f holds a formula with its parser state, and CT_v holds text-only elements.
 */
using System;
using System.Globalization;
using System.Xml;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// セル (c)。値は v、数式は f、インライン文字列は is の子要素に入る。
	/// rx / ry は 0 始まりの位置、internals は書式番号 (s 属性、なければ -1)。
	/// vMode はこの処理中に書き込んだ値の種類 (XlsxCellValueType、読み込んだままなら 0)。
	/// </summary>
	internal class CT_c : XlsxBase {
		internal XlsxBaseAttr r;
		internal XlsxBaseAttr s;
		internal XlsxBaseAttr t;
		internal CT_f f;
		internal CT_v v;
		internal XlsxBase inlineStr;    /* is 要素 */

		/// <summary>
		/// rx and ry stay -1 until an r attribute is read or SetPosition is called.
		/// </summary>
		internal int rx = -1;
		internal int ry = -1;
		/// <summary>
		/// -1 means there is no usable s attribute; SetXfNo keeps this field in step with the
		/// attribute.
		/// </summary>
		internal int internals = -1;
		internal int vMode;

		/// <summary>
		/// The order in which the children must be written, as returned by ChildOrder.
		/// </summary>
		private static readonly string[] childOrder = { "f", "v", "is", "extLst" };

		public CT_c() {
		}

		public CT_c(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					f = null;
					v = null;
					inlineStr = null;
				}
			}
			base.Dispose(disposing);
		}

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
					case "r":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref r, reader);
						// The position comes from the cell name; for example, "B3" gives rx 1 and
						// ry 2.
						ParseCellName(r.value, out rx, out ry);
						break;
					case "s":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref s, reader);
						// A non-integer style leaves internals at -1 rather than the 0 that a
						// failed TryParse writes.
						if (!int.TryParse(s.value, out internals)) {
							internals = -1;
						}
						break;
					case "t":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t, reader);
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
			// Reads children up to the cell's end tag; any child other than f, v and is is kept as
			// a generic node so it is written back.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "f":
						GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE(ref f, reader);
						break;
					case "v":
						GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE(ref v, reader);
						break;
					case "is":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref inlineStr, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// "A1" 形式のセル名を位置 (0始まり) にする
		private static void ParseCellName(string name, out int x, out int y) {
			x = 0;
			y = 0;
			int i = 0;
			// Letters build a base-26 number with A as 1, so "AB" gives 1*26+2 = 28, which is
			// column 27 zero-based; only upper-case letters are read.
			while (i < name.Length && name[i] >= 'A' && name[i] <= 'Z') {
				x = x * 26 + (name[i] - 'A' + 1);
				i++;
			}
			while (i < name.Length && name[i] >= '0' && name[i] <= '9') {
				y = y * 10 + (name[i] - '0');
				i++;
			}
			// Both values become zero-based, so a name with no letters or no digits yields -1 on
			// that axis.
			x--;
			y--;
		}

		// 位置の変更（r 属性も書き換える）
		internal void SetPosition(int x, int y) {
			rx = x;
			ry = y;
			if (r == null) {
				r = new XlsxBaseAttr();
			}
			// The r attribute is rebuilt from the new position so the XML agrees with rx and ry.
			r.value = new XlsxShared.Cells(rx, ry).GetName();
			LearnAttribute("r", null, r, true, 0);
			SetModify();
		}

		// このセルのブック
		private XlsxBookData GetBookData() {
			// The book is found through the owning worksheet, or failing that through the
			// grandparent sheetData. The result is null when neither is reachable, and in that
			// case SetCellValue writes strings inline.
			CT_worksheet worksheet = GetOwnerWorksheet();
			if (worksheet != null && worksheet.xlsxBookData != null) {
				return worksheet.xlsxBookData;
			}
			CT_sheetData sheetData = (parent != null) ? parent.parent as CT_sheetData : null;
			return (sheetData != null) ? sheetData.xlsxBookData : null;
		}

		//------------------------------------------
		//                   値の取得
		//------------------------------------------

		/// <summary>
		/// セルの値を取り出す
		/// </summary>
		internal void GetCellValue(ref XlsxCellValue value) {
			if (value == null) {
				value = new XlsxCellValue();
			}
			// Every output field is reset first so values from an earlier call on a reused object
			// do not leak through.
			value.xfno = internals;
			value.s = null;
			value.strVal = null;
			value.dblVal = 0;
			value.lVal = 0;
			value.i64Val = 0;
			value.bVal = false;
			value.isNonValueTag = false;

			// A t attribute that IsValid rejects counts as no type, which selects the numeric
			// default.
			string type = XlsxBaseAttr.IsValid(t) ? t.value : null;
			string text = (v != null) ? v.nodeValue : null;

			// 数式
			if (f != null) {
				// For a formula, the formula text goes in s, and a string or error result goes in
				// strVal; the t attribute still picks the type.
				value.s = f.nodeValue;
				switch (type) {
				case "str":
					value.valueType = XlsxCellValueType.FormulaS;
					value.strVal = text;
					break;
				case "b":
					value.valueType = XlsxCellValueType.Boolean;
					value.bVal = (text == "1" || text == "true");
					break;
				case "e":
					value.valueType = XlsxCellValueType.Error;
					value.strVal = text;
					break;
				default:
					value.valueType = XlsxCellValueType.Double;
					// A formula with no cached value is flagged isNonValueTag, and its dblVal is
					// then 0.
					value.isNonValueTag = string.IsNullOrEmpty(text);
					value.dblVal = ParseDouble(text);
					break;
				}
				return;
			}

			switch (type) {
			case "s": {
					value.valueType = XlsxCellValueType.String;
					int index;
					XlsxBookData book = GetBookData();
					// The v text is an index into the book's shared string table; without a book,
					// or with a non-integer index, s stays null.
					if (book != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) {
						value.s = book.GetSharedString(index);
					}
				}
				break;
			case "inlineStr":
				value.valueType = XlsxCellValueType.String;
				value.s = GetInlineString();
				break;
			case "str":
				value.valueType = XlsxCellValueType.String;
				value.s = text;
				break;
			case "b":
				value.valueType = XlsxCellValueType.Boolean;
				value.bVal = (text == "1" || text == "true");
				break;
			case "e":
				value.valueType = XlsxCellValueType.Error;
				value.s = text;
				break;
			case "d":
				value.valueType = XlsxCellValueType.DateString;
				value.s = text;
				break;
			default:
				// A cell with no value and no formula only carries a style, so it is reported as
				// XFNO.
				if (string.IsNullOrEmpty(text)) {
					value.valueType = XlsxCellValueType.XFNO;
					break;
				}
				// この処理中に書いた数値は書いたときの型で返す
				switch ((XlsxCellValueType)vMode) {
				case XlsxCellValueType.Long:
					value.valueType = XlsxCellValueType.Long;
					int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value.lVal);
					break;
				case XlsxCellValueType.Int64:
					value.valueType = XlsxCellValueType.Int64;
					long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value.i64Val);
					break;
				case XlsxCellValueType.DateString:
					value.valueType = XlsxCellValueType.DateString;
					value.dblVal = ParseDouble(text);
					// The stored OLE automation serial is turned back into a sortable date string,
					// and the serial is kept in dblVal.
					value.s = DateTime.FromOADate(value.dblVal).ToString("s");
					break;
				default:
					value.valueType = XlsxCellValueType.Double;
					value.dblVal = ParseDouble(text);
					break;
				}
				break;
			}
		}

		// インライン文字列の内容（t と r/t をつないだもの）
		private string GetInlineString() {
			// Joins the plain t children with the t of each rich text run and drops the run
			// formatting; returns null when there is no is element.
			if (inlineStr == null) {
				return null;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (XlsxBase child in inlineStr.childNodeList) {
				if (child.nodeName == "t") {
					sb.Append(child.nodeValue);
				} else if (child.nodeName == "r") {
					foreach (XlsxBase run in child.childNodeList) {
						if (run.nodeName == "t") {
							sb.Append(run.nodeValue);
						}
					}
				}
			}
			return sb.ToString();
		}

		private static double ParseDouble(string text) {
			double value;
			// Text that fails to parse, including null, gives 0.
			double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		//------------------------------------------
		//                   値の設定
		//------------------------------------------

		/// <summary>
		/// セルに値を書き込む。
		/// XFNO は書式だけ、InitValue は値を消して書式を残す、Clear は値と書式を消す。
		/// xfno が -1 以外なら書式も変える。
		/// </summary>
		internal void SetCellValue(XlsxCellValue value) {
			// XFNO changes only the style and leaves the value and vMode untouched.
			if (value.valueType == XlsxCellValueType.XFNO) {
				SetXfNo(value.xfno);
				return;
			}
			// -1 means keep the current style; any other number is applied before the value is
			// written.
			if (value.xfno != -1) {
				SetXfNo(value.xfno);
			}

			switch (value.valueType) {
			case XlsxCellValueType.Clear:
				ClearValue();
				// Clear also drops the style, because -1 is at most 0, so SetXfNo removes the s
				// attribute.
				SetXfNo(-1);
				break;
			case XlsxCellValueType.InitValue:
				ClearValue();
				break;
			case XlsxCellValueType.String: {
					// With a book, the string goes into the shared table and v holds its index;
					// without a book, it is written inline.
					XlsxBookData book = GetBookData();
					if (book != null) {
						SetValue("s", book.AddSharedString(value.s != null ? value.s : "").ToString(CultureInfo.InvariantCulture));
					} else {
						SetInlineString(value.s);
					}
				}
				break;
			case XlsxCellValueType.InlineStr:
				SetInlineString(value.s);
				break;
			case XlsxCellValueType.Long:
				SetValue(null, value.lVal.ToString(CultureInfo.InvariantCulture));
				break;
			case XlsxCellValueType.Int64:
				SetValue(null, value.i64Val.ToString(CultureInfo.InvariantCulture));
				break;
			case XlsxCellValueType.Double:
				SetNumber(value.dblVal, value.doubleCellValueMode);
				break;
			case XlsxCellValueType.DateString: {
					DateTime date;
					// The text is parsed with the invariant culture first, then the current
					// culture. A date is stored as a full-precision serial number, and text that
					// will not parse is kept as a plain string.
					if (DateTime.TryParse(value.s, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
						|| DateTime.TryParse(value.s, out date)) {
						SetNumber(date.ToOADate(), DoubleCellValueMode.RoundTrip);
					} else {
						SetValue("str", value.s);
					}
				}
				break;
			case XlsxCellValueType.Boolean:
				SetValue("b", value.bVal ? "1" : "0");
				break;
			case XlsxCellValueType.Error:
				SetValue("e", value.s);
				break;
			case XlsxCellValueType.FormulaS:
				SetFormula(value.s);
				// A string formula with a cached result keeps it under type str; without one, any
				// old value node is removed so no stale result remains.
				if (value.strVal != null) {
					SetType("str");
					SetText(value.strVal);
				} else {
					SetType(null);
					RemoveValueNode();
				}
				break;
			case XlsxCellValueType.FormulaV:
				SetFormula(value.s);
				SetType(null);
				// Without a cached value the v node is removed; otherwise the number is written as
				// the formula's result.
				if (value.isNonValueTag) {
					RemoveValueNode();
				} else {
					SetText(FormatDouble(value.dblVal, value.doubleCellValueMode));
				}
				break;
			}
			// Remembered so that GetCellValue returns a number with the type it was written as.
			vMode = (int)value.valueType;
			SetModify();
		}

		// 書式番号の設定 (0 以下は s 属性を外す)
		internal void SetXfNo(int xfno) {
			internals = xfno;
			// Zero or less removes the s attribute, so the cell falls back to style 0, while
			// internals keeps the number passed.
			if (xfno <= 0) {
				if (s != null) {
					RemoveAttribute("s");
					s = null;
				}
			} else {
				if (s == null) {
					s = new XlsxBaseAttr();
					LearnAttribute("s", null, s, true);
				}
				s.value = xfno.ToString(CultureInfo.InvariantCulture);
			}
			SetModify();
		}

		// 値と数式を消す
		private void ClearValue() {
			RemoveFormula();
			RemoveValueNode();
			RemoveInline();
			SetType(null);
			vMode = 0;
		}

		// 数値 (NaN・無限大はエラー値にする)
		private void SetNumber(double number, DoubleCellValueMode mode) {
			// NaN and infinities cannot be written as value text, so they are stored as the error
			// #NUM!.
			if (double.IsNaN(number) || double.IsInfinity(number)) {
				SetValue("e", "#NUM!");
			} else {
				SetValue(null, FormatDouble(number, mode));
			}
		}

		// 実数の文字列 (Default は Excel と同じ有効桁数 15 桁、RoundTrip はそのまま)
		private static string FormatDouble(double number, DoubleCellValueMode mode) {
			// Zero is written as "0" in both modes, which also turns -0 into "0".
			if (number == 0) {
				return "0";
			}
			// G15 keeps 15 significant digits, so 0.1+0.2 is written "0.3"; R keeps enough digits
			// to read back the same double, "0.30000000000000004".
			return number.ToString(mode == DoubleCellValueMode.RoundTrip ? "R" : "G15", CultureInfo.InvariantCulture);
		}

		// 型と値 (数式とインライン文字列は外す)
		private void SetValue(string type, string text) {
			// A plain value cannot sit beside a formula or an inline string, so both are removed
			// first.
			RemoveFormula();
			RemoveInline();
			SetType(type);
			SetText(text);
		}

		private void SetText(string text) {
			if (v == null) {
				v = CreateChild<CT_v>("v");
			}
			v.nodeValue = text;
		}

		private void SetType(string type) {
			if (type == null) {
				if (t != null) {
					RemoveAttribute("t");
					t = null;
				}
				return;
			}
			if (t == null) {
				t = new XlsxBaseAttr();
				LearnAttribute("t", null, t, true);
			}
			t.value = type;
		}

		private void SetFormula(string formula) {
			RemoveInline();
			if (f == null) {
				f = CreateChild<CT_f>("f");
			}
			// 共有数式などの属性は外して通常の数式にする
			f.attributeList.Clear();
			f.t = null;
			f.reference = null;
			f.si = null;
			f.nodeValue = formula;
			f.formulaCtrl = new FormulaCtrl();
		}

		private void SetInlineString(string text) {
			// Any formula, value or inline node is removed so the cell holds only the new is
			// element.
			RemoveFormula();
			RemoveValueNode();
			RemoveInline();
			SetType("inlineStr");
			inlineStr = CreateChild<XlsxBase>("is");
			XlsxBase node = inlineStr.CreateChild<XlsxBase>("t");
			node.nodeValue = (text != null) ? text : "";
			// Leading or trailing white space is marked xml:space preserve so it survives reading;
			// for example, " a" is marked but "a b" is not.
			if (node.nodeValue.Length > 0 && (char.IsWhiteSpace(node.nodeValue[0]) || char.IsWhiteSpace(node.nodeValue[node.nodeValue.Length - 1]))) {
				node.LearnAttribute("xml:space", "preserve");
			}
		}

		private void RemoveFormula() {
			if (f != null) {
				RemoveChildNode(f);
				f = null;
			}
		}

		private void RemoveValueNode() {
			if (v != null) {
				RemoveChildNode(v);
				v = null;
			}
		}

		private void RemoveInline() {
			if (inlineStr != null) {
				RemoveChildNode(inlineStr);
				inlineStr = null;
			}
		}

		// セルの複写
		internal void Copy(CT_c source) {
			// The base copy handles the XML; position, style number and vMode live only in fields,
			// so they are copied here.
			base.Copy(source);
			rx = source.rx;
			ry = source.ry;
			internals = source.internals;
			vMode = source.vMode;
		}
	}

	/// <summary>
	/// セルの数式 (f)。formulaCtrl で参照位置を変え、FlashString で文字列に戻す。
	/// </summary>
	internal class CT_f : XlsxBase {
		internal XlsxBaseAttr t;
		internal XlsxBaseAttr reference;    /* ref */
		internal XlsxBaseAttr si;
		internal FormulaCtrl formulaCtrl = new FormulaCtrl();

		public CT_f() {
		}

		public CT_f(XmlReader reader, XlsxBase parent) {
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
					case "t":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref t, reader);
						break;
					case "ref":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref reference, reader);
						break;
					case "si":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref si, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			GetElementValue(reader);
			return true;
		}

		// 数式を解析する
		internal void LoadCtrlString() {
			// Parses the formula text with the worksheet's sheet and book data; both are passed as
			// null when the formula has no owning worksheet.
			CT_worksheet worksheet = GetOwnerWorksheet();
			formulaCtrl = new FormulaCtrl();
			formulaCtrl.AnalysString(nodeValue, worksheet != null ? worksheet.xlsxSheetData : null, worksheet != null ? worksheet.xlsxBookData : null);
		}

		// 解析した内容を文字列に戻す
		internal void FlashString() {
			// Text is rebuilt only when the parsed formula changed, so untouched formulas keep
			// their text as read.
			if (formulaCtrl.isModify) {
				formulaCtrl.FlashString(ref nodeValue);
				SetModify();
			}
		}
	}

	/// <summary>
	/// テキストだけを値に持つ要素 (v, c:v, c:formatCode, a:t など)
	/// </summary>
	internal class CT_v : XlsxBase {
		public CT_v() {
		}

		public CT_v(XmlReader reader, XlsxBase parent) {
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
					// Every attribute is kept as read, and the element's text then becomes
					// nodeValue.
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			GetElementValue(reader);
			return true;
		}
	}
}
