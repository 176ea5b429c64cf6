/*
 * Models a worksheet drawing part as a tree of XlsxBase nodes, built directly from an XmlReader.
 * Each reading constructor sets the parent and then calls GetElementData. That method stores known
 * attributes in XlsxBaseAttr fields and passes known child elements by ref to a single-field
 * helper or to the child-array helper. Everything else goes to LearnAttribute or
 * AppendDefaultNodeList. Each GetElementData loop stops at the first EndElement it reads, so every
 * child handler must consume its child's whole subtree. Names are matched as qualified names with
 * the literal prefixes xdr:, a: and r:. CT_txBody and CT_p add paragraph copying and text
 * replacement on top of the parsed tree.
 */
using System;
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// 描画パート (xdr:wsDr)。mainNodeList にアンカー (CT_twoCellAnchor) が入る。
	/// </summary>
	internal class CT_wsDr : XlsxBase {

		/// <summary>
		/// Used when a drawing part is built in code: no parent is set and nothing is read.
		/// </summary>
		public CT_wsDr() {
		}

		/// <summary>
		/// SetParent runs before GetElementData, so the parent link already exists while the
		/// children are read.
		/// </summary>
		public CT_wsDr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// Called while the reader is still on the start tag, before MoveToAttribute moves it,
			// so it sees this element rather than one of its attributes.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					// CT_wsDr has no attribute fields, so every attribute of the element goes to
					// LearnAttribute.
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				// MoveToElement must come before IsEmptyElement. On an attribute node
				// IsEmptyElement is false, so without this step an empty element that has
				// attributes would be read into, and the loop would consume the parent's following
				// nodes.
				reader.MoveToElement();
			}
			// A self-closing element has no end tag, so reading on would run into the parent's
			// content. It returns with no children.
			if (reader.IsEmptyElement) {
				return true;
			}
			// Only Element nodes are dispatched; whitespace, text and comments are skipped. The
			// first EndElement seen here is taken as this element's own closing tag. That holds
			// only if each child handler leaves the reader at the end of its own child.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					// All three anchor kinds become CT_twoCellAnchor, so the type alone does not
					// tell them apart. In the DrawingML layout a one-cell anchor fills from and
					// ext and leaves to null, and an absolute anchor fills pos and ext and leaves
					// from and to null.
					case "xdr:twoCellAnchor":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_twoCellAnchor>(reader);
						break;
					case "xdr:oneCellAnchor":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_twoCellAnchor>(reader);
						break;
					case "xdr:absoluteAnchor":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_twoCellAnchor>(reader);
						break;
					default:
						// Any other child goes to AppendDefaultNodeList. This includes an anchor
						// written with a prefix other than xdr:.
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// 描画パートを書き出す
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			// Writing is handed to SetDefaultElementData with the same entry, xml and namespace
			// URI; this type adds no writing logic of its own.
			return SetDefaultElementData(entry, xml, namespaceURI);
		}
	}

	/// <summary>
	/// アンカー (xdr:twoCellAnchor / oneCellAnchor / absoluteAnchor)。
	/// 直下の xdr:sp は sp に、それ以外の描画オブジェクトと xdr:clientData は mainNodeList (XlsxBaseDrw) に入る。
	/// </summary>
	internal class CT_twoCellAnchor : XlsxBase {
		/// <summary>
		/// The editAs attribute of the anchor. It is the only attribute with its own field; all
		/// others go to LearnAttribute.
		/// </summary>
		internal XlsxBaseAttr editAs;
		/// <summary>
		/// Cell markers for the top-left and bottom-right corners. For a one-cell anchor to stays
		/// null, so code that moves anchors must check both fields.
		/// </summary>
		internal CT_marker from;
		internal CT_marker to;
		/// <summary>
		/// Absolute position and size. A two-cell anchor normally has neither, so both may be null.
		/// </summary>
		internal CT_point2D pos;
		internal CT_positiveSize2D ext;
		/// <summary>
		/// A direct xdr:sp child goes to this single field, not through
		/// GET_ELEMNTDATA_MACRO_CHILD_ARRAY like the other drawing objects. Code that looks for an
		/// anchor's shape must read it here.
		/// </summary>
		internal CT_sp sp;

		public CT_twoCellAnchor() {
		}

		public CT_twoCellAnchor(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Child references are dropped only on the first explicit dispose. editAs is not cleared
		/// here, and base.Dispose runs on every call so that the base applies its own disposed
		/// check.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					from = null;
					to = null;
					pos = null;
					ext = null;
					sp = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Local names without prefixes, in the order of the anchor's child elements. The array
		/// also lists elements that have no field here, such as grpSp, graphicFrame, cxnSp, pic,
		/// contentPart, AlternateContent and clientData.
		/// </summary>
		private static readonly string[] childOrder = {
			"from", "to", "pos", "ext", "sp", "grpSp", "graphicFrame", "cxnSp", "pic", "contentPart",
			"AlternateContent", "clientData"
		};

		// 子要素の並び順
		internal override string[] ChildOrder {
			// Returns the shared static array. Changing its contents would affect every
			// CT_twoCellAnchor, so callers must treat it as read-only.
			get { return childOrder; }
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					// Attribute names are compared as qualified names. editAs goes to its field,
					// and every other attribute, prefixed or not, goes to LearnAttribute.
					switch (reader.Name) {
					case "editAs":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.editAs, reader);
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
					// from, to, pos, ext and sp each go by ref to a single field. If an element
					// repeats, the helper is called again with the same field.
					case "xdr:from":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.from, reader);
						break;
					case "xdr:to":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.to, reader);
						break;
					case "xdr:pos":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.pos, reader);
						break;
					case "xdr:ext":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ext, reader);
						break;
					case "xdr:sp":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.sp, reader);
						break;
					case "xdr:grpSp":
						// Group, frame, connector and picture children go to the child array with
						// their concrete types. Their constructors set optionParam, which is the
						// value DrawParam switches on.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_grpSp>(reader);
						break;
					case "xdr:graphicFrame":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_graphicFrame>(reader);
						break;
					case "xdr:cxnSp":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_cxnSp>(reader);
						break;
					case "xdr:pic":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_pic>(reader);
						break;
					case "xdr:contentPart":
						// contentPart and clientData have no type of their own and are read as
						// plain XlsxBaseDrw. A DrawParam built from one of them therefore gets
						// only baseDrw, because none of its as-casts can succeed.
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBaseDrw>(reader);
						break;
					case "xdr:clientData":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBaseDrw>(reader);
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
	/// アンカーの位置 (xdr:from / xdr:to)。各値は子要素の nodeValue。
	/// </summary>
	internal class CT_marker : XlsxBase {
		/// <summary>
		/// These are CT_v children: col and row are cell indexes, and colOff and rowOff are offsets
		/// inside that cell in EMU.
		/// </summary>
		internal CT_v col;
		internal CT_v colOff;
		internal CT_v row;
		internal CT_v rowOff;

		public CT_marker() {
		}

		public CT_marker(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Only the four child references are cleared; base.Dispose handles the rest and the
		/// disposed flag.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					col = null;
					colOff = null;
					row = null;
					rowOff = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The child order of a marker, without prefixes: column before row, each followed by its
		/// offset.
		/// </summary>
		private static readonly string[] childOrder = {
			"col", "colOff", "row", "rowOff"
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
					// A marker has no attribute fields, so any attribute it carries goes to
					// LearnAttribute.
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
					// Each child fills its own field. A marker that lacks one leaves that field
					// null, so code reading nodeValue from from or to must check each field first.
					case "xdr:col":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.col, reader);
						break;
					case "xdr:colOff":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.colOff, reader);
						break;
					case "xdr:row":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.row, reader);
						break;
					case "xdr:rowOff":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rowOff, reader);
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
	/// 位置 (a:off / xdr:pos)
	/// </summary>
	internal class CT_point2D : XlsxBase {
		/// <summary>
		/// x and y are stored as read. In a:off and xdr:pos they are offsets in EMU.
		/// </summary>
		internal XlsxBaseAttr x;
		internal XlsxBaseAttr y;

		public CT_point2D() {
		}

		public CT_point2D(XmlReader reader, XlsxBase parent) {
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
					// Only the unprefixed x and y are typed; any other attribute is kept through
					// LearnAttribute.
					switch (reader.Name) {
					case "x":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.x, reader);
						break;
					case "y":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.y, reader);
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
					// A point has no typed children. Any child element, for example an extension,
					// goes straight to AppendDefaultNodeList.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 大きさ (a:ext / xdr:ext)
	/// </summary>
	internal class CT_positiveSize2D : XlsxBase {
		/// <summary>
		/// Width and height are stored as read; in a:ext and xdr:ext they are in EMU.
		/// </summary>
		internal XlsxBaseAttr cx;
		internal XlsxBaseAttr cy;

		public CT_positiveSize2D() {
		}

		public CT_positiveSize2D(XmlReader reader, XlsxBase parent) {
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
					case "cx":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cx, reader);
						break;
					case "cy":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cy, reader);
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
				// No child is typed here either, so every element child is handed to
				// AppendDefaultNodeList.
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 図形 (xdr:sp)
	/// </summary>
	internal class CT_sp : XlsxBaseDrw {
		/// <summary>
		/// The shape's own attributes. In the DrawingML layout textlink holds a cell reference when
		/// the shape's text is linked to a cell.
		/// </summary>
		internal XlsxBaseAttr macro;
		internal XlsxBaseAttr textlink;
		internal XlsxBaseAttr fLocksText;
		internal XlsxBaseAttr fPublished;
		/// <summary>
		/// Each of these holds one child element; a shape without text leaves txBody null.
		/// </summary>
		internal CT_nvSpPr nvSpPr;
		internal CT_spPr spPr;
		internal CT_style style;
		internal CT_txBody txBody;

		/// <summary>
		/// optionParam is set to Shape in both constructors, before anything is read, because
		/// DrawParam picks its typed view from this value.
		/// </summary>
		public CT_sp() {
			optionParam = XlsxDrawType.Shape;
		}

		/// <summary>
		/// optionParam is set before GetElementData runs, so the value is already in place while
		/// the children are read.
		/// </summary>
		public CT_sp(XmlReader reader, XlsxBase parent) {
			optionParam = XlsxDrawType.Shape;
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears only the four child references; the attribute fields such as macro and textlink
		/// stay as they are.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					nvSpPr = null;
					spPr = null;
					style = null;
					txBody = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The shape's child order without prefixes: non-visual properties, shape properties,
		/// style, then text body.
		/// </summary>
		private static readonly string[] childOrder = {
			"nvSpPr", "spPr", "style", "txBody"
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
					case "macro":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.macro, reader);
						break;
					case "textlink":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.textlink, reader);
						break;
					case "fLocksText":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fLocksText, reader);
						break;
					case "fPublished":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fPublished, reader);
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
					// nvSpPr, spPr, style and txBody each fill one field. txBody is the node that
					// CT_txBody.ChangeString rewrites when a shape's text is replaced.
					case "xdr:nvSpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.nvSpPr, reader);
						break;
					case "xdr:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
						break;
					case "xdr:style":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.style, reader);
						break;
					case "xdr:txBody":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.txBody, reader);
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
	/// 画像 (xdr:pic)
	/// </summary>
	internal class CT_pic : XlsxBaseDrw {
		internal XlsxBaseAttr macro;
		internal XlsxBaseAttr fPublished;
		/// <summary>
		/// nvPicPr is read into the shared CT_nvSpPr type. A picture's second child, xdr:cNvPicPr,
		/// does not match xdr:cNvSpPr, so it goes to the default list and cNvSpPr stays null.
		/// </summary>
		internal CT_nvSpPr nvPicPr;
		/// <summary>
		/// Holds the image reference. Its blip's r_embed is the relationship Id that points to the
		/// picture part.
		/// </summary>
		internal CT_blipFill blipFill;
		internal CT_spPr spPr;
		internal CT_style style;

		public CT_pic() {
			// The Picture tag is what DrawParam uses to place this object in its pic field.
			optionParam = XlsxDrawType.Picture;
		}

		public CT_pic(XmlReader reader, XlsxBase parent) {
			optionParam = XlsxDrawType.Picture;
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					nvPicPr = null;
					blipFill = null;
					spPr = null;
					style = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The picture's child order, without prefixes: nvPicPr, blipFill, spPr, style.
		/// </summary>
		private static readonly string[] childOrder = {
			"nvPicPr", "blipFill", "spPr", "style"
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
					case "macro":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.macro, reader);
						break;
					case "fPublished":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fPublished, reader);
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
					// The picture's blipFill is xdr:blipFill, but its own children are matched
					// with the a: prefix inside CT_blipFill.
					case "xdr:nvPicPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.nvPicPr, reader);
						break;
					case "xdr:blipFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.blipFill, reader);
						break;
					case "xdr:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
						break;
					case "xdr:style":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.style, reader);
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
	/// コネクタ (xdr:cxnSp)
	/// </summary>
	internal class CT_cxnSp : XlsxBaseDrw {
		internal XlsxBaseAttr macro;
		internal XlsxBaseAttr fPublished;
		/// <summary>
		/// A connector's xdr:cNvCxnSpPr child does not match the xdr:cNvSpPr case of CT_nvSpPr, so
		/// it goes to the default list.
		/// </summary>
		internal CT_nvSpPr nvCxnSpPr;
		internal CT_spPr spPr;
		internal CT_style style;

		public CT_cxnSp() {
			// The Connect tag is what DrawParam uses to place this object in its cxnSp field.
			optionParam = XlsxDrawType.Connect;
		}

		public CT_cxnSp(XmlReader reader, XlsxBase parent) {
			optionParam = XlsxDrawType.Connect;
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					nvCxnSpPr = null;
					spPr = null;
					style = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The connector's child order: nvCxnSpPr, spPr, then style. A connector has no text body.
		/// </summary>
		private static readonly string[] childOrder = {
			"nvCxnSpPr", "spPr", "style"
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
					case "macro":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.macro, reader);
						break;
					case "fPublished":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fPublished, reader);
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
					case "xdr:nvCxnSpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.nvCxnSpPr, reader);
						break;
					case "xdr:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
						break;
					case "xdr:style":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.style, reader);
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
	/// グラフなどの枠 (xdr:graphicFrame)
	/// </summary>
	internal class CT_graphicFrame : XlsxBaseDrw {
		internal XlsxBaseAttr macro;
		internal XlsxBaseAttr fPublished;
		/// <summary>
		/// Reuses CT_nvSpPr. The frame's xdr:cNvGraphicFramePr goes to that node's default list, so
		/// cNvSpPr stays null.
		/// </summary>
		internal CT_nvSpPr nvGraphicFramePr;
		/// <summary>
		/// Matched as xdr:xfrm with the xdr prefix, unlike the a:xfrm that CT_spPr and CT_grpSpPr
		/// match.
		/// </summary>
		internal CT_xfrm xfrm;
		/// <summary>
		/// Declared as plain XlsxBase, so a:graphic and the chart reference inside it get no typed
		/// fields here.
		/// </summary>
		internal XlsxBase graphic;

		public CT_graphicFrame() {
			// The GraphicFrame tag is what DrawParam uses to place this object in its graphicFrame
			// field.
			optionParam = XlsxDrawType.GraphicFrame;
		}

		public CT_graphicFrame(XmlReader reader, XlsxBase parent) {
			optionParam = XlsxDrawType.GraphicFrame;
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					nvGraphicFramePr = null;
					xfrm = null;
					graphic = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The frame's child order: nvGraphicFramePr, xfrm, graphic.
		/// </summary>
		private static readonly string[] childOrder = {
			"nvGraphicFramePr", "xfrm", "graphic"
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
					case "macro":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.macro, reader);
						break;
					case "fPublished":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fPublished, reader);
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
					case "xdr:nvGraphicFramePr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.nvGraphicFramePr, reader);
						break;
					case "xdr:xfrm":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.xfrm, reader);
						break;
					// This case uses the a: prefix because a:graphic is a DrawingML element inside
					// an xdr frame.
					case "a:graphic":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.graphic, reader);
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
	/// グループ (xdr:grpSp)。グループ内の描画オブジェクトは mainNodeList に入る。
	/// </summary>
	internal class CT_grpSp : XlsxBaseDrw {
		/// <summary>
		/// Reuses CT_nvSpPr, whose xdr:cNvGrpSpPr child goes to the default list. Unlike the other
		/// drawing objects in this file, CT_grpSp does not override ChildOrder.
		/// </summary>
		internal CT_nvSpPr nvGrpSpPr;
		/// <summary>
		/// The group's transform is in grpSpPr.xfrm. Its a:chOff and a:chExt children have no
		/// fields in CT_xfrm.
		/// </summary>
		internal CT_grpSpPr grpSpPr;

		public CT_grpSp() {
			// The Group tag is what DrawParam uses to place this object in its grpSp field.
			optionParam = XlsxDrawType.Group;
		}

		public CT_grpSp(XmlReader reader, XlsxBase parent) {
			optionParam = XlsxDrawType.Group;
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears the two property references; the nested drawing objects are left to base.Dispose.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					nvGrpSpPr = null;
					grpSpPr = null;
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
					case "xdr:nvGrpSpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.nvGrpSpPr, reader);
						break;
					case "xdr:grpSpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.grpSpPr, reader);
						break;
					// Every nested drawing object goes to the child array, including xdr:sp and
					// further xdr:grpSp, so groups can nest to any depth. Unlike an anchor, a
					// group has no single sp field.
					case "xdr:sp":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_sp>(reader);
						break;
					case "xdr:grpSp":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_grpSp>(reader);
						break;
					case "xdr:graphicFrame":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_graphicFrame>(reader);
						break;
					case "xdr:cxnSp":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_cxnSp>(reader);
						break;
					case "xdr:pic":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_pic>(reader);
						break;
					case "xdr:contentPart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBaseDrw>(reader);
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
	/// 描画オブジェクトの名前など (xdr:nvSpPr / nvPicPr / nvCxnSpPr / nvGraphicFramePr / nvGrpSpPr)
	/// </summary>
	internal class CT_nvSpPr : XlsxBase {
		/// <summary>
		/// Shared by all five non-visual property elements. Only cNvPr and the shape variant
		/// cNvSpPr get fields, so the picture, connector, frame and group variants of the second
		/// child go to AppendDefaultNodeList.
		/// </summary>
		internal CT_cNvPr cNvPr;
		internal CT_cNvSpPr cNvSpPr;

		public CT_nvSpPr() {
		}

		public CT_nvSpPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					cNvPr = null;
					cNvSpPr = null;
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
					// Both cases use the xdr: prefix. The second child of the non-shape variants
					// has a different local name and falls to the default case.
					case "xdr:cNvPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cNvPr, reader);
						break;
					case "xdr:cNvSpPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cNvSpPr, reader);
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
	/// 描画オブジェクトの番号と名前 (xdr:cNvPr)
	/// </summary>
	internal class CT_cNvPr : XlsxBase {
		/// <summary>
		/// id and name identify the drawing object within the drawing part. They are stored as
		/// read, without conversion or checks for duplicates.
		/// </summary>
		internal XlsxBaseAttr id;
		internal XlsxBaseAttr name;
		internal XlsxBaseAttr descr;
		/// <summary>
		/// hidden, descr and title are optional; an absent attribute leaves its field null.
		/// </summary>
		internal XlsxBaseAttr hidden;
		internal XlsxBaseAttr title;

		public CT_cNvPr() {
		}

		public CT_cNvPr(XmlReader reader, XlsxBase parent) {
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
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
						break;
					case "descr":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.descr, reader);
						break;
					case "hidden":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hidden, reader);
						break;
					case "title":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.title, reader);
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
					// Children such as a:hlinkClick or a:extLst are not typed here and are kept
					// through AppendDefaultNodeList.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 図形の描画設定 (xdr:cNvSpPr)
	/// </summary>
	internal class CT_cNvSpPr : XlsxBase {
		/// <summary>
		/// txBox marks the shape as a text box. It is the only typed attribute; the rest go to
		/// LearnAttribute.
		/// </summary>
		internal XlsxBaseAttr txBox;

		public CT_cNvSpPr() {
		}

		public CT_cNvSpPr(XmlReader reader, XlsxBase parent) {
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
					case "txBox":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.txBox, reader);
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
					// Children such as a:spLocks have no field and go to the default list.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// グループの図形プロパティ (xdr:grpSpPr)
	/// </summary>
	internal class CT_grpSpPr : XlsxBase {
		/// <summary>
		/// bwMode is stored as read, like every attribute field in this file.
		/// </summary>
		internal XlsxBaseAttr bwMode;
		/// <summary>
		/// The group's transform. The typed off and ext cover only the outer box; a:chOff and
		/// a:chExt have no fields in CT_xfrm.
		/// </summary>
		internal CT_xfrm xfrm;

		public CT_grpSpPr() {
		}

		public CT_grpSpPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					xfrm = null;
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
					case "bwMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bwMode, reader);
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
					// Only a:xfrm is typed. Fill and effect children of a group's properties go to
					// the default list.
					case "a:xfrm":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.xfrm, reader);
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
	/// 図形プロパティ (xdr:spPr)。塗りつぶし・線・3D を型付きで持つ。
	/// </summary>
	internal class CT_spPr : XlsxBase {
		/// <summary>
		/// bwMode is the only typed attribute of spPr.
		/// </summary>
		internal XlsxBaseAttr bwMode;
		internal CT_xfrm xfrm;
		internal CT_prstGeom prstGeom;
		/// <summary>
		/// Typed as plain XlsxBase because a:noFill carries no content of its own.
		/// </summary>
		internal XlsxBase noFill;
		/// <summary>
		/// Each fill kind has its own field. A shape filled with a:pattFill or a:grpFill sets none
		/// of noFill, solidFill, gradFill or blipFill, because those elements go to the default
		/// list.
		/// </summary>
		internal CT_solidFill solidFill;
		internal CT_gradFill gradFill;
		internal CT_blipFill blipFill;
		internal CT_ln ln;
		internal CT_scene3d scene3d;
		/// <summary>
		/// scene3d and sp3d hold the 3D settings; effects such as a:effectLst have no field.
		/// </summary>
		internal CT_sp3d sp3d;

		public CT_spPr() {
		}

		public CT_spPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears every child reference; bwMode is an attribute and stays.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					xfrm = null;
					prstGeom = null;
					noFill = null;
					solidFill = null;
					gradFill = null;
					blipFill = null;
					ln = null;
					scene3d = null;
					sp3d = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lists custGeom, pattFill, grpFill, effectLst, effectDag and extLst, which have no field
		/// here and arrive through AppendDefaultNodeList.
		/// </summary>
		private static readonly string[] childOrder = {
			"xfrm", "custGeom", "prstGeom", "noFill", "solidFill", "gradFill", "blipFill", "pattFill", "grpFill", "ln",
			"effectLst", "effectDag", "scene3d", "sp3d", "extLst"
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
					case "bwMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bwMode, reader);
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
					// Children of xdr:spPr are DrawingML elements, so they are matched with the a:
					// prefix.
					case "a:xfrm":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.xfrm, reader);
						break;
					case "a:prstGeom":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.prstGeom, reader);
						break;
					case "a:noFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.noFill, reader);
						break;
					case "a:solidFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.solidFill, reader);
						break;
					case "a:gradFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.gradFill, reader);
						break;
					case "a:blipFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.blipFill, reader);
						break;
					case "a:ln":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ln, reader);
						break;
					case "a:scene3d":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.scene3d, reader);
						break;
					case "a:sp3d":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.sp3d, reader);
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
	/// 位置と大きさ (a:xfrm / xdr:xfrm)
	/// </summary>
	internal class CT_xfrm : XlsxBase {
		/// <summary>
		/// rot is in 60000ths of a degree, and flipH and flipV are boolean flags. All three are
		/// stored as read, not parsed.
		/// </summary>
		internal XlsxBaseAttr rot;
		internal XlsxBaseAttr flipH;
		internal XlsxBaseAttr flipV;
		/// <summary>
		/// off and ext are typed. For a group transform, a:chOff and a:chExt go to the default list
		/// even though ChildOrder names them.
		/// </summary>
		internal CT_point2D off;
		internal CT_positiveSize2D ext;

		public CT_xfrm() {
		}

		public CT_xfrm(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					off = null;
					ext = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// chOff and chExt appear here only for ordering; CT_xfrm has no fields for them.
		/// </summary>
		private static readonly string[] childOrder = {
			"off", "ext", "chOff", "chExt"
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
					case "rot":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rot, reader);
						break;
					case "flipH":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.flipH, reader);
						break;
					case "flipV":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.flipV, reader);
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
					case "a:off":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.off, reader);
						break;
					case "a:ext":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ext, reader);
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
	/// 既定の図形 (a:prstGeom)
	/// </summary>
	internal class CT_prstGeom : XlsxBase {
		/// <summary>
		/// prst is the preset geometry name, such as rect, stored as read.
		/// </summary>
		internal XlsxBaseAttr prst;
		/// <summary>
		/// The adjustment list. It is null when a:avLst is absent, and it is an empty node when
		/// a:avLst is written as an empty element.
		/// </summary>
		internal CT_avLst avLst;

		public CT_prstGeom() {
		}

		public CT_prstGeom(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					avLst = null;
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
					case "prst":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.prst, reader);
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
					// Only a:avLst is a typed child of the preset geometry.
					case "a:avLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.avLst, reader);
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
	/// 図形の調整値の一覧 (a:avLst)。mainNodeList に CT_gd が入る。
	/// </summary>
	internal class CT_avLst : XlsxBase {

		/// <summary>
		/// Holds no fields; its guides are read into the child array.
		/// </summary>
		public CT_avLst() {
		}

		public CT_avLst(XmlReader reader, XlsxBase parent) {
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
					// Each a:gd goes to the child array as a CT_gd, in document order.
					case "a:gd":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_gd>(reader);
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
	/// 図形の調整値 (a:gd)
	/// </summary>
	internal class CT_gd : XlsxBase {
		/// <summary>
		/// name and fmla are stored as text. fmla holds a guide formula such as "val 50000", and
		/// this code only stores it.
		/// </summary>
		internal XlsxBaseAttr name;
		internal XlsxBaseAttr fmla;

		public CT_gd() {
		}

		public CT_gd(XmlReader reader, XlsxBase parent) {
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
					case "name":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.name, reader);
						break;
					case "fmla":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fmla, reader);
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
					// A guide has no typed children.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 単色の塗りつぶし (a:solidFill)
	/// </summary>
	internal class CT_solidFill : XlsxBase {
		/// <summary>
		/// Only these three colour kinds are typed. A fill using a:prstClr, a:hslClr or a:scrgbClr
		/// leaves all three null, and its colour goes to the default list.
		/// </summary>
		internal CT_srgbClr srgbClr;
		internal CT_schemeClr schemeClr;
		internal CT_sysClr sysClr;

		public CT_solidFill() {
		}

		public CT_solidFill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					srgbClr = null;
					schemeClr = null;
					sysClr = null;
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
					// Each colour element fills its own field. When more than one kind is present,
					// each one fills its field.
					case "a:srgbClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.srgbClr, reader);
						break;
					case "a:schemeClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.schemeClr, reader);
						break;
					case "a:sysClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.sysClr, reader);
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
	/// RGBの色 (a:srgbClr)
	/// </summary>
	internal class CT_srgbClr : XlsxBase {
		/// <summary>
		/// val is the colour as six hex digits (RRGGBB), stored as text.
		/// </summary>
		internal XlsxBaseAttr val;
		/// <summary>
		/// Each modifier has its own single field. A modifier outside these six, such as a:hueMod,
		/// goes to the default list.
		/// </summary>
		internal CT_COMMON_has_val_only alpha;
		internal CT_COMMON_has_val_only lumMod;
		internal CT_COMMON_has_val_only lumOff;
		internal CT_COMMON_has_val_only shade;
		internal CT_COMMON_has_val_only tint;
		internal CT_COMMON_has_val_only satMod;

		public CT_srgbClr() {
		}

		public CT_srgbClr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					alpha = null;
					lumMod = null;
					lumOff = null;
					shade = null;
					tint = null;
					satMod = null;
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
					case "val":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.val, reader);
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
					// Modifiers are stored by name, not as a list, so code reading them sees each
					// kind at most through its own field.
					case "a:alpha":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.alpha, reader);
						break;
					case "a:lumMod":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lumMod, reader);
						break;
					case "a:lumOff":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lumOff, reader);
						break;
					case "a:shade":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.shade, reader);
						break;
					case "a:tint":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tint, reader);
						break;
					case "a:satMod":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.satMod, reader);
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
	/// テーマの色 (a:schemeClr)
	/// 内容 (val と色の変換) は a:srgbClr と同じ。
	/// </summary>
	internal class CT_schemeClr : CT_srgbClr {
		/// <summary>
		/// Inherits every field and GetElementData from CT_srgbClr. Here val holds a theme colour
		/// name such as accent1 instead of a hex value.
		/// </summary>
		public CT_schemeClr() {
		}

		/// <summary>
		/// base(reader, parent) performs the whole read, including SetParent and the inherited
		/// GetElementData. This type adds nothing to it.
		/// </summary>
		public CT_schemeClr(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// システムの色 (a:sysClr)
	/// </summary>
	internal class CT_sysClr : XlsxBase {
		/// <summary>
		/// val is the system colour name. This class is separate from CT_srgbClr because of this
		/// field set.
		/// </summary>
		internal XlsxBaseAttr val;
		/// <summary>
		/// lastClr is the hex colour last resolved for the system colour, stored as read.
		/// </summary>
		internal XlsxBaseAttr lastClr;
		internal CT_COMMON_has_val_only alpha;
		internal CT_COMMON_has_val_only lumMod;
		internal CT_COMMON_has_val_only lumOff;
		internal CT_COMMON_has_val_only shade;
		internal CT_COMMON_has_val_only tint;
		internal CT_COMMON_has_val_only satMod;

		public CT_sysClr() {
		}

		public CT_sysClr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears only the six modifier references; val and lastClr stay.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					alpha = null;
					lumMod = null;
					lumOff = null;
					shade = null;
					tint = null;
					satMod = null;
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
					case "val":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.val, reader);
						break;
					case "lastClr":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lastClr, reader);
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
					case "a:alpha":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.alpha, reader);
						break;
					case "a:lumMod":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lumMod, reader);
						break;
					case "a:lumOff":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lumOff, reader);
						break;
					case "a:shade":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.shade, reader);
						break;
					case "a:tint":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tint, reader);
						break;
					case "a:satMod":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.satMod, reader);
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
	/// グラデーション (a:gradFill)
	/// </summary>
	internal class CT_gradFill : XlsxBase {
		/// <summary>
		/// flip and rotWithShape are stored as read.
		/// </summary>
		internal XlsxBaseAttr flip;
		internal XlsxBaseAttr rotWithShape;
		/// <summary>
		/// The gradient stops. They are null when a:gsLst is absent.
		/// </summary>
		internal CT_gsLst gsLst;
		/// <summary>
		/// A gradient uses either a:lin or a:path; the one that is absent stays null.
		/// </summary>
		internal CT_lin lin;
		internal CT_path path;
		internal CT_tileRect tileRect;

		public CT_gradFill() {
		}

		public CT_gradFill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					gsLst = null;
					lin = null;
					path = null;
					tileRect = null;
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
					case "flip":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.flip, reader);
						break;
					case "rotWithShape":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rotWithShape, reader);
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
					// gsLst, lin, path and tileRect each fill one field; anything else goes to the
					// default list.
					case "a:gsLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.gsLst, reader);
						break;
					case "a:lin":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lin, reader);
						break;
					case "a:path":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.path, reader);
						break;
					case "a:tileRect":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tileRect, reader);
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
	/// グラデーションの分岐点の一覧 (a:gsLst)。mainNodeList に CT_gs が入る。
	/// </summary>
	internal class CT_gsLst : XlsxBase {

		public CT_gsLst() {
		}

		public CT_gsLst(XmlReader reader, XlsxBase parent) {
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
					// Each a:gs is added to the child array as a CT_gs, so the stops keep their
					// document order.
					case "a:gs":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_gs>(reader);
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
	/// グラデーションの分岐点 (a:gs)
	/// </summary>
	internal class CT_gs : XlsxBase {
		/// <summary>
		/// pos is the stop position from 0 to 100000, in thousandths of a percent, stored as text.
		/// </summary>
		internal XlsxBaseAttr pos;
		/// <summary>
		/// Only srgbClr and schemeClr are typed. A stop that uses a:sysClr or a:prstClr has both
		/// fields null.
		/// </summary>
		internal CT_srgbClr srgbClr;
		internal CT_schemeClr schemeClr;

		public CT_gs() {
		}

		public CT_gs(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					srgbClr = null;
					schemeClr = null;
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
					case "pos":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pos, reader);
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
					// The two colour cases share their types with solidFill, so modifiers inside a
					// stop are read the same way.
					switch (reader.Name) {
					case "a:srgbClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.srgbClr, reader);
						break;
					case "a:schemeClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.schemeClr, reader);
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
	/// 線形のグラデーション (a:lin)
	/// </summary>
	internal class CT_lin : XlsxBase {
		/// <summary>
		/// ang is the gradient angle in 60000ths of a degree, and scaled is a boolean flag; both
		/// are text.
		/// </summary>
		internal XlsxBaseAttr ang;
		internal XlsxBaseAttr scaled;

		public CT_lin() {
		}

		public CT_lin(XmlReader reader, XlsxBase parent) {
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
					case "ang":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.ang, reader);
						break;
					case "scaled":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.scaled, reader);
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
	/// パスのグラデーション (a:path)
	/// </summary>
	internal class CT_path : XlsxBase {
		/// <summary>
		/// path names the path shape (circle, rect or shape), stored as read.
		/// </summary>
		internal XlsxBaseAttr path;
		/// <summary>
		/// a:fillToRect is read into CT_tileRect because it has the same l, t, r and b attributes.
		/// </summary>
		internal CT_tileRect fillToRect;

		public CT_path() {
		}

		public CT_path(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					fillToRect = null;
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
					case "path":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.path, reader);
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
					case "a:fillToRect":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fillToRect, reader);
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
	/// 矩形 (a:tileRect / a:fillToRect)
	/// </summary>
	internal class CT_tileRect : XlsxBase {
		/// <summary>
		/// The edge offsets, in thousandths of a percent and possibly negative, stored as text. Any
		/// attribute that is absent leaves its field null.
		/// </summary>
		internal XlsxBaseAttr l;
		internal XlsxBaseAttr t;
		internal XlsxBaseAttr r;
		internal XlsxBaseAttr b;

		public CT_tileRect() {
		}

		public CT_tileRect(XmlReader reader, XlsxBase parent) {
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
					case "l":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.l, reader);
						break;
					case "t":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.t, reader);
						break;
					case "r":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r, reader);
						break;
					case "b":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.b, reader);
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
	/// 画像の塗りつぶし (a:blipFill / xdr:blipFill)
	/// </summary>
	internal class CT_blipFill : XlsxBase {
		/// <summary>
		/// dpi and rotWithShape are stored as read.
		/// </summary>
		internal XlsxBaseAttr dpi;
		internal XlsxBaseAttr rotWithShape;
		/// <summary>
		/// blip is the image reference. tile is set only when the image is tiled; a stretched image
		/// has a:stretch, which goes to the default list.
		/// </summary>
		internal CT_blip blip;
		internal CT_tile tile;

		public CT_blipFill() {
		}

		public CT_blipFill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					blip = null;
					tile = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// srcRect and stretch are listed for ordering only; they have no field in CT_blipFill.
		/// </summary>
		private static readonly string[] childOrder = {
			"blip", "srcRect", "tile", "stretch"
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
					case "dpi":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.dpi, reader);
						break;
					case "rotWithShape":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rotWithShape, reader);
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
					// Matched with the a: prefix, because blip and tile are DrawingML children
					// even when the parent is xdr:blipFill, as in a picture.
					case "a:blip":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.blip, reader);
						break;
					case "a:tile":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tile, reader);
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
	/// 画像の参照 (a:blip)。r_embed は r:embed (リレーションの Id)。
	/// </summary>
	internal class CT_blip : XlsxBase {
		/// <summary>
		/// Matched as the literal "r:embed". A file that binds the relationships namespace to
		/// another prefix leaves r_embed null, and the attribute goes to LearnAttribute instead.
		/// </summary>
		internal XlsxBaseAttr r_embed;
		/// <summary>
		/// r:link refers to an external image, under the same literal-prefix rule as r:embed.
		/// </summary>
		internal XlsxBaseAttr r_link;
		internal XlsxBaseAttr cstate;

		public CT_blip() {
		}

		public CT_blip(XmlReader reader, XlsxBase parent) {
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
					// Attribute names here include their prefix, which is why the r: cases are
					// written out in full.
					case "r:embed":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_embed, reader);
						break;
					case "r:link":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r_link, reader);
						break;
					case "cstate":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cstate, reader);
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
					// Effects and a:extLst inside the blip are not typed and go to
					// AppendDefaultNodeList.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 画像の並べ方 (a:tile)
	/// </summary>
	internal class CT_tile : XlsxBase {
		/// <summary>
		/// The tile offsets, scales, flip and alignment, all stored as text. tx and ty are in EMU,
		/// and sx and sy are in thousandths of a percent.
		/// </summary>
		internal XlsxBaseAttr tx;
		internal XlsxBaseAttr ty;
		internal XlsxBaseAttr sx;
		internal XlsxBaseAttr sy;
		internal XlsxBaseAttr flip;
		internal XlsxBaseAttr algn;

		public CT_tile() {
		}

		public CT_tile(XmlReader reader, XlsxBase parent) {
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
					case "tx":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tx, reader);
						break;
					case "ty":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.ty, reader);
						break;
					case "sx":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sx, reader);
						break;
					case "sy":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sy, reader);
						break;
					case "flip":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.flip, reader);
						break;
					case "algn":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.algn, reader);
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
	/// 線 (a:ln)
	/// </summary>
	internal class CT_ln : XlsxBase {
		/// <summary>
		/// w is the line width in EMU. cap, cmpd and algn are enumeration names; all four are
		/// stored as text.
		/// </summary>
		internal XlsxBaseAttr w;
		internal XlsxBaseAttr cap;
		internal XlsxBaseAttr cmpd;
		internal XlsxBaseAttr algn;
		/// <summary>
		/// Typed as plain XlsxBase because a:noFill has no content.
		/// </summary>
		internal XlsxBase noFill;
		internal CT_solidFill solidFill;
		internal CT_gradFill gradFill;
		/// <summary>
		/// a:prstDash has only a val attribute, so it shares CT_COMMON_has_val_only with the colour
		/// modifiers.
		/// </summary>
		internal CT_COMMON_has_val_only prstDash;
		internal CT_lineEnd headEnd;
		internal CT_lineEnd tailEnd;

		public CT_ln() {
		}

		public CT_ln(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					noFill = null;
					solidFill = null;
					gradFill = null;
					prstDash = null;
					headEnd = null;
					tailEnd = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lists pattFill, custDash, round, bevel, miter and extLst, which have no field. Line join
		/// settings therefore go to the default list.
		/// </summary>
		private static readonly string[] childOrder = {
			"noFill", "solidFill", "gradFill", "pattFill", "prstDash", "custDash", "round", "bevel", "miter", "headEnd",
			"tailEnd", "extLst"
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
					case "w":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.w, reader);
						break;
					case "cap":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cap, reader);
						break;
					case "cmpd":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cmpd, reader);
						break;
					case "algn":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.algn, reader);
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
					// Each line child fills one field. A line filled with a:pattFill sets none of
					// noFill, solidFill or gradFill.
					switch (reader.Name) {
					case "a:noFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.noFill, reader);
						break;
					case "a:solidFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.solidFill, reader);
						break;
					case "a:gradFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.gradFill, reader);
						break;
					case "a:prstDash":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.prstDash, reader);
						break;
					case "a:headEnd":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.headEnd, reader);
						break;
					case "a:tailEnd":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tailEnd, reader);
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
	/// 線の端 (a:headEnd / a:tailEnd)
	/// </summary>
	internal class CT_lineEnd : XlsxBase {
		/// <summary>
		/// type, w and len describe the arrowhead as enumeration names, stored as text.
		/// </summary>
		internal XlsxBaseAttr type;
		internal XlsxBaseAttr w;
		internal XlsxBaseAttr len;

		public CT_lineEnd() {
		}

		public CT_lineEnd(XmlReader reader, XlsxBase parent) {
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
					case "type":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.type, reader);
						break;
					case "w":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.w, reader);
						break;
					case "len":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.len, reader);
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
	/// 3Dの配置 (a:scene3d)
	/// </summary>
	internal class CT_scene3d : XlsxBase {
		/// <summary>
		/// Both children are typed; a:backdrop and a:extLst go to the default list.
		/// </summary>
		internal CT_camera camera;
		internal CT_lightRig lightRig;

		public CT_scene3d() {
		}

		public CT_scene3d(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					camera = null;
					lightRig = null;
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
					case "a:camera":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.camera, reader);
						break;
					case "a:lightRig":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lightRig, reader);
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
	/// カメラ (a:camera)
	/// </summary>
	internal class CT_camera : XlsxBase {
		/// <summary>
		/// prst is the camera preset name, fov the field of view and zoom the zoom factor, all
		/// stored as text.
		/// </summary>
		internal XlsxBaseAttr prst;
		internal XlsxBaseAttr fov;
		internal XlsxBaseAttr zoom;
		/// <summary>
		/// Shares CT_rot with the light rig.
		/// </summary>
		internal CT_rot rot;

		public CT_camera() {
		}

		public CT_camera(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					rot = null;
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
					case "prst":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.prst, reader);
						break;
					case "fov":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fov, reader);
						break;
					case "zoom":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.zoom, reader);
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
					case "a:rot":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rot, reader);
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
	/// 光源 (a:lightRig)
	/// </summary>
	internal class CT_lightRig : XlsxBase {
		/// <summary>
		/// rig is the light preset name and dir its direction, both stored as text.
		/// </summary>
		internal XlsxBaseAttr rig;
		internal XlsxBaseAttr dir;
		/// <summary>
		/// The same CT_rot type as the camera's rotation.
		/// </summary>
		internal CT_rot rot;

		public CT_lightRig() {
		}

		public CT_lightRig(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					rot = null;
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
					case "rig":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rig, reader);
						break;
					case "dir":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.dir, reader);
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
					case "a:rot":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rot, reader);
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
	/// 3Dの回転 (a:rot)
	/// </summary>
	internal class CT_rot : XlsxBase {
		/// <summary>
		/// lat, lon and rev are angles in 60000ths of a degree, stored as text.
		/// </summary>
		internal XlsxBaseAttr lat;
		internal XlsxBaseAttr lon;
		internal XlsxBaseAttr rev;

		public CT_rot() {
		}

		public CT_rot(XmlReader reader, XlsxBase parent) {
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
					case "lat":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lat, reader);
						break;
					case "lon":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lon, reader);
						break;
					case "rev":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rev, reader);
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
	/// 3Dの書式 (a:sp3d)
	/// </summary>
	internal class CT_sp3d : XlsxBase {
		/// <summary>
		/// z, extrusionH and contourW are in EMU; prstMaterial is a material name. All four are
		/// stored as text.
		/// </summary>
		internal XlsxBaseAttr z;
		internal XlsxBaseAttr extrusionH;
		internal XlsxBaseAttr contourW;
		internal XlsxBaseAttr prstMaterial;
		/// <summary>
		/// Top and bottom bevels share CT_bevel. Colour children such as a:extrusionClr go to the
		/// default list.
		/// </summary>
		internal CT_bevel bevelT;
		internal CT_bevel bevelB;

		public CT_sp3d() {
		}

		public CT_sp3d(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					bevelT = null;
					bevelB = null;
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
					case "z":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.z, reader);
						break;
					case "extrusionH":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.extrusionH, reader);
						break;
					case "contourW":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.contourW, reader);
						break;
					case "prstMaterial":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.prstMaterial, reader);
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
					case "a:bevelT":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bevelT, reader);
						break;
					case "a:bevelB":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bevelB, reader);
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
	/// 面取り (a:bevelT / a:bevelB)
	/// </summary>
	internal class CT_bevel : XlsxBase {
		/// <summary>
		/// w and h are in EMU, and prst is the bevel preset name.
		/// </summary>
		internal XlsxBaseAttr w;
		internal XlsxBaseAttr h;
		internal XlsxBaseAttr prst;

		public CT_bevel() {
		}

		public CT_bevel(XmlReader reader, XlsxBase parent) {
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
					case "w":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.w, reader);
						break;
					case "h":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.h, reader);
						break;
					case "prst":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.prst, reader);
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
	/// 図形のスタイル (xdr:style)。4つの参照はどれも CT_lnRef。
	/// </summary>
	internal class CT_style : XlsxBase {
		/// <summary>
		/// All four fields use CT_lnRef, because each element has an idx attribute and an optional
		/// colour child. For fontRef, idx holds a font collection name such as minor rather than a
		/// number.
		/// </summary>
		internal CT_lnRef lnRef;
		internal CT_lnRef fillRef;
		internal CT_lnRef effectRef;
		internal CT_lnRef fontRef;

		public CT_style() {
		}

		public CT_style(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					lnRef = null;
					fillRef = null;
					effectRef = null;
					fontRef = null;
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
					// Each reference fills its own field, even though all four share the CT_lnRef
					// type.
					switch (reader.Name) {
					case "a:lnRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lnRef, reader);
						break;
					case "a:fillRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fillRef, reader);
						break;
					case "a:effectRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.effectRef, reader);
						break;
					case "a:fontRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fontRef, reader);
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
	/// スタイルの参照 (a:lnRef / fillRef / effectRef / fontRef)
	/// </summary>
	internal class CT_lnRef : XlsxBase {
		/// <summary>
		/// idx is kept as text, since fontRef puts a name here where the others put a number.
		/// </summary>
		internal XlsxBaseAttr idx;
		/// <summary>
		/// Only these three colour kinds are typed; a:sysClr or a:prstClr inside a reference goes
		/// to the default list.
		/// </summary>
		internal CT_scrgbClr scrgbClr;
		internal CT_schemeClr schemeClr;
		internal CT_srgbClr srgbClr;

		public CT_lnRef() {
		}

		public CT_lnRef(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					scrgbClr = null;
					schemeClr = null;
					srgbClr = null;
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
					case "idx":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.idx, reader);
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
					// a:schemeClr is read by CT_schemeClr, which uses the CT_srgbClr parsing, so
					// its modifiers land in the inherited fields.
					switch (reader.Name) {
					case "a:scrgbClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.scrgbClr, reader);
						break;
					case "a:schemeClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.schemeClr, reader);
						break;
					case "a:srgbClr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.srgbClr, reader);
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
	/// RGB (パーセント) の色 (a:scrgbClr)
	/// </summary>
	internal class CT_scrgbClr : XlsxBase {
		/// <summary>
		/// r, g and b are in thousandths of a percent, stored as text.
		/// </summary>
		internal XlsxBaseAttr r;
		internal XlsxBaseAttr g;
		internal XlsxBaseAttr b;

		public CT_scrgbClr() {
		}

		public CT_scrgbClr(XmlReader reader, XlsxBase parent) {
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
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.r, reader);
						break;
					case "g":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.g, reader);
						break;
					case "b":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.b, reader);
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
	/// 図形の文字列 (xdr:txBody)。mainNodeList に段落 (CT_p) が入る。
	/// </summary>
	internal class CT_txBody : XlsxBase {
		/// <summary>
		/// bodyPr holds the layout attributes. The paragraphs are not in a field; they are in the
		/// child array.
		/// </summary>
		internal CT_bodyPr bodyPr;
		/// <summary>
		/// Typed as plain XlsxBase because the list style is not inspected here.
		/// </summary>
		internal XlsxBase lstStyle;

		public CT_txBody() {
		}

		public CT_txBody(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					bodyPr = null;
					lstStyle = null;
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
					case "a:bodyPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.bodyPr, reader);
						break;
					case "a:lstStyle":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lstStyle, reader);
						break;
					// Each a:p becomes a CT_p in document order. Copy and ChangeString cast these
					// entries back to CT_p.
					case "a:p":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_p>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// 文字列の複写（段落も複写する）
		internal void Copy(CT_txBody source) {
			// After base.Copy, mainNodeList is cleared and refilled with new paragraphs parented
			// to this body, so the two bodies share no CT_p.
			base.Copy(source);
			mainNodeList.Clear();
			// The foreach casts each entry to CT_p, so source.mainNodeList must hold only
			// paragraphs; any other entry throws InvalidCastException.
			foreach (CT_p sourceP in source.mainNodeList) {
				CT_p p = new CT_p();
				p.SetParent(this, null);
				p.CopyParagraph(sourceP);
				mainNodeList.Add(p);
			}
		}

		/// <summary>
		/// 文字列を入れ替える。最初の段落と最初の文字列の書式を使い、改行ごとに段落を分ける。
		/// </summary>
		internal bool ChangeString(string text) {
			// The cast throws if the first child is not a CT_p. A body with no first child returns
			// false and is left unchanged.
			CT_p firstP = (CT_p)GetFirstChild();
			if (firstP == null) {
				return false;
			}
			// The first child of the first paragraph is the formatting template. as gives null
			// when it is not a CT_r; a CT_fld, or an a:br read into CT_r, still passes this cast.
			CT_r firstR = firstP.GetFirstChild() as CT_r;
			// Null becomes "", CRLF is folded to LF, then the text is split on LF. "A\r\nB" gives
			// ["A","B"], "A\n" gives ["A",""] and null gives [""], so at least one paragraph is
			// written. A lone CR is not a separator and stays in the text.
			string[] lines = (text != null ? text : "").Replace("\r\n", "\n").Split('\n');

			// firstP and firstR were captured above, so they stay usable as templates after the
			// list is cleared. Every existing paragraph, including runs after the first, is
			// removed.
			mainNodeList.Clear();
			foreach (string line in lines) {
				CT_p p = new CT_p();
				p.SetParent(this, null);
				// Each new paragraph takes firstP's data through XlsxBase.Copy, not CopyParagraph.
				p.Copy(firstP);
				CT_r r = new CT_r();
				r.SetParent(p, "a:r");
				// The exact type check excludes CT_fld, so a field's formatting is never used as
				// the template; the new run then starts with rPr null.
				if (firstR != null && firstR.GetType() == typeof(CT_r)) {
					r.Copy(firstR);
					// Set after Copy so the run is written as a:r, even when the template was an
					// a:br element, which is also read into CT_r.
					r.nodeName = "a:r";
				}
				// A run without a:t, such as one copied from an a:br, gets a new a:t child so the
				// line text has a place to go.
				if (r.t == null) {
					r.t = r.CreateChild<CT_v>("a:t");
				}
				// The line is stored as given, and an empty line leaves an empty a:t.
				r.t.nodeValue = line;
				p.mainNodeList.Add(r);
				mainNodeList.Add(p);
			}
			// SetModify is called once, after every paragraph is built. For example, "A\r\nB"
			// leaves two paragraphs, each a copy of firstP with one run holding "A" or "B".
			SetModify();
			return true;
		}
	}

	/// <summary>
	/// 文字列の配置 (a:bodyPr)
	/// </summary>
	internal class CT_bodyPr : XlsxBase {
		/// <summary>
		/// Layout attributes of the text body, all stored as text. rot is in 60000ths of a degree.
		/// </summary>
		internal XlsxBaseAttr rot;
		internal XlsxBaseAttr spcFirstLastPara;
		internal XlsxBaseAttr vertOverflow;
		internal XlsxBaseAttr horzOverflow;
		internal XlsxBaseAttr vert;
		internal XlsxBaseAttr wrap;
		/// <summary>
		/// The four insets are in EMU.
		/// </summary>
		internal XlsxBaseAttr lIns;
		internal XlsxBaseAttr tIns;
		internal XlsxBaseAttr rIns;
		internal XlsxBaseAttr bIns;
		internal XlsxBaseAttr numCol;
		internal XlsxBaseAttr spcCol;
		internal XlsxBaseAttr rtlCol;
		internal XlsxBaseAttr fromWordArt;
		internal XlsxBaseAttr anchor;
		internal XlsxBaseAttr anchorCtr;
		internal XlsxBaseAttr forceAA;
		internal XlsxBaseAttr upright;
		internal XlsxBaseAttr compatLnSpc;

		public CT_bodyPr() {
		}

		public CT_bodyPr(XmlReader reader, XlsxBase parent) {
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
					case "rot":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rot, reader);
						break;
					case "spcFirstLastPara":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.spcFirstLastPara, reader);
						break;
					case "vertOverflow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.vertOverflow, reader);
						break;
					case "horzOverflow":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.horzOverflow, reader);
						break;
					case "vert":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.vert, reader);
						break;
					case "wrap":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.wrap, reader);
						break;
					case "lIns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lIns, reader);
						break;
					case "tIns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.tIns, reader);
						break;
					case "rIns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rIns, reader);
						break;
					case "bIns":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bIns, reader);
						break;
					case "numCol":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.numCol, reader);
						break;
					case "spcCol":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.spcCol, reader);
						break;
					case "rtlCol":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rtlCol, reader);
						break;
					case "fromWordArt":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fromWordArt, reader);
						break;
					case "anchor":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.anchor, reader);
						break;
					case "anchorCtr":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.anchorCtr, reader);
						break;
					case "forceAA":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.forceAA, reader);
						break;
					case "upright":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.upright, reader);
						break;
					case "compatLnSpc":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.compatLnSpc, reader);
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
				// Autofit children such as a:spAutoFit or a:normAutofit are not typed and go to
				// the default list.
				if (reader.NodeType == XmlNodeType.Element) {
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 段落 (a:p)。文字列 (a:r / a:fld / a:br) は mainNodeList に CT_r として入る。
	/// </summary>
	internal class CT_p : XlsxBase {
		/// <summary>
		/// Paragraph properties, read from a:pPr.
		/// </summary>
		internal CT_pPr pPr;
		/// <summary>
		/// The formatting of the paragraph mark, read from a:endParaRPr.
		/// </summary>
		internal CT_rPr endParaRPr;

		public CT_p() {
		}

		public CT_p(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					pPr = null;
					endParaRPr = null;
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
					case "a:pPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.pPr, reader);
						break;
					case "a:r":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_r>(reader);
						break;
					// A line break is read into CT_r as well. Every entry in the child array is
					// therefore a CT_r or a subclass of it, which CopyParagraph's cast relies on.
					case "a:br":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_r>(reader);
						break;
					// a:fld is read into CT_fld, a subclass of CT_r, so fields sit in the same
					// list as runs and breaks.
					case "a:fld":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_fld>(reader);
						break;
					case "a:endParaRPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.endParaRPr, reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// 段落の複写（文字列も複写する）
		internal void CopyParagraph(CT_p source) {
			// Copy runs first, then mainNodeList is rebuilt with new run objects, so the copy
			// shares no CT_r with the source.
			Copy(source);
			mainNodeList.Clear();
			// The foreach casts every entry to CT_r. This holds for a:r, a:br and a:fld, which
			// GetElementData reads into CT_r or CT_fld.
			foreach (CT_r sourceR in source.mainNodeList) {
				// CreateInstance on the runtime type keeps a CT_fld a CT_fld. It needs a public
				// parameterless constructor, which both CT_r and CT_fld have.
				CT_r r = (CT_r)Activator.CreateInstance(sourceR.GetType());
				r.SetParent(this, null);
				r.Copy(sourceR);
				mainNodeList.Add(r);
			}
		}
	}

	/// <summary>
	/// 段落の書式 (a:pPr)
	/// </summary>
	internal class CT_pPr : XlsxBase {
		/// <summary>
		/// Paragraph attributes, stored as text. marL, marR and indent are in EMU.
		/// </summary>
		internal XlsxBaseAttr algn;
		internal XlsxBaseAttr marL;
		internal XlsxBaseAttr marR;
		internal XlsxBaseAttr lvl;
		internal XlsxBaseAttr indent;
		internal XlsxBaseAttr defTabSz;
		internal XlsxBaseAttr rtl;
		internal XlsxBaseAttr eaLnBrk;
		internal XlsxBaseAttr fontAlgn;
		internal XlsxBaseAttr latinLnBrk;
		internal XlsxBaseAttr hangingPunct;
		/// <summary>
		/// Default run formatting for the paragraph, read from a:defRPr into the same CT_rPr type
		/// that runs use.
		/// </summary>
		internal CT_rPr defRPr;

		public CT_pPr() {
		}

		public CT_pPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					defRPr = null;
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
					case "algn":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.algn, reader);
						break;
					case "marL":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.marL, reader);
						break;
					case "marR":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.marR, reader);
						break;
					case "lvl":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lvl, reader);
						break;
					case "indent":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.indent, reader);
						break;
					case "defTabSz":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.defTabSz, reader);
						break;
					case "rtl":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rtl, reader);
						break;
					case "eaLnBrk":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.eaLnBrk, reader);
						break;
					case "fontAlgn":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.fontAlgn, reader);
						break;
					case "latinLnBrk":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.latinLnBrk, reader);
						break;
					case "hangingPunct":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.hangingPunct, reader);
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
					case "a:defRPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.defRPr, reader);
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
	/// 文字列 (a:r / a:br)
	/// </summary>
	internal class CT_r : XlsxBase {
		/// <summary>
		/// rPr is the run's formatting and t its text. For an a:br, t stays null, which
		/// ChangeString handles by creating a:t.
		/// </summary>
		internal CT_rPr rPr;
		/// <summary>
		/// The text node. Its nodeValue is what ChangeString sets for each line.
		/// </summary>
		internal CT_v t;

		public CT_r() {
		}

		public CT_r(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					rPr = null;
					t = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The run's child order, without prefixes: formatting before text.
		/// </summary>
		private static readonly string[] childOrder = {
			"rPr", "t"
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
					// Only a:rPr and a:t are typed; any other child of a run goes to the default
					// list.
					case "a:rPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rPr, reader);
						break;
					case "a:t":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.t, reader);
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
	/// フィールド (a:fld)
	/// </summary>
	internal class CT_fld : CT_r {
		/// <summary>
		/// id and type of the field, stored as text. They come in addition to the inherited rPr and
		/// t.
		/// </summary>
		internal XlsxBaseAttr id;
		internal XlsxBaseAttr type;
		/// <summary>
		/// A field can carry paragraph properties, which a plain run cannot.
		/// </summary>
		internal CT_pPr pPr;

		public CT_fld() {
		}

		/// <summary>
		/// Calls the parameterless CT_r constructor implicitly, then sets the parent and reads. The
		/// virtual call reaches this class's GetElementData override.
		/// </summary>
		public CT_fld(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					pPr = null;
				}
			}
			base.Dispose(disposing);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// Overrides the CT_r reader so that id, type and a:pPr are also typed.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					switch (reader.Name) {
					case "id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.id, reader);
						break;
					case "type":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.type, reader);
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
					case "a:rPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rPr, reader);
						break;
					// This case is the only difference from CT_r's child handling.
					case "a:pPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.pPr, reader);
						break;
					case "a:t":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.t, reader);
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
	/// 文字の書式 (a:rPr / a:defRPr / a:endParaRPr)
	/// </summary>
	internal class CT_rPr : XlsxBase {
		/// <summary>
		/// Run formatting attributes, all stored as text. b, i and the other flags are not
		/// converted to booleans.
		/// </summary>
		internal XlsxBaseAttr kumimoji;
		internal XlsxBaseAttr lang;
		internal XlsxBaseAttr altLang;
		/// <summary>
		/// sz is the font size in hundredths of a point; for example, 1100 means 11 pt.
		/// </summary>
		internal XlsxBaseAttr sz;
		internal XlsxBaseAttr b;
		internal XlsxBaseAttr i;
		internal XlsxBaseAttr u;
		internal XlsxBaseAttr strike;
		internal XlsxBaseAttr kern;
		internal XlsxBaseAttr cap;
		internal XlsxBaseAttr spc;
		internal XlsxBaseAttr normalizeH;
		internal XlsxBaseAttr baseline;
		internal XlsxBaseAttr noProof;
		internal XlsxBaseAttr dirty;
		internal XlsxBaseAttr err;
		internal XlsxBaseAttr smtClean;
		internal XlsxBaseAttr smtId;
		internal XlsxBaseAttr bmk;
		/// <summary>
		/// Outline, fill and the three script fonts. A run filled with a:gradFill or a:noFill
		/// leaves solidFill null.
		/// </summary>
		internal CT_ln ln;
		internal CT_solidFill solidFill;
		internal CT_textFont latin;
		internal CT_textFont ea;
		internal CT_textFont cs;

		public CT_rPr() {
		}

		public CT_rPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					ln = null;
					solidFill = null;
					latin = null;
					ea = null;
					cs = null;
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
					case "kumimoji":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.kumimoji, reader);
						break;
					case "lang":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.lang, reader);
						break;
					case "altLang":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.altLang, reader);
						break;
					case "sz":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.sz, reader);
						break;
					case "b":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.b, reader);
						break;
					case "i":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.i, reader);
						break;
					case "u":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.u, reader);
						break;
					case "strike":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.strike, reader);
						break;
					case "kern":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.kern, reader);
						break;
					case "cap":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.cap, reader);
						break;
					case "spc":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.spc, reader);
						break;
					case "normalizeH":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.normalizeH, reader);
						break;
					case "baseline":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.baseline, reader);
						break;
					case "noProof":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.noProof, reader);
						break;
					case "dirty":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.dirty, reader);
						break;
					case "err":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.err, reader);
						break;
					case "smtClean":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.smtClean, reader);
						break;
					case "smtId":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.smtId, reader);
						break;
					case "bmk":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.bmk, reader);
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
					// Each child fills one field. Effects and highlight go to the default list.
					switch (reader.Name) {
					case "a:ln":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ln, reader);
						break;
					case "a:solidFill":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.solidFill, reader);
						break;
					case "a:latin":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.latin, reader);
						break;
					case "a:ea":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ea, reader);
						break;
					case "a:cs":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.cs, reader);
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
	/// フォント (a:latin / a:ea / a:cs)
	/// </summary>
	internal class CT_textFont : XlsxBase {
		/// <summary>
		/// typeface is the font name. panose, pitchFamily and charset are stored as text.
		/// </summary>
		internal XlsxBaseAttr typeface;
		internal XlsxBaseAttr panose;
		internal XlsxBaseAttr pitchFamily;
		internal XlsxBaseAttr charset;

		public CT_textFont() {
		}

		public CT_textFont(XmlReader reader, XlsxBase parent) {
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
					case "typeface":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.typeface, reader);
						break;
					case "panose":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.panose, reader);
						break;
					case "pitchFamily":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.pitchFamily, reader);
						break;
					case "charset":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.charset, reader);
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
					// A font element has no typed children, so any child is handed to
					// AppendDefaultNodeList.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}
}
