/*
 * Maps a spreadsheet cfRule XML element onto an object and copies one such object into another.
 * Parsing stores each known attribute in its own field and passes any other attribute to
 * LearnAttribute. It then walks the child nodes, sending formula elements to a CT_formula child
 * array and anything else to the default node list. Copy merges a source rule into this one: valid
 * source attributes overwrite or create the matching fields, and the source's child nodes are
 * cloned and appended.
 */
namespace JalvoRia.Xlsx {
	internal class CT_cfRule : XlsxBase {
		internal XlsxBaseAttr		type;			
		internal XlsxBaseAttr		dxfId;			
		internal XlsxBaseAttr		priority;			
		internal XlsxBaseAttr		stopIfTrue;			
		/// <summary>
		/// Named with a leading underscore because operator is a C# keyword; it holds the XML
		/// attribute spelled operator.
		/// </summary>
		internal XlsxBaseAttr		_operator;			
		internal XlsxBaseAttr		timePeriod;			
		internal XlsxBaseAttr		rank;			
		internal XlsxBaseAttr		percent;			
		internal XlsxBaseAttr		bottom;			
		internal XlsxBaseAttr		aboveAverage;			
		internal XlsxBaseAttr		equalAverage;			
		internal XlsxBaseAttr		stdDev;			
		internal XlsxBaseAttr		text;

		public CT_cfRule ()
		{
		}

		/// <summary>
		/// Builds a rule straight from XML. The parent link is set first, then the element the
		/// reader is positioned on is parsed.
		/// </summary>
		public CT_cfRule (System.Xml.XmlReader reader, XlsxBase parent)
		{
			SetParent (parent, null);
			GetElementData (reader);
		}

