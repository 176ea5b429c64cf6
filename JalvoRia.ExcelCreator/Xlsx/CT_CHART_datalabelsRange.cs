using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_datalabelsRange : XlsxBase
    {
        internal CT_f f;
        /// <summary>
        /// The cache is parsed with the same type used for a string reference's strCache.
        /// </summary>
        internal CT_CHART_strCache dlblRangeCache;

        public CT_CHART_datalabelsRange() { }
        public CT_CHART_datalabelsRange(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    f = null;
                    dlblRangeCache = null;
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
            // An empty element has no children or end tag, so returning here keeps the Read loop
            // from moving into sibling nodes.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    // Names are matched with their prefix, so c:f or c:strCache would not match
                    // here and would go to the default case.
                    case "c15:f":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_f>(ref f, reader);
                        break;
                    case "c15:dlblRangeCache":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_strCache>(ref dlblRangeCache, reader);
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
