using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_errBars : XlsxBase
    {
        internal CT_COMMON_has_val_only errBarType;
        internal CT_COMMON_has_val_only errValType;
        internal CT_COMMON_has_val_only noEndCap;
        internal CT_CHART_spPr spPr;

        public CT_CHART_errBars() { }
        /// <summary>
        /// The parent is linked before parsing, so it is already set while the children are built.
        /// </summary>
        public CT_CHART_errBars(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Only the first call with disposing set clears the four references, and the children
        /// themselves are not disposed here. The base class is called on every path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    errBarType = null;
                    errValType = null;
                    noEndCap = null;
                    spPr = null;
                }
            }
            base.Dispose(disposing);
        }
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                for (int Nn = reader.AttributeCount, i = 0; i < Nn; i++)
                {
                    reader.MoveToAttribute(i);
                    string name = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                // The reader is moved back from the attributes to the element, because
                // IsEmptyElement and Read are taken relative to the element node.
                reader.MoveToElement();
            }
            // A self-closing <c:errBars/> leaves all four fields null and returns at once.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                // This break relies on each helper leaving the reader at its child's end; a child
                // end tag seen here would end the parent early.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:errBarType":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref errBarType, reader);
                        break;
                    case "c:errValType":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref errValType, reader);
                        break;
                    case "c:noEndCap":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref noEndCap, reader);
                        break;
                    case "c:spPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_spPr>(ref spPr, reader);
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
