/*
 * Parses one XML element with an XmlReader. Every attribute goes to LearnAttribute. A c:spPr child
 * is passed with the spPr field by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE, and any other child
 * element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_majorGridlines : XlsxBase {
		internal CT_CHART_spPr spPr;

		public CT_CHART_majorGridlines (){}
		public CT_CHART_majorGridlines (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.spPr = null;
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
				// The loop ends at the first end tag it meets. That tag must be this element's
				// own, which holds only if each child call has consumed its own subtree.
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						if(reader.Name == "c:spPr") {
								this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);
						    } else {
								AppendDefaultNodeList(reader);
							}
					}
				}
			}
			return true;
		}
	}
}
