/*
 * Converts parsed chart XML elements of an XLSX workbook (shape properties, text properties and
 * axes) into JalvoRia.Charting.Properties objects, scaling sizes by the dpi each method receives.
 * GetAxis chooses the axis kind from the element name. The typed GetChartAxisCommon overloads
 * route through the Axis overload, which fills the shared axis fields and calls GetChartProperties
 * and GetTextProperties for the title, gridlines and axis line. Those two call GetChartSolidColor,
 * which resolves a direct RGB value or a theme colour with lightness adjustments. A missing XML
 * element usually yields null, while the GetDefault methods build fully populated transparent
 * objects.
 */
using JalvoRia.Drawing;
using JalvoRia.Xlsx;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;

namespace JalvoRia.ExcelCreator.Xlsx
{
    ///<summary>
    /// XLSX形式のコア機能クラス
    ///</summary>
    public partial class XlsxCore : IDisposable
    {
        #region グラフ設定

        /// <summary>
        /// グラフのプロパティを取得します。
        /// </summary>
        /// <param name="spPr">XLSXの標準的な定義</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// グラフのプロパティを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.ChartProperties GetChartProperties(CT_CHART_spPr spPr, int dpi)
        {
            // A missing spPr yields null rather than a default object; GetDefaultChartProperties
            // is the separate method that builds a populated one.
            if (spPr == null)
            {
                return null;
            }

            JalvoRia.Charting.Properties.ChartProperties chartProperties = new JalvoRia.Charting.Properties.ChartProperties();
            // One Color variable is reused for the fill and the line lookups. A stale value is
            // never used, because every false result from GetChartSolidColor is followed by an
            // explicit Color.Transparent.
            Color color = new Color();

            chartProperties.fill = new JalvoRia.Charting.Properties.Fill();

            // GetChartSolidColor returns false for a null element, an explicit noFill or a missing
            // solidFill, and each of those cases ends as a transparent fill.
            if (GetChartSolidColor(spPr, ref color))
            {
                chartProperties.fill.color = color;
            }
            else
            {
                chartProperties.fill.color = Color.Transparent;
            }

            // line is assigned only when the XML has an ln element; without one this method leaves
            // it untouched.
            if (spPr.ln != null)
            {

                chartProperties.line = new JalvoRia.Charting.Properties.Line();

                if (GetChartSolidColor(spPr.ln, ref color))
                {
                    chartProperties.line.color = color;
                }
                else
                {
                    chartProperties.line.color = Color.Transparent;
                }

                // This starting value is kept when the w attribute is absent or invalid, and it is
                // not scaled by dpi, unlike the parsed branch below.
                chartProperties.line.width = 1;

                if (XlsxBaseAttr.IsValid(spPr.ln.w))
                {
                    // A failed parse leaves width at 0, which the next statement treats like any
                    // non-positive width. All arithmetic is integer and runs left to right: w =
                    // 19050 at dpi 192 gives 19050 / 9525 = 2, then 2 * 192 / 96 = 4; w = 9000
                    // gives 0 before scaling; a zero width at dpi 72 gives 72 / 96 = 0.
                    int.TryParse(spPr.ln.w.value, out int width);

                    // 線の幅(EMU)をポイントに換算し、dpiに合わせる。既定は1pt
                    chartProperties.line.width = (width <= 0) ? dpi / 96 : width / 9525 * dpi / 96;
                }

                // The raw cmpd and cap attributes are passed as they are, so how an absent
                // attribute maps is decided inside ST_CHART_Schema.
                chartProperties.line.compoundType = ST_CHART_Schema.GetCompoundLineType(spPr.ln.cmpd);
                chartProperties.line.capType = ST_CHART_Schema.GetLineCapType(spPr.ln.cap);

                // The three join checks run in order and each overwrites the previous one, so when
                // several join elements appear, miter wins over bevel and bevel over round. With
                // none, joinType keeps the Line object's own initial value.
                if (spPr.ln.round != null)
                {
                    chartProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.RoundCap;
                }

                if (spPr.ln.bevel != null)
                {
                    chartProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.Blunt;
                }

                if (spPr.ln.miter != null)
                {
                    chartProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.Sharp;
                }

                // Both ends are always created with type None, so line.headEnd and line.tailEnd
                // are never null here, unlike in GetTextProperties; the XML replaces type, length
                // and width only when the end element exists.
                chartProperties.line.headEnd = new JalvoRia.Charting.Properties.LineEnd();
                chartProperties.line.headEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

                if (spPr.ln.headEnd != null)
                {
                    chartProperties.line.headEnd.type = ST_CHART_Schema.GetLineEndType(spPr.ln.headEnd.type);
                    chartProperties.line.headEnd.length = ST_CHART_Schema.GetLineEndLength(spPr.ln.headEnd.len);
                    chartProperties.line.headEnd.width = ST_CHART_Schema.GetLineEndWidth(spPr.ln.headEnd.w);
                }

                // Same pattern as the head end: a None default that is overwritten from tailEnd
                // when it is present.
                chartProperties.line.tailEnd = new JalvoRia.Charting.Properties.LineEnd();
                chartProperties.line.tailEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

                if (spPr.ln.tailEnd != null)
                {
                    chartProperties.line.tailEnd.type = ST_CHART_Schema.GetLineEndType(spPr.ln.tailEnd.type);
                    chartProperties.line.tailEnd.length = ST_CHART_Schema.GetLineEndLength(spPr.ln.tailEnd.len);
                    chartProperties.line.tailEnd.width = ST_CHART_Schema.GetLineEndWidth(spPr.ln.tailEnd.w);
                }
            }
            return chartProperties;
        }

