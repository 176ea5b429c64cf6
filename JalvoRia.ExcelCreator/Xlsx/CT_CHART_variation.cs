/*
 * Reads one variation element from an XmlReader into two optional CT_COMMON_has_val_only slots,
 * lumMod and lumOff, which are matched under the a prefix. Every attribute goes to LearnAttribute,
 * since none has its own slot, and other child elements go to AppendDefaultNodeList. The reading
 * constructor sets the parent and parses at once, and Dispose clears both slots.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_variation : XlsxBase
    {
        internal CT_COMMON_has_val_only	lumMod;
        internal CT_COMMON_has_val_only	lumOff;
    
        public CT_CHART_variation()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_variation(XmlReader reader, XlsxBase parent = null)
        {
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
                    lumMod = null;
                    lumOff = null;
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
                // Returns from the attributes so the empty-element check tests the element itself.
                reader.MoveToElement();
            }

            // A self-closing element leaves both slots untouched.
            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // Each a:lumMod or a:lumOff child is handed over with its field by ref; a
                    // repeated element reuses the same field, and other prefixes fall through to
                    // the default branch.
                    switch (name)
                    {
                    case  "a:lumMod"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lumMod, reader);    break;
                    case  "a:lumOff"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref lumOff, reader);    break;
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // True on every path.
            return (true);
        }	// GetElementData
    }
}
