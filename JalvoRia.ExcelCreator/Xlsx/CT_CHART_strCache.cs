using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_strCache : XlsxBase
    {
        /// <summary>
        /// ptCount is held separately from the c:pt entries, and the shown code does not check it
        /// against how many c:pt elements are read.
        /// </summary>
        internal CT_COMMON_has_val_only ptCount;

        public CT_CHART_strCache() { }
        public CT_CHART_strCache(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// The reference is dropped on the first call with disposing true, and base.Dispose always
        /// runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    ptCount = null;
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
            // An empty cache returns with ptCount null and no points read.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:ptCount":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref ptCount, reader);
                        break;
                    case "c:pt":
                        // No field is passed, so repeated c:pt children are not tied to a field in
                        // this class.
                        GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_pt>(reader);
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
