using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_pt : XlsxBase
    {
        internal XlsxBaseAttr idx;
        internal XlsxBaseAttr formatCode;
        internal CT_v v;

        public CT_CHART_pt() { }
        /// <summary>
        /// SetParent runs first, so the point is already linked to its parent while its attributes
        /// and value are read.
        /// </summary>
        public CT_CHART_pt(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }
        /// <summary>
        /// Only v is cleared here, and it is dereferenced rather than disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    v = null;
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
                    // Attributes are matched by exact qualified name; a prefixed or differently
                    // cased idx would fall through to LearnAttribute.
                    switch (reader.Name)
                    {
                        case "idx":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref idx, reader);
                            break;
                        case "formatCode":
                            GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref formatCode, reader);
                            break;

                        default:
                            LearnAttribute(reader.Name, reader.Value);
                            break;
                    }
                }
                // Returning to the element node is needed before IsEmptyElement is checked, since
                // that property refers to the element and not to an attribute.
                reader.MoveToElement();
            }
            // A point written as a self-closing element keeps only its attributes, and v stays
            // null.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:v":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE<CT_v>(ref v, reader);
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