        /// <summary>
        /// デフォルトのグラフのプロパティを取得します。
        /// </summary>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// デフォルトのグラフのプロパティを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.ChartProperties GetDefaultChartProperties(int dpi)
        {
            // Builds a complete fallback with a transparent fill and line, single compound lines,
            // square caps and no line ends; joinType is left at the Line default.
            JalvoRia.Charting.Properties.ChartProperties chartProperties = new JalvoRia.Charting.Properties.ChartProperties();

            chartProperties.fill = new JalvoRia.Charting.Properties.Fill();
            chartProperties.fill.color = Color.Transparent;

            chartProperties.line = new JalvoRia.Charting.Properties.Line();
            chartProperties.line.color = Color.Transparent;
            // Integer arithmetic: dpi 96 gives 1, dpi 144 also gives 1 (144 / 96 truncated), dpi
            // 192 gives 2, and any dpi below 96 gives 0.
            chartProperties.line.width = 1 * dpi / 96;
            chartProperties.line.compoundType = JalvoRia.Charting.Properties.CompoundLineType.SingleLines;
            chartProperties.line.capType = JalvoRia.Charting.Properties.LineCapType.Square;

            chartProperties.line.headEnd = new JalvoRia.Charting.Properties.LineEnd();
            chartProperties.line.headEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

            chartProperties.line.tailEnd = new JalvoRia.Charting.Properties.LineEnd();
            chartProperties.line.tailEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

            return chartProperties;
        }

        /// <summary>
        /// テキストのプロパティを取得します。
        /// </summary>
        /// <param name="txPr">XLSXの標準的な定義</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// グラフのテキストのプロパティを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.TextProperties GetTextProperties(CT_CHART_txPr txPr, int dpi)
        {
            // Only txPr itself is checked for null. txPr.p and txPr.bodyPr are dereferenced
            // unconditionally below, so both must be present.
            if (txPr == null)
            {
                return null;
            }

            JalvoRia.Charting.Properties.TextProperties textProperties = new JalvoRia.Charting.Properties.TextProperties();
            // Shared scratch colour for the text fill, the outline and the underline colour
            // lookups.
            Color color = new Color();

            textProperties.fill = new JalvoRia.Charting.Properties.Fill();

            // A missing pPr or defRPr leaves the fill transparent, as the font section below also
            // checks pPr and defRPr for null.
            if (txPr.p.pPr != null && GetChartSolidColor(txPr.p.pPr.defRPr, ref color))
            {
                textProperties.fill.color = color;
            }
            else
            {
                textProperties.fill.color = Color.Transparent;
            }

            // The outline is built only when pPr, defRPr and its ln all exist; otherwise line is
            // not assigned.
            if (txPr.p.pPr != null && txPr.p.pPr.defRPr != null && txPr.p.pPr.defRPr.ln != null)
            {

                textProperties.line = new JalvoRia.Charting.Properties.Line();

                if (GetChartSolidColor(txPr.p.pPr.defRPr.ln, ref color))
                {
                    textProperties.line.color = color;
                }
                else
                {
                    textProperties.line.color = Color.Transparent;
                }

                // No starting width is set, so with an absent w the Line default stands. The
                // parsed width is the EMU value divided by 9525 without dpi scaling: 12700 gives 1
                // and 9000 gives 0, and non-positive or unparsable values also give 0.
                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.ln.w))
                {
                    int.TryParse(txPr.p.pPr.defRPr.ln.w.value, out int width);
                    textProperties.line.width = (width <= 0) ? 0 : width / 9525;
                }

                textProperties.line.compoundType = ST_CHART_Schema.GetCompoundLineType(txPr.p.pPr.defRPr.ln.cmpd);
                textProperties.line.capType = ST_CHART_Schema.GetLineCapType(txPr.p.pPr.defRPr.ln.cap);

                // Same precedence as in GetChartProperties: miter overrides bevel, which overrides
                // round.
                if (txPr.p.pPr.defRPr.ln.round != null)
                {
                    textProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.RoundCap;
                }

                if (txPr.p.pPr.defRPr.ln.bevel != null)
                {
                    textProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.Blunt;
                }

                if (txPr.p.pPr.defRPr.ln.miter != null)
                {
                    textProperties.line.joinType = JalvoRia.Charting.Properties.LineJoinType.Sharp;
                }

                // Unlike GetChartProperties, line ends are created only when present in the XML,
                // so headEnd and tailEnd may be null on a text outline.
                if (txPr.p.pPr.defRPr.ln.headEnd != null)
                {
                    textProperties.line.headEnd = new JalvoRia.Charting.Properties.LineEnd();
                    textProperties.line.headEnd.type = ST_CHART_Schema.GetLineEndType(txPr.p.pPr.defRPr.ln.headEnd.type);
                    textProperties.line.headEnd.length = ST_CHART_Schema.GetLineEndLength(txPr.p.pPr.defRPr.ln.headEnd.len);
                    textProperties.line.headEnd.width = ST_CHART_Schema.GetLineEndWidth(txPr.p.pPr.defRPr.ln.headEnd.w);
                }

