using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_dLbls : XlsxBase
    {
        /// <summary>
        /// A field stays null when its element is absent, and the parameterless constructor leaves
        /// all of them null.
        /// </summary>
        internal CT_CHART_spPr spPr;
        internal CT_CHART_txPr txPr;
        internal CT_COMMON_has_val_only delete;
        internal CT_COMMON_has_val_only dLblPos;
        internal CT_v separator;
        internal CT_CHART_numFmt numFmt;
        internal CT_COMMON_has_val_only showLegendKey;
        internal CT_COMMON_has_val_only showVal;
        internal CT_COMMON_has_val_only showCatName;
        internal CT_COMMON_has_val_only showSerName;
        internal CT_COMMON_has_val_only showPercent;
        internal CT_COMMON_has_val_only showBubbleSize;
        internal CT_COMMON_has_val_only showLeaderLines;
        internal CT_CHART_extLst extLst;

        public CT_CHART_dLbls() { }
        /// <summary>
        /// The parent link is set first, so it is in place before any child element is parsed.
        /// </summary>
        public CT_CHART_dLbls(XmlReader reader, XlsxBase parent)
        {
            SetParent(parent);
            GetElementData(reader);
        }

        /// <summary>
        /// Clearing the references does not dispose the children. The disposed guard keeps the
        /// clearing to the first call, but base.Dispose runs every time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    spPr = null;
                    txPr = null;
                    delete = null;
                    dLblPos = null;
                    separator = null;
                    numFmt = null;
                    showLegendKey = null;
                    showVal = null;
                    showCatName = null;
                    showSerName = null;
                    showPercent = null;
                    showBubbleSize = null;
                    showLeaderLines = null;
                    extLst = null;
                }
            }
            base.Dispose(disposing);
        }
        internal override bool GetElementData(XmlReader reader)
        {
            SetOriginalNodeName(reader);
            if (reader.HasAttributes)
            {
                // The attribute count is captured once, and the reader then moves to each
                // attribute by index so its name and value can be recorded.
                for (int Nn = reader.AttributeCount, i = 0; i < Nn; i++)
                {
                    reader.MoveToAttribute(i);
                    string name = reader.Name;
                    LearnAttribute(reader.Name, reader.Value);
                }
                reader.MoveToElement();
            }
            // For an empty <c:dLbls/> there is no end tag to stop the loop, so parsing has to end
            // here or it would read into the next siblings.
            if (reader.IsEmptyElement) return true;
            while (reader.Read())
            {
                // The loop breaks on the first end tag it meets, which is this element's own only
                // if every helper consumes its child through that child's end tag.
                if (reader.NodeType == XmlNodeType.EndElement) break;
                if (reader.NodeType != XmlNodeType.Element) continue;

                switch (reader.Name)
                {
                    case "c:spPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_spPr>(ref spPr, reader);
                        break;
                    case "c:txPr":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_txPr>(ref txPr, reader);
                        break;
                    case "c:delete":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref delete, reader);
                        break;
                    // Unlike the single-valued cases, this call passes no field, so any number of
                    // c:dLbl entries can be read; none of them is bound to a field of this class.
                    case "c:dLbl":
                        GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_CHART_dLbl>(reader);
                        break;
                    case "c:dLblPos":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref dLblPos, reader);
                        break;
                    case "c:separator":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_v>(ref separator, reader);
                        break;
                    case "c:showLegendKey":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showLegendKey, reader);
                        break;
                    case "c:showVal":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showVal, reader);
                        break;
                    case "c:showCatName":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showCatName, reader);
                        break;
                    case "c:showSerName":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showSerName, reader);
                        break;
                    case "c:showPercent":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showPercent, reader);
                        break;
                    case "c:showBubbleSize":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showBubbleSize, reader);
                        break;
                    case "c:showLeaderLines":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_COMMON_has_val_only>(ref showLeaderLines, reader);
                        break;
                    case "c:extLst":
                        GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_CHART_extLst>(ref extLst, reader);
                        break;

                    // Elements whose names are not listed above go to AppendDefaultNodeList.
                    default:
                        AppendDefaultNodeList(reader);
                        break;
                }
            }
            return true;
        }
    }
}
