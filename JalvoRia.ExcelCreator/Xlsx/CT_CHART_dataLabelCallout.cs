/*
 * Reads one data-label-callout style element from an XmlReader into seven optional child slots:
 * the same five as the plain data label plus spPr and bodyPr. The constructor sets the parent and
 * parses at once. GetElementData sends all attributes to LearnAttribute and dispatches each direct
 * child element by its prefixed name, handing unknown ones to AppendDefaultNodeList. Dispose
 * clears all seven slots before the base runs.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_dataLabelCallout : XlsxBase
    {
        internal CT_CHART_lnRef	lnRef;
        internal CT_CHART_fillRef	fillRef;
        internal CT_CHART_effectRef	effectRef;
        internal CT_CHART_fontRef	fontRef;
        internal CT_CHART_spPr	spPr;
        internal CT_CHART_defRPr	defRPr;
        internal CT_CHART_bodyPr	bodyPr;
    
        public CT_CHART_dataLabelCallout()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_dataLabelCallout(XmlReader reader, XlsxBase parent = null)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Slots are nulled only when disposed is still false and disposing is true;
            // base.Dispose is called either way.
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
                    bodyPr = null;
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

            // A self-closing element has no children and no end tag, so any further Read would
            // belong to the parent.
            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // The loop assumes each child handler leaves the reader on its child's end tag;
                // otherwise that tag would end this element early.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // For example, cs:bodyPr fills bodyPr, while a:bodyPr, with a different
                    // prefix, goes to AppendDefaultNodeList.
                    switch (name)
                    {
                    case  "cs:lnRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lnRef, reader);    break;
                    case  "cs:fillRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fillRef, reader);    break;
                    case  "cs:effectRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader);    break;
                    case  "cs:fontRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader);    break;
                    case  "cs:spPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref spPr, reader);    break;
                    case  "cs:defRPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);    break;
                    case  "cs:bodyPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref bodyPr, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // Returns true on every path.
            return (true);
        }	// GetElementData
    }
}