                if (txPr.p.pPr.defRPr.ln.tailEnd != null)
                {
                    textProperties.line.tailEnd = new JalvoRia.Charting.Properties.LineEnd();
                    textProperties.line.tailEnd.type = ST_CHART_Schema.GetLineEndType(txPr.p.pPr.defRPr.ln.tailEnd.type);
                    textProperties.line.tailEnd.length = ST_CHART_Schema.GetLineEndLength(txPr.p.pPr.defRPr.ln.tailEnd.len);
                    textProperties.line.tailEnd.width = ST_CHART_Schema.GetLineEndWidth(txPr.p.pPr.defRPr.ln.tailEnd.w);
                }
            }

            // Placement is always created, and each setting below changes it only when the
            // matching bodyPr attribute or element calls for it.
            textProperties.placement = new JalvoRia.Charting.Properties.Placement();

            if (XlsxBaseAttr.IsValid(txPr.bodyPr.vert))
            {
                textProperties.placement.verticalType = ST_CHART_Schema.GetTextVerticalType(txPr.bodyPr.vert.value);
            }

            // rot is in 60000ths of a degree and is truncated by integer division: 5400000 gives
            // 90, -2700000 gives -45 and 59999 gives 0. Results beyond ±90, such as 6000000 giving
            // 100, fall back to 0, as an unparsable value does.
            if (XlsxBaseAttr.IsValid(txPr.bodyPr.rot))
            {
                int.TryParse(txPr.bodyPr.rot.value, out int rot);
                textProperties.placement.rotation = (rot == 0) ? rot : rot / 60000;
                if (textProperties.placement.rotation > 90 || textProperties.placement.rotation < -90)
                {
                    textProperties.placement.rotation = 0;
                }
            }

            // Shape autofit is honoured only when noAutofit is absent, so a noAutofit element
            // overrides spAutoFit when both are present.
            if (txPr.bodyPr.noAutofit == null && txPr.bodyPr.spAutoFit != null)
            {
                textProperties.placement.shapeAutoFit = true;
            }

            // Both overflow attributes feed one flag: either one equal to overflow, ignoring case,
            // turns it on, and no value turns it back off.
            if (XlsxBaseAttr.IsValid(txPr.bodyPr.vertOverflow) && String.Compare(txPr.bodyPr.vertOverflow.value, "overflow", true) == 0)
            {
                textProperties.placement.overflow = true;
            }

            if (XlsxBaseAttr.IsValid(txPr.bodyPr.horzOverflow) && String.Compare(txPr.bodyPr.horzOverflow.value, "overflow", true) == 0)
            {
                textProperties.placement.overflow = true;
            }

            // Only the square value enables wrap; any other value leaves wrap at the Placement
            // default.
            if (XlsxBaseAttr.IsValid(txPr.bodyPr.wrap) && String.Compare(txPr.bodyPr.wrap.value, "square", true) == 0)
            {
                textProperties.placement.wrap = true;
            }

            // Font is always created, but its settings are read only when pPr and defRPr exist.
            textProperties.font = new JalvoRia.Charting.Properties.Font();

