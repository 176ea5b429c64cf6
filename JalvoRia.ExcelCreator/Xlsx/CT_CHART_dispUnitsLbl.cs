/*
 * Parses one XML element. Its c:layout, c:tx, c:spPr and c:txPr children are each given by ref to
 * GET_ELEMNTDATA_MACRO_CHILD_NODE. Attributes are sent to LearnAttribute, and other child elements
 * go to AppendDefaultNodeList.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_CHART_dispUnitsLbl : XlsxBase {
		internal CT_CHART_layout layout;
		internal CT_CHART_tx tx;
		internal CT_CHART_spPr spPr;
		internal CT_CHART_txPr txPr;

		public CT_CHART_dispUnitsLbl (){}
		/// <summary>
		/// SetParent runs before GetElementData, so the parent link is already set while the
		/// children are parsed.
		/// </summary>
		public CT_CHART_dispUnitsLbl (XmlReader reader, XlsxBase parent){
			this.SetParent (parent, null);
			this.GetElementData (reader);
		}
		protected override void Dispose (bool disposing){ 
			if(!base.disposed) {
				if(disposing){
					this.layout = null;
					this.tx = null;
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
					// Any node other than an element or an end tag, such as text or a comment,
					// fails both tests and is passed over.
					if(reader.NodeType == XmlNodeType.EndElement) break;
					else if(reader.NodeType == XmlNodeType.Element) {
						switch(reader.Name) {
						case "c:layout":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref layout, reader);
							break;
						case "c:tx":
							this.GET_ELEMNTDATA_MACRO_CHILD_NODE(ref tx, reader);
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
			// The result is true in every case. Unmatched content is routed to
			// AppendDefaultNodeList rather than reported as a failure.
			return true;
		}
	}
}
