/*
 * Reads one lnRef element from an XmlReader with the same shape as fillRef. The idx attribute goes
 * into its own slot and an optional cs:styleClr child into a CT_COMMON_has_val_only slot. Other
 * attributes go to LearnAttribute and other child elements to AppendDefaultNodeList. Dispose
 * clears styleClr and then defers to the base.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_lnRef : XlsxBase
    {
        internal XlsxBaseAttr idx;
        internal CT_COMMON_has_val_only	styleClr;
    
        public CT_CHART_lnRef()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_lnRef(XmlReader reader, XlsxBase parent = null)
        {
            // Setting the parent before GetElementData means it is already set while styleClr is
            // parsed.
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Nothing is cleared once disposed is set or when disposing is false; base.Dispose is
            // still reached.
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
                    if (name == "idx")
                    {    GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref idx, reader);        }
						else
						{
							LearnAttribute(reader.Name, reader.Value);
						}
                }
                // IsEmptyElement is false on an attribute node, so the reader must return to the
                // element before the check below.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // Text and whitespace are skipped, and the first end tag ends this element.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    switch (name)
                    {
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
