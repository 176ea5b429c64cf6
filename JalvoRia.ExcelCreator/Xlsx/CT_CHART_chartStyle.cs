/*
 * Reads a chart-style element from an XmlReader into thirty-one optional slots, one for each cs:
 * child name it recognises, such as axisTitle, chartArea, legend or wall. The reading constructor
 * records the parent and calls GetElementData. GetElementData passes every attribute to
 * LearnAttribute and then dispatches each direct child element. A known name hands the matching
 * field by ref to GET_ELEMNTDATA_MACRO_CHILD_NODE, and anything else goes to
 * AppendDefaultNodeList. Dispose drops all thirty-one references before the base class runs, and
 * SetElementData passes its arguments straight to SetDefaultElementData.
 */
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class CT_CHART_chartStyle : XlsxBase
    {
        /// <summary>
        /// GetElementData touches a slot only when its matching child appears; every other slot
        /// keeps its value, which is null after either constructor.
        /// </summary>
        internal CT_CHART_axisTitle	axisTitle;
        internal CT_CHART_categoryAxis	categoryAxis;
        internal CT_CHART_chartArea	chartArea;
        internal CT_CHART_dataLabel	dataLabel;
        internal CT_CHART_dataLabelCallout	dataLabelCallout;
        internal CT_CHART_dataPoint	dataPoint;
        internal CT_CHART_dataPoint3D	dataPoint3D;
        internal CT_CHART_dataPointLine	dataPointLine;
        internal CT_CHART_dataPointMarker	dataPointMarker;
        internal CT_CHART_dataPointMarkerLayout	dataPointMarkerLayout;
        internal CT_CHART_dataPointWireframe	dataPointWireframe;
        internal CT_CHART_dataTable	dataTable;
        internal CT_CHART_downBar	downBar;
        internal CT_CHART_dropLine	dropLine;
        internal CT_CHART_errorBar	errorBar;
        internal CT_CHART_floor	floor;
        internal CT_CHART_gridlineMajor	gridlineMajor;
        internal CT_CHART_gridlineMinor	gridlineMinor;
        internal CT_CHART_hiLoLine	hiLoLine;
        internal CT_CHART_leaderLine	leaderLine;
        /// <summary>
        /// legend, plotArea, title and trendline are typed with CT_CStyle_ classes, unlike the
        /// CT_CHART_ types of the other slots, yet their case labels still use the cs: prefix like
        /// all the others.
        /// </summary>
        internal CT_CStyle_legend	legend;
        internal CT_CStyle_plotArea	plotArea;
        internal CT_CHART_plotArea3D	plotArea3D;
        internal CT_CHART_seriesAxis	seriesAxis;
        internal CT_CHART_seriesLine	seriesLine;
        internal CT_CStyle_title	title;
        internal CT_CStyle_trendline	trendline;
        internal CT_CHART_trendlineLabel	trendlineLabel;
        internal CT_CHART_upBar	upBar;
        internal CT_CHART_valueAxis	valueAxis;
        internal CT_CHART_wall	wall;
    
        /// <summary>
        /// Leaves all thirty-one slots null and reads nothing; a later GetElementData call is what
        /// fills them.
        /// </summary>
        public CT_CHART_chartStyle()
        {
        }
        /// <param name="reader"></param>
        /// <param name="parent"></param>
        public CT_CHART_chartStyle(XmlReader reader, XlsxBase parent = null)
        {
            // The parent is recorded first, so it is set before any child is parsed.
            SetParent(parent);
            GetElementData(reader);
        }

        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // References are dropped only while disposed is still false and disposing is true;
            // base.Dispose is reached on every call.
            if (!disposed)
            {
                if (disposing)
                {
                    // Keep this list in step with the fields above; a slot added there but not
                    // here stays referenced after Dispose.
                    axisTitle = null;
                    categoryAxis = null;
                    chartArea = null;
                    dataLabel = null;
                    dataLabelCallout = null;
                    dataPoint = null;
                    dataPoint3D = null;
                    dataPointLine = null;
                    dataPointMarker = null;
                    dataPointMarkerLayout = null;
                    dataPointWireframe = null;
                    dataTable = null;
                    downBar = null;
                    dropLine = null;
                    errorBar = null;
                    floor = null;
                    gridlineMajor = null;
                    gridlineMinor = null;
                    hiLoLine = null;
                    leaderLine = null;
                    legend = null;
                    plotArea = null;
                    plotArea3D = null;
                    seriesAxis = null;
                    seriesLine = null;
                    title = null;
                    trendline = null;
                    trendlineLabel = null;
                    upBar = null;
                    valueAxis = null;
                    wall = null;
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
                    // No attribute has its own slot on this element, so each one goes to
                    // LearnAttribute by name and value.
                    LearnAttribute(reader.Name, reader.Value);
                }
                // Returning to the element matters because IsEmptyElement reads false while an
                // attribute is current; without it, a self-closing element with attributes would
                // enter the loop and read nodes past its own end.
                reader.MoveToElement();
            }

            // A self-closing element ends parsing here with every slot untouched.
            if (reader.IsEmptyElement)	return true;
            while (reader.Read())
            {
                // The first end tag met at this level is taken as this element's own, which holds
                // only if each child handler consumes its child through that child's end tag.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    var name = reader.Name;
                    // Cases compare the prefixed name, so a child bound to the same namespace
                    // under another prefix, for example c:legend, misses every case and lands in
                    // the default branch; a name that repeats is passed to the helper again with
                    // the same field.
                    switch (name)
                    {
                    case  "cs:axisTitle"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref axisTitle, reader);    break;
                    case  "cs:categoryAxis"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref categoryAxis, reader);    break;
                    case  "cs:chartArea"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref chartArea, reader);    break;
                    case  "cs:dataLabel"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataLabel, reader);    break;
                    case  "cs:dataLabelCallout"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataLabelCallout, reader);    break;
                    case  "cs:dataPoint"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPoint, reader);    break;
                    case  "cs:dataPoint3D"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPoint3D, reader);    break;
                    case  "cs:dataPointLine"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPointLine, reader);    break;
                    case  "cs:dataPointMarker"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPointMarker, reader);    break;
                    case  "cs:dataPointMarkerLayout"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPointMarkerLayout, reader);    break;
                    case  "cs:dataPointWireframe"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataPointWireframe, reader);    break;
                    case  "cs:dataTable"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dataTable, reader);    break;
                    case  "cs:downBar"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref downBar, reader);    break;
                    case  "cs:dropLine"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref dropLine, reader);    break;
                    case  "cs:errorBar"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref errorBar, reader);    break;
                    case  "cs:floor"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref floor, reader);    break;
                    case  "cs:gridlineMajor"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gridlineMajor, reader);    break;
                    case  "cs:gridlineMinor"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref gridlineMinor, reader);    break;
                    case  "cs:hiLoLine"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref hiLoLine, reader);    break;
                    case  "cs:leaderLine"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref leaderLine, reader);    break;
                    case  "cs:legend"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref legend, reader);    break;
                    case  "cs:plotArea"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref plotArea, reader);    break;
                    case  "cs:plotArea3D"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref plotArea3D, reader);    break;
                    case  "cs:seriesAxis"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref seriesAxis, reader);    break;
                    case  "cs:seriesLine"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref seriesLine, reader);    break;
                    case  "cs:title"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref title, reader);    break;
                    case  "cs:trendline"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref trendline, reader);    break;
                    case  "cs:trendlineLabel"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref trendlineLabel, reader);    break;
                    case  "cs:upBar"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref upBar, reader);    break;
                    case  "cs:valueAxis"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref valueAxis, reader);    break;
                    case  "cs:wall"	: GET_ELEMNTDATA_MACRO_CHILD_NODE(ref wall, reader);    break;
                    default:
                        // Unknown children, including any in other namespaces, go to
                        // AppendDefaultNodeList.
                        AppendDefaultNodeList(reader);
                        break;
                    }
                }
                else continue;
            }
            // Parsing never reports failure; the result is true on every path.
            return (true);
        }	// GetElementData

        /// <summary>
        /// Output is delegated wholesale: the thirty-one typed slots are not read here, and entry,
        /// xml and namespaceURI go unchanged to SetDefaultElementData, whose result is returned.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            return SetDefaultElementData(entry, xml, namespaceURI);
        }
    }
}
