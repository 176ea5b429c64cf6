/*
 * Reads workbook-level style data (a 64-colour palette, font attributes, style counts) and
 * sheet-level drawing and chart data out of the xlsx model in xlsxBookInfo, converting OOXML
 * encodings and EMU units into the flat structures the caller consumes. Every public method first
 * calls IsValid and returns early when it fails. GetShapeCount, GetShapeData, GetChartCount and
 * GetChartData also need xlsxBookInfo.xlsxSheetData and record ARGUMENT_ERR when it is absent.
 * Shapes are walked with a caller-held cursor: GetShapeCount returns the count and resets pos to
 * 0, GetShapeType advances pos, and GetShapeData reads the drawing at a given pos. GetChartData
 * reads one chart by index and then looks up that chart's drawing anchor to fill in its cell
 * position and pixel size.
 */
using JalvoRia.Charting.Properties;
using JalvoRia.Xlsx;
using System;
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        #region <各種データ情報>

        //============================================================================
        /// <summary>
        // パレットを取得する
        // 取得は不要だがプログラムの流れで取得させている
        /// </summary>
        //============================================================================
        public System.Drawing.Color[] GetColorPalette()
        {
            // An invalid instance returns null without touching the cached colorPalettes field.
            if (!IsValid())
                return null;

            // The cached array is dropped before the count check, so a call that returns null also
            // leaves colorPalettes null instead of holding the previous result.
            if (colorPalettes != null)
            		colorPalettes = null;

            // A book with no palette entries yields null rather than an empty array.
            if(xlsxBookInfo.xlsxBookData.GetPaletteCount() <= 0)
                return null;

            // Exactly 64 entries are built once at least one palette entry exists. The loop does
            // not consult the count again, so it relies on GetPalette answering for every index
            // from 0 to 63.
            colorPalettes = new Color[64];

            for (int i = 0; i < 64; i++)
            {
                // Each entry's rgb hex string is parsed to an integer. Red, green and blue are
                // then taken from bits 16, 8 and 0 by shifting and masking with _MAX_FORMAT, and
                // the same constant supplies the alpha.
                int val = (int)XlsxShared.hexToUint(xlsxBookInfo.xlsxBookData.GetPalette(i).rgb.value);
                colorPalettes[i] = System.Drawing.Color.FromArgb(_MAX_FORMAT,
                    ((val >> 16) & _MAX_FORMAT),
                    ((val >> 8) & _MAX_FORMAT),
                    (val & _MAX_FORMAT));
            }

            // The returned array is the same object stored in colorPalettes, so changes the caller
            // makes to it are seen through the field until the next call replaces it.
            return colorPalettes;
        }
        
        //============================================================================
        /// <summary>
        // フォントを取得する
        /// </summary>
        //============================================================================
        public void GetFont(
            int fontNo,
            ref string fontName,
            ref double fontPoint,
            ref int fontColor,
            ref int fontStyle,
            ref int fontULine)
        {
            // On an invalid instance every ref argument keeps the value the caller passed in.
            if (!IsValid())
                return;

            // An unknown fontNo gives a null font, and the method then returns with all outputs
            // unchanged.
            CT_font xlsxFont = this.xlsxBookInfo.xlsxBookData.GetFont(fontNo);
            if (xlsxFont == null)
                return;

            // All values are taken from the font's fontKey: the name, the size from attr.sz, and
            // the colour converted through GetColor.
            FontKey key = xlsxFont.fontKey; 
            fontName = key.name;
            fontPoint = key.attr.sz;
            fontColor = (int)GetColor(key.attr.col, false);
            // fontStyle is rebuilt from zero as a bit set. For example, with attr.b and
            // attr.strike nonzero and vertAlign 3, the result is 1 | 4 | 16 = 21.
            fontStyle = 0;
            if (key.attr.b != 0) 
                fontStyle |= 1;
            if (key.attr.i != 0) 
                fontStyle |= 2;
            if (key.attr.strike != 0) 
                fontStyle |= 4;
            // vertAlign values 2 and 3 map to bits 8 and 16. Because they test one field, at most
            // one of the two bits is set, and any other vertAlign value sets neither.
            if (key.attr.vertAlign == 2) 
                fontStyle |= 8;
            if (key.attr.vertAlign == 3)
                fontStyle |= 16;                    /* 0x10 */
            // fontULine is written only when attr.u is nonzero, so a caller must preset it to get
            // a defined value for fonts without underline.
            if (key.attr.u != 0) 
                fontULine = (int)key.attr.u;
        }

        //============================================================================
        /// <summary>
        // 各データ数を取得する
        /// </summary>
        //============================================================================
        public void GetAttrCount(
            ref int attr,
            ref int format,
            ref int font)
        {
            // On an invalid instance the three counts keep the caller's values.
            if (!IsValid())
                return;

            // Negative counts from the book data are clamped to zero so callers can use the
            // results directly as loop bounds.
            attr = this.xlsxBookInfo.xlsxBookData.GetXfCount();
            if (attr < 0)
                attr = 0;
            format = this.xlsxBookInfo.xlsxBookData.GetNumFmtCount();
            if (format < 0)
                format = 0;
            font = this.xlsxBookInfo.xlsxBookData.GetFontCount();
            if (font < 0)
                font = 0;
        }

        #endregion

        #region <図形情報　取得>
        //============================================================================
        /// <summary>
        // 図形数を取得する
        /// </summary>
        //============================================================================
        public void GetShapeCount(ref int count, ref int pos)
        {
            if (!IsValid())
                return;

            // Without sheet data the error is recorded and count and pos keep the values the
            // caller passed.
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.ARGUMENT_ERR);
                return;
            }

            // pos is reset to 0 alongside the count so that the GetShapeType and GetShapeData walk
            // starts from the beginning.
            count = this.xlsxBookInfo.xlsxSheetData.GetDrawCount();
            pos = 0;
        }
        //============================================================================
        /// <summary>
        // 図形タイプを取得する normalのみで最初だけ
        /// </summary>
        //============================================================================
        public void GetShapeType(ref int shapeType, ref int pos)
        {
            // This check is the only one here; the method neither reads sheet data nor checks pos
            // against the shape count.
            if (!IsValid())
                return;

            // The reported type is always 0, whatever the drawing is.
            shapeType = 0;
            // Each call moves the caller's cursor forward by one.
            pos += 1;
        }

        //============================================================================
        /// <summary>
        // 図形データを取得する
        /// </summary>
        //============================================================================
        public void GetShapeData(
            int pos,
            ref SHAPEDATA shapeData,
            ref SHAPEPOSITION shapePosition
            )
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.ARGUMENT_ERR);
                return;
            }

            // A null drawing for pos leaves shapeData and shapePosition exactly as the caller
            // passed them.
            XlsxDrawValue value = xlsxBookInfo.xlsxSheetData.GetDrawValue(pos);

            if (value != null)
            {
                //■図形共通
                #region <図形データ取得>
                shapeData.shapeType = value.ShapeType;
                // Both adjust points start at 0, so shape types without a default below keep 0
                // unless the avLst guides supply a value.
                shapeData.yellowPoint1 =
                    shapeData.yellowPoint2 = 0;
                // Per-type default positions for the first adjust point, used when the shape
                // carries no usable guide in avLst.
                switch ((xlsxShapeType)shapeData.shapeType)
                {
                    case xlsxShapeType.ICON7: /* 山形 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON8: /* 右巻き矢印 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON26: /* 下曲矢印 */
                        shapeData.yellowPoint1 = 3600;
                        break;
                    case xlsxShapeType.ICON13: /* L字型 */
                        shapeData.yellowPoint1 = 6326;
                        break;
                    case xlsxShapeType.ICON3: /* 調整値 */
                        shapeData.yellowPoint1 = 10800;
                        break;
                    case xlsxShapeType.ICON11: /* 折線矢印 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON131: /* 上折線矢印 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON74: /* 左右矢印 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON73: /* 上下矢印 */
                        shapeData.yellowPoint1 = 5400;
                        break;
                    case xlsxShapeType.ICON83: /* ぶらさがり屋根 */
                        shapeData.yellowPoint1 = 2700;
                        break;
                    case xlsxShapeType.ICON82: /* ハートマーク */
                        shapeData.yellowPoint1 = 18900;
                        break;
                    case xlsxShapeType.ICON94: /* 四分円 */
                        shapeData.yellowPoint1 = 3600;
                        break;
                    case xlsxShapeType.ICON95: /* 虹 */
                        shapeData.yellowPoint1 = 1800;
                        break;
                    case xlsxShapeType.ICON34: /* 太矢印 */
                        shapeData.yellowPoint1 = 3600;
                        break;
                    case xlsxShapeType.ICON90: /* 吹出(線) */
                        shapeData.yellowPoint1 = 1800;
                        break;
                    case xlsxShapeType.ICON91: /* 吹出(線2) */
                        shapeData.yellowPoint1 = 1800;
                        break;
                    // ICON92 and ICON93 are the only cases that also give the second adjust point
                    // a default, 10800.
                    case xlsxShapeType.ICON92: /* 吹出(線3) */
                        shapeData.yellowPoint1 = 1800;
                        shapeData.yellowPoint2 = 10800;
                        break;
                    case xlsxShapeType.ICON93: /* 吹出(線4) */
                        shapeData.yellowPoint1 = 1800;
                        shapeData.yellowPoint2 = 10800;
                        break;
                }

                //点取得
                if (value.avLst.gd.Count > 1)
                {
                    // The second guide feeds yellowPoint2. It is handled before the first guide,
                    // and the two do not affect each other.
                    XlsxDrawAvLst_gd xlsxDrawAvLst_gd = value.avLst.gd[1];
                    if (xlsxDrawAvLst_gd != null)
                    {
                        // The first three characters of fmla are compared with "val", ignoring
                        // case, to select guides that carry a literal value.
                        if ((String.Compare(xlsxDrawAvLst_gd.fmla, 0, "val", 0, 3, true)) == 0)
                        {
                            int point = 0;
                            // Substring(4) skips the "val " prefix. If TryParse fails, point is 0,
                            // so a non-numeric guide replaces the type default with 0.
                            Int32.TryParse(xlsxDrawAvLst_gd.fmla.Substring(4), out point);
                            // Multiplying before dividing keeps precision in integer arithmetic.
                            // For example, 50000 becomes 10800 and 33333 becomes 7199.
                            shapeData.yellowPoint2 = point * 216 / 1000;       //黄点の位置（0=左端,21600=右端）
                        }
                    }
                }

                //点取得
                if (value.avLst.gd.Count > 0)
                {
                    // The first guide feeds yellowPoint1 in the same way, overriding the per-type
                    // default chosen above.
                    XlsxDrawAvLst_gd xlsxDrawAvLst_gd = value.avLst.gd[0];
                    if (xlsxDrawAvLst_gd != null)
                    {
                        if ((String.Compare(xlsxDrawAvLst_gd.fmla, 0, "val", 0, 3, true)) == 0)
                        {
                            int point = 0;
                            Int32.TryParse(xlsxDrawAvLst_gd.fmla.Substring(4), out point);
                            // The same scaling applies: a guide of "val 25000" gives 25000 * 216 /
                            // 1000 = 5400.
                            shapeData.yellowPoint1 = point * 216 / 1000;       //黄点の位置（0=左端,21600=右端）
                        }
                    }
                }

                // 線端の種類
                shapeData.lineCap = (value.ln.cap != null) ? ST_LineCapValues.GetIndex(value.ln.cap) : 0;

                // 線端（なし）
                if (value.ln.isNoFill)
                {
                    // -1 marks a shape drawn without a line. It takes precedence over any solid
                    // fill colour also present on the line.
                    shapeData.lineColor = -1;
                }
                // 塗りつぶし(SchemeClr)
                else if (value.ln.solidFill.schemeClr_val != 0)
                {
                    // A nonzero theme colour index wins over an explicit hex colour. The theme
                    // colour is adjusted by its lumMod, lumOff and shade values, and 0 counts as
                    // "no theme colour".
                    shapeData.lineColor = (int)GetSchemeColor(
                        Tools.GetColorRGB(
                            GetThemeSchemeColorFromIndex(value.ln.solidFill.schemeClr_val)),
                            value.ln.solidFill.schemeClr_lumMod_val,
                            value.ln.solidFill.schemeClr_lumOff_val,
                            value.ln.solidFill.schemeClr_shade_val);
                }
                // 塗りつぶし(値)
                else if (value.ln.solidFill.srgbClr_val != null
                    && value.ln.solidFill.srgbClr_val.Length > 0)
                {
                    // An explicit hex colour is parsed to an integer and passed through
                    // Tools.GetColorRGB, the same conversion applied to theme colours.
                    shapeData.lineColor = Tools.GetColorRGB((int)XlsxShared.hexToUint(value.ln.solidFill.srgbClr_val));
                }
                // 塗りつぶし(なし)
                else
                {
                    // With no line fill given, the colour falls back to the theme colour
                    // referenced by the shape style's lnRef, with no luminance changes.
                    shapeData.lineColor = (int)GetSchemeColor(Tools.GetColorRGB(GetThemeSchemeColorFromIndex(value.style.lnRef.schemeClr_val)), 0, 0);
                }

                //線のスタイル
                shapeData.lineDash = (value.ln.prstDash != null) ? ST_PresetLineDashValues.GetIndex(value.ln.prstDash) : 0;

                //線の複合種類ST_CompoundLine
                shapeData.lineStyle = (value.ln.cmpd == -1) ? 0 : value.ln.cmpd - 1;

                //線幅
                shapeData.lineWidth = (value.ln.w == 0) ? 9525 : value.ln.w;

                //回転角度 -360～360
                shapeData.angle = value.xfrm_rot / 60000;

                // Flip flags are copied as they are; rotation was already converted above from
                // 60000ths of a degree, truncated toward zero.
                shapeData.flipH = value.isFlipH;                         //左右反転
                shapeData.flipV = value.isFlipV;                         //上下反転

                //■特殊図形
                shapeData.drawType = (int)value.DrawType;

                //線終点（始点）
                shapeData.arrowStyleS = (value.ln.headEnd_type != null) ? ST_LineEndTypes.GetIndex(value.ln.headEnd_type) : 0;

                //線終点サイズ（始点）小幅×3 +大長さ
                shapeData.arrowSizeS = (value.ln.headEnd_w != null) ? ST_LineEndSizes.GetIndex(value.ln.headEnd_w) * 3 : 0;
                // The start arrow size combines the width index times three with the length index.
                // For example, width index 2 and length index 1 give 7.
                shapeData.arrowSizeS += (value.ln.headEnd_len != null) ? ST_LineEndSizes.GetIndex(value.ln.headEnd_len) : 0;

                //線終点（終点）
                shapeData.arrowStyleE = (value.ln.tailEnd_type != null) ? ST_LineEndTypes.GetIndex(value.ln.tailEnd_type) : 0;

                //線終点サイズ（終点）小幅×3 +大長さ
                shapeData.arrowSizeE = (value.ln.tailEnd_w != null) ? ST_LineEndSizes.GetIndex(value.ln.tailEnd_w) * 3 : 0;
                // The end arrow size uses the same encoding as the start arrow, built from
                // tailEnd_w and tailEnd_len.
                shapeData.arrowSizeE += (value.ln.tailEnd_len != null) ? ST_LineEndSizes.GetIndex(value.ln.tailEnd_len) : 0;

                //■面のスタイル
                shapeData.isNoFill = value.isNoFill;
                // isHalfCls is true when either the theme colour or the hex colour of the fill
                // carries a nonzero alpha value.
                shapeData.isHalfCls = (value.solidFill.schemeClr_alpha_val != 0) ? true : false;
                shapeData.isHalfCls = shapeData.isHalfCls || (value.solidFill.srgbClr_alpha_val != 0);

                // The fill colour follows the same precedence as the line colour (theme index,
                // then hex, then style reference). There is no no-fill branch here, because
                // isNoFill is reported separately.
                if (value.solidFill.schemeClr_val != 0)
                {
                    shapeData.fillColor = (int)GetSchemeColor(
                        Tools.GetColorRGB(
                        GetThemeSchemeColorFromIndex(value.solidFill.schemeClr_val)),
                        value.solidFill.schemeClr_lumMod_val,
                        value.solidFill.schemeClr_lumOff_val,
                        value.solidFill.schemeClr_shade_val);
                }
                // 塗りつぶし(値)
                else if (value.solidFill.srgbClr_val != null
                    && value.solidFill.srgbClr_val.Length > 0)
                {
                    // An explicit hex fill colour is parsed to an integer and converted with
                    // Tools.GetColorRGB.
                    shapeData.fillColor = Tools.GetColorRGB((int)XlsxShared.hexToUint(value.solidFill.srgbClr_val));
                }
                else// 塗りつぶし(なし)
                {
                    // With no fill given, the colour comes from the theme colour referenced by the
                    // style's fillRef, with no luminance changes.
                    shapeData.fillColor = (int)GetSchemeColor(
                        Tools.GetColorRGB(
                            GetThemeSchemeColorFromIndex(value.style.fillRef.schemeClr_val)), 0, 0);
                }

                //■画像のみ
                shapeData.isImage = false;
                // Only picture drawings carry image bytes; for other drawings, shapeData.image is
                // not assigned here.
                if (value.DrawType == XlsxDrawType.Picture)
                {
                    shapeData.isImage = true;
                    // dwSize bytes from pEntry are copied into a newly allocated array, so
                    // shapeData.image gets its own buffer.
                    byte[] image = new byte[((int)value.dwSize)];
                    value.pEntry.CopyTo(image, (int)0);
                    shapeData.image = image;

                    // The extension test is case-sensitive, so a name ending in ".EMF" is not
                    // flagged as a metafile.
                    if (value.fileName.EndsWith(".emf") || value.fileName.EndsWith(".pct"))
                        shapeData.bMetafile = true;
                    else
                        shapeData.bMetafile = false;

                }

                // A drawing counts as a text box only if it is marked as one.
                shapeData.isTextBox = (value.isTextBox) ? true : false; ;
                // A text box whose first paragraph has no runs is reported as not being a text
                // box.
                if (shapeData.isTextBox
                    && value.txBody.ps.Count > 0
                    && value.txBody.ps[0].rs.Count == 0)
                {
                    shapeData.isTextBox = false;
                }

                //余白
                shapeData.textMargin.X = 25;
                // Margins are in tenths of a millimetre (3600 EMU each), and Width and Height hold
                // the right and bottom margins. The defaults 25 and 13 equal 90000 / 3600 and
                // 46800 / 3600, so any other inset is divided, for example 180000 gives 50.
                shapeData.textMargin.Width = 25;
                shapeData.textMargin.Y = 13;
                shapeData.textMargin.Height = 13;
                // A left inset equal to 90000 keeps the default; any other value is divided by
                // 3600, truncating toward zero.
                if (value.txBody.lIns != 90000)
                {
                    shapeData.textMargin.X = value.txBody.lIns / 3600;
                }
                if (value.txBody.tIns != 46800)
                {
                    shapeData.textMargin.Y = value.txBody.tIns / 3600;
                }
                if (value.txBody.rIns != 90000)
                {
                    shapeData.textMargin.Width = value.txBody.rIns / 3600;
                }
                if (value.txBody.bIns != 46800)
                {
                    shapeData.textMargin.Height = value.txBody.bIns / 3600;
                }

                //座標
                shapePosition.sx = value.from.col;
                // Cell offsets are converted from EMU to pixels at 96 dpi by dividing by 9525. For
                // example, a colOff of 95250 gives 10.
                shapePosition.sxh = value.from.colOff / 9525;
                shapePosition.sy = value.from.row;
                shapePosition.syv = value.from.rowOff / 9525;
                // -1 in the "to" anchor means there is no end cell. The end column and row then
                // equal the start ones, and the end offsets come from the extent.
                shapePosition.ex = (value.to.col == -1) ? value.from.col : value.to.col;
                // Without an end offset, the end is the start offset plus the width in pixels. For
                // example, sxh 10 and ext_cx 952500 give exh 110.
                shapePosition.exh = (value.to.colOff == -1) ? shapePosition.sxh + value.ext_cx / 9525 : value.to.colOff / 9525;
                shapePosition.ey = (value.to.row == -1) ? value.from.row : value.to.row;
                shapePosition.eyv = (value.to.rowOff == -1) ? shapePosition.syv + value.ext_cy / 9525 : value.to.rowOff / 9525;

                // The print flag and the drawing name are passed through unchanged.
                shapeData.fPrintsWithSheet = value.fPrintsWithSheet;

                shapeData.name = value.name;
                #endregion
            }
        }
        #endregion

        #region <グラフ情報　取得>
        //============================================================================
        /// <summary>
        // グラフ数を取得する
        /// </summary>
        /// <returns>グラフ数</returns>
        //============================================================================
        public int GetChartCount()
        {
            // Both failure paths return 0, so a caller cannot tell an error from a sheet with no
            // charts without checking the error state.
            if (!IsValid())
                return 0;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.ARGUMENT_ERR);
                return 0;
            }

            // The count comes straight from the sheet data, and GetChartData takes positions in
            // the same numbering.
            return xlsxBookInfo.xlsxSheetData.GetChartCount();
        }

        //============================================================================
        /// <summary>
        // グラフデータを取得する
        /// </summary>
        //============================================================================
        public void GetChartData(int pos, ref ChartData chartData, int resolution)
        {
            // On failure the caller's chartData is left untouched, including a null.
            if (!IsValid())
                return;

            if (this.xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.ARGUMENT_ERR);
                return;
            }

            // A chart missing at pos returns before anything is written into chartData.
            XlsxChartValue chartValue = this.xlsxBookInfo.xlsxSheetData.GetChartValue(pos);

            if (chartValue == null)
                return;

            // A chartData passed in by the caller is reused, not cleared, so only the fields
            // assigned below are replaced.
            if (chartData == null)
                chartData = new ChartData();

            // null is kept as the "no title text" marker until the fallback text is chosen.
            string tmpValue = null;

            //グラフタイトル情報の登録
            if (chartValue.chartSpace.chart.title != null)
            {
                // A title object is created only when the chart defines a title element.
                chartData.chartTitle = new ChartTitle();
                tmpValue = null;
                // Runs are read from mainNodeList when it has entries; childNodeList is used only
                // when mainNodeList is empty.
                if (chartValue.chartSpace.chart.title.tx != null
                    && chartValue.chartSpace.chart.title.tx.rich.p != null
                    && chartValue.chartSpace.chart.title.tx.rich.p.mainNodeList.Count > 0)
                {
                    foreach (XlsxBase value in chartValue.chartSpace.chart.title.tx.rich.p.mainNodeList)
                    {
                        // The exact type comparison skips nodes of any other type, including types
                        // derived from CT_CHART_r.
                        if (value.GetType() == typeof(CT_CHART_r))
                        {
                            CT_CHART_r rValue = (CT_CHART_r)value;
                            // Concatenating onto null yields the run text itself. An empty run
                            // therefore makes tmpValue non-null and suppresses the fallback title.
                            if (rValue.t != null)
                                tmpValue += rValue.t.nodeValue;
                        }
                    }
                }
                else if (chartValue.chartSpace.chart.title.tx != null
                    && chartValue.chartSpace.chart.title.tx.rich.p != null
                    && chartValue.chartSpace.chart.title.tx.rich.p.childNodeList.Count > 0)
                {
                    foreach (XlsxBase value in chartValue.chartSpace.chart.title.tx.rich.p.childNodeList)
                    {
                        if (value.GetType() == typeof(CT_CHART_r))
                        {
                            CT_CHART_r rValue = (CT_CHART_r)value;
                            if (rValue.t != null)
                                tmpValue += rValue.t.nodeValue;
                        }
                    }
                }

                //タイトルが取得できなかった場合
                if (tmpValue == null)
                    tmpValue = "グラフ タイトル";

                // Runs that produced no text fall back to the fixed title string assigned just
                // above.
                chartData.chartTitle.text = tmpValue;
                // The title's shape and text properties are converted at the caller's resolution.
                chartData.chartTitle.chartProperties = GetChartProperties(chartValue.chartSpace.chart.title.spPr, resolution);
                chartData.chartTitle.textProperties = GetTextProperties(chartValue.chartSpace.chart.title.txPr, resolution);
            }

            //プロットエリア情報の登録
            if (chartValue.chartSpace.chart.plotArea != null)
            {
                // A new PlotArea replaces any plot area already in a reused chartData.
                chartData.plotArea = new PlotArea();

                //データテーブル情報の登録
                if (chartValue.chartSpace.chart.plotArea.dTable != null)
                {
                    // The data table gets its own shape and text properties when the chart defines
                    // one.
                    chartData.plotArea.dataTable = new DataTable();
                    chartData.plotArea.dataTable.chartProperties =
                        GetChartProperties(chartValue.chartSpace.chart.plotArea.dTable.spPr, resolution);
                    chartData.plotArea.dataTable.textProperties =
                        GetTextProperties(chartValue.chartSpace.chart.plotArea.dTable.txPr, resolution);
                }

                //プロットエリアデータがある場合
                if (chartValue.chartSpace.chart.plotArea.mainNodeList.Count > 0)
                {
                    //系列情報の取得
                    chartData.plotArea.series = new System.Collections.Generic.List<Series>();

                    //軸ID情報格納配列
                    long[,] axId = new long[2, 2];
                    // axId stores one row per chart group with nonempty content (cnt) and one
                    // column per axId node within that group (cnt2). For example, a bar group with
                    // ids 100 and 200 followed by a line group with 300 and 400 gives
                    // {{100,200},{300,400}}.
                    int cnt = 0;
                    int cnt2 = 0;
                    //棒グラフ情報取得
                    foreach (XlsxBase value in chartValue.chartSpace.chart.plotArea.mainNodeList)
                    {
                        //棒グラフ情報
                        if (value.GetType() == typeof(CT_CHART_barChart))
                        {
                            // Each chart-type block below runs the same steps: append the group's
                            // series, then record its axis ids in row cnt.
                            CT_CHART_barChart barChart = (CT_CHART_barChart)value;
                            // A group with an empty node list adds no series and does not use up a
                            // row of axId.
                            if (barChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetBarChartSeries(barChart, resolution))
                                {
                                    // Series are appended in plot-area order, so series from
                                    // several groups end up in one list.
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                // Only nodes named c:axId (case-insensitive) are read as axis ids;
                                // other nodes are skipped.
                                foreach (XlsxBase barBase in barChart.mainNodeList)
                                {
                                    if (String.Compare(barBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        // A value that fails to parse is stored as 0, and 0 never
                                        // matches in the axis pass below.
                                        long.TryParse(((CT_COMMON_has_val_only)barBase).val.value, out tmpLong);
                                        // Only the first two groups and the first two ids of each
                                        // are stored; later ones are counted but dropped.
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                // The row index advances only after a group with content has been
                                // processed.
                                cnt++;
                            }
                        }

                        //折れ線グラフ情報
                        if (value.GetType() == typeof(CT_CHART_lineChart))
                        {
                            // Line chart groups feed series and axis ids into the same list and
                            // table as bar groups.
                            CT_CHART_lineChart lineChart = (CT_CHART_lineChart)value;
                            if (lineChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetLineChartSeries(lineChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase lineBase in lineChart.mainNodeList)
                                {
                                    if (String.Compare(lineBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)lineBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }

                        //円グラフ情報
                        if (value.GetType() == typeof(CT_CHART_pieChart))
                        {
                            // Pie chart groups are handled the same way; if a pie group has no
                            // c:axId nodes, its row stays at 0 and matches no axis.
                            CT_CHART_pieChart pieChart = (CT_CHART_pieChart)value;
                            if (pieChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetPieChartSeries(pieChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase pieBase in pieChart.mainNodeList)
                                {
                                    if (String.Compare(pieBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)pieBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }

                        //ドーナツグラフ情報
                        if (value.GetType() == typeof(CT_CHART_doughnutChart))
                        {
                            // Doughnut chart groups follow the same pattern and use up a row when
                            // they have content.
                            CT_CHART_doughnutChart doughnutChart = (CT_CHART_doughnutChart)value;
                            if (doughnutChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetDoughnutChartSeries(doughnutChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase doughnutBase in doughnutChart.mainNodeList)
                                {
                                    if (String.Compare(doughnutBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)doughnutBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }

                        //面グラフ情報
                        if (value.GetType() == typeof(CT_CHART_areaChart))
                        {
                            // Area chart groups follow the same series and axis id pattern.
                            CT_CHART_areaChart areaChart = (CT_CHART_areaChart)value;
                            if (areaChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetAreaChartSeries(areaChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase areaBase in areaChart.mainNodeList)
                                {
                                    if (String.Compare(areaBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)areaBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }

                        //散布図情報
                        if (value.GetType() == typeof(CT_CHART_scatterChart))
                        {
                            // Scatter chart groups follow the same pattern; the two value axes
                            // they point to are told apart by flgB below.
                            CT_CHART_scatterChart scatterChart = (CT_CHART_scatterChart)value;
                            if (scatterChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetScatterChartSeries(scatterChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase scatterBase in scatterChart.mainNodeList)
                                {
                                    if (String.Compare(scatterBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)scatterBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }

                        //レーダー情報
                        if (value.GetType() == typeof(CT_CHART_radarChart))
                        {
                            // Radar chart groups follow the same pattern as the other group types.
                            CT_CHART_radarChart radarChart = (CT_CHART_radarChart)value;
                            if (radarChart.mainNodeList.Count > 0)
                            {
                                //系列情報取得
                                foreach (Series series in GetRadarChartSeries(radarChart, resolution))
                                {
                                    chartData.plotArea.series.Add(series);
                                }

                                //軸IDを取得
                                cnt2 = 0;
                                foreach (XlsxBase radarBase in radarChart.mainNodeList)
                                {
                                    if (String.Compare(radarBase.nodeName, "c:axId", true) == 0)
                                    {
                                        long tmpLong;
                                        long.TryParse(((CT_COMMON_has_val_only)radarBase).val.value, out tmpLong);
                                        if (cnt < axId.GetLength(0) && cnt2 < axId.GetLength(1))
                                            axId[cnt, cnt2] = tmpLong;
                                        cnt2++;
                                    }
                                }
                                cnt++;
                            }
                        }
                    }

                    //軸関連情報
                    CrossBetween[] crossBetween = new CrossBetween[2];
                    // flgB alternates between axes: after a ValueAxis is taken as Y, the next
                    // matching axis is taken as X even if it is also a ValueAxis, so two value
                    // axes become Y then X.
                    bool flgB = false;
                    // This second pass runs after all groups are read, so axis elements can match
                    // the id table wherever they appear in the plot area.
                    foreach (XlsxBase value in chartValue.chartSpace.chart.plotArea.mainNodeList)
                    {
                        if (value.GetType() == typeof(CT_CHART_axis))
                        {
                            // The axis is converted before the match test, whether or not it
                            // matches any recorded id.
                            Axis axis = GetAxis((CT_CHART_axis)value, resolution);

                            for (int yPos = 0; yPos < 2; yPos++)
                            {
                                for (int xPos = 0; xPos < 2; xPos++)
                                {
                                    long axisID;
                                    long.TryParse(((CT_CHART_axis)value).axId.val.value, out axisID);
                                    // The table row chooses the primary (row 0) or secondary (row
                                    // 1) axis pair. A zero id matches nothing, which also rules
                                    // out unfilled table cells.
                                    if (axisID == axId[yPos, xPos]
                                        && axisID > 0)//axId == 0 document.big5
                                    {
                                        // A ValueAxis is stored as Y only when the previous match
                                        // did not already set flgB.
                                        if (axis.GetType() == typeof(ValueAxis) && !flgB)
                                        {
                                            //Y軸登録
                                            if (yPos == 0)
                                                chartData.plotArea.axisY = axis;
                                            else
                                                chartData.plotArea.axisY2 = axis;

                                            flgB = true;
                                            //原点位置を取得（0=分類軸の値のはじめの目盛り，1=分類軸の値の間）
                                            if (((CT_CHART_axis)value).crossBetween != null)
                                            {
                                                // crossBetween is stored for the row of the value
                                                // axis and later applied to the X axis of that same
                                                // row.
                                                crossBetween[yPos] =
                                                    ST_CHART_Schema.GetCrossBetween(((CT_CHART_axis)value).crossBetween.val);
                                            }
                                        }
                                        else
                                        {
                                            //X軸登録
                                            if (yPos == 0)
                                                chartData.plotArea.axisX = axis;
                                            else
                                                chartData.plotArea.axisX2 = axis;

                                            // Resetting flgB lets the next matching ValueAxis be
                                            // taken as Y again.
                                            flgB = false;
                                        }
                                        // break leaves only the column loop, so the row loop goes
                                        // on, and an id present in both rows is handled again for
                                        // row 1.
                                        break;
                                    }
                                }
                            }
                        }
                    }//軸情報取得

                    // The primary crossBetween is copied only when both primary axes exist and X
                    // is a category or date axis.
                    if (chartData.plotArea.axisY != null && chartData.plotArea.axisX != null)
                    {
                        if (chartData.plotArea.axisX.GetType() == typeof(CategoryAxis))
                        {
                            ((CategoryAxis)chartData.plotArea.axisX).crossBetween = crossBetween[0];
                        }
                        else if (chartData.plotArea.axisX.GetType() == typeof(DateAxis))
                        {
                            ((DateAxis)chartData.plotArea.axisX).crossBetween = crossBetween[0];
                        }
                    }

                    // The secondary pair gets crossBetween[1] under the same conditions.
                    if (chartData.plotArea.axisY2 != null && chartData.plotArea.axisX2 != null)
                    {
                        if (chartData.plotArea.axisX2.GetType() == typeof(CategoryAxis))
                        {
                            ((CategoryAxis)chartData.plotArea.axisX2).crossBetween = crossBetween[1];
                        }
                        else if (chartData.plotArea.axisX2.GetType() == typeof(DateAxis))
                        {
                            ((DateAxis)chartData.plotArea.axisX2).crossBetween = crossBetween[1];
                        }
                    }
                }

                //プロットエリア設定
                chartData.plotArea.chartProperties = GetChartProperties(chartValue.chartSpace.chart.plotArea.spPr, resolution);
            }

            //凡例情報の登録
            if (chartValue.chartSpace.chart.legend != null)
            {
                // Legend position and overlay are converted from their schema values, followed by
                // its shape and text properties at the caller's resolution.
                chartData.legend = new Legend();
                chartData.legend.position = ST_CHART_Schema.GetLegendPos(chartValue.chartSpace.chart.legend.legendPos.val);
                chartData.legend.overlay = ST_CHART_Schema.GetBooleanValue(chartValue.chartSpace.chart.legend.overlay.val);
                chartData.legend.chartProperties = GetChartProperties(chartValue.chartSpace.chart.legend.spPr, resolution);
                chartData.legend.textProperties = GetTextProperties(chartValue.chartSpace.chart.legend.txPr, resolution);
            }

            //グラフ枠の丸み設定
            chartData.roundedCorners = ST_CHART_Schema.GetBooleanValue(chartValue.chartSpace.roundedCorners.val);

            //グラフ背景プロパティの設定
            chartData.chartProperties = GetChartProperties(chartValue.chartSpace.spPr, resolution);

            //グラフデータプロパティの設定
            chartData.textProperties = GetTextProperties(chartValue.chartSpace.txPr, resolution);

            // The resolution used for every property conversion above is recorded with the data.
            chartData.resolution = resolution;

			//■グラフの座標位置取得
			XlsxDrawValue dwValue = xlsxBookInfo.xlsxSheetData.GetDrawValue(chartValue.drawValueIndex);

            //列番号
            chartData.col = dwValue.from.col;

            //行番号
            chartData.row = dwValue.from.row;

            //座標
            chartData.chartPosition = new ChartPosition();
            // The chart anchor is converted exactly as for shapes: offsets from EMU to pixels by
            // dividing by 9525, and extents used when the end anchor is -1.
            chartData.chartPosition.sx = dwValue.from.col;
            chartData.chartPosition.sxh = dwValue.from.colOff / 9525;
            chartData.chartPosition.sy = dwValue.from.row;
            chartData.chartPosition.syv = dwValue.from.rowOff / 9525;
            // Without an end cell, the end column is the start column, and exh becomes the start
            // offset plus the width in pixels.
            chartData.chartPosition.ex = (dwValue.to.col == -1) ? dwValue.from.col : dwValue.to.col;
            chartData.chartPosition.exh =
                (dwValue.to.colOff == -1) ? chartData.chartPosition.sxh + dwValue.ext_cx / 9525 : dwValue.to.colOff / 9525;
            chartData.chartPosition.ey = (dwValue.to.row == -1) ? dwValue.from.row : dwValue.to.row;
            chartData.chartPosition.eyv =
                (dwValue.to.rowOff == -1) ? chartData.chartPosition.syv + dwValue.ext_cy / 9525 : dwValue.to.rowOff / 9525;


            // Each value starts at -1 before GetShapePosition computes it from the same drawing at
            // the caller's resolution.
            int width = -1, height = -1, offsetX = -1, offsetY = -1;
            GetShapePosition(dwValue, ref width, ref height, ref offsetX, ref offsetY, resolution);
            // The computed pixel size and offsets are copied into chartData as GetShapePosition
            // returned them.
            chartData.width = width;
            chartData.height = height;
            chartData.offsetX = offsetX;
            chartData.offsetY = offsetY;
        }
        #endregion
    }
}
