/*
 * Reads a chart category element from an XmlReader into an object tree. Its attributes are passed
 * to LearnAttribute, a c:strRef or c:numRef child is parsed into the field of that type, and any
 * other child element goes to AppendDefaultNodeList. Parsing happens inside the reader
 * constructor, after the parent link is set.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_cat : XlsxBase
    {
        internal CT_CHART_strRef strRef;
        internal CT_CHART_numRef numRef;

        public CT_CHART_cat() { }
        /// <summary>
        /// SetParent runs before GetElementData, so the parent link is already in place while
        /// children are being read.
        /// </summary>
        public CT_CHART_cat(XmlReader reader, XlsxBase parent)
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
                    strRef = null;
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
            // An empty element such as <c:cat/> has no end tag, so returning here keeps the loop
            // from reading on into the following siblings.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                // The first EndElement stops the loop, so each helper has to leave the reader on
                // the last node of the child it handled; otherwise that child's end tag would end
                // this parent early.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:strRef":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_strRef>(ref strRef, reader);
                        break;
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
