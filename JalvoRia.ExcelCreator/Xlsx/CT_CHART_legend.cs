/*
 * Parses one XML element. The c:legendPos, c:layout, c:overlay, c:spPr and c:txPr children are
 * passed by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE. Attributes go to LearnAttribute, and other
 * child elements go to AppendDefaultNodeList. The reader constructor sets the parent and then
 * parses right away.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_legend : XlsxBase {
		internal CT_COMMON_has_val_only legendPos;
		internal CT_CHART_layout layout;
		internal CT_COMMON_has_val_only overlay;
		internal CT_CHART_spPr spPr;
		internal CT_CHART_txPr txPr;
		internal CT_CHART_lnRef lnRef;
		internal CT_CHART_fillRef fillRef;
		internal CT_CHART_effectRef effectRef;
		internal CT_CHART_fontRef fontRef;
		internal CT_CHART_defRPr defRPr;

		public CT_CHART_legend (){}
		public CT_CHART_legend (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			// The five parsed fields are set to null only when disposing is true and base.disposed
			// is still false. base.Dispose follows in every case.
			if(!base.disposed) {
				if(disposing){
					this.legendPos = null;
					this.layout = null;
					this.overlay = null;
					this.spPr = null;
					this.txPr = null;
				}
			}
			base.Dispose (disposing);
		}
		internal override bool GetElementData (XmlReader reader){
			this.SetOriginalNodeName (reader);
			// Each attribute is visited by index from 0 to AttributeCount minus 1. For example, an
			// element with three attributes calls LearnAttribute three times, each time with null
			// and false as the last two arguments.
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
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						switch(reader.Name) {
						case "c:legendPos":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref legendPos, reader);
							break;
						case "c:layout":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref layout, reader);
							break;
						case "c:overlay":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref overlay, reader);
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
