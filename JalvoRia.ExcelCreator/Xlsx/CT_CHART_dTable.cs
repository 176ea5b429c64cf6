/*
 * Parses one XML element into six child fields. The four c:show children, c:spPr and c:txPr are
 * each passed by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE. Every attribute goes to LearnAttribute,
 * and unlisted child elements go to AppendDefaultNodeList. The reader constructor sets the parent
 * first and then parses, and Dispose clears the six fields.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_dTable : XlsxBase {
		internal CT_COMMON_has_val_only showHorzBorder;
		internal CT_COMMON_has_val_only showVertBorder;
		internal CT_COMMON_has_val_only showOutline;
		internal CT_COMMON_has_val_only showKeys;
		internal CT_CHART_spPr spPr;
		internal CT_CHART_txPr txPr;

		public CT_CHART_dTable (){}
		public CT_CHART_dTable (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			// The fields are cleared only when disposing is true and base.disposed is still false.
			// base.Dispose is called in every case.
			if(!base.disposed) {
				if(disposing){
					this.showHorzBorder = null;
					this.showVertBorder = null;
					this.showOutline = null;
					this.showKeys = null;
					this.spPr = null;
					this.txPr = null;
				}
			}
			base.Dispose (disposing);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			if (reader.HasAttributes) {
				int count = reader.AttributeCount;
				for(int i = 0; i < count; i ++ ) {
					reader.MoveToAttribute(i);
					string attrName = reader.Name;
					LearnAttribute (reader.Name, reader.Value, null, false);
				}
				reader.MoveToElement();
			}
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					// Parsing stops at the first end tag seen, so each child call must leave the
					// reader past that child's own end tag. Text and whitespace nodes match
					// neither test and are skipped.
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						switch(reader.Name) {
						case "c:showHorzBorder":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref showHorzBorder, reader);
							break;
						case "c:showVertBorder":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref showVertBorder, reader);
							break;
						case "c:showOutline":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref showOutline, reader);
							break;
						case "c:showKeys":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref showKeys, reader);
							break;
						case "c:spPr":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
							break;
						case "c:txPr":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref txPr, reader);
							break;
						default:
							AppendDefaultNodeList(reader);
							break;
						}
					}
				}
			}
			return true;
		}
	}
}
