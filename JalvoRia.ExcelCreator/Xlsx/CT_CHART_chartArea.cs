/*
 * Reads one chart-area style element from an XmlReader, putting the mods attribute into its own
 * slot and six optional child elements into typed slots. GetElementData handles the attributes
 * first, returns to the element and stops early for a self-closing tag. Otherwise it dispatches
 * each direct child by its prefixed name and hands unknown children to AppendDefaultNodeList. The
 * reading constructor sets the parent before parsing.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_chartArea : XlsxBase
    {
        /// <summary>
        /// Filled from the mods attribute through GET_ELEMNTDATA_MACRO_ATTRIBUTES, not from a child
        /// element.
        /// </summary>
        internal XlsxBaseAttr mods;
        internal CT_CHART_lnRef	lnRef;
        internal CT_CHART_fillRef	fillRef;
        internal CT_CHART_effectRef	effectRef;
        internal CT_CHART_fontRef	fontRef;
        internal CT_CHART_spPr	spPr;
        internal CT_CHART_defRPr	defRPr;
    
        public CT_CHART_chartArea()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_chartArea(XmlReader reader, XlsxBase parent = null)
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
                    lnRef = null;
                    fillRef = null;
                    effectRef = null;
                    fontRef = null;
                    spPr = null;
                    defRPr = null;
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
                    // Only an attribute named exactly mods, with no prefix, takes the special
                    // path; XML forbids repeated attributes, so this runs at most once per
                    // element.
                    if (name == "mods")
                    {    GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref mods, reader);        }
						else
						{
							LearnAttribute(reader.Name, reader.Value);
						}
                }
                // Leaves the attribute so that IsEmptyElement, which is false on an attribute, is
                // evaluated on the element.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // Breaking on the first end tag assumes each child handler has consumed its
                // child's subtree up to that child's own end tag.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    switch (name)
                    {
                    case  "cs:lnRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lnRef, reader);    break;
                    case  "cs:fillRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fillRef, reader);    break;
                    case  "cs:effectRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader);    break;
                    case  "cs:fontRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader);    break;
                    case  "cs:spPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);    break;
                    case  "cs:defRPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // Always true; a truncated document simply ends the Read loop.
            return (true);
        }	// GetElementData
    }
}
