/*
 * Parses one XML element. The c:builtInUnit, c:custUnit, c:dispUnitsLbl and c:extLst children are
 * each passed by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE together with the matching field.
 * Attributes go to LearnAttribute, and other child elements go to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_dispUnits : XlsxBase {
		internal CT_COMMON_has_val_only builtInUnit;
		internal CT_COMMON_has_val_only custUnit;
		internal CT_CHART_dispUnitsLbl dispUnitsLbl;
		internal CT_CHART_extLst extLst;

		public CT_CHART_dispUnits (){}
		public CT_CHART_dispUnits (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.builtInUnit = null;
					this.custUnit = null;
					this.dispUnitsLbl = null;
					this.extLst = null;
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
			// An empty element such as <c:dispUnits/> has no end tag to wait for. The read loop is
			// skipped, and no call touches the four child fields.
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						// Names are matched as qualified strings, so a child written with a prefix
						// other than c falls to the default branch.
						switch(reader.Name) {
						case "c:builtInUnit":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref builtInUnit, reader);
							break;
						case "c:custUnit":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref custUnit, reader);
							break;
						case "c:dispUnitsLbl":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dispUnitsLbl, reader);
							break;
						case "c:extLst":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref extLst, reader);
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