        #region XlsxBase
        internal override bool GetElementData(System.Xml.XmlReader reader) {
            // Records the node name before attribute iteration starts, because MoveToNextAttribute
            // changes reader.Name to each attribute's name.
            SetOriginalNodeName(reader);
            if (reader.HasAttributes) {
				while (reader.MoveToNextAttribute ()) {
				switch (reader.Name) {
				case "type":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref type, reader);
					break;
				case "dxfId":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref dxfId, reader);
					break;
				case "priority":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref priority, reader);
					break;
				case "stopIfTrue":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref stopIfTrue, reader);
					break;
				case "operator":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref _operator, reader);
					break;
				case "timePeriod":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref timePeriod, reader);
					break;
				case "rank":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref rank, reader);
					break;
				case "percent":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref percent, reader);
					break;
				case "bottom":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref bottom, reader);
					break;
				case "aboveAverage":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref aboveAverage, reader);
					break;
				case "equalAverage":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref equalAverage, reader);
					break;
				case "stdDev":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref stdDev, reader);
					break;
				case "text":
					GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref text, reader);
					break;
				// Attributes with no dedicated field are kept through LearnAttribute rather than
				// dropped.
				default:
					LearnAttribute (reader.Name, reader.Value);
					break;
				}
				}
				// Returns the reader from the last attribute to the element node. Without this,
				// IsEmptyElement below would be read on an attribute and report false.
				reader.MoveToElement();
			} // attributes

			// A self-closing element has no children or end tag, so reading further would consume
			// nodes belonging to following siblings.
			if (reader.IsEmptyElement) {
				return true;
			}
				// Sub groups
			while (reader.Read()) {
                // The first end tag the loop meets is taken as this element's close. Text,
                // whitespace and other node types fall through and are skipped.
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement) {
                    return true;
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.Element) {
					switch (reader.Name) {
					case "formula":
                        GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_formula>(reader);
						break;
					// Unrecognised child elements are kept in the default node list instead of
					// being lost.
					default:
						AppendDefaultNodeList (reader);
						break;
					} // switch
				} // if element
			} // while
        // Reached only if the reader runs out of input before an end tag, so every path shown
        // returns true.
        return true;
        }
        #endregion
        //----------------
        #region Copy methods
		internal void Copy (CT_cfRule rule)
		{
			// The base part is copied before the attributes and child nodes below.
			base.Copy (rule);
			
			// Each attribute is copied only when it is valid in the source, and an existing field
			// object is reused. So a field the source lacks keeps this rule's current value. For
			// example, if this rule has priority 3 and the source has no valid priority, the
			// result still has priority 3.
			if (XlsxBaseAttr.IsValid(rule.type)) {
				if (this.type == null) {
					this.type = new XlsxBaseAttr();
				}
				this.type.name = rule.type.name;
				this.type.value = rule.type.value;
			}
if (XlsxBaseAttr.IsValid(rule._operator)) {
				if (this._operator == null) {
					this._operator = new XlsxBaseAttr();
				}
				this._operator.name = rule._operator.name;
				this._operator.value = rule._operator.value;
			}
if (XlsxBaseAttr.IsValid(rule.aboveAverage)) {
				if (this.aboveAverage == null) {
					this.aboveAverage = new XlsxBaseAttr();
				}
				this.aboveAverage.name = rule.aboveAverage.name;
				this.aboveAverage.value = rule.aboveAverage.value;
			}
if (XlsxBaseAttr.IsValid(rule.bottom)) {
				if (this.bottom == null) {
					this.bottom = new XlsxBaseAttr();
				}
				this.bottom.name = rule.bottom.name;
				this.bottom.value = rule.bottom.value;
			}
if (XlsxBaseAttr.IsValid(rule.rank)) {
				if (this.rank == null) {
					this.rank = new XlsxBaseAttr();
				}
				this.rank.name = rule.rank.name;
				this.rank.value = rule.rank.value;
			}
if (XlsxBaseAttr.IsValid(rule.equalAverage)) {
				if (this.equalAverage == null) {
					this.equalAverage = new XlsxBaseAttr();
				}
				this.equalAverage.name = rule.equalAverage.name;
				this.equalAverage.value = rule.equalAverage.value;
			}
if (XlsxBaseAttr.IsValid(rule.timePeriod)) {
				if (this.timePeriod == null) {
					this.timePeriod = new XlsxBaseAttr();
				}
				this.timePeriod.name = rule.timePeriod.name;
				this.timePeriod.value = rule.timePeriod.value;
			}
if (XlsxBaseAttr.IsValid(rule.percent)) {
				if (this.percent == null) {
					this.percent = new XlsxBaseAttr();
				}
				this.percent.name = rule.percent.name;
				this.percent.value = rule.percent.value;
			}
if (XlsxBaseAttr.IsValid(rule.stdDev)) {
				if (this.stdDev == null) {
					this.stdDev = new XlsxBaseAttr();
				}
				this.stdDev.name = rule.stdDev.name;
				this.stdDev.value = rule.stdDev.value;
			}
if (XlsxBaseAttr.IsValid(rule.text)) {
				if (this.text == null) {
					this.text = new XlsxBaseAttr();
				}
				this.text.name = rule.text.name;
				this.text.value = rule.text.value;
			}
if (XlsxBaseAttr.IsValid(rule.priority)) {
				if (this.priority == null) {
					this.priority = new XlsxBaseAttr();
				}
				this.priority.name = rule.priority.name;
				this.priority.value = rule.priority.value;
			}
if (XlsxBaseAttr.IsValid(rule.dxfId)) {
				if (this.dxfId == null) {
					this.dxfId = new XlsxBaseAttr();
				}
				this.dxfId.name = rule.dxfId.name;
				this.dxfId.value = rule.dxfId.value;
			}
if (XlsxBaseAttr.IsValid(rule.stopIfTrue)) {
				if (this.stopIfTrue == null) {
					this.stopIfTrue = new XlsxBaseAttr();
				}
				this.stopIfTrue.name = rule.stopIfTrue.name;
				this.stopIfTrue.value = rule.stopIfTrue.value;
			}

			// Child nodes are appended to any already present, not replacing them. Formula nodes
			// are cloned as CT_formula; every other node, whatever its runtime type, is cloned as
			// a plain XlsxBase.
			for (int i = 0; i < rule.mainNodeList.Count; i++) {
				if (rule.mainNodeList[i].GetType () == typeof (CT_formula)) {
					CT_formula mitem = new CT_formula ();
					mitem.Copy (rule.mainNodeList [i]);
					this.mainNodeList.Add (mitem);
				}
				else {
					XlsxBase mitem = new XlsxBase ();
					mitem.Copy (rule.mainNodeList [i]);
					this.mainNodeList.Add (mitem);
				}
			} // i
		}
		#endregion
    }
}
