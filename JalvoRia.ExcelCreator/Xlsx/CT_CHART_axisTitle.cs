/*
 * Reads one axis-title style element from an XmlReader into five optional child slots: lnRef,
 * fillRef, effectRef, fontRef and defRPr. The reading constructor records the parent and then runs
 * GetElementData. GetElementData passes every attribute to LearnAttribute and then walks the
 * direct children. Each of the five known cs: children goes to GET_ELEMNTDATA_MACRO_CHILD_NODE
 * with its field by ref, and any other child goes to AppendDefaultNodeList. Dispose clears the
 * five slots before handing over to the base class.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_axisTitle : XlsxBase
    {
        internal CT_CHART_lnRef	lnRef;
        internal CT_CHART_fillRef	fillRef;
        internal CT_CHART_effectRef	effectRef;
        internal CT_CHART_fontRef	fontRef;
        internal CT_CHART_defRPr	defRPr;
    
        public CT_CHART_axisTitle()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_axisTitle(XmlReader reader, XlsxBase parent = null)
        {
            // The parent is set first, so it is already in place while the children below are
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
                // Returning to the element node is needed because IsEmptyElement reports false
                // while an attribute is current, so a self-closing tag with attributes would look
                // as if it had content.
                reader.MoveToElement();
            }

            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // The first EndElement ends the loop, so each child handler has to leave the
                // reader on its own child's end tag, or that tag would end this element early.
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
                    case  "cs:defRPr"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref defRPr, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // Always true, even if the input runs out before a closing tag is met.
            return (true);
        }	// GetElementData
    }
}
