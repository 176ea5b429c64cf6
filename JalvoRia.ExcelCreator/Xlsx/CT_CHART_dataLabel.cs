/*
 * Reads one data-label style element from an XmlReader into five optional child slots: lnRef,
 * fillRef, effectRef, fontRef and defRPr. Parsing records the original node name and passes every
 * attribute to LearnAttribute. It then dispatches each direct child by its prefixed name, either
 * to GET_ELEMNTDATA_MACRO_CHILD_NODE with the matching field or to AppendDefaultNodeList. Dispose
 * clears the five slots.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_dataLabel : XlsxBase
    {
        internal CT_CHART_lnRef	lnRef;
        internal CT_CHART_fillRef	fillRef;
        internal CT_CHART_effectRef	effectRef;
        internal CT_CHART_fontRef	fontRef;
        internal CT_CHART_defRPr	defRPr;
    
        /// <summary>
        /// Nothing is read; all five slots stay null.
        /// </summary>
        public CT_CHART_dataLabel()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_dataLabel(XmlReader reader, XlsxBase parent = null)
        {
            // SetParent runs before parsing, so the parent link exists while the children are
            // read.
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
                // This is needed before IsEmptyElement, which is false while an attribute is
                // current.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // An EndElement stops the loop, and so does a Read that returns false at the end
                // of the input.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // Only the exact prefixed names below match; an lnRef written without the cs:
                    // prefix falls to the default branch.
                    switch (name)
                    {
                    case  "cs:lnRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lnRef, reader);    break;
                    case  "cs:fillRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fillRef, reader);    break;
                    case  "cs:effectRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref effectRef, reader);    break;
                    case  "cs:fontRef"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref fontRef, reader);    break;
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
