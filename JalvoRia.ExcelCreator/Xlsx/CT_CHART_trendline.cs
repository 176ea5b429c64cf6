using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_trendline : XlsxBase
    {
        internal CT_CHART_lnRef lnRef;
        internal CT_CHART_fillRef fillRef;
        internal CT_CHART_effectRef effectRef;
        internal CT_CHART_fontRef fontRef;
        internal CT_CHART_spPr spPr;
        internal CT_COMMON_has_val_only trendlineType;
        internal CT_COMMON_has_val_only dispRSqr;
        internal CT_COMMON_has_val_only dispEq;

        public CT_CHART_trendline() { }
        /// <summary>
        /// SetParent is called first, so the parent link exists while the trendline's children are
        /// parsed.
        /// </summary>
        public CT_CHART_trendline(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// All eight references are cleared on the first call with disposing true, without
        /// disposing the objects they point to; base.Dispose runs on every call.
        /// </summary>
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
                    trendlineType = null;
                    dispRSqr = null;
                    dispEq = null;
                }
            }
            base.Dispose(disposing);
        }
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                // The attribute count is taken once, and each attribute is then reached by index.
                for (int Nn = reader.AttributeCount, i = 0; i < Nn; i++)
                {
                    reader.MoveToAttribute(i);
                    string name = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                // The reader returns to the element so the empty check and the child loop start
                // from the element node.
                reader.MoveToElement();
            }
            // A self-closing trendline has no end tag, and returning here keeps the loop from
            // reading into sibling elements.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                // Child names are compared with their c prefix included, so the same element
                // written with a different prefix goes to the default case.
                switch (reader.Name)
                {
                    case "c:spPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_spPr>(ref spPr, reader);
                        break;
                    case "c:trendlineType":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref trendlineType, reader);
                        break;
                    case "c:dispRSqr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref dispRSqr, reader);
                        break;
                    case "c:dispEq":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref dispEq, reader);
                        break;

                    default:
                        AppendDefaultNodeList(reader);
                        break;
                }
            }
            return true;
        }
    }
}
