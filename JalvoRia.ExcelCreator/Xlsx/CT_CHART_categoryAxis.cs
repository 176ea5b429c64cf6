/*
 * Reads one category-axis style element from an XmlReader into six optional child slots: lnRef,
 * fillRef, effectRef, fontRef, spPr and defRPr. All attributes go to LearnAttribute. Each direct
 * child element is matched by its prefixed name and either passed by ref to
 * GET_ELEMNTDATA_MACRO_CHILD_NODE or handed to AppendDefaultNodeList. Dispose clears the six slots
 * and then calls the base.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_categoryAxis : XlsxBase
    {
        internal CT_CHART_lnRef	lnRef;
        internal CT_CHART_fillRef	fillRef;
        internal CT_CHART_effectRef	effectRef;
        internal CT_CHART_fontRef	fontRef;
        internal CT_CHART_spPr	spPr;
        internal CT_CHART_defRPr	defRPr;
    
        public CT_CHART_categoryAxis()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_categoryAxis(XmlReader reader, XlsxBase parent = null)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Slots are cleared only while disposed is still false and only on the disposing path;
            // base.Dispose runs in every case.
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
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }

            // A self-closing element has no end tag, so reading on would consume nodes that belong
            // to the parent.
            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // Only elements are dispatched; text, whitespace and comment nodes fall through to
                // continue.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // reader.Name includes the prefix, so only the literal cs prefix matches; a
                    // child written as x:spPr goes to AppendDefaultNodeList even if x is bound to
                    // the same namespace.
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
            return (true);
        }	// GetElementData
    }
}
