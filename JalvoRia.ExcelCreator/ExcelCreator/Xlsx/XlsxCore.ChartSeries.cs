/*
 * Turns parsed chart-group XML nodes (bar, line, pie, doughnut, area, scatter and radar) into
 * lists of charting Series objects, each with its data points and data labels. Each per-type
 * method walks its group's child nodes and makes a Series for every node whose exact type is
 * CT_CHART_ser. It sets the chart type, passes the node and the group's shared dLbls to
 * GetChartSeries, and then clamps overlap and gap width. GetChartSeries fills the Series in a
 * fixed order: group-level labels, then series-level labels that replace them, then a zero-based
 * list of points sized from the caches. That list is filled from categories, values, label ranges
 * and point styles, and finally from per-point labels. Later blocks read what earlier blocks
 * wrote, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using JalvoRia.Xlsx;
using JalvoRia.Charting;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable 
    {
        /// <summary>
        /// グラフの系列情報を読み込む
        /// </summary>
        /// <param name="ser"></param>
        /// <param name="series"></param>
        private void GetChartSeries(CT_CHART_ser ser, JalvoRia.Charting.Properties.Series series, CT_CHART_dLbls dLbls, int dpi)
        {
            // Group-level labels from the chart type element apply to every series of the group.
            // They are built first so that a series-level dLbls further down can replace them
            // whole.
            if (dLbls != null)
            {
                // Flags start at none and are OR-ed in one at a time. A show flag counts as on
                // when its element or its val is missing, and otherwise follows the parsed
                // boolean.
                series.dataLabel = new JalvoRia.Charting.Properties.DataLabel();
                series.dataLabel.showType = JalvoRia.Charting.Properties.LabelShowType.none;
                if (dLbls.showSerName == null || dLbls.showSerName.val == null || ST_CHART_Schema.GetBooleanValue(dLbls.showSerName.val.value))
                {
                    series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.series;
                }
                if (dLbls.showCatName == null || dLbls.showCatName.val == null || ST_CHART_Schema.GetBooleanValue(dLbls.showCatName.val.value))
                {
                    series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.category;
                }
                if (dLbls.showVal == null || dLbls.showVal.val == null || ST_CHART_Schema.GetBooleanValue(dLbls.showVal.val.value))
                {
                    series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.value;
                }
                // At group level, leader lines map to tickLabel and legend key maps to
                // legendLabel, and both also count as on when absent. A group dLbls with no
                // children therefore ends up with all five flags set.
                if (dLbls.showLeaderLines == null || dLbls.showLeaderLines.val == null || ST_CHART_Schema.GetBooleanValue(dLbls.showLeaderLines.val))
                {
                    series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.tickLabel;
                }
                if (dLbls.showLegendKey == null || dLbls.showLegendKey.val == null || ST_CHART_Schema.GetBooleanValue(dLbls.showLegendKey.val))
                {
                    series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.legendLabel;
                }
                // A missing separator, or one whose text is empty, falls back to a comma followed
                // by a space.
                if (dLbls.separator != null && dLbls.separator.nodeValue != "")
                {
                    series.dataLabel.separator = dLbls.separator.nodeValue;
                }
                else
                {
                    series.dataLabel.separator = ", ";
                }
                // Without dLblPos the position is bestFit; otherwise GetDLblPos maps the stored
                // value.
                if (dLbls.dLblPos != null)
                {
                    series.dataLabel.position = ST_CHART_Schema.GetDLblPos(dLbls.dLblPos.val);
                }
                else
                {
                    series.dataLabel.position = JalvoRia.Charting.Properties.DataLabelPosition.bestFit;
                }
                // numberFormat stays unset when numFmt is absent, although the value-cache block
                // further down may still create it.
                if (dLbls.numFmt != null)
                {
                    series.dataLabel.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                    series.dataLabel.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(dLbls.numFmt.formatCode);
                    series.dataLabel.numberFormat.linkedToSource = ST_CHART_Schema.GetBooleanValue(dLbls.numFmt.sourceLinked);
                }
                // When the shape properties or text properties come back null, the group-level
                // label gets defaults, so it always carries both property sets.
                series.dataLabel.chartProperties = GetChartProperties(dLbls.spPr, dpi);
                if (series.dataLabel.chartProperties == null)
                {
                    series.dataLabel.chartProperties = GetDefaultChartProperties(dpi);
                }
                series.dataLabel.textProperties = GetTextProperties(dLbls.txPr, dpi);
                if (series.dataLabel.textProperties == null)
                {
                    series.dataLabel.textProperties = GetDefaultTextProperties(dpi);
                }
            }
            // Everything below needs the series node. With ser null, only the group-level label
            // above is set.
            if (ser != null)
            {
                // A series-level dLbls throws away the group-level label object built above; the
                // two are not merged.
                if (ser.dLbls != null)
                {
                    // Series name, category and value follow the same rule as at group level: each
                    // counts as on when absent.
                    series.dataLabel = new JalvoRia.Charting.Properties.DataLabel();
                    series.dataLabel.showType = JalvoRia.Charting.Properties.LabelShowType.none;
                    if (ser.dLbls.showSerName == null || ser.dLbls.showSerName.val == null || ST_CHART_Schema.GetBooleanValue(ser.dLbls.showSerName.val.value))
                    {
                        series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.series;
                    }
                    if (ser.dLbls.showCatName == null || ser.dLbls.showCatName.val == null || ST_CHART_Schema.GetBooleanValue(ser.dLbls.showCatName.val.value))
                    {
                        series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.category;
                    }
                    if (ser.dLbls.showVal == null || ser.dLbls.showVal.val == null || ST_CHART_Schema.GetBooleanValue(ser.dLbls.showVal.val.value))
                    {
                        series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.value;
                    }
                    // Unlike the group level, leader lines and legend key are on here only when
                    // the element exists and parses true.
                    if (ser.dLbls.showLeaderLines != null && ST_CHART_Schema.GetBooleanValue(ser.dLbls.showLeaderLines.val))
                    {
                        series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.tickLabel;
                    }
                    if (ser.dLbls.showLegendKey != null && ST_CHART_Schema.GetBooleanValue(ser.dLbls.showLegendKey.val))
                    {
                        series.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.legendLabel;
                    }
                    // The separator default is a comma followed by a space, the same as at group
                    // level.
                    if (ser.dLbls.separator != null && ser.dLbls.separator.nodeValue != "")
                    {
                        series.dataLabel.separator = ser.dLbls.separator.nodeValue;
                    }
                    else
                    {
                        series.dataLabel.separator = ", ";
                    }
                    if (ser.dLbls.dLblPos != null)
                    {
                        series.dataLabel.position = ST_CHART_Schema.GetDLblPos(ser.dLbls.dLblPos.val);
                    }
                    else
                    {
                        series.dataLabel.position = JalvoRia.Charting.Properties.DataLabelPosition.bestFit;
                    }
                    if (ser.dLbls.numFmt != null)
                    {
                        series.dataLabel.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                        series.dataLabel.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(ser.dLbls.numFmt.formatCode);
                        series.dataLabel.numberFormat.linkedToSource = ST_CHART_Schema.GetBooleanValue(ser.dLbls.numFmt.sourceLinked);
                    }
                    // There is no default fallback here. If GetChartProperties or
                    // GetTextProperties returns null, the series-level label keeps null property
                    // sets.
                    series.dataLabel.chartProperties = GetChartProperties(ser.dLbls.spPr, dpi);
                    series.dataLabel.textProperties = GetTextProperties(ser.dLbls.txPr, dpi);
                }
                // The point count is the largest of three sources: the category string cache
                // ptCount, the value number cache ptCount and the number of per-point label nodes.
                // A ptCount that fails to parse leaves setCount at 0, which cannot raise the
                // maximum. Example: category ptCount 4, value ptCount 5 and 2 dLbl nodes give 5
                // points. A numeric category cache is not counted here.
                int setCount;
                double doubleValue;
                int maxValueCount = 0;
                List<JalvoRia.Charting.Properties.DataPointValue> dataPointValues = new List<JalvoRia.Charting.Properties.DataPointValue>();
                if (ser.cat != null && ser.cat.strRef != null && ser.cat.strRef.strCache != null && ser.cat.strRef.strCache.ptCount != null)
                {
                    int.TryParse(ser.cat.strRef.strCache.ptCount.val.value, out setCount);
                    maxValueCount = Math.Max(maxValueCount, setCount);
                }
                if (ser.val != null && ser.val.numRef != null && ser.val.numRef.numCache != null && ser.val.numRef.numCache.ptCount != null)
                {
                    int.TryParse(ser.val.numRef.numCache.ptCount.val.value, out setCount);
                    maxValueCount = Math.Max(maxValueCount, setCount);
                }
                if (ser.dLbls != null && ser.dLbls.mainNodeList != null)
                {
                    maxValueCount = Math.Max(maxValueCount, ser.dLbls.mainNodeList.Count);
                }
                // The series name is the first cached point of the tx string reference; any
                // further points are ignored.
                if (ser.tx != null && ser.tx.strRef != null && ser.tx.strRef.strCache != null && ser.tx.strRef.strCache.mainNodeList.Count > 0)
                {
                    CT_CHART_pt pt = (CT_CHART_pt)ser.tx.strRef.strCache.mainNodeList[0];
                    series.text = pt.v.nodeValue;
                }
                // With a point count of zero nothing is built, and series.dataPointValues is left
                // as it was.
                if (maxValueCount > 0)
                {
                    // strValues runs parallel to dataPointValues by index and holds cell-range
                    // label text. Every slot starts empty, so a point with no range entry yields
                    // an empty field.
                    List<string> strValues = new List<string>();
                    for (int i = 0; i < maxValueCount; i++)
                    {
                        JalvoRia.Charting.Properties.DataPointValue dataPointValue = new JalvoRia.Charting.Properties.DataPointValue();
                        // xValue is set by position and starts at 1, so point 0 gets 1. Categories
                        // without numbers still lay out in order.
                        dataPointValue.xValue = i + 1;
                        dataPointValues.Add(dataPointValue);
                        string s = "";
                        strValues.Add(s);
                    }
                    // Every cache loop below uses the same indexing. The pt idx attribute picks
                    // the slot, and a non-numeric idx falls back to the running position. An idx
                    // outside 0 to count-1 is skipped, while the position still advances. Example:
                    // pts with idx "0", "x" and "7" in a 3-point list fill slots 0 and 1, and the
                    // third is dropped.
                    if (ser.cat != null && ser.cat.strRef != null && ser.cat.strRef.strCache != null && ser.cat.strRef.strCache.mainNodeList.Count > 0)
                    {
                        int index = 0;
                        foreach (CT_CHART_pt pt in ser.cat.strRef.strCache.mainNodeList)
                        {
                            int offset;
                            if (!int.TryParse(pt.idx.value, out offset))
                            {
                                offset = index;
                            }
                            if (offset < 0 || offset >= dataPointValues.Count)
                            {
                                index++;
                                continue;
                            }
                            if (pt.v != null)
                            {
                                dataPointValues[offset].categoryValue = pt.v.nodeValue;
                            }
                            // This sets the same positional xValue again; the numeric category
                            // cache processed next may replace it.
                            dataPointValues[offset].xValue = offset + 1;//default
                            index++;
                        }
                    }
                    // Numeric categories replace xValue with the parsed number, and a value that
                    // fails to parse becomes 0.
                    if (ser.cat != null && ser.cat.numRef != null && ser.cat.numRef.numCache != null && ser.cat.numRef.numCache.mainNodeList.Count > 0)
                    {
                        int index = 0;
                        foreach (CT_CHART_pt pt in ser.cat.numRef.numCache.mainNodeList)
                        {
                            int offset;
                            if (!int.TryParse(pt.idx.value, out offset))
                            {
                                offset = index;
                            }
                            if (offset < 0 || offset >= dataPointValues.Count)
                            {
                                index++;
                                continue;
                            }
                            if (pt.v != null)
                            {
                                double.TryParse(pt.v.nodeValue, out doubleValue);
                                dataPointValues[offset].xValue = doubleValue;
                            }
                            index++;
                        }
                    }
                    // When a series-level label exists, the value cache's formatCode overwrites
                    // that label's format code, including a code just taken from numFmt above.
                    if (ser.val != null && ser.val.numRef != null && ser.val.numRef.numCache != null)
                    {
                        if (ser.val.numRef.numCache.formatCode != null && ser.val.numRef.numCache.formatCode.nodeValue != null && series.dataLabel != null)
                        {
                            if (series.dataLabel.numberFormat == null)
                            {
                                series.dataLabel.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                            }
                            series.dataLabel.numberFormat.formatCode = ser.val.numRef.numCache.formatCode.nodeValue;
                        }
                        // Each point with a cached value gets its own dataLabel holding the pt's
                        // format code. The per-point label loop later finds that object already
                        // there and reuses it.
                        if (ser.val.numRef.numCache.mainNodeList.Count > 0)
                        {
                            int index = 0;
                            foreach (CT_CHART_pt pt in ser.val.numRef.numCache.mainNodeList)
                            {
                                int offset;
                                if (!int.TryParse(pt.idx.value, out offset))
                                {
                                    offset = index;
                                }
                                if (offset < 0 || offset >= dataPointValues.Count)
                                {
                                    index++;
                                    continue;
                                }
                                if (pt.v != null)
                                {
                                    // Text that fails to parse gives a yValue of 0.
                                    double.TryParse(pt.v.nodeValue, out doubleValue);
                                    dataPointValues[offset].yValue = doubleValue;
                                    if (dataPointValues[offset].dataLabel == null)
                                    {
                                        dataPointValues[offset].dataLabel = new JalvoRia.Charting.Properties.DataLabel();
                                    }
                                    if (dataPointValues[offset].dataLabel.numberFormat == null)
                                    {
                                        dataPointValues[offset].dataLabel.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                                    }
                                    // The [値] field below prefers this per-point code over the
                                    // series code whenever it is non-empty.
                                    dataPointValues[offset].dataLabel.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(pt.formatCode);
                                }
                                index++;
                            }
                        }
                    }
                    // Cell-range label text from the extension list goes into strValues under the
                    // same idx rules. Only [CELLRANGE] fields in per-point labels read it, so this
                    // block must run before the dLbl loop.
                    if (ser.extLst != null && ser.extLst.ext != null && ser.extLst.ext.datalabelsRange != null && ser.extLst.ext.datalabelsRange.dlblRangeCache != null && ser.extLst.ext.datalabelsRange.dlblRangeCache.mainNodeList.Count > 0)
                    {
                        int index = 0;
                        foreach (CT_CHART_pt pt in ser.extLst.ext.datalabelsRange.dlblRangeCache.mainNodeList)
                        {
                            int offset;
                            if (!int.TryParse(pt.idx.value, out offset))
                            {
                                offset = index;
                            }
                            if (offset < 0 || offset >= strValues.Count)
                            {
                                index++;
                                continue;
                            }
                            if (pt.v != null)
                            {
                                strValues[offset] = pt.v.nodeValue;
                            }
                            index++;
                        }
                    }
                    // Each entry in the series' child list overrides one point. It creates the
                    // point's DataPoint on first use and sets invertIfNegative only when present.
                    // Its shape properties are replaced every time.
                    if (ser.mainNodeList.Count > 0)
                    {
                        int index = 0;
                        foreach (CT_CHART_dPt dPt in ser.mainNodeList)
                        {
                            int offset;
                            if (!int.TryParse(dPt.idx.val.value, out offset))
                            {
                                offset = index;
                            }
                            if (offset < 0 || offset >= dataPointValues.Count)
                            {
                                index++;
                                continue;
                            }
                            if (dataPointValues[offset].dataPoint == null)
                            {
                                dataPointValues[offset].dataPoint = new JalvoRia.Charting.Properties.DataPoint();
                            }
                            if (dPt.invertIfNegative != null)
                            {
                                dataPointValues[offset].dataPoint.invertIfNegative = ST_CHART_Schema.GetBooleanValue(dPt.invertIfNegative.val);
                            }
                            dataPointValues[offset].dataPoint.chartProperties = GetChartProperties(dPt.spPr, dpi);
                            // The position counter advances before the marker is handled. This
                            // does not change which slot the marker goes to, because offset is
                            // already fixed.
                            index++;
                            // A marker always reads its symbol, and reads its size only when
                            // present. Its shape properties come from the marker's own spPr.
                            if (dPt.marker != null)
                            {
                                dataPointValues[offset].dataPoint.marker = new JalvoRia.Charting.Properties.Marker();
                                dataPointValues[offset].dataPoint.marker.symbol = ST_CHART_Schema.GetStringValue(dPt.marker.symbol.val);
                                if (dPt.marker.size != null)
                                {
                                    dataPointValues[offset].dataPoint.marker.size = int.Parse(dPt.marker.size.val.value);
                                }
                                dataPointValues[offset].dataPoint.marker.chartProperties = GetChartProperties(dPt.marker.spPr, dpi);
                            }
                        }
                    }
                    // Per-point labels come last because their text uses yValue, the per-point
                    // format code and strValues, all filled by the blocks above.
                    if (ser.dLbls != null && ser.dLbls.mainNodeList.Count > 0)
                    {
                        int index = 0;
                        foreach (CT_CHART_dLbl dLbl in ser.dLbls.mainNodeList)
                        {
                            JalvoRia.Charting.Properties.DataPointValue dataPointValue;
                            int offset;
                            if (!int.TryParse(dLbl.idx.val.value, out offset))
                            {
                                offset = index;
                            }
                            if (offset < 0 || offset >= dataPointValues.Count)
                            {
                                index++;
                                continue;
                            }
                            dataPointValue = dataPointValues[offset];
                            if (dataPointValue.dataLabel == null)
                            {
                                dataPointValue.dataLabel = new JalvoRia.Charting.Properties.DataLabel();
                            }
                            // Rich text replaces any earlier label text. Runs add their text as it
                            // is, and fields are expanded. A field other than the two recognized
                            // ones adds an empty string.
                            if (dLbl.tx != null && dLbl.tx.rich != null && dLbl.tx.rich.p != null && dLbl.tx.rich.p.childNodeList.Count > 0)
                            {
                                dataPointValue.dataLabel.text = "";
                                foreach (XlsxBase xlsx in dLbl.tx.rich.p.childNodeList)
                                {
                                    if (xlsx.GetType() == typeof(CT_CHART_r))
                                    {
                                        CT_CHART_r r = (CT_CHART_r)xlsx;
                                        if (r.t != null)
                                        {
                                            dataPointValue.dataLabel.text += r.t.nodeValue;
                                        }
                                    }
                                    else if (xlsx.GetType() == typeof(CT_CHART_fld))
                                    {
                                        CT_CHART_fld fld = (CT_CHART_fld)xlsx;
                                        if (fld.t != null)
                                        {
                                            string field = "";
                                            // Field names are compared without regard to case.
                                            // [CELLRANGE] takes the cell-range text for this slot,
                                            // which is empty if none was cached.
                                            if (string.Compare(fld.t.nodeValue, "[CELLRANGE]", true) == 0)
                                            {
                                                field = strValues[offset];
                                            }
                                            else if (string.Compare(fld.t.nodeValue, "[値]", true) == 0)
                                            {
                                                // Format code precedence: start empty, take the
                                                // series label's code, then let a non-empty
                                                // per-point code win. Example: series "0.0" with
                                                // point "0%" gives "0%", and series "0.0" with point
                                                // "" gives "0.0".
                                                string formatCode = "";
                                                if (series.dataLabel != null && series.dataLabel.numberFormat != null && series.dataLabel.numberFormat.formatCode != null)
                                                {
                                                    formatCode = series.dataLabel.numberFormat.formatCode;
                                                }
                                                if (dataPointValue.dataLabel.numberFormat != null && !String.IsNullOrEmpty(dataPointValue.dataLabel.numberFormat.formatCode))
                                                {
                                                    formatCode = dataPointValue.dataLabel.numberFormat.formatCode;
                                                }
                                                // With no code at all, the raw double's ToString is
                                                // used. Otherwise FormatCellData formats the value,
                                                // and the color and date flags it returns through
                                                // ref are ignored here.
                                                if (formatCode == "")
                                                {
                                                    field = dataPointValue.yValue.ToString();
                                                }
                                                else
                                                {
                                                    int color = -1;
                                                    bool isDateTime = false;
                                                    field = FormatCellData(2, null, dataPointValue.yValue, formatCode, 0, true, ref color, ref isDateTime);
                                                }
                                            }
                                            dataPointValue.dataLabel.text += field;
                                        }
                                    }
                                }
                            }
                            // Per-point flags are rebuilt from scratch under the series-level
                            // rules. Name, category and value are on when absent; leader lines and
                            // legend key are on only when explicitly true.
                            dataPointValue.dataLabel.showType = JalvoRia.Charting.Properties.LabelShowType.none;
                            if (dLbl.showSerName == null || dLbl.showSerName.val == null || ST_CHART_Schema.GetBooleanValue(dLbl.showSerName.val.value))
                            {
                                dataPointValue.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.series;
                            }
                            if (dLbl.showCatName == null || dLbl.showCatName.val == null || ST_CHART_Schema.GetBooleanValue(dLbl.showCatName.val.value))
                            {
                                dataPointValue.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.category;
                            }
                            if (dLbl.showVal == null || dLbl.showVal.val == null || ST_CHART_Schema.GetBooleanValue(dLbl.showVal.val.value))
                            {
                                dataPointValue.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.value;
                            }
                            if (dLbl.showLeaderLines != null && ST_CHART_Schema.GetBooleanValue(dLbl.showLeaderLines.val))
                            {
                                dataPointValue.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.tickLabel;
                            }
                            if (dLbl.showLegendKey != null && ST_CHART_Schema.GetBooleanValue(dLbl.showLegendKey.val))
                            {
                                dataPointValue.dataLabel.showType |= JalvoRia.Charting.Properties.LabelShowType.legendLabel;
                            }
                            // A per-point separator is copied only when present, with no comma
                            // default, so an absent one leaves whatever the DataLabel object
                            // already holds.
                            if (dLbl.separator != null)
                            {
                                dataPointValue.dataLabel.separator = dLbl.separator.nodeValue;
                            }
                            if (dLbl.dLblPos != null)
                            {
                                dataPointValue.dataLabel.position = ST_CHART_Schema.GetDLblPos(dLbl.dLblPos.val);
                            }
                            else
                            {
                                dataPointValue.dataLabel.position = JalvoRia.Charting.Properties.DataLabelPosition.bestFit;
                            }
                            // The label's numFmt is applied after the text was built, so it does
                            // not change [値] text already produced above. A format object left by
                            // the value cache is reused and overwritten.
                            if (dLbl.numFmt != null)
                            {
                                if (dataPointValue.dataLabel.numberFormat == null)
                                {
                                    dataPointValue.dataLabel.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                                }
                                dataPointValue.dataLabel.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(dLbl.numFmt.formatCode);
                                dataPointValue.dataLabel.numberFormat.linkedToSource = ST_CHART_Schema.GetBooleanValue(dLbl.numFmt.sourceLinked);
                            }
                            // Shape and text properties are replaced with whatever the getters
                            // return, with no default fallback.
                            dataPointValue.dataLabel.chartProperties = GetChartProperties(dLbl.spPr, dpi);
                            dataPointValue.dataLabel.textProperties = GetTextProperties(dLbl.txPr, dpi);
                            index++;
                        }
                    }
                    // The list is attached only when at least one point slot was built.
                    series.dataPointValues = dataPointValues;
                }
                // invertIfNegative at series level is set only when present; the series shape
                // properties are always replaced from spPr.
                if (ser.invertIfNegative != null)
                {
                    series.invertIfNegative = ST_CHART_Schema.GetBooleanValue(ser.invertIfNegative.val);
                }
                series.chartProperties = GetChartProperties(ser.spPr, dpi);
            }
        }

        /// <summary>
        /// 棒グラフの系列情報を取得する
        /// </summary>
        /// <param name="barChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetBarChartSeries(CT_CHART_barChart barChart, int dpi)
        {
            // A missing group gives null, not an empty list, so callers can tell an absent chart
            // from a chart with no series.
            if (barChart == null)
            {
                return null;
            }
            // value is shared by the overlap and gapWidth parsing. int.TryParse always writes it,
            // so a failed parse gives 0 rather than a leftover value.
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // barDir "col" (exact, case-sensitive Equals) gives columns; any other value gives
            // horizontal bars.
            JalvoRia.Charting.Properties.ChartType chartType = (barChart.barDir.val.value.Equals("col")) ?
                JalvoRia.Charting.Properties.ChartType.Column : JalvoRia.Charting.Properties.ChartType.Bar;
            // Only nodes whose runtime type is exactly CT_CHART_ser become series, and other
            // children are skipped. Series order follows document order.
            foreach (XlsxBase xlsx in barChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = chartType;
                    // Every series receives the group's dLbls; GetChartSeries lets a series' own
                    // dLbls replace it.
                    CT_CHART_dLbls dLbls = barChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // overlap is clamped to -100 to 100: "150" becomes 100 and "-120" becomes
                    // -100. It is set only when the node exists and its attribute is valid;
                    // otherwise the Series value is left unchanged.
                    if (barChart.overlap != null && XlsxBaseAttr.IsValid(barChart.overlap.val))
                    {
                        int.TryParse(barChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    // gapWidth is clamped to 0 to 500: "-20" becomes 0 and "800" becomes 500. An
                    // unparseable value ends up as 0.
                    if (barChart.gapWidth != null && XlsxBaseAttr.IsValid(barChart.gapWidth.val))
                    {
                        int.TryParse(barChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// 折れ線グラフの系列情報を取得する
        /// </summary>
        /// <param name="lineChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetLineChartSeries(CT_CHART_lineChart lineChart, int dpi)
        {
            // A null line group returns null, in the same way as the bar version.
            if (lineChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Series are taken in document order from exact CT_CHART_ser children, each getting
            // the Line type.
            foreach (XlsxBase xlsx in lineChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Line;
                    // The line group's shared labels go to every series before any series-level
                    // override.
                    CT_CHART_dLbls dLbls = lineChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // If the parsed line group carries overlap or gapWidth, they are clamped with
                    // the bar ranges: -100 to 100 and 0 to 500.
                    if (lineChart.overlap != null && XlsxBaseAttr.IsValid(lineChart.overlap.val))
                    {
                        int.TryParse(lineChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    if (lineChart.gapWidth != null && XlsxBaseAttr.IsValid(lineChart.gapWidth.val))
                    {
                        int.TryParse(lineChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// 円グラフの系列情報を取得する
        /// </summary>
        /// <param name="pieChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetPieChartSeries(CT_CHART_pieChart pieChart, int dpi)
        {
            // A null pie group returns null.
            if (pieChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Each pie series is built through the same shared path, and non-series children are
            // skipped.
            foreach (XlsxBase xlsx in pieChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Pie;
                    // Group labels from the pie element apply to all its series.
                    CT_CHART_dLbls dLbls = pieChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // Overlap and gap width use the same clamps when present, for example overlap
                    // "-300" becomes -100.
                    if (pieChart.overlap != null && XlsxBaseAttr.IsValid(pieChart.overlap.val))
                    {
                        int.TryParse(pieChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    if (pieChart.gapWidth != null && XlsxBaseAttr.IsValid(pieChart.gapWidth.val))
                    {
                        int.TryParse(pieChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// ドーナツグラフの系列情報を取得する
        /// </summary>
        /// <param name="doughnutChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetDoughnutChartSeries(CT_CHART_doughnutChart doughnutChart, int dpi)
        {
            // A null doughnut group returns null.
            if (doughnutChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Series come from exact CT_CHART_ser children in order, each with the Doughnut type.
            foreach (XlsxBase xlsx in doughnutChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Doughnut;
                    // The doughnut group's dLbls is the starting label for each series.
                    CT_CHART_dLbls dLbls = doughnutChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    if (doughnutChart.overlap != null && XlsxBaseAttr.IsValid(doughnutChart.overlap.val))
                    {
                        int.TryParse(doughnutChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    // gapWidth is clamped to 0 to 500 when present and valid, for example "501"
                    // becomes 500.
                    if (doughnutChart.gapWidth != null && XlsxBaseAttr.IsValid(doughnutChart.gapWidth.val))
                    {
                        int.TryParse(doughnutChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// 面グラフの系列情報を取得する
        /// </summary>
        /// <param name="areaChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetAreaChartSeries(CT_CHART_areaChart areaChart, int dpi)
        {
            // A null area group returns null.
            if (areaChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Each area series goes through GetChartSeries with the Area type.
            foreach (XlsxBase xlsx in areaChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Area;
                    // Shared group labels come first, and series labels replace them.
                    CT_CHART_dLbls dLbls = areaChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // Overlap and gap width follow the same clamp-and-default rules as the other
                    // groups.
                    if (areaChart.overlap != null && XlsxBaseAttr.IsValid(areaChart.overlap.val))
                    {
                        int.TryParse(areaChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    if (areaChart.gapWidth != null && XlsxBaseAttr.IsValid(areaChart.gapWidth.val))
                    {
                        int.TryParse(areaChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// 散布図グラフの系列情報を取得する
        /// </summary>
        /// <param name="scatterChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetScatterChartSeries(CT_CHART_scatterChart scatterChart, int dpi)
        {
            // A null scatter group returns null.
            if (scatterChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Scatter series are built like the others. Numeric category caches inside
            // GetChartSeries are what give them real x values instead of positions 1, 2, 3 and so
            // on.
            foreach (XlsxBase xlsx in scatterChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Scatter;
                    // The scatter group's dLbls applies to every series unless a series has its
                    // own.
                    CT_CHART_dLbls dLbls = scatterChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // Overlap and gap width are read and clamped only when present.
                    if (scatterChart.overlap != null && XlsxBaseAttr.IsValid(scatterChart.overlap.val))
                    {
                        int.TryParse(scatterChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    if (scatterChart.gapWidth != null && XlsxBaseAttr.IsValid(scatterChart.gapWidth.val))
                    {
                        int.TryParse(scatterChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }

        /// <summary>
        /// レーダーグラフの系列情報を取得する
        /// </summary>
        /// <param name="radarChart"></param>
        /// <returns></returns>
        private List<JalvoRia.Charting.Properties.Series> GetRadarChartSeries(CT_CHART_radarChart radarChart, int dpi)
        {
            // A null radar group returns null.
            if (radarChart == null)
            {
                return null;
            }
            int value;
            List<JalvoRia.Charting.Properties.Series> seriesCollection = new List<JalvoRia.Charting.Properties.Series>();
            // Radar series are built from exact CT_CHART_ser children in document order.
            foreach (XlsxBase xlsx in radarChart.mainNodeList)
            {
                if (xlsx.GetType() == typeof(CT_CHART_ser))
                {
                    CT_CHART_ser ser = (CT_CHART_ser)xlsx;
                    JalvoRia.Charting.Properties.Series series = new JalvoRia.Charting.Properties.Series();
                    series.chartType = JalvoRia.Charting.Properties.ChartType.Radar;
                    // The radar group's shared labels are passed on the same way as for the other
                    // groups.
                    CT_CHART_dLbls dLbls = radarChart.dLbls;
                    GetChartSeries(ser, series, dLbls, dpi);
                    // Overlap is clamped to -100 to 100 and gap width to 0 to 500, the same as in
                    // every other group method.
                    if (radarChart.overlap != null && XlsxBaseAttr.IsValid(radarChart.overlap.val))
                    {
                        int.TryParse(radarChart.overlap.val.value, out value);
                        series.overlap = (value < -100) ? -100 : (value > 100) ? 100 : value;
                    }
                    if (radarChart.gapWidth != null && XlsxBaseAttr.IsValid(radarChart.gapWidth.val))
                    {
                        int.TryParse(radarChart.gapWidth.val.value, out value);
                        series.gapWidth = (value < 0) ? 0 : (value > 500) ? 500 : value;
                    }
                    seriesCollection.Add(series);
                }
            }
            return seriesCollection;
        }
    }
}
