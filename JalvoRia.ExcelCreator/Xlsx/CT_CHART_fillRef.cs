/*
 * Reads one fillRef element from an XmlReader, putting the idx attribute into its own slot and an
 * optional cs:styleClr child into a CT_COMMON_has_val_only slot. Other attributes go to
 * LearnAttribute and other child elements to AppendDefaultNodeList. The reading constructor sets
 * the parent and parses immediately, and Dispose clears styleClr before the base runs.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_fillRef : XlsxBase
    {
        internal XlsxBaseAttr idx;
        internal CT_COMMON_has_val_only	styleClr;
    
        public CT_CHART_fillRef()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_fillRef(XmlReader reader, XlsxBase parent = null)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    styleClr = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <param name="reader"></param>
        /// <returns></returns>
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);

            if (reader.HasAttributes)
            {
                var count = reader.AttributeCount;
                for (var i = 0; i < count; i++)
                {
                    reader.MoveToAttribute(i);
                    var name = reader.Name;
                    // Only the exact unprefixed name idx is routed to
                    // GET_ELEMNTDATA_MACRO_ATTRIBUTES.
                    if (name == "idx")
                    {    GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref idx, reader);        }
						else
						{
							LearnAttribute(reader.Name, reader.Value);
						}
                }
                // Moves back to the element so that IsEmptyElement and the Read loop start from
                // it, not from the last attribute.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // The first end tag closes this element, so child handlers must consume their own
                // end tags.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    switch (name)
                    {
                    // A second cs:styleClr is passed with the same field again.
                    case  "cs:styleClr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref styleClr, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            return (true);
        }	// GetElementData
    }
}
