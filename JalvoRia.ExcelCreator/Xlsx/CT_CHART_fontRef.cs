/*
 * Reads one fontRef element from an XmlReader, putting the idx attribute into its own slot and an
 * optional a:schemeClr child into a CT_CHART_schemeClr slot. Unlike the cs: children elsewhere,
 * this child is matched under the a prefix. Other attributes go to LearnAttribute and other
 * elements to AppendDefaultNodeList, and Dispose clears schemeClr.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_fontRef : XlsxBase
    {
        internal XlsxBaseAttr idx;
        internal CT_CHART_schemeClr	schemeClr;
    
        /// <summary>
        /// Both slots stay null; nothing is read.
        /// </summary>
        public CT_CHART_fontRef()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_fontRef(XmlReader reader, XlsxBase parent = null)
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
                    schemeClr = null;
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
                reader.MoveToElement();
            }

            // With no content there is no end tag to look for, so parsing stops here.
            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // Matching is on the prefixed name: a:schemeClr fills schemeClr, while
                    // cs:schemeClr, or schemeClr under any other prefix, goes to the default
                    // branch.
                    switch (name)
                    {
                    case  "a:schemeClr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref schemeClr, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // Always true, including when the input ends early.
            return (true);
        }	// GetElementData
    }
}
