/*
 * Chart-part element classes for shape and text properties, the plot area, axes, chart groups,
 * text runs and fields, fills, colours, fonts, soft edges, layout and style walls. Each class with
 * its own GetElementData follows one shape. Attributes come first, read either into typed
 * attribute fields or through LearnAttribute. Child elements are then matched by qualified name
 * into typed fields, with repeated children sent through the array path. Unknown children go to
 * AppendDefaultNodeList, except in spPr, which hands them to its base handler. Reader constructors
 * set the parent before parsing, and Dispose releases child fields before calling the base.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// グラフの図形プロパティ (c:spPr)。塗りつぶしは XlsxChartBase のフィールドに入る。
	/// </summary>
	internal class CT_CHART_spPr : XlsxChartBase {
		/// <summary>
		/// Only a:ln and a:effectLst get fields here. Every other child, fills included, is passed
		/// to GetElementDataBaseChild of XlsxChartBase rather than to AppendDefaultNodeList.
		/// </summary>
		internal CT_CHART_ln ln;
		internal CT_CHART_effectLst effectLst;

		public CT_CHART_spPr() {
		}

		/// <summary>
		/// SetParent runs before GetElementData, so the parent link is already in place while the
		/// children are read.
		/// </summary>
		public CT_CHART_spPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Dispose clears only the two fields declared here and leaves the rest to the base class.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					ln = null;
					effectLst = null;
				}
			}
			base.Dispose(disposing);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// SetOriginalNodeName is called while the reader is still on the element. After the
			// attributes are read, MoveToElement returns the reader to the element. Without it,
			// IsEmptyElement would be asked on an attribute node and would report false, and a
			// self-closing element would send the loop into the following siblings.
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				reader.MoveToElement();
			}
			// A self-closing element has no children and no end tag, so returning here stops the
			// loop from reading past it.
			if (reader.IsEmptyElement) {
				return true;
			}
			// The loop ends at the first EndElement. That is this element's own end tag only if
			// each child handler leaves the reader at the end of the child it parsed.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					// Matching uses the prefixed name, so these children must use the a: prefix.
					// Any other prefix, even for the same namespace, falls to the base-class
					// handler.
					case "a:ln":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.ln, reader);
						break;
					case "a:effectLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.effectLst, reader);
						break;
					default:
						GetElementDataBaseChild(reader);
						break;
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// グラフの文字の書式 (c:txPr)
	/// </summary>
	internal class CT_CHART_txPr : XlsxBase {
		/// <summary>
		/// lstStyle is held as a plain XlsxBase, so its content has no typed fields; bodyPr and p
		/// are typed.
		/// </summary>
		internal CT_CHART_bodyPr bodyPr;
		internal XlsxBase lstStyle;
		internal CT_CHART_p p;

		public CT_CHART_txPr() {
		}

		public CT_CHART_txPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					bodyPr = null;
					lstStyle = null;
					p = null;
				}
			}
			base.Dispose(disposing);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			// Same parse shape as CT_CHART_spPr, except that unknown children go to
			// AppendDefaultNodeList instead of a base-class handler.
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
					case "a:p":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.p, reader);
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
	/// プロットエリア (c:plotArea)。グラフの種類と軸は mainNodeList に入る。
	/// </summary>
	internal class CT_CHART_plotArea : XlsxBase {
		/// <summary>
		/// Chart groups and axes are repeated siblings, so they go through the array path into
		/// mainNodeList. layout, dTable, spPr and extLst each have a single field.
		/// </summary>
		internal CT_CHART_layout layout;
		internal CT_CHART_dTable dTable;
		internal CT_CHART_spPr spPr;
		internal CT_CHART_extLst extLst;

		public CT_CHART_plotArea() {
		}

		public CT_CHART_plotArea(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					layout = null;
					dTable = null;
					spPr = null;
					extLst = null;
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
			// An empty c:plotArea leaves mainNodeList with no groups or axes and all four fields
			// null.
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "c:layout":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.layout, reader);
						break;
					// 2D and 3D variants share a class. c:bar3DChart is read as CT_CHART_barChart,
					// and the 3D line, pie and area groups map onto their 2D classes in the same
					// way.
					case "c:barChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_barChart>(reader);
						break;
					case "c:bar3DChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_barChart>(reader);
						break;
					case "c:lineChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_lineChart>(reader);
						break;
					case "c:line3DChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_lineChart>(reader);
						break;
					case "c:pieChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_pieChart>(reader);
						break;
					case "c:pie3DChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_pieChart>(reader);
						break;
					case "c:doughnutChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_doughnutChart>(reader);
						break;
					case "c:areaChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_areaChart>(reader);
						break;
					case "c:area3DChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_areaChart>(reader);
						break;
					case "c:scatterChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_scatterChart>(reader);
						break;
					case "c:radarChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_radarChart>(reader);
						break;
					// The bubble, stock, surface and ofPie groups have no typed class and are kept
					// as plain XlsxBase nodes.
					case "c:bubbleChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					case "c:stockChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					case "c:surfaceChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					case "c:surface3DChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					case "c:ofPieChart":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<XlsxBase>(reader);
						break;
					// All four axis kinds are read into the same CT_CHART_axis class.
					case "c:catAx":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_axis>(reader);
						break;
					case "c:valAx":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_axis>(reader);
						break;
					case "c:dateAx":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_axis>(reader);
						break;
					case "c:serAx":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_axis>(reader);
						break;
					case "c:dTable":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.dTable, reader);
						break;
					case "c:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
						break;
					case "c:extLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.extLst, reader);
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
	/// グラフの軸 (c:catAx / c:valAx / c:dateAx / c:serAx)
	/// </summary>
	internal class CT_CHART_axis : XlsxBase {
		/// <summary>
		/// Holds the union of the children the four axis kinds can carry. Each single-valued child
		/// is a CT_COMMON_has_val_only, and minorGridlines reuses the majorGridlines class.
		/// </summary>
		internal CT_COMMON_has_val_only axId;
		internal CT_CHART_scaling scaling;
		internal CT_COMMON_has_val_only delete;
		internal CT_COMMON_has_val_only axPos;
		internal CT_CHART_majorGridlines majorGridlines;
		internal CT_CHART_majorGridlines minorGridlines;
		internal CT_CHART_title title;
		internal CT_CHART_numFmt numFmt;
		internal CT_COMMON_has_val_only majorTickMark;
		internal CT_COMMON_has_val_only minorTickMark;
		internal CT_COMMON_has_val_only tickLblPos;
		internal CT_CHART_spPr spPr;
		internal CT_CHART_txPr txPr;
		internal CT_COMMON_has_val_only crossAx;
		internal CT_COMMON_has_val_only crosses;
		internal CT_COMMON_has_val_only crossesAt;
		internal CT_COMMON_has_val_only crossBetween;
		internal CT_COMMON_has_val_only auto;
		internal CT_COMMON_has_val_only lblAlgn;
		internal CT_COMMON_has_val_only lblOffset;
		internal CT_COMMON_has_val_only tickLblSkip;
		internal CT_COMMON_has_val_only tickMarkSkip;
		internal CT_COMMON_has_val_only noMultiLvlLbl;
		internal CT_COMMON_has_val_only majorUnit;
		internal CT_COMMON_has_val_only minorUnit;
		internal CT_CHART_dispUnits dispUnits;
		internal CT_COMMON_has_val_only baseTimeUnit;
		internal CT_COMMON_has_val_only majorTimeUnit;
		internal CT_COMMON_has_val_only minorTimeUnit;
		internal CT_CHART_extLst extLst;

		public CT_CHART_axis() {
		}

		public CT_CHART_axis(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// All thirty child fields are released. The axis declares no attribute fields of its own,
		/// so there is nothing else to clear here.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					axId = null;
					scaling = null;
					delete = null;
					axPos = null;
					majorGridlines = null;
					minorGridlines = null;
					title = null;
					numFmt = null;
					majorTickMark = null;
					minorTickMark = null;
					tickLblPos = null;
					spPr = null;
					txPr = null;
					crossAx = null;
					crosses = null;
					crossesAt = null;
					crossBetween = null;
					auto = null;
					lblAlgn = null;
					lblOffset = null;
					tickLblSkip = null;
					tickMarkSkip = null;
					noMultiLvlLbl = null;
					majorUnit = null;
					minorUnit = null;
					dispUnits = null;
					baseTimeUnit = null;
					majorTimeUnit = null;
					minorTimeUnit = null;
					extLst = null;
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
					// Each known child fills exactly one field, and nothing in an axis goes
					// through the array path. Any child that is not listed takes the default
					// branch.
					switch (reader.Name) {
					case "c:axId":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.axId, reader);
						break;
					case "c:scaling":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.scaling, reader);
						break;
					case "c:delete":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.delete, reader);
						break;
					case "c:axPos":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.axPos, reader);
						break;
					case "c:majorGridlines":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.majorGridlines, reader);
						break;
					case "c:minorGridlines":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.minorGridlines, reader);
						break;
					case "c:title":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.title, reader);
						break;
					case "c:numFmt":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.numFmt, reader);
						break;
					case "c:majorTickMark":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.majorTickMark, reader);
						break;
					case "c:minorTickMark":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.minorTickMark, reader);
						break;
					case "c:tickLblPos":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tickLblPos, reader);
						break;
					case "c:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
						break;
					case "c:txPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.txPr, reader);
						break;
					case "c:crossAx":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.crossAx, reader);
						break;
					case "c:crosses":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.crosses, reader);
						break;
					case "c:crossesAt":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.crossesAt, reader);
						break;
					case "c:crossBetween":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.crossBetween, reader);
						break;
					case "c:auto":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.auto, reader);
						break;
					case "c:lblAlgn":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lblAlgn, reader);
						break;
					case "c:lblOffset":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lblOffset, reader);
						break;
					case "c:tickLblSkip":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tickLblSkip, reader);
						break;
					case "c:tickMarkSkip":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.tickMarkSkip, reader);
						break;
					case "c:noMultiLvlLbl":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.noMultiLvlLbl, reader);
						break;
					case "c:majorUnit":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.majorUnit, reader);
						break;
					case "c:minorUnit":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.minorUnit, reader);
						break;
					case "c:dispUnits":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.dispUnits, reader);
						break;
					case "c:baseTimeUnit":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.baseTimeUnit, reader);
						break;
					case "c:majorTimeUnit":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.majorTimeUnit, reader);
						break;
					case "c:minorTimeUnit":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.minorTimeUnit, reader);
						break;
					case "c:extLst":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.extLst, reader);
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
	/// 棒・折れ線・円・ドーナツグラフに共通の要素。系列と軸IDは mainNodeList に入る。
	/// </summary>
	internal abstract class CT_CHART_chartGroup : XlsxBase {
		/// <summary>
		/// Abstract parse shared by the bar, line, pie and doughnut groups. The fields cover the
		/// settings of every group kind, so a pie group still fills barDir if its XML has one. A
		/// field stays null when its child is absent.
		/// </summary>
		internal CT_COMMON_has_val_only barDir;
		internal CT_COMMON_has_val_only grouping;
		internal CT_COMMON_has_val_only varyColors;
		internal CT_CHART_dLbls dLbls;
		internal CT_COMMON_has_val_only gapWidth;
		internal CT_COMMON_has_val_only overlap;
		internal CT_COMMON_has_val_only firstSliceAng;
		internal CT_COMMON_has_val_only holeSize;

		/// <summary>
		/// The parameterless constructor leaves every field null, for a group built in code rather
		/// than read from XML.
		/// </summary>
		protected CT_CHART_chartGroup() {
		}

		/// <summary>
		/// The four subclasses chain to this constructor and declare no GetElementData of their
		/// own, so this class's parse runs for all of them.
		/// </summary>
		protected CT_CHART_chartGroup(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Clears the eight single-child fields. Series and axis IDs in mainNodeList are left to
		/// the base dispose.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					barDir = null;
					grouping = null;
					varyColors = null;
					dLbls = null;
					gapWidth = null;
					overlap = null;
					firstSliceAng = null;
					holeSize = null;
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
					case "c:barDir":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.barDir, reader);
						break;
					case "c:grouping":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.grouping, reader);
						break;
					case "c:varyColors":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.varyColors, reader);
						break;
					// Series repeat, so c:ser goes through the array path as CT_CHART_ser instead
					// of into a field.
					case "c:ser":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_ser>(reader);
						break;
					case "c:dLbls":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.dLbls, reader);
						break;
					case "c:gapWidth":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.gapWidth, reader);
						break;
					case "c:overlap":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.overlap, reader);
						break;
					case "c:firstSliceAng":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.firstSliceAng, reader);
						break;
					case "c:holeSize":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.holeSize, reader);
						break;
					// A group can list several c:axId elements, one per axis it is plotted
					// against, so they are collected as CT_COMMON_has_val_only nodes in the array
					// rather than in a field.
					case "c:axId":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_COMMON_has_val_only>(reader);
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
	/// 棒グラフ (c:barChart / c:bar3DChart)。系列と軸IDは mainNodeList に入る。
	/// </summary>
	internal class CT_CHART_barChart : CT_CHART_chartGroup {
		/// <summary>
		/// Adds nothing to CT_CHART_chartGroup. The type alone tells a bar group apart from the
		/// other kinds, and all fields and parsing come from the base.
		/// </summary>
		public CT_CHART_barChart() {
		}

		public CT_CHART_barChart(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// 折れ線グラフ (c:lineChart / c:line3DChart)。系列と軸IDは mainNodeList に入る。
	/// </summary>
	internal class CT_CHART_lineChart : CT_CHART_chartGroup {
		/// <summary>
		/// Same shape as the bar group; only the type differs.
		/// </summary>
		public CT_CHART_lineChart() {
		}

		public CT_CHART_lineChart(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// 円グラフ (c:pieChart / c:pie3DChart)。系列は mainNodeList に入る。
	/// </summary>
	internal class CT_CHART_pieChart : CT_CHART_chartGroup {
		/// <summary>
		/// Only the type differs from the other groups; firstSliceAng and varyColors come from the
		/// shared base.
		/// </summary>
		public CT_CHART_pieChart() {
		}

		public CT_CHART_pieChart(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// ドーナツグラフ (c:doughnutChart)。系列は mainNodeList に入る。
	/// </summary>
	internal class CT_CHART_doughnutChart : CT_CHART_chartGroup {
		/// <summary>
		/// Only the type differs; holeSize is filled by the shared base parse.
		/// </summary>
		public CT_CHART_doughnutChart() {
		}

		public CT_CHART_doughnutChart(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// グラフの文字列 (a:r)
	/// </summary>
	internal class CT_CHART_r : XlsxBase {
		/// <summary>
		/// A run's properties are typed as CT_CHART_defRPr and its text as CT_v. Any other child
		/// takes the default branch.
		/// </summary>
		internal CT_CHART_defRPr rPr;
		internal CT_v t;

		public CT_CHART_r() {
		}

		public CT_CHART_r(XmlReader reader, XlsxBase parent) {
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
	/// グラフのフィールド (a:fld)
	/// </summary>
	internal class CT_CHART_fld : XlsxBase {
		/// <summary>
		/// id and type are read into typed attribute fields. In most classes here every attribute
		/// goes to LearnAttribute instead.
		/// </summary>
		internal XlsxBaseAttr id;
		internal XlsxBaseAttr type;
		internal CT_CHART_defRPr rPr;
		internal CT_CHART_pPr pPr;
		internal CT_v t;

		public CT_CHART_fld() {
		}

		public CT_CHART_fld(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					rPr = null;
					pPr = null;
					t = null;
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
					// Only id and type have fields; any other attribute name is passed to
					// LearnAttribute.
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
			// Besides rPr and t, a field carries a paragraph property, a:pPr, typed as
			// CT_CHART_pPr.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "a:rPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.rPr, reader);
						break;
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
	/// 段落の終わりの文字書式 (a:endParaRPr)
	/// </summary>
	internal class CT_CHART_endParaRPr : CT_CHART_defRPr {

		public CT_CHART_endParaRPr() {
		}

		/// <summary>
		/// Declares no fields and no parse of its own. This constructor sets the parent and then
		/// calls GetElementData, which resolves to the implementation inherited through
		/// CT_CHART_defRPr.
		/// </summary>
		public CT_CHART_endParaRPr(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}
	}

	/// <summary>
	/// グラフの単色の塗りつぶし (a:solidFill)
	/// </summary>
	internal class CT_CHART_solidFill : XlsxBase {
		/// <summary>
		/// schemeClr and srgbClr are separate fields, so if both appear, both are kept.
		/// </summary>
		internal CT_CHART_schemeClr schemeClr;
		internal CT_CHART_srgbClr srgbClr;

		public CT_CHART_solidFill() {
		}

		public CT_CHART_solidFill(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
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
				// Only these two colour forms are typed. Any other child of a:solidFill, such as a
				// preset or system colour, takes the default branch.
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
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
	/// グラフのRGBの色 (a:srgbClr)
	/// </summary>
	internal class CT_CHART_srgbClr : XlsxBase {
		/// <summary>
		/// The colour value comes from the val attribute. alpha, lumMod, lumOff, shade and tint
		/// arrive as child elements, each held as a single CT_COMMON_has_val_only.
		/// </summary>
		internal XlsxBaseAttr val;
		internal CT_COMMON_has_val_only alpha;
		internal CT_COMMON_has_val_only lumMod;
		internal CT_COMMON_has_val_only lumOff;
		internal CT_COMMON_has_val_only shade;
		internal CT_COMMON_has_val_only tint;

		public CT_CHART_srgbClr() {
		}

		public CT_CHART_srgbClr(XmlReader reader, XlsxBase parent) {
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
					// Only val is read into a field; every other attribute goes to LearnAttribute.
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
	/// グラフのフォント (a:latin)
	/// </summary>
	internal class CT_CHART_latin : CT_textFont {
		/// <summary>
		/// The three font classes add nothing to CT_textFont. The type records which slot, a:latin,
		/// a:ea or a:cs, the font was read from.
		/// </summary>
		public CT_CHART_latin() {
		}

		public CT_CHART_latin(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// グラフの東アジアのフォント (a:ea)
	/// </summary>
	internal class CT_CHART_ea : CT_textFont {
		/// <summary>
		/// Same as CT_CHART_latin except for the type.
		/// </summary>
		public CT_CHART_ea() {
		}

		public CT_CHART_ea(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// グラフの複雑な文字のフォント (a:cs)
	/// </summary>
	internal class CT_CHART_cs : CT_textFont {
		/// <summary>
		/// Same as CT_CHART_latin except for the type.
		/// </summary>
		public CT_CHART_cs() {
		}

		public CT_CHART_cs(XmlReader reader, XlsxBase parent) : base(reader, parent) {
		}
	}

	/// <summary>
	/// ぼかし (a:softEdge)
	/// </summary>
	internal class CT_CHART_softEdge : XlsxBase {
		/// <summary>
		/// rad is the only typed member. The class declares no Dispose, so cleanup is left to the
		/// base.
		/// </summary>
		internal XlsxBaseAttr rad;

		public CT_CHART_softEdge() {
		}

		public CT_CHART_softEdge(XmlReader reader, XlsxBase parent) {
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
					case "rad":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.rad, reader);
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
			// Every child element goes straight to AppendDefaultNodeList, because this element has
			// no typed children.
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
	/// グラフの要素の配置 (c:layout)
	/// </summary>
	internal class CT_CHART_layout : XlsxBase {
		/// <summary>
		/// manualLayout is held as a plain XlsxBase, so its position values have no typed fields in
		/// this class.
		/// </summary>
		internal XlsxBase manualLayout;

		public CT_CHART_layout() {
		}

		public CT_CHART_layout(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					manualLayout = null;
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
				// c:manualLayout is the only typed child. A c:layout without it still parses and
				// leaves the field null.
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "c:manualLayout":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.manualLayout, reader);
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
	/// グラフのスタイルの壁 (cs:wall)
	/// </summary>
	internal class CT_CHART_wall : XlsxBase {
		/// <summary>
		/// Children use the cs: prefix. cs:spPr is read as CT_CHART_spPr, so its shape properties
		/// parse the same way as those under c:spPr.
		/// </summary>
		internal CT_CHART_lnRef lnRef;
		internal CT_CHART_fillRef fillRef;
		internal CT_CHART_effectRef effectRef;
		internal CT_CHART_fontRef fontRef;
		internal CT_CHART_spPr spPr;

		public CT_CHART_wall() {
		}

		public CT_CHART_wall(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		/// <summary>
		/// Releases the four style references and spPr before the base dispose.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					lnRef = null;
					fillRef = null;
					effectRef = null;
					fontRef = null;
					spPr = null;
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
					// Each style reference (line, fill, effect, font) fills its own typed field;
					// anything else takes the default branch.
					switch (reader.Name) {
					case "cs:lnRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.lnRef, reader);
						break;
					case "cs:fillRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fillRef, reader);
						break;
					case "cs:effectRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.effectRef, reader);
						break;
					case "cs:fontRef":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.fontRef, reader);
						break;
					case "cs:spPr":
						GET_ELEMNTDATA_MACRO_CHILD_NODE(ref this.spPr, reader);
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
}
