using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_val : XlsxBase
    {
        /// <summary>
        /// This holds only a numeric reference; there is no string-reference field here.
        /// </summary>
        internal CT_CHART_numRef numRef;

        public CT_CHART_val() { }
        public CT_CHART_val(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// The first call with disposing true drops numRef without disposing it, and the base class
        /// is always called afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    numRef = null;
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
            // An empty <c:val/> returns with numRef still null.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                // The loop ends at the first end tag it meets, which depends on the numRef helper
                // consuming its own subtree.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:numRef":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_numRef>(ref numRef, reader);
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
