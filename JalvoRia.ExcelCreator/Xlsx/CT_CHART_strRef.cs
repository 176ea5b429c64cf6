using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_strRef : XlsxBase
    {
        internal CT_f f;
        internal CT_CHART_strCache strCache;

        public CT_CHART_strRef() { }
        /// <summary>
        /// The parent link is set before parsing starts, so it exists while strCache and its points
        /// are built.
        /// </summary>
        public CT_CHART_strRef(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Both references are cleared only on the first call with disposing true; the child
        /// objects are not disposed by this method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    f = null;
                    strCache = null;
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
                reader.MoveToElement();
            }
            // An empty <c:strRef/> has no end tag, so the early return keeps the loop from reading
            // past it.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:f":
                        // The formula uses the _WITH_VALUE helper, while strCache below uses the
                        // plain child-node helper.
                        GET_ELEMNTDATA_MACRO_CHILD_NODE_WITH_VALUE<CT_f>(ref f, reader);
                        break;
                    case "c:strCache":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_strCache>(ref strCache, reader);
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
