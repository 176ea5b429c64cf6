/*
 * Public XlsxCore operations that add drawings (pictures, lines, shapes, text boxes) to a
 * worksheet and read back cell attributes, number formats, cell data, column widths, row heights,
 * page setup and page breaks. Every method first checks IsValid, and most also require a current
 * sheet; most failures are reported through SetError instead of throwing. The drawing methods
 * share one pattern. Each requires a current cell range from GetCellScope, translates the packed
 * DrawValue into an XlsxDrawValue, anchors it with SetShapePosition, shifts both anchor rows by
 * rowOffset, and then hands it to the sheet's CreateDrawData. Readers return results through ref
 * parameters and leave them untouched when they return early, while GetReadBin is a cursor driven
 * by the offset and nextOffset values the caller passes back.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using JalvoRia.Xlsx;
using System.Text;
using System.Globalization;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// Adds a picture file as a drawing anchored to the current cell range of the chosen sheet.
        /// Checks run in this order: validity, non-empty file name, target sheet, file existence,
        /// current cell range, then the image name check; any failure returns before anything is
        /// added. An empty fileName returns without setting an error, while the later failures each
        /// record an ErrorNo.
        /// </summary>
        public void AddImage(string fileName, Int32 sxOffset, Int32 syOffset,
		    Int32 exOffset, Int32 eyOffset, Int32 width, Int32 height, DrawValue drawValue, Int32 rowOffset, Int32 sheetNo, string imageName)
        {
            if (!IsValid())
                return;

            if (string.IsNullOrEmpty(fileName))
                return;

            XlsxSheetData sheetData = null;
            // Only an index from 1 up to the sheet count minus one selects from sheetDataList; 0,
            // negative or out-of-range values fall back to the current sheet. With three sheets,
            // sheetNo 2 picks sheetDataList[2], but sheetNo 0 or 3 uses the current sheet.
            if( (sheetNo > 0) && (sheetNo < xlsxBookInfo.xlsxBookData.GetSheetCount()) )
            {
                sheetData = xlsxBookInfo.xlsxBookData.sheetDataList[sheetNo];
            }
            else
            {
                sheetData = xlsxBookInfo.xlsxSheetData;
            }

            if ( sheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            // Existence is checked here, but only the path, not the file contents, is stored in
            // the drawing value.
            if (!File.Exists(fileName))
            {
                this.SetError(ErrorNo.EC_NOT_FIND_FILE);
                return;
            }

            // GetCellScope supplies the cell range that SetShapePosition anchors from; a -1 in any
            // field is treated as no current range, so nothing can be placed.
            System.Drawing.Rectangle r = this.GetCellScope();
            if( r.X == -1 ||  r.Y == -1 ||  r.Width == -1 ||  r.Height == -1 )
            {
		        this.SetError(ErrorNo.NO_CURRENT);
		        return;
	        }

            XlsxDrawValue drawValueW = new XlsxDrawValue();
            string hexStr;

            if (!string.IsNullOrEmpty( imageName))
            {
                // A true result from CheckImageName on the target sheet rejects the call with
                // ANCHOR_PARAM_ERROR. Without a name, drawValueW.name keeps whatever a new
                // XlsxDrawValue starts with.
                if( sheetData.CheckImageName( imageName ) )
                {
                    this.SetError(ErrorNo.ANCHOR_PARAM_ERROR);
                    return;
                }
                drawValueW.name = imageName;
            }
            //line color
    	    hexStr = string.Format( "{0,0:X6}", (drawValue.lineColor & 0x00ffffff));
            // Masking with 0x00ffffff drops the top byte, and X6 pads to six upper-case hex
            // digits, so a lineColor of 0x12FF8000 is stored as "FF8000" and 0xFF becomes
            // "0000FF".
            drawValueW.ln.solidFill.srgbClr_val = hexStr;

            //line width
            drawValueW.ln.w = drawValue.lineWeight;
            //line style
            drawValueW.ln.prstDash = ST_PresetLineDashValues.GetName( ( drawValue.lineStyle & 0xf) - 1);
            // The low four bits of lineStyle pick the dash name at that value minus one, so low
            // nibble 3 gives GetName(2); low nibble 0x0a is overridden to dash index 1 plus cap
            // index 2. The bits above the low nibble become cmpd, so lineStyle 0x23 yields dash
            // index 2 and cmpd 2.
            if( ( drawValue.lineStyle & 0xf) == 0x0a)	// mediumJalvoRia.Xlsx.ST_PresetLineDash.sysDashDot;
            {
                drawValueW.ln.prstDash = ST_PresetLineDashValues.GetName( 1);
                drawValueW.ln.cap = ST_LineCapValues.GetName(2);
            }
            //cap_and compound
            drawValueW.ln.cmpd = drawValue.lineStyle >> 4;

            // The no-fill flag for the outline is copied as given, independently of the color
            // string, which is set above in every case.
            drawValueW.ln.isNoFill = drawValue.islnNoFill;
            // shape position
            if (!this.SetShapePosition(sheetData, ref drawValueW, r, sxOffset, syOffset, exOffset, eyOffset, width, height))
            {
		        // SetShapePosition fills the from/to anchors from the cell range, the four offsets
		        // and the width and height. A false result aborts with ANCHOR_PARAM_ERROR, and
		        // nothing is added.
		        this.SetError(ErrorNo.ANCHOR_PARAM_ERROR);
		        return;
	        } 

            // rowOffset is applied after SetShapePosition because that call sets the anchor rows.
            // Both rows move by the same amount, so an anchor spanning rows 4 to 9 with rowOffset
            // 2 ends at rows 6 to 11 and keeps its height in rows.
            drawValueW.from.row = drawValueW.from.row + rowOffset;
            drawValueW.to.row = drawValueW.to.row + rowOffset;

            // Pictures are always given the "rect" shape index and the Picture draw type, whatever
            // DrawValue holds.
            drawValueW.ShapeType = ST_ShapeType.GetIndex("rect");
            drawValueW.DrawType = XlsxDrawType.Picture;
            drawValueW.fileName = fileName;
            
            // Registers the finished value with the chosen sheet; every drawing method in this
            // file passes -1 as the second argument.
            sheetData.CreateDrawData(drawValueW, -1);
        }

        /// <summary>
        /// Lists image names of the current sheet only, unlike AddImage, which can target another
        /// sheet by index. Returns null when the core is invalid or no sheet is current.
        /// </summary>
        public string[] ImageNames()
        {
            if( !IsValid())
                return null;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return null;
            }

            return xlsxBookInfo.xlsxSheetData.ImageNames();
        }

        /// <summary>
        /// Removes a named image from the current sheet. An empty name returns without calling
        /// SetError; past the sheet check, SetError is always called, with NOERR on success or
        /// IMAGE_DEL_ERROR when the sheet's DeleteImage returns false.
        /// </summary>
        public void DeleteImage(string name)
        {
            if( !IsValid())
                return;

            if (string.IsNullOrEmpty(name))
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            ErrorNo retErr = ErrorNo.NOERR;

            if (!xlsxBookInfo.xlsxSheetData.DeleteImage(name))
            {
                retErr = ErrorNo.IMAGE_DEL_ERROR;
            }

            this.SetError(retErr);
        }

        /// <summary>
        /// Adds a line-type shape on the current sheet only. It uses the same outline color, width,
        /// dash and compound mapping as AddImage, adds no fill, and adds arrowheads for both ends;
        /// the preset shape index comes from the caller.
        /// </summary>
        public void AddLine(Int32 shapeType, Int32 sxOffset, Int32 syOffset,
		    Int32 exOffset, Int32 eyOffset, int width, int height, DrawValue drawValue, Int32 rowOffset)
	    {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            System.Drawing.Rectangle r = GetCellScope();

            if (r.X == -1 || r.Y == -1 || r.Width == -1 || r.Height == -1)
            {
                this.SetError(ErrorNo.NO_CURRENT);
                return;
            }
            XlsxDrawValue drawValueA = new XlsxDrawValue();

            string hexStr;

            // line
            hexStr = string.Format("{0,0:X6}", (drawValue.lineColor & 0x00ffffff));
            drawValueA.ln.solidFill.srgbClr_val = hexStr;
            //line width
            drawValueA.ln.w = drawValue.lineWeight;
            //line style
            drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName((drawValue.lineStyle & 0xf) - 1);
            if ((drawValue.lineStyle & 0xf) == 0x0a)    // mediumJalvoRia.Xlsx.ST_PresetLineDash.sysDashDot;
            {
                drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName(1);
                drawValueA.ln.cap = ST_LineCapValues.GetName(2);
            }
            //cap_and compound
            drawValueA.ln.cmpd = drawValue.lineStyle >> 4;

            drawValueA.ln.isNoFill = drawValue.islnNoFill;

            // Each arrow byte packs three fields: bits 0-3 the end type, bits 4-5 the width and
            // bits 6-7 the length. For arrowTypeS 0x52, the head gets type GetName(2), length
            // GetName(1) and width GetName(1); arrowTypeE is split the same way for the tail.
            drawValueA.ln.headEnd_type = ST_LineEndTypes.GetName(drawValue.arrowTypeS & 0xf);
            drawValueA.ln.headEnd_len = ST_LineEndSizes.GetName((drawValue.arrowTypeS & 0xc0) >> 6);
            drawValueA.ln.headEnd_w = ST_LineEndSizes.GetName((drawValue.arrowTypeS & 0x30) >> 4);
            drawValueA.ln.tailEnd_type = ST_LineEndTypes.GetName(drawValue.arrowTypeE & 0xf);
            drawValueA.ln.tailEnd_len = ST_LineEndSizes.GetName((drawValue.arrowTypeE & 0xc0) >> 6);
            drawValueA.ln.tailEnd_w = ST_LineEndSizes.GetName((drawValue.arrowTypeE & 0x30) >> 4);

            // shape position
            if (!this.SetShapePosition(xlsxBookInfo.xlsxSheetData, ref drawValueA, r, sxOffset, syOffset, exOffset, eyOffset, width, height))
            {
                this.SetError(ErrorNo.ANCHOR_PARAM_ERROR);
                return;
            }

            // As in AddImage, both anchor rows move by rowOffset only after positioning has set
            // them.
            drawValueA.from.row = drawValueA.from.row + rowOffset;
            drawValueA.to.row = drawValueA.to.row + rowOffset;

            // The caller's shapeType is stored without a check, and lines use the same Shape draw
            // type as AddShape.
            drawValueA.ShapeType = shapeType;
            drawValueA.DrawType = XlsxDrawType.Shape;
            xlsxBookInfo.xlsxSheetData.CreateDrawData(drawValueA, -1);
	    }

        /// <summary>
        /// Adds a filled shape on the current sheet. The outline is mapped as in AddLine but
        /// without arrowheads, and a fill color and a fill flag are added.
        /// </summary>
        public void AddShape(Int32 shapeType, Int32 sxOffset, Int32 syOffset,
		    Int32 exOffset, Int32 eyOffset, int width, int height, DrawValue drawValue, Int32 rowOffset)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            System.Drawing.Rectangle r = this.GetCellScope();
            if (r.X == -1 || r.Y == -1 || r.Width == -1 || r.Height == -1)
            {
                this.SetError(ErrorNo.NO_CURRENT);
                return;
            }
            XlsxDrawValue drawValueA = new XlsxDrawValue();

            string hexStr;

            // line
            hexStr = string.Format("{0,0:X6}", (drawValue.lineColor & 0x00ffffff));
            drawValueA.ln.solidFill.srgbClr_val = hexStr;
            //line width
            drawValueA.ln.w = drawValue.lineWeight;
            //line style
            drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName((drawValue.lineStyle & 0xf) - 1);
            if ((drawValue.lineStyle & 0xf) == 0x0a)    // mediumJalvoRia.Xlsx.ST_PresetLineDash.sysDashDot;
            {
                drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName(1);
                drawValueA.ln.cap = ST_LineCapValues.GetName(2);
            }
            //cap_and compound
            drawValueA.ln.cmpd = drawValue.lineStyle >> 4;

            drawValueA.ln.isNoFill = drawValue.islnNoFill;

            //fill
            hexStr = string.Format("{0,0:X6}", (drawValue.fillColor & 0x00ffffff));
            // The fill color uses the same 24-bit mask and six-digit hex form as the line color.
            // isNoFill is stored separately, so the color string is set even when fill is turned
            // off.
            drawValueA.solidFill.srgbClr_val = hexStr;
            drawValueA.isNoFill = drawValue.isNoFill;

            // shape position
            if (!this.SetShapePosition(xlsxBookInfo.xlsxSheetData, ref drawValueA, r, sxOffset, syOffset, exOffset, eyOffset, width, height))
            {
                this.SetError(ErrorNo.ANCHOR_PARAM_ERROR);
                return;
            }
            drawValueA.from.row = drawValueA.from.row + rowOffset;
            drawValueA.to.row = drawValueA.to.row + rowOffset;

            drawValueA.ShapeType = shapeType;
            drawValueA.DrawType = XlsxDrawType.Shape;
            xlsxBookInfo.xlsxSheetData.CreateDrawData(drawValueA, -1);
        }

        /// <summary>
        /// Adds a text box on the current sheet. It gets an outline and fill as in AddShape, plus
        /// font, text, alignment and layout taken from DrawValue, and it is marked with isTextBox.
        /// </summary>
        public void AddTextBox(Int32 shapeType, string text, Int32 sxOffset, Int32 syOffset,
		    Int32 exOffset, Int32 eyOffset, int width, int height, DrawValue drawValue, Int32 rowOffset)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            System.Drawing.Rectangle r = this.GetCellScope();
            if (r.X == -1 || r.Y == -1 || r.Width == -1 || r.Height == -1)
            {
                this.SetError(ErrorNo.NO_CURRENT);
                return;
            }
            XlsxDrawValue drawValueA = new XlsxDrawValue();

            string hexStr;

            // line

            //color
            hexStr = string.Format("{0,0:X6}", (drawValue.lineColor & 0x00ffffff));
            drawValueA.ln.solidFill.srgbClr_val = hexStr;
            //line width
            drawValueA.ln.w = drawValue.lineWeight;
            //line style
            drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName((drawValue.lineStyle & 0xf) - 1);
            if ((drawValue.lineStyle & 0xf) == 0x0a)    // mediumJalvoRia.Xlsx.ST_PresetLineDash.sysDashDot;
            {
                drawValueA.ln.prstDash = ST_PresetLineDashValues.GetName(1);
                drawValueA.ln.cap = ST_LineCapValues.GetName(2);
            }
            //cap_and compound
            drawValueA.ln.cmpd = drawValue.lineStyle >> 4;

            drawValueA.ln.isNoFill = drawValue.islnNoFill;

            //fill
            hexStr = string.Format("{0,0:X6}", (drawValue.fillColor & 0x00ffffff));
            drawValueA.solidFill.srgbClr_val = hexStr;
            drawValueA.isNoFill = drawValue.isNoFill;

            // With a font name, the same typeface goes to both the latin and the east-asian fonts,
            // each with the same fixed charset and pitchFamily values. Without one, those fields
            // keep their XlsxDrawValue defaults. The point size is set in either case.
            if (!string.IsNullOrEmpty(drawValue.fontName))
            {
                drawValueA.txBody.writeStringData.latin.typeface = drawValue.fontName;
                drawValueA.txBody.writeStringData.latin.charset = -128;
                drawValueA.txBody.writeStringData.latin.pitchFamily = 0x41;
                drawValueA.txBody.writeStringData.ea.typeface = drawValue.fontName;
                drawValueA.txBody.writeStringData.ea.charset = -128;
                drawValueA.txBody.writeStringData.ea.pitchFamily = 0x41;
            }
            drawValueA.txBody.writeStringData.sz = drawValue.fontPoint;

            //font color
            hexStr = string.Format("{0,0:X6}", (drawValue.fontColor & 0x00ffffff));
            // The font color is masked and formatted the same way as the line and fill colors.
            drawValueA.txBody.writeStringData.rPr_solidFill.srgbClr_val = hexStr;

            // bold
            if ((drawValue.fontStyle & 0x00000001) != 0)
            {
                // fontStyle is a bit set: bit 0 (value 1) sets bold and bit 1 (value 2) sets
                // italic, so 3 sets both. Other bits are ignored here, and b and i are only ever
                // set, never cleared.
                drawValueA.txBody.writeStringData.b = 1;
            }
            // italic
            if ((drawValue.fontStyle & 0x00000002) != 0)
            {
                drawValueA.txBody.writeStringData.i = 1;
            }
            // font underline
            drawValueA.txBody.writeStringData.u = ST_CompoundLine.GetName(drawValue.fontULine);
            // text
            if (!string.IsNullOrEmpty(text))
            {
                // Null or empty text leaves t at its XlsxDrawValue default.
                drawValueA.txBody.writeStringData.t = text;
            }
            // Vertical mode and anchor are copied as raw values, while the alignment number is
            // turned into a name by index.
            drawValueA.txBody.vert = drawValue.textVertical;
            drawValueA.txBody.anchor = drawValue.textAnchor;
            drawValueA.txBody.writeStringData.align = ST_TextAlignType.GetName(drawValue.textAlign);

            // shape position
            if (!this.SetShapePosition(xlsxBookInfo.xlsxSheetData, ref drawValueA, r, sxOffset, syOffset, exOffset, eyOffset, width, height))
            {
                this.SetError(ErrorNo.ANCHOR_PARAM_ERROR);
                return;
            }
            drawValueA.from.row = drawValueA.from.row + rowOffset;
            drawValueA.to.row = drawValueA.to.row + rowOffset;

            drawValueA.isTextBox = true;
            drawValueA.ShapeType = shapeType;
            drawValueA.DrawType = XlsxDrawType.Shape;
            xlsxBookInfo.xlsxSheetData.CreateDrawData(drawValueA, -1);
        }

        /// <summary>
        /// Fills a CellAttrInfo from the xf record numbered xfno, mapping its alignment, number
        /// format, font, fill, protection and border entries into the structure's Int16/Int32
        /// fields. Returns with attr unchanged when the core is invalid or GetXf finds no record.
        /// </summary>
        public void GetAttr(Int32 xfno, ref CellAttrInfo attr)
        {
            if (!IsValid())
                return;

            CT_xf xf = xlsxBookInfo.xlsxBookData.GetXf(xfno);
            if (xf == null)
                return;

            XFKey key = xf.xfKey;
            // Horizontal alignment is shifted down by one, with 0 kept as is: 0 stays 0, and 3
            // becomes 2.
            attr.alc = (Int16)(key.alignmentKey.horizontal == 0 ? key.alignmentKey.horizontal : key.alignmentKey.horizontal - 1);
            attr.fWrap = (Int16)key.alignmentKey.wrapText;
            // alcO is 1 only when the rotation equals _MAX_FORMAT; trot still receives the raw
            // rotation value.
            attr.alcO = (Int16)((key.alignmentKey.textRotation == _MAX_FORMAT) ? 1 : 0);
            attr.trot = (Int16)key.alignmentKey.textRotation;
            // Vertical alignment 0 is reported as 2; any other value is shifted down by one, so 1
            // becomes 0.
            attr.alcV = (Int16)(key.alignmentKey.vertical == 0 ? 2 : key.alignmentKey.vertical - 1);
            attr.fMergeCell = (Int16)key.alignmentKey.mergeCell;

            attr.ifmt = (Int16)(key.numFmtId);
            attr.ifnt = (Int16)(key.fontId);

            var fillpat = xlsxBookInfo.xlsxBookData.GetFill( key.fillId);
            FillKey fillKey = fillpat.fillKey;
            // The pattern type is shifted down by one into fls. For fls 1, the second GetColor
            // argument is inverted for both colors, and the swap afterwards leaves icvBack holding
            // the converted fgcol and icvFore the converted bgcol. For any other pattern, bgcol
            // goes to icvBack and fgcol to icvFore.
            attr.fls = (Int16)(fillKey.attr.patternType - 1);
            attr.icvBack = (Int32)this.GetColor(fillKey.attr.bgcol, (attr.fls == 1) ? false : true);
            attr.icvFore = (Int32)this.GetColor(fillKey.attr.fgcol, (attr.fls == 1) ? true : false);
            if (attr.fls == 1)
            {
                Int32 swint = attr.icvBack;
                attr.icvBack = attr.icvFore;
                attr.icvFore = swint;
            }

            attr.fShrinkToFit = (Int16)key.alignmentKey.shrinkToFit;

            if (xf.protection != null )
            {
                if (XlsxBaseAttr.IsValid(xf.protection.hidden))
                {
                    Int16.TryParse(xf.protection.hidden.value, out attr.fHidden);
                }
                if (XlsxBaseAttr.IsValid(xf.protection.locked))
                {
                    Int16.TryParse(xf.protection.locked.value, out attr.fLocked);
                }
            }

            attr.cIndent = (Int16)key.alignmentKey.indent;

            var bd = xlsxBookInfo.xlsxBookData.GetBorder( key.borderId);
            BorderKey border = bd.borderKey;

            // Border sides are read by fixed index: 0 left, 1 right, 2 top, 3 bottom and 4
            // diagonal. Each style number is shifted down by one, and each color uses GetColor
            // with false.
            attr.icvLeft = (int)this.GetColor(border.pos[0].col, false);
            attr.dgLeft = (Int16)(border.pos[0].styleNo - 1);
            attr.icvTop = (Int32)this.GetColor(border.pos[2].col, false);
            attr.dgTop = (Int16)(border.pos[2].styleNo - 1);
            attr.icvRight = (Int32)this.GetColor(border.pos[1].col, false);
            attr.dgRight = (Int16)(border.pos[1].styleNo - 1);
            attr.icvBottom = (Int32)this.GetColor(border.pos[3].col, false);
            attr.dgBottom = (Int16)(border.pos[3].styleNo - 1);
            attr.icvDiag = (Int32)this.GetColor(border.pos[4].col, false);
            attr.dgDiag = (Int16)(border.pos[4].styleNo - 1);
            // grbitDiag takes the border key's diagonal value unchanged.
            attr.grbitDiag = (Int16)border.diagonal;

            attr.fLocked = (Int16)key.protectionKey.locked;
            attr.fHidden = (Int16)key.protectionKey.hidden;
        }

        /// <summary>
        /// Reads paper size, scale and orientation from the current sheet's page setup, replacing a
        /// -1 for any of them with 9, 100 and 2 respectively. Resolution is read from the printer
        /// settings binary.
        /// </summary>
        public void GetPageMode2(ref Int32 paperSize, ref Int32 scale, ref Int32 orientation, ref Int32 resolution)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            // The fourth GetPageSetup output is received into brt and discarded; GetSheetMode
            // reads that same slot as order.
            Int32 brt = -1;
            xlsxBookInfo.xlsxSheetData.GetPageSetup( ref paperSize, ref scale, ref orientation, ref brt);
            if (paperSize == -1)
                paperSize = 9;
            if (scale == -1)
                scale = 100;
            if (orientation == -1)
                orientation = 2;

            XlsxPrinterSettingsBin prss = new XlsxPrinterSettingsBin();
            xlsxBookInfo.xlsxSheetData.GetPrinterSettingsBin(ref prss);
            // Resolution is written only when printer settings data exists; otherwise the caller's
            // value stays. Bytes 90 and 91 are read as one 16-bit value by BitConverter, which
            // follows the machine's byte order.
            if (prss.size != 0)
            {
                byte[] work = new byte[2];
                Array.Copy(prss.data, 90, work, 0, 2);
                resolution = BitConverter.ToInt16(work, 0);
            }
        }

        /// <summary>
        /// Reads the paper height, width and name from the current sheet's printer settings binary.
        /// When that binary is empty, all three ref values stay as the caller passed them.
        /// </summary>
        public void GetPaperSize(ref Int32 height, ref Int32 width, ref string paperName)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            //--- get pageSetup from worksheet
            XlsxPrinterSettingsBin prss = new XlsxPrinterSettingsBin();
            xlsxBookInfo.xlsxSheetData.GetPrinterSettingsBin(ref prss);
            if (prss.size != 0)
            {
                // Height comes from bytes 80-81 and width from bytes 82-83, each read as a 16-bit
                // value. Only the exact pair of height 2970 and width 2100 is then reported as 0
                // and 0.
                byte[] work = new byte[2];
                Array.Copy(prss.data, 80, work, 0, 2);
                height = BitConverter.ToInt16(work, 0);
                work = new byte[2];
                Array.Copy(prss.data, 82, work, 0, 2);
                width = BitConverter.ToInt16(work, 0);

                work = new byte[2];
                Array.Copy(prss.data, 76, work, 0, 2);
                Int16 paper_size = BitConverter.ToInt16(work, 0);

                //--- check a4 size
                if (height == 2970 && width == 2100)
                {
                    //--- A4 300dpi 297 x 210
                    height = 0;
                    width = 0;
                }

                // The name occupies 64 bytes from offset 102, decoded as UTF-16 little-endian, so
                // it yields at most 32 characters including padding.
                work = new byte[64];
                Array.Copy(prss.data, 102, work, 0, 64);
                paperName = Encoding.Unicode.GetString(work);

                // The text is cut at its first NUL. IndexOf returns 0 when the very first
                // character is NUL, which the > 0 test skips, so the second branch turns that case
                // into an empty name. A name with no NUL keeps all 32 characters.
                if (paperName.IndexOf('\0') > 0)
                {
                    paperName = paperName.Substring(0, paperName.IndexOf('\0'));
                }
                else if ((!string.IsNullOrEmpty(paperName)) && (paperName[0] == '\0'))
                {
                    paperName = "";
                }
            }
        }

        /// <summary>
        /// Reads the current sheet's page margins and multiplies each by 25.4, the
        /// inch-to-millimetre factor. The Rectangle only serves as four slots: X is left, Y is top,
        /// Width is right and Height is bottom.
        /// </summary>
        public void GetMargin(ref System.Drawing.Rectangle margin, ref short header, ref short footer)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            double left = 0.0d, right = 0.0d, top = 0.0d, bottom = 0.0d, headerMargin = 0.0d, footerMargin = 0.0d;
            xlsxBookInfo.xlsxSheetData.GetPageMargins(ref left, ref right, ref top, ref bottom, ref headerMargin, ref footerMargin);
            // Math.Round without a mode rounds halves to even. A margin of 0.7 gives 17.78 and so
            // 18, and 0.75 gives 19.05 and so 19.
            margin.X = (int)Math.Round(left * 25.4d, 0);
            margin.Y = (int)Math.Round(top * 25.4d, 0);
            margin.Width = (int)Math.Round(right * 25.4d, 0);
            margin.Height = (int)Math.Round(bottom * 25.4d, 0);
            header = (short)Math.Round(headerMargin * 25.4);
            footer = (short)Math.Round(footerMargin * 25.4);
        }

        /// <summary>
        /// Returns the current sheet's header and footer strings at index 0, together with its
        /// align-with-margins flag.
        /// </summary>
        public void GetHeaderFooter2(ref string header, ref string footer, ref bool alignWithMargins)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            header = xlsxBookInfo.xlsxSheetData.GetHeaderString( 0);
            footer = xlsxBookInfo.xlsxSheetData.GetFooterString( 0);
            alignWithMargins = xlsxBookInfo.xlsxSheetData.GetAlignWithMargins();
        }

        /// <summary>
        /// Walks the current sheet one cell per call. A call with offset 0 rewinds with top() and
        /// sets nextOffset to 1; each call then asks next() for the following cell. When no cell is
        /// left, nextOffset becomes -1 and x and y stay unchanged. Any non-zero offset simply
        /// continues the walk, since its value is only compared with 0.
        /// </summary>
        public void GetReadBin(ref Int32 x, ref Int32 y, ref Int32 xfno,
            ref string stringData, ref Int32 dataType, ref double dbldata, ref Int32 intData, ref string formula, Int32 offset, ref Int32 nextOffset)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            if (offset == 0)
            {
                xlsxBookInfo.xlsxSheetData.top();

                nextOffset = 1;
            }

            CT_row row = new CT_row();
            CT_c c = new CT_c();
            // next() works on copies of x and y, which are written back only when a cell is found.
            int retX = x;
            int retY = y;

            if (xlsxBookInfo.xlsxSheetData.next(ref retX, ref retY, ref row, ref c))
            {
                XlsxCellValue cellValue = new XlsxCellValue();
                c.GetCellValue(ref cellValue);

                // dataType codes are: 0 for only an xf number, 1 for text, 2 for floating point,
                // and 3 for integer or boolean. Only the outputs for that type are written, so
                // other ref values keep what the caller passed. Each listed case reports an xfno
                // of -1 as 0.
                switch (cellValue.valueType)
                {
                    case XlsxCellValueType.XFNO:
                        dataType = 0;
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    case XlsxCellValueType.Long:
                        dataType = 3;
                        intData = cellValue.lVal;
                        // For numeric results, a non-empty cellValue.s is copied to formula;
                        // otherwise formula keeps the caller's value.
                        if (string.IsNullOrEmpty(cellValue.s) == false)
                        {
                            formula = cellValue.s;
                        }
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    case XlsxCellValueType.Double:
                        dataType = 2;
                        dbldata = cellValue.dblVal;
                        if (string.IsNullOrEmpty(cellValue.s) == false)
                        {
                            formula = cellValue.s;
                        }
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    case XlsxCellValueType.Boolean:	// boolean
                        dataType = 3;
                        intData = (cellValue.bVal) ? 1 : 0;
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    case XlsxCellValueType.String:
                        dataType = 1;
                        stringData = cellValue.s;
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    case XlsxCellValueType.FormulaS:
                        dataType = 1;
                        stringData = cellValue.strVal;
                        if (string.IsNullOrEmpty(cellValue.s) == false)
                        {
                            formula = cellValue.s;
                        }
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    // FormulaV is reported as text but also writes dbldata, so both stringData and
                    // dbldata change.
                    case XlsxCellValueType.FormulaV:
                        dataType = 1;
                        dbldata = cellValue.dblVal;
                        stringData = cellValue.strVal;
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    // Convert.ToDateTime parses s with the current culture, and ToOADate turns it
                    // into an OLE Automation date number. A string that cannot be parsed throws a
                    // FormatException out of this method.
                    case XlsxCellValueType.DateString:	// date string is string formal
                        dataType = 2;
                        dbldata = Convert.ToDateTime(cellValue.s).ToOADate();
                        xfno = (cellValue.xfno == -1) ? 0 : cellValue.xfno;
                        break;
                    // Other value types write no outputs, but x and y are still updated to the
                    // cell's position.
                    default:
                        break;
                }
                x = retX;
                y = retY;
            }
            else
            {
                nextOffset = -1;
            }
        }

        /// <summary>
        /// Resolves a number format code. A custom numFmt for fmtNo wins; without one, numbers 1
        /// through _MAX_BUILTINFMT use the built-in table, and anything else, including 0, yields
        /// an empty string.
        /// </summary>
        public string GetFormat(Int32 fmtNo)
        {
            if (!IsValid())
                return "";

            CT_numFmt numFmt = xlsxBookInfo.xlsxBookData.GetNumFmtId( fmtNo);

            string tmp = "";
            if( ( numFmt == null) && ( fmtNo > 0) && ( fmtNo <= _MAX_BUILTINFMT) )
            {
                tmp = CT_numFmt.GetBuiltinNumFmt( fmtNo);
            }
            else if( numFmt != null)
            {
                tmp = numFmt.numFmtKey.formatCode;
            }

            return tmp;
        }

        /// <summary>
        /// Performs the same lookup as GetFormat(fmtNo), starting from the cell at x, y: its xf
        /// number leads to the xf record and then to its numFmtId. A missing cell or xf record
        /// gives an empty string.
        /// </summary>
        public string GetFormat(Int32 x, Int32 y)
        {
            if (!IsValid())
                return "";

            CT_c cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(x, y);
            if (cell == null)
            {
                return "";
            }

            XlsxCellValue cellValue = new XlsxCellValue();
            cell.GetCellValue(ref cellValue);

            CT_xf xf = xlsxBookInfo.xlsxBookData.GetXf( cellValue.xfno);
            if (xf == null)
            {
                return "";
            }

            XFKey key = xf.xfKey;

            CT_numFmt numFmt = xlsxBookInfo.xlsxBookData.GetNumFmtId( key.numFmtId);
            string tmp=  "";
            if( ( numFmt == null) && ( key.numFmtId > 0) && ( key.numFmtId <= _MAX_BUILTINFMT) )
            {
                tmp = CT_numFmt.GetBuiltinNumFmt( key.numFmtId);
            }
            else if( numFmt != null)
            {
                tmp = numFmt.numFmtKey.formatCode;
            }

            return tmp;
        }

        /// <summary>
        /// Returns -1 when the core is invalid or no cell exists at x, y, and 0 when the cell's xf
        /// record is missing. Otherwise it returns the xf's numFmtId, so a result of 0 does not by
        /// itself tell a missing xf from format 0.
        /// </summary>
        public Int32 GetFormatNo(Int32 x, Int32 y)
        {
            if (!IsValid())
                return -1;

            CT_c cell = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(x, y);
            if (cell == null)
            {
                return -1;
            }

            XlsxCellValue cellValue = new XlsxCellValue();
            cell.GetCellValue(ref cellValue);

            CT_xf xf = xlsxBookInfo.xlsxBookData.GetXf(cellValue.xfno);
            if (xf == null)
            {
                return 0;
            }

            return xf.xfKey.numFmtId;
        }

        /// <summary>
        /// Formats a value through Format.FormatString. Number and boolean types (dataType 2 and 3)
        /// get a leading character with code 1 before formatting. When stringData is empty,
        /// dblData.ToString() in the current culture follows it, so dblData 5 is passed as that
        /// character plus "5". The color value changes only when FormatString reports something
        /// other than -1.
        /// </summary>
        public string FormatCellData(Int32 dataType, string stringData, double dblData, string format, Int32 formatNo, bool formatMode, ref int color, ref bool isDateTime)
        {
            if (!IsValid())
                return "";

            Int32 retColor = -1;
            StringBuilder strBuffer = new StringBuilder( stringData);

            //--- add a head for "Excel" numeric data
            if ((dataType == 2) || (dataType == 3))	//number or bool
            {
                if (string.IsNullOrEmpty(stringData) == true)
                {
                    strBuffer = new StringBuilder( new string( (char)1, 1));
                    strBuffer = strBuffer.Append(dblData.ToString());
                }
                else
                {
                    strBuffer = strBuffer.Insert( 0, new string( (char)1, 1));
                }
            }

            StringBuilder strBuffer2 = new StringBuilder( JalvoRia.ExcelCreator.Format.FormatString(strBuffer.ToString(), dblData, format, formatNo, ref retColor, ref isDateTime, formatMode));
            // An empty result is returned at once, before color is touched or any character is
            // removed, which also keeps the index-0 accesses below in range.
            if (strBuffer2.Length == 0)
            {
                return strBuffer2.ToString();
            }

            if (retColor != -1)
            {
                color = retColor;
            }

            //--- remove a head for "Excel" numeric DATA
            if (strBuffer2[0] != 0)
            {
                // The first character is stripped when it is not NUL and either the input was a
                // number or boolean, or the character has code 2. Text input whose result starts
                // with any other character is returned whole.
                if (dataType == 2 || dataType == 3 || strBuffer2[0] == 2)
                {
                    strBuffer2 = strBuffer2.Remove( 0, 1);
                }
            }

            return strBuffer2.ToString();
        }

        #region cell width, row height
        /// <summary>
        /// Returns the sheet's xf number for the column, or 0 when the core is invalid or no sheet
        /// is current.
        /// </summary>
        public Int32 GetColXfNo(Int32 col)
        {

            if (!IsValid())
                return 0;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return 0;
            }

            return xlsxBookInfo.xlsxSheetData.GetColXfNo( col);
        }

        /// <summary>
        /// Returns the converted column width. When the sheet gives a negative value, it falls back
        /// to the sheet default (column -1) and then to GetDefaultColWidth divided by 256. A stored
        /// width of exactly 0 is returned at once, without conversion.
        /// </summary>
        public double GetColWidth(Int32 col)
        {

            if (!IsValid())
                return 0.0d;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return 0.0d;
            }

            double result = -1.0d;
            xlsxBookInfo.xlsxSheetData.GetColWidth( col, ref result);
            if( result == 0.0)
            {
                return result;
            }

            if( result < 0.0d)
            {
                xlsxBookInfo.xlsxSheetData.GetColWidth( -1, ref result);
                if( result < 0.0d)
                {
                    result = this.GetDefaultColWidth() / 256;
                }
            }

            //--- calc column width
            double buff = result;
            // Widths of 1.625 or more lose 0.625, and smaller positive widths are divided by
            // 1.625, so both branches give 1.0 at 1.625. The result is rounded to two decimals by
            // adding 0.5 and truncating: 10.0 becomes 9.375, then 937.5 + 0.5 = 938, giving 9.38.
            // Likewise 1.0 becomes about 0.615, then 62, giving 0.62.
            if( result >= 1.625d)
            {
                buff = result - 0.625d;
            }
            else if( result > 0.0d )
            {
                buff = result / 1.625d;
            }

            result = (Int64)((Double)buff * 100.0 + ( (result < 0.0d) ? -0.5 : 0.5)) / 100.0;

            return result;
        }

        /// <summary>
        /// Fills colWidth[0..col-1] with widths times 256. It starts from the sheet default times
        /// 256, or GetDefaultColWidth when the sheet default is negative, and then lets each column
        /// definition override its range. The array must hold at least col entries; col 0 returns
        /// before anything is written.
        /// </summary>
        public void GetColWidthEx(ref Int32[] colWidth, Int32 col)
        {
            if (!IsValid())
                return;

            if (col == 0)
            {
                return;
            }

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            Int32 i;
            Int32 temp;
            double dbltemp;
            Int32 colEnd = (Int32)xlsxBookInfo.xlsxSheetData.GetColCount();		//number of table columun

            //--- get default width
            dbltemp = -1;
            xlsxBookInfo.xlsxSheetData.GetColWidth( -1, ref dbltemp);
            temp = (dbltemp >=0) ? (Int32)((Double)dbltemp * 256) : (Int32)this.GetDefaultColWidth();

            //--- default width fill in table
            for (i = 0; i < col; i++)
            {
                colWidth[i] = temp;
            }

            //--- rewrite width with  <colum>'s value fill in table
            for (i = 0; i < colEnd; i++)
            {
                // Definitions are applied in list order, so a later one overwrites an earlier one
                // for shared columns, and ones without a width are skipped even if hidden. A
                // hidden definition writes 0; otherwise a width of "8.43", parsed with the current
                // culture, becomes 2158 (8.43 × 256 = 2158.08, truncated). Indexes at or past col
                // are ignored.
                var cl = xlsxBookInfo.xlsxSheetData.GetCol( i);
                if( XlsxBaseAttr.IsValid( cl.width ) )
                {
                    if (XlsxBaseAttr.IsValid(cl.hidden))
                    {
                        temp = 0;
                    }
                    else
                    {
                        temp = (int)(Double.Parse(cl.width.value) * 256.0d);
                    }
                    for (int j = cl.internalMin; j <= cl.internalMax; j++)
                    {
                        if (j < col)
                        {
                            colWidth[j] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row's height from the sheet. A result of exactly -1 is replaced by the sheet
        /// default read with row -1; other values, including 0, are returned unchanged.
        /// </summary>
        public double GetRowHeight(Int32 row)
        {
            if (!IsValid())
                return 0.0d;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return 0.0d;
            }

            double fltheight = 0.0d;
            xlsxBookInfo.xlsxSheetData.GetRowHeight( row, ref fltheight);
            if (fltheight == -1.0d)
            {
                xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref fltheight);
            }
            return fltheight;
        }

        /// <summary>
        /// Fills rowHeight[0..row-1] with heights times 100. It starts from the default read by
        /// GetRowHeight(-1) with its third argument true, then applies each row entry that has a
        /// hidden or ht attribute. The array must hold at least row entries; row 0 returns at once.
        /// </summary>
        public void GetRowHeightEx(Int32[] rowHeight, Int32 row)
        {

            if (!IsValid())
                return;

            if (row == 0)
            {
                return;
            }

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            double fltemp = 0.0d;
            xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref fltemp, true);
            Int32 i;
            // A default of 15.0 becomes 1500; the cast truncates, so 12.755 gives 1275.
            Int32 temp = (Int32)(fltemp * 100);

            //--- fill default row height in all column area
            for (i = 0; i< row; i++)
            {
                rowHeight[i] = temp;
            }

            //--- fill desigon row height
            Int32 rowEnd;
            rowEnd = xlsxBookInfo.xlsxSheetData.GetRowCount();
            for (i = 0; i < rowEnd; i++)
            {
                var rw = xlsxBookInfo.xlsxSheetData.GetRow( i);
                // Rows with neither attribute keep the default. Entries whose ry is row or beyond
                // are skipped, which keeps the write inside the array. Hidden wins over ht and
                // writes 0; ht is parsed with the invariant culture, so "20.25" gives 2025.
                if( (XlsxBaseAttr.IsValid( rw.hidden)) || (XlsxBaseAttr.IsValid( rw.ht )) )
                {
                    if( row > rw.ry )
                    {
                        if( XlsxBaseAttr.IsValid( rw.hidden) )
                        {
                            rowHeight[rw.ry] = 0;
                        }
                        else
                        {
                            rowHeight[rw.ry] = (int)( Double.Parse( rw.ht.value, CultureInfo.InvariantCulture) * 100.0d);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// vCount receives the number of column breaks and hCount the number of row breaks; these
        /// are the sizes the arrays passed to GetVBreak and GetHBreak need.
        /// </summary>
        public void GetBreakCount( ref Int32 vCount, ref Int32 hCount)
        {
            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }


            vCount = (Int32)xlsxBookInfo.xlsxSheetData.GetColBreaksCount(); //--- the number of vartical break
            hCount = (Int32)xlsxBookInfo.xlsxSheetData.GetRowBreaksCount(); //--- the number of honrizontal break
        }

        /// <summary>
        /// Copies the first count column breaks into vBreak by index, so count must not exceed
        /// vBreak's length. Each slot starts at 0 before GetColBreak, so 0 is stored if the call
        /// leaves it unset.
        /// </summary>
        public void GetVBreak( Int32[] vBreak, Int32 count)
        {

            if (!IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            for (Int32 i = 0; i < count; i++)
            {
                Int32 colnumber = 0;
                xlsxBookInfo.xlsxSheetData.GetColBreak(i, ref colnumber);
                vBreak[i] = colnumber;
            }
        }

        /// <summary>
        /// Row-break counterpart of GetVBreak, with the same sizing rule for hBreak and count.
        /// </summary>
        public void GetHBreak( Int32[] hBreak, Int32 count)
        {

            if (!this.IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            for (Int32 i = 0; i < count; i++)
            {
                Int32 rownumber = 0;
                xlsxBookInfo.xlsxSheetData.GetRowBreak(i, ref rownumber);
                hBreak[i] = rownumber;
            }
        }

        /// <summary>
        /// order comes from the fourth GetPageSetup output, the slot GetPageMode2 discards, while
        /// paper size, scale and orientation are read into locals and dropped. center comes from
        /// GetPrintOptions, and no defaults are substituted for either value.
        /// </summary>
        public void GetSheetMode( ref Int32 order, ref Int32 center)
        {

            if (!this.IsValid())
                return;

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                this.SetError(ErrorNo.NOT_FIND_CURRENTSHEET);
                return;
            }

            //--- get pageSetup from worksheet
            Int32 paperSize = -1, scale = -1, orientation = -1;
            xlsxBookInfo.xlsxSheetData.GetPageSetup( ref paperSize, ref scale, ref orientation, ref order);

            xlsxBookInfo.xlsxSheetData.GetPrintOptions( ref center);
        }
    }

}