            if (txPr.p.pPr != null && txPr.p.pPr.defRPr != null)
            {
                // Bold and italic are OR-ed into style, so both can apply together.
                if (ST_CHART_Schema.GetBooleanValue(txPr.p.pPr.defRPr.b) == true)
                {
                    textProperties.font.style |= JalvoRia.Drawing.FontStyle.Bold;
                }

                if (ST_CHART_Schema.GetBooleanValue(txPr.p.pPr.defRPr.i) == true)
                {
                    textProperties.font.style |= JalvoRia.Drawing.FontStyle.Italic;
                }

                // The values none and noStrike are filtered out before mapping, so they leave the
                // font's underline and strike types at their defaults.
                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.u) && String.Compare(txPr.p.pPr.defRPr.u.value, "none", true) != 0)
                {
                    textProperties.font.underlineType = ST_CHART_Schema.GetTextUnderlineType(txPr.p.pPr.defRPr.u.value);
                }

                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.strike) && String.Compare(txPr.p.pPr.defRPr.strike.value, "noStrike", true) != 0)
                {
                    textProperties.font.strikeType = ST_CHART_Schema.GetTextStrikeType(txPr.p.pPr.defRPr.strike.value);
                }

                // sz is divided by 100 as an integer before the float scaling: 1050 gives 10, then
                // 10 * 144 / 96f = 15 at dpi 144. Zero, negative or unparsable sizes become 1f,
                // which is not dpi-scaled.
                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.sz))
                {
                    int.TryParse(txPr.p.pPr.defRPr.sz.value, out int szSize);
                    textProperties.font.size = (szSize <= 0) ? 1f : (float)(szSize / 100) * dpi / 96f;
                }

                // The underline colour is assigned only when a solid fill is found; otherwise it
                // keeps the Font default.
                if (GetChartSolidColor(txPr.p.pPr.defRPr.uFill, ref color))
                {
                    textProperties.font.underlineColor = color;
                }

                // Negative baselines become 0, as zero does. Positive values are divided by 1000,
                // so 30000 gives 30 and 999 gives 0.
                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.baseline))
                {
                    int.TryParse(txPr.p.pPr.defRPr.baseline.value, out int baseline);
                    textProperties.font.baseline = (baseline <= 0) ? 0 : (int)((double)baseline / 1000);
                }

                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.cap))
                {
                    textProperties.font.capsType = ST_CHART_Schema.GetTextCapsType(txPr.p.pPr.defRPr.cap.value);
                }

                // normalizeHeights takes whatever GetBooleanValue returns, including for an absent
                // attribute.
                textProperties.font.normalizeHeights = ST_CHART_Schema.GetBooleanValue(txPr.p.pPr.defRPr.normalizeH);

                // spc is divided by 100 and keeps its sign: 150 gives 1.5 and -50 gives -0.5,
                // while an unparsable value gives 0.
                if (XlsxBaseAttr.IsValid(txPr.p.pPr.defRPr.spc))
                {
                    int.TryParse(txPr.p.pPr.defRPr.spc.value, out int spc);
                    textProperties.font.spacing = (spc == 0) ? 0 : (double)spc / 100;
                }
            }

            return textProperties;
        }

        /// <summary>
        /// デフォルトのグラフのテキストのプロパティを取得します。
        /// </summary>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// デフォルトのグラフのテキストのプロパティを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.TextProperties GetDefaultTextProperties(int dpi)
        {
            // Fallback text settings: a transparent fill and outline, a thick-thin compound
            // outline with square caps and no ends, wrapping on, a black underline colour and a
            // dpi-scaled size of 9.
            JalvoRia.Charting.Properties.TextProperties textProperties = new JalvoRia.Charting.Properties.TextProperties();

            textProperties.fill = new JalvoRia.Charting.Properties.Fill();
            textProperties.fill.color = Color.Transparent;

            textProperties.line = new JalvoRia.Charting.Properties.Line();
            textProperties.line.color = Color.Transparent;
            textProperties.line.width = 1 * dpi / 96;
            textProperties.line.compoundType = JalvoRia.Charting.Properties.CompoundLineType.ThickThin;
            textProperties.line.capType = JalvoRia.Charting.Properties.LineCapType.Square;

            textProperties.line.headEnd = new JalvoRia.Charting.Properties.LineEnd();
            textProperties.line.headEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

            textProperties.line.tailEnd = new JalvoRia.Charting.Properties.LineEnd();
            textProperties.line.tailEnd.type = JalvoRia.Charting.Properties.LineEndType.None;

            textProperties.placement = new JalvoRia.Charting.Properties.Placement();
            textProperties.placement.wrap = true;

            textProperties.font = new JalvoRia.Charting.Properties.Font();
            // 9 * dpi / 96 is integer arithmetic done before the float assignment: dpi 96 gives 9,
            // dpi 120 gives 11 rather than 11.25, and dpi 144 gives 13.
            textProperties.font.size = 9 * dpi / 96;
            textProperties.font.underlineColor = Color.Black;

            return textProperties;
        }

        /// <summary>
        /// XLSXのテーマを使用しdrawingColorクラスを使用して色を取得する。
        /// </summary>
        /// <param name="chart">XLSXの標準的な定義</param>
        /// <param name="color">Colorクラスの色</param>
        /// <remarks>
        /// XLSXのテーマを使用しdrawingColorクラスを使用して色を取得する。
        /// </remarks>
        private bool GetChartSolidColor(XlsxChartBase chart, ref Color color)
        {
            // Returns true only when a solidFill exists and noFill is absent or false, and then
            // overwrites color. A noFill that reads as true sets color to Transparent and returns
            // false; a missing solidFill returns false with color untouched.
            if (chart == null)
            {
                return false;
            }
            // The initial true is always replaced by the if/else below.
            bool isNoFill = true;

            if (chart.noFill != null)
            {
                isNoFill = ST_CHART_Schema.GetBooleanValue(chart.noFill.nodeValue);
            }
            else
            {
                isNoFill = false;
            }

            if (isNoFill == false)
            {
                if (chart.solidFill != null)
                {
                    // These stay at their starting values when the matching elements are absent. c
                    // remains 0 if solidFill has neither srgbClr nor a valid schemeClr, and such a
                    // fill still returns true with every colour channel 0. The adjustments stay 0
                    // when absent or unparsable.
                    int c = 0;
                    int a = _MAX_FORMAT;
                    int lumMod = 0;
                    int lumOff = 0;
                    int shade = 0;

                    // A direct RGB value takes priority; schemeClr is looked at only when srgbClr
                    // is absent.
                    if (chart.solidFill.srgbClr != null)
                    {
                        c = Tools.GetColorRGB((int)XlsxShared.hexToUint(chart.solidFill.srgbClr.val.value));
                    }
                    else if (chart.solidFill.schemeClr != null && XlsxBaseAttr.IsValid(chart.solidFill.schemeClr.val))
                    {
                        if (chart.solidFill.schemeClr.lumMod != null && XlsxBaseAttr.IsValid(chart.solidFill.schemeClr.lumMod.val))
                        {
                            int.TryParse(chart.solidFill.schemeClr.lumMod.val.value, out lumMod);
                        }

                        if (chart.solidFill.schemeClr.lumOff != null && XlsxBaseAttr.IsValid(chart.solidFill.schemeClr.lumOff.val))
                        {
                            int.TryParse(chart.solidFill.schemeClr.lumOff.val.value, out lumOff);
                        }

                        if (chart.solidFill.schemeClr.shade != null && XlsxBaseAttr.IsValid(chart.solidFill.schemeClr.shade.val))
                        {
                            int.TryParse(chart.solidFill.schemeClr.shade.val.value, out shade);
                        }

                        // The theme colour is looked up by scheme index, passed through
                        // Tools.GetColorRGB, and then adjusted by lumMod, lumOff and shade in
                        // GetSchemeColor.
                        c = GetThemeSchemeColorFromIndex(ST_SchemeColorVal.GetIndex(chart.solidFill.schemeClr.val.value));
                        c = (int)GetSchemeColor(Tools.GetColorRGB(c), lumMod, lumOff, shade);
                    }

                    // Red is c masked with _MAX_FORMAT, green is the bits under 0xff00 shifted
                    // down 8, and blue is the bits under 0xff0000 shifted down 16, so c carries
                    // red in its lowest bits. Alpha is always _MAX_FORMAT.
                    color = Color.FromArgb(a, c & _MAX_FORMAT, (c & 0xff00) >> 8, (c & 0xff0000) >> 16);
                    return true;
                }
            }
            else
            {
                color = Color.Transparent;
            }

            return false;
        }

        /// <summary>
        /// IAxisのオブジェクトを取得する
        /// </summary>
        /// <param name="axis">XLSXの標準的な定義</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// IAxisのオブジェクトを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.Axis GetAxis(CT_CHART_axis axis, int dpi)
        {
            // Scratch variables shared by the branches; each TryParse writes them and leaves 0
            // when parsing fails.
            uint uint32Value;
            double doubleValue;
            int intValue;

            // The axis kind comes from a case-insensitive substring search of the element name,
            // tried as catAx, then dateAx, then valAx, and any other name returns null. axis must
            // be non-null, because nodeName is read before any null check.
            if (axis.nodeName.IndexOf("catAx", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                JalvoRia.Charting.Properties.CategoryAxis categoryAxisValue = new JalvoRia.Charting.Properties.CategoryAxis();

                // The typed overload replaces categoryAxisValue with a new instance carrying the
                // shared settings, so the object created just above is discarded.
                GetChartAxisCommon(axis, ref categoryAxisValue, dpi);

                if (axis.tickMarkSkip != null && XlsxBaseAttr.IsValid(axis.tickMarkSkip.val))
                {
                    uint.TryParse(axis.tickMarkSkip.val.value, out uint32Value);
                    // A uint cannot be negative, so this check only turns 0, including a failed
                    // parse, into 1.
                    categoryAxisValue.tickMarkSkip = ((uint32Value <= 0) ? 1 : uint32Value);
                }

                if (axis.tickLblSkip != null && XlsxBaseAttr.IsValid(axis.tickLblSkip.val))
                {
                    uint.TryParse(axis.tickLblSkip.val.value, out uint32Value);
                    // Stored raw here and range-checked next.
                    categoryAxisValue.tickLabelSkip = uint32Value;
                }

                // This check runs even without a tickLblSkip element, so any value outside 1 to
                // _MAX_FORMAT, including 0 from a failed parse, ends as 1.
                if (categoryAxisValue.tickLabelSkip < 1 || categoryAxisValue.tickLabelSkip > _MAX_FORMAT)
                {
                    categoryAxisValue.tickLabelSkip = 1;
                }

                if (axis.lblOffset != null && XlsxBaseAttr.IsValid(axis.lblOffset.val))
                {
                    int.TryParse(axis.lblOffset.val.value, out intValue);
                    // Negative offsets and failed parses become 0.
                    categoryAxisValue.labelOffset = (intValue <= 0) ? 0 : intValue;
                }

                return categoryAxisValue;
            }
            else if (axis.nodeName.IndexOf("dateAx", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                JalvoRia.Charting.Properties.DateAxis dateAxisValue = new JalvoRia.Charting.Properties.DateAxis();

                GetChartAxisCommon(axis, ref dateAxisValue, dpi);

                if (axis.scaling != null)
                {
                    if (axis.scaling.min != null && XlsxBaseAttr.IsValid(axis.scaling.min.val))
                    {
                        // Date axis bounds are kept as parsed, negatives included, unlike the
                        // value axis below; a failed parse stores 0.
                        double.TryParse(axis.scaling.min.val.value, out doubleValue);
                        dateAxisValue.minimum = doubleValue;
                    }

                    if (axis.scaling.max != null && XlsxBaseAttr.IsValid(axis.scaling.max.val))
                    {
                        double.TryParse(axis.scaling.max.val.value, out doubleValue);
                        dateAxisValue.maximum = doubleValue;
                    }
                }

                if (axis.majorUnit != null && XlsxBaseAttr.IsValid(axis.majorUnit.val))
                {
                    double.TryParse(axis.majorUnit.val.value, out doubleValue);
                    // Non-positive or unparsable major and minor units become 0.
                    dateAxisValue.majorUnit = (doubleValue <= 0) ? 0 : doubleValue;
                }

                if (axis.majorTimeUnit != null)
                {
                    // The whole val attribute goes to ST_CHART_Schema without a validity check, so
                    // GetTimeUnit decides how an absent value maps.
                    dateAxisValue.majorTimeUnit = ST_CHART_Schema.GetTimeUnit(axis.majorTimeUnit.val);
                }

                if (axis.minorUnit != null && XlsxBaseAttr.IsValid(axis.minorUnit.val))
                {
                    double.TryParse(axis.minorUnit.val.value, out doubleValue);
                    dateAxisValue.minorUnit = (doubleValue <= 0) ? 0 : doubleValue;
                }

                if (axis.minorTimeUnit != null)
                {
                    dateAxisValue.minorTimeUnit = ST_CHART_Schema.GetTimeUnit(axis.minorTimeUnit.val);
                }

                if (axis.baseTimeUnit != null)
                {
                    dateAxisValue.baseTimeUnit = ST_CHART_Schema.GetTimeUnit(axis.baseTimeUnit.val);
                }

                return dateAxisValue;

            }
            else if (axis.nodeName.IndexOf("valAx", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                JalvoRia.Charting.Properties.ValueAxis valueAxisValue = new JalvoRia.Charting.Properties.ValueAxis();

                GetChartAxisCommon(axis, ref valueAxisValue, dpi);

                if (axis.scaling != null)
                {
                    if (axis.scaling.min != null && XlsxBaseAttr.IsValid(axis.scaling.min.val))
                    {
                        // Value axis bounds are clamped to 0 or above: a minimum of -50 is stored
                        // as 0, and a failed parse also gives 0.
                        double.TryParse(axis.scaling.min.val.value, out doubleValue);
                        valueAxisValue.minimum = (doubleValue <= 0) ? 0 : doubleValue;
                    }

                    if (axis.scaling.max != null && XlsxBaseAttr.IsValid(axis.scaling.max.val))
                    {
                        double.TryParse(axis.scaling.max.val.value, out doubleValue);
                        valueAxisValue.maximum = (doubleValue <= 0) ? 0 : doubleValue;
                    }

                    if (axis.scaling.logBase != null && XlsxBaseAttr.IsValid(axis.scaling.logBase.val))
                    {
                        double.TryParse(axis.scaling.logBase.val.value, out doubleValue);
                        // A non-positive or unparsable log base becomes 2.
                        valueAxisValue.logarithmicBase = (doubleValue <= 0) ? 2 : doubleValue;
                    }
                }

                if (axis.majorUnit != null && XlsxBaseAttr.IsValid(axis.majorUnit.val))
                {
                    double.TryParse(axis.majorUnit.val.value, out doubleValue);
                    valueAxisValue.majorUnit = (doubleValue <= 0) ? 0 : doubleValue;
                }

                if (axis.minorUnit != null && XlsxBaseAttr.IsValid(axis.minorUnit.val))
                {
                    double.TryParse(axis.minorUnit.val.value, out doubleValue);
                    valueAxisValue.minorUnit = (doubleValue <= 0) ? 0 : doubleValue;
                }

                // The built-in and custom display units are read independently, so one dispUnits
                // element can set both fields; a non-positive custom unit becomes 0.
                if (axis.dispUnits != null)
                {
                    if (axis.dispUnits.builtInUnit != null && XlsxBaseAttr.IsValid(axis.dispUnits.builtInUnit.val))
                    {
                        valueAxisValue.builtInDisplayUnit = ST_CHART_Schema.GetBuiltInUnit(axis.dispUnits.builtInUnit.val.value);
                    }

                    if (axis.dispUnits.custUnit != null && XlsxBaseAttr.IsValid(axis.dispUnits.custUnit.val))
                    {
                        double.TryParse(axis.dispUnits.custUnit.val.value, out doubleValue);
                        valueAxisValue.customDisplayUnit = (doubleValue <= 0) ? 0 : doubleValue;
                    }
                }

                return valueAxisValue;
            }

            return null;
        }

        /// <summary>
        /// IAxisで共通なプロパティを取得する
        /// </summary>
        /// <param name="axisValue">XLSXの標準的な定義</param>
        /// <param name="categoryAxis">ICategoryAxis型のオブジェクトのインスタンスを参照渡しする。</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// ICategoryAxisで共通なプロパティを取得します。
        /// </remarks>
        private void GetChartAxisCommon(CT_CHART_axis axisValue, ref JalvoRia.Charting.Properties.CategoryAxis categoryAxis, int dpi)
        {

            // C# requires a ref argument to match the parameter type exactly, so the new instance
            // passes through an Axis local and is cast back. The cast holds because the general
            // overload replaces axis only when it is null. The incoming categoryAxis is ignored
            // and always replaced.
            JalvoRia.Charting.Properties.Axis axis = new JalvoRia.Charting.Properties.CategoryAxis();

            GetChartAxisCommon(axisValue, ref axis, dpi);
            categoryAxis = (JalvoRia.Charting.Properties.CategoryAxis)axis;
        }

        /// <summary>
        /// IAxisで共通なプロパティを取得する
        /// </summary>
        /// <param name="axisValue">XLSXの標準的な定義</param>
        /// <param name="dateAxis">IDateAxis型のオブジェクトのインスタンスを参照渡しする。</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// IAxisで共通なプロパティを取得します。
        /// </remarks>
        private void GetChartAxisCommon(CT_CHART_axis axisValue, ref JalvoRia.Charting.Properties.DateAxis dateAxis, int dpi)
        {

            // Same pattern for DateAxis: a new instance is filled and replaces whatever the caller
            // passed, and if axisValue is null it comes back with no settings applied.
            JalvoRia.Charting.Properties.Axis axis = new JalvoRia.Charting.Properties.DateAxis();

            GetChartAxisCommon(axisValue, ref axis, dpi);
            dateAxis = (JalvoRia.Charting.Properties.DateAxis)axis;

        }

        /// <summary>
        /// IAxisで共通なプロパティを取得する
        /// </summary>
        /// <param name="axisValue">XLSXの標準的な定義</param>
        /// <param name="valueAxis">IValueAxis型のオブジェクトのインスタンスを参照渡しする。</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// IAxisで共通なプロパティを取得します。
        /// </remarks>
        private void GetChartAxisCommon(CT_CHART_axis axisValue, ref JalvoRia.Charting.Properties.ValueAxis valueAxis, int dpi)
        {

            // Same pattern for ValueAxis.
            JalvoRia.Charting.Properties.Axis axis = new JalvoRia.Charting.Properties.ValueAxis();

            GetChartAxisCommon(axisValue, ref axis, dpi);
            valueAxis = (JalvoRia.Charting.Properties.ValueAxis)axis;

        }

        /// <summary>
        /// IAxisで共通なプロパティを取得する
        /// </summary>
        /// <param name="axisValue">XLSXの標準的な定義</param>
        /// <param name="axis">IAxis型のオブジェクトのインスタンスを参照渡しする。</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// IAxisで共通なプロパティを取得します。
        /// </remarks>
        private void GetChartAxisCommon(CT_CHART_axis axisValue, ref JalvoRia.Charting.Properties.Axis axis, int dpi)
        {
            double doubleValue;

            // A null element leaves axis exactly as it was passed in.
            if (axisValue == null)
            {
                return;
            }

            // Matters only for direct callers; the typed overloads always pass a new instance, so
            // their casts stay valid.
            if (axis == null)
            {
                axis = new JalvoRia.Charting.Properties.Axis();
            }

            // An axis label object is created only when a title element exists.
            if (axisValue.title != null)
            {
                axis.axisLabel = new JalvoRia.Charting.Properties.AxisLabel();
                // strtitle starts as null so the check below can tell whether any run had text;
                // string concatenation treats that null start as empty.
                string strtitle = null;

                if (axisValue.title != null)
                {
                    // The text runs are joined in order, and if there is no rich text or no run
                    // has text, the fixed label below is used.
                    if (axisValue.title.tx != null && axisValue.title.tx.rich != null && axisValue.title.tx.rich.p != null && axisValue.title.tx.rich.p.mainNodeList.Count > 0)
                    {
                        // Each list entry is taken as a CT_CHART_r, and runs without a t element
                        // add nothing.
                        foreach (CT_CHART_r r in axisValue.title.tx.rich.p.mainNodeList)
                        {
                            if (r.t != null)
                            {
                                strtitle += r.t.nodeValue;
                            }
                        }
                    }
                }

                if (strtitle == null)
                {
                    strtitle = "軸ラベル";
                }

                axis.axisLabel.text = strtitle;
                // The title's spPr and txPr are converted separately from the axis's own, and
                // either result may be null when the element is absent.
                axis.axisLabel.chartProperties = GetChartProperties(axisValue.title.spPr, dpi);
                axis.axisLabel.textProperties = GetTextProperties(axisValue.title.txPr, dpi);
            }

            if (axisValue.majorGridlines != null)
            {
                // Gridline objects exist only for gridline elements that are present, and their
                // chartProperties is null when the gridline has no spPr.
                axis.axisMajorGrid = new JalvoRia.Charting.Properties.GridLine();
                axis.axisMajorGrid.chartProperties = GetChartProperties(axisValue.majorGridlines.spPr, dpi);
            }

            if (axisValue.minorGridlines != null)
            {
                axis.axisMinorGrid = new JalvoRia.Charting.Properties.GridLine();
                axis.axisMinorGrid.chartProperties = GetChartProperties(axisValue.minorGridlines.spPr, dpi);
            }

            if (axisValue.crosses != null && XlsxBaseAttr.IsValid(axisValue.crosses.val))
            {
                axis.crosses = ST_CHART_Schema.GetCrosses(axisValue.crosses.val.value);
            }

            // NaN marks that no crossesAt value was given; a present but unparsable value becomes
            // 0 instead.
            axis.crossingValue = double.NaN;

            if (axisValue.crossesAt != null && XlsxBaseAttr.IsValid(axisValue.crossesAt.val))
            {
                double.TryParse(axisValue.crossesAt.val.value, out doubleValue);
                axis.crossingValue = doubleValue;
            }

            // When scaling exists, its orientation element is dereferenced without a null check,
            // so it must be present.
            if (axisValue.scaling != null && XlsxBaseAttr.IsValid(axisValue.scaling.orientation.val))
            {
                axis.orientation = ST_CHART_Schema.GetOrientation(axisValue.scaling.orientation.val.value);
            }

            if (axisValue.majorTickMark != null)
            {
                axis.majorTickMark = ST_CHART_Schema.GetTickMark(axisValue.majorTickMark.val);
            }

            if (axisValue.minorTickMark != null)
            {
                axis.minorTickMark = ST_CHART_Schema.GetTickMark(axisValue.minorTickMark.val);
            }

            if (axisValue.tickLblPos != null && XlsxBaseAttr.IsValid(axisValue.tickLblPos.val))
            {
                axis.tickLabelPosition = ST_CHART_Schema.GetTickLblPos(axisValue.tickLblPos.val.value);
            }

            // formatCode and sourceLinked go through ST_CHART_Schema getters without validity
            // checks here.
            if (axisValue.numFmt != null)
            {
                axis.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                axis.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(axisValue.numFmt.formatCode);
                axis.numberFormat.linkedToSource = ST_CHART_Schema.GetBooleanValue(axisValue.numFmt.sourceLinked);
            }

            // Axis line and text settings are read last, and either may be null when spPr or txPr
            // is absent.
            axis.chartProperties = GetChartProperties(axisValue.spPr, dpi);

            axis.textProperties = GetTextProperties(axisValue.txPr, dpi);

        }

        /// <summary>
        /// IAxisで共通なプロパティを取得する
        /// </summary>
        /// <param name="axisValue">XLSXの標準的な定義</param>
        /// <param name="dpi">解像度</param>
        /// <remarks>
        /// IAxisで共通なプロパティを取得します。
        /// </remarks>
        private JalvoRia.Charting.Properties.Axis GetChartAxisCommon(CT_CHART_axis axisValue, int dpi)
        {
            string strtitle;
            double doubleValue;

            // Returns a fresh base Axis, never a subtype, built by the same steps as the ref
            // overload; a null element yields null rather than leaving an object untouched.
            if (axisValue == null)
            {
                return null;
            }

            JalvoRia.Charting.Properties.Axis axis = new JalvoRia.Charting.Properties.Axis();

            if (axisValue.title != null)
            {
                axis.axisLabel = new JalvoRia.Charting.Properties.AxisLabel();
                // Reset for each title so the fixed label applies when no run has text.
                strtitle = null;

                if (axisValue.title != null)
                {
                    if (axisValue.title.tx != null && axisValue.title.tx.rich != null && axisValue.title.tx.rich.p != null && axisValue.title.tx.rich.p.mainNodeList.Count > 0)
                    {
                        foreach (CT_CHART_r r in axisValue.title.tx.rich.p.mainNodeList)
                        {
                            if (r.t != null)
                            {
                                strtitle += r.t.nodeValue;
                            }
                        }
                    }
                }

                if (strtitle == null)
                {
                    strtitle = "軸ラベル";
                }

                axis.axisLabel.text = strtitle;
                axis.axisLabel.chartProperties = GetChartProperties(axisValue.title.spPr, dpi);
                axis.axisLabel.textProperties = GetTextProperties(axisValue.title.txPr, dpi);
            }

            if (axisValue.majorGridlines != null)
            {
                axis.axisMajorGrid = new JalvoRia.Charting.Properties.GridLine();
                axis.axisMajorGrid.chartProperties = GetChartProperties(axisValue.majorGridlines.spPr, dpi);
            }

            if (axisValue.minorGridlines != null)
            {
                axis.axisMinorGrid = new JalvoRia.Charting.Properties.GridLine();
                axis.axisMinorGrid.chartProperties = GetChartProperties(axisValue.minorGridlines.spPr, dpi);
            }

            if (axisValue.crosses != null && XlsxBaseAttr.IsValid(axisValue.crosses.val))
            {
                axis.crosses = ST_CHART_Schema.GetCrosses(axisValue.crosses.val.value);
            }

            // Same NaN marker for an absent crossesAt as in the ref overload; an unparsable value
            // gives 0.
            axis.crossingValue = double.NaN;

            if (axisValue.crossesAt != null && XlsxBaseAttr.IsValid(axisValue.crossesAt.val))
            {
                double.TryParse(axisValue.crossesAt.val.value, out doubleValue);
                axis.crossingValue = doubleValue;
            }

            // As in the ref overload, an existing scaling must also carry an orientation element.
            if (axisValue.scaling != null && XlsxBaseAttr.IsValid(axisValue.scaling.orientation.val))
            {
                axis.orientation = ST_CHART_Schema.GetOrientation(axisValue.scaling.orientation.val.value);
            }

            if (axisValue.majorTickMark != null)
            {
                axis.majorTickMark = ST_CHART_Schema.GetTickMark(axisValue.majorTickMark.val);
            }

            if (axisValue.minorTickMark != null)
            {
                axis.minorTickMark = ST_CHART_Schema.GetTickMark(axisValue.minorTickMark.val);
            }

            if (axisValue.tickLblPos != null && XlsxBaseAttr.IsValid(axisValue.tickLblPos.val))
            {
                axis.tickLabelPosition = ST_CHART_Schema.GetTickLblPos(axisValue.tickLblPos.val.value);
            }

            if (axisValue.numFmt != null)
            {
                axis.numberFormat = new JalvoRia.Charting.Properties.NumberFormat();
                axis.numberFormat.formatCode = ST_CHART_Schema.GetStringValue(axisValue.numFmt.formatCode);
                axis.numberFormat.linkedToSource = ST_CHART_Schema.GetBooleanValue(axisValue.numFmt.sourceLinked);
            }

            axis.chartProperties = GetChartProperties(axisValue.spPr, dpi);

            axis.textProperties = GetTextProperties(axisValue.txPr, dpi);

            return axis;
        }

        #endregion // グラフ設定

    }

}
