/*
 * Parses one XML element with an XmlReader. Every attribute goes to LearnAttribute. An a:schemeClr
 * child is handed to GET_ELEMNTDATA_MACRO_CHILD_NODE with the schemeClr field by ref, and every
 * other child element goes to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_bgClr : XlsxBase {
		internal CT_CHART_schemeClr schemeClr;

		public CT_CHART_bgClr (){}
		public CT_CHART_bgClr (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.schemeClr = null;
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
				// Moves the reader from the last attribute back to the element itself.
				// IsEmptyElement reads false while the reader is on an attribute, so without this
				// the child loop would start from the wrong node.
				reader.MoveToElement();
			}
			if (!reader.IsEmptyElement) {
				while (reader.Read()) {
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						if(reader.Name == "a:schemeClr") {
								this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref schemeClr, reader);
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
