/*
 * Turns differential formatting records into Formatting objects, reads the current sheet's
 * hyperlinks, edits its rows and columns, and sets its print options: margins, centering, page
 * setup, paper size, print area and print titles. Most public methods first check IsValid. They
 * then check that xlsxBookInfo.xlsxSheetData exists, reporting CELLDATA_NOT_FOUND through SetError
 * if it does not, and hand the work to that sheet data or to xlsxBookInfo.xlsxBookData. Row and
 * column edits are refused in StreamMode.STREAM_WRITE. Copies work as a clip on the sheet data
 * followed by a paste. Print area and titles are stored and read as the defined names
 * "_xlnm.Print_Area" and "_xlnm.Print_Titles".
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using TYPE = JalvoRia.Xlsx;
    using SHARED = JalvoRia.Xlsx.XlsxShared;
    using Formatting = JalvoRia.ExcelCreator.Formatting;

    public partial class XlsxCore : IDisposable{
        /// <summary>
        /// Resolves dxfId through the book data's Getdxf and converts the record field by field. It
        /// returns null when the object is not valid or the id resolves to nothing. Its body
        /// matches ConvertFormatting line for line, so the two conversions stay equal only if both
        /// are edited together.
        /// </summary>
        private Formatting GetFormatting(
            int dxfId
        ){
            if(!this.IsValid()){ return null; }

            TYPE.CT_dxf dxf = this.xlsxBookInfo.xlsxBookData.Getdxf(dxfId);
            if(dxf == null){ return null; }

            // Fields whose element is absent in the dxf keep the defaults of a new Formatting.
            Formatting format = new Formatting();
            if(dxf.font != null){
                //-------- <b/>
                if(dxf.font.b != null){
                    // A <b/> element with no valid val attribute counts as on (1); otherwise its
                    // val goes through Convert.ToInt32. The same rule applies to italic and
                    // strike.
                    format.b = TYPE.XlsxBaseAttr.IsValid(dxf.font.b.val)
                        ? Convert.ToInt32(dxf.font.b.val.value) : 1;
                }
                //-------- <i/>
                if(dxf.font.i != null){
                    format.i = TYPE.XlsxBaseAttr.IsValid(dxf.font.i.val)
                        ? Convert.ToInt32(dxf.font.i.val.value) : 1;
                }
                //-------- <strike/>
                if(dxf.font.strike != null){
                    format.strike = TYPE.XlsxBaseAttr.IsValid(dxf.font.strike.val)
                        ? Convert.ToInt32(dxf.font.strike.val.value) : 1;
                }
                //-------- <u // <u val="none|single|double|singleAccounting|doubleAccounting"/>
                if(dxf.font.u != null){
                    // An underline element with no valid val means single underline (1).
                    if(!TYPE.XlsxBaseAttr.IsValid(dxf.font.u.val)){
                        format.u = 1;
                    }else{
                        // Only "none" (0) and "double" (2) are told apart; "single",
                        // "singleAccounting", "doubleAccounting" and any other text all give 1.
                        switch(dxf.font.u.val.value.ToString()){
                        case "none"  : format.u = 0; break; //FUNDERLINE.UNDERLINE_NONE
                        case "double": format.u = 2; break; //FUNDERLINE.UNDERLINE_DOUBLE
                        default      : format.u = 1; break; //FUNDERLINE.UNDERLINE_SINGLE
                        }
                    }
                }
                // <color>
                format.indexed = (dxf.font.color != null && dxf.font.color.indexed != null)
                    ? (uint)dxf.font.color.colorDefine.indexed : 0;
                // Each color part is copied from colorDefine only when the matching attribute
                // object is present, otherwise 0 or false. rgb comes from GetColor(colorDefine,
                // false), or 0 when there is no color element.
                format._auto   = (dxf.font.color != null && dxf.font.color._auto != null)
                    ? dxf.font.color.colorDefine._auto : false;
                format.theme   = (dxf.font.color != null && dxf.font.color.theme != null)
                    ? (uint)dxf.font.color.colorDefine.theme : 0;
                format.tint    = (dxf.font.color != null && dxf.font.color.tint != null)
                    ? dxf.font.color.colorDefine.tint : 0;
                // AARRGGBB
                format.rgb     = (uint)((dxf.font.color != null) ? this.GetColor(dxf.font.color.colorDefine, false) : 0);
            }
            // The number format id is narrowed to Int16, and formatCode is copied only when its
            // attribute is valid.
            if(dxf.numFmt != null){
                format.ifmt = (Int16)dxf.numFmt.internalNumFmtId;
                if(TYPE.XlsxBaseAttr.IsValid(dxf.numFmt.formatCode)){
                    format.formatCode = dxf.numFmt.formatCode.value;
                }
            }

            if(dxf.fill != null){
                TYPE.FillKey fillKey = dxf.fill.fillKey;
                // fls is patternType minus one, and -1 when patternType is 0. For example,
                // patternType 2 gives fls 1 and patternType 1 gives fls 0.
                format.fls     = (fillKey.attr.patternType > 0) ? (Int16)(fillKey.attr.patternType - 1) : (Int16)(-1);
                // The second GetColor argument depends on fls. With fls 1, the background is read
                // with false and the foreground with true; for any other fls the background gets
                // true and the foreground false.
                format.icvBack = (int)this.GetColor(fillKey.attr.bgcol, (format.fls != 1));
                format.icvFore = (int)this.GetColor(fillKey.attr.fgcol, (format.fls == 1));
            }

            if(dxf.protection != null){
                if(TYPE.XlsxBaseAttr.IsValid(dxf.protection.hidden)){
                    // Int16.TryParse leaves the field at 0 when the text does not parse, so an
                    // unparsable hidden or locked value reads as 0.
                    Int16.TryParse(dxf.protection.hidden.value, out format.fHidden);
                }
                if(TYPE.XlsxBaseAttr.IsValid(dxf.protection.locked)){
                    Int16.TryParse(dxf.protection.locked.value, out format.fLocked);
                }
            }

            if(dxf.border != null){
                // The pos slots used here are 0 left, 1 right, 2 top, 3 bottom and 4 diagonal;
                // note that top and right are not in element order.
                TYPE.BorderKey borderKey = dxf.border.borderKey;
                if(dxf.border.left != null){
                    // Each edge's style is styleNo minus one, clamped to 0. For example, styleNo 3
                    // gives 2, while styleNo 1 and styleNo 0 both give 0.
                    format.icvLeft = (int)this.GetColor(borderKey.pos[0].col, false);
                    format.dgLeft  = (borderKey.pos[0].styleNo > 0)
                        ? (Int16)(borderKey.pos[0].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.top != null){
                    format.icvTop  = (int)this.GetColor(borderKey.pos[2].col, false);
                    format.dgTop   = (borderKey.pos[2].styleNo > 0)
                        ? (Int16)(borderKey.pos[2].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.right != null){
                    format.icvRight = (int)this.GetColor(borderKey.pos[1].col, false);
                    format.dgRight  = (borderKey.pos[1].styleNo > 0)
                        ? (Int16)(borderKey.pos[1].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.bottom != null){
                    format.icvBottom = (int)this.GetColor(borderKey.pos[3].col, false);
                    format.dgBottom  = (borderKey.pos[3].styleNo > 0)
                        ? (Int16)(borderKey.pos[3].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.diagonal != null){
                    format.icvDiag  = (int)this.GetColor(borderKey.pos[4].col, false);
                    format.dgDiag   = (borderKey.pos[4].styleNo > 0)
                        ? (Int16)(borderKey.pos[4].styleNo - 1) : (Int16)0;
                }
                // grbitDiag is set whenever a border element exists, even without a diagonal
                // element.
                format.grbitDiag = (Int16)borderKey.diagonal;
            }
            return format;
        }

        /// <summary>
        /// Performs the same conversion as GetFormatting on a record the caller already holds. It
        /// does not check IsValid, and for a null dxf it returns an empty Formatting rather than
        /// null.
        /// </summary>
        internal Formatting ConvertFormatting(
            TYPE.CT_dxf dxf
        ){
            Formatting format = new Formatting();
            // A null record yields defaults here, so callers never receive null from this method.
            if(dxf == null){ return format; }

            if(dxf.font != null){
                //-------- <b/>
                if(dxf.font.b != null){
                    format.b = TYPE.XlsxBaseAttr.IsValid(dxf.font.b.val)
                        ? Convert.ToInt32(dxf.font.b.val.value) : 1;
                }
                //-------- <i/>
                if(dxf.font.i != null){
                    format.i = TYPE.XlsxBaseAttr.IsValid(dxf.font.i.val)
                        ? Convert.ToInt32(dxf.font.i.val.value) : 1;
                }
                //-------- <strike/>
                if(dxf.font.strike != null){
                    format.strike = TYPE.XlsxBaseAttr.IsValid(dxf.font.strike.val)
                        ? Convert.ToInt32(dxf.font.strike.val.value) : 1;
                }
                //-------- <u // <u val="none|single|double|singleAccounting|doubleAccounting"/>
                if(dxf.font.u != null){
                    if(!TYPE.XlsxBaseAttr.IsValid(dxf.font.u.val)){
                        format.u = 1;
                    }else{
                        // Same mapping as in GetFormatting: only "none" and "double" differ from
                        // single (1).
                        switch(dxf.font.u.val.value.ToString()){
                        case "none"  : format.u = 0; break; //FUNDERLINE.UNDERLINE_NONE
                        case "double": format.u = 2; break; //FUNDERLINE.UNDERLINE_DOUBLE
                        default      : format.u = 1; break; //FUNDERLINE.UNDERLINE_SINGLE
                        }
                    }
                }
                // <color>
                format.indexed = (dxf.font.color != null && dxf.font.color.indexed != null)
                    ? (uint)dxf.font.color.colorDefine.indexed : 0;
                format._auto   = (dxf.font.color != null && dxf.font.color._auto != null)
                    ? dxf.font.color.colorDefine._auto : false;
                format.theme   = (dxf.font.color != null && dxf.font.color.theme != null)
                    ? (uint)dxf.font.color.colorDefine.theme : 0;
                format.tint    = (dxf.font.color != null && dxf.font.color.tint != null)
                    ? dxf.font.color.colorDefine.tint : 0;
                // AARRGGBB
                format.rgb     = (uint)((dxf.font.color != null) ? this.GetColor(dxf.font.color.colorDefine, false) : 0);
            }
            if(dxf.numFmt != null){
                format.ifmt = (Int16)dxf.numFmt.internalNumFmtId;
                if(TYPE.XlsxBaseAttr.IsValid(dxf.numFmt.formatCode)){
                    format.formatCode = dxf.numFmt.formatCode.value;
                }
            }

            if(dxf.fill != null){
                TYPE.FillKey fillKey = dxf.fill.fillKey;
                // Same pattern offset as in GetFormatting: patternType 0 gives -1 and patternType
                // 2 gives 1.
                format.fls     = (fillKey.attr.patternType > 0) ? (Int16)(fillKey.attr.patternType - 1) : (Int16)(-1);
                format.icvBack = (int)this.GetColor(fillKey.attr.bgcol, (format.fls != 1));
                format.icvFore = (int)this.GetColor(fillKey.attr.fgcol, (format.fls == 1));
            }

            if(dxf.protection != null){
                if(TYPE.XlsxBaseAttr.IsValid(dxf.protection.hidden)){
                    Int16.TryParse(dxf.protection.hidden.value, out format.fHidden);
                }
                if(TYPE.XlsxBaseAttr.IsValid(dxf.protection.locked)){
                    Int16.TryParse(dxf.protection.locked.value, out format.fLocked);
                }
            }

            if(dxf.border != null){
                TYPE.BorderKey borderKey = dxf.border.borderKey;
                if(dxf.border.left != null){
                    // Border slots are read in the same order as in GetFormatting: 0 left, 2 top,
                    // 1 right, 3 bottom, 4 diagonal.
                    format.icvLeft  = (int)this.GetColor(borderKey.pos[0].col, false);
                    format.dgLeft   = (borderKey.pos[0].styleNo > 0)
                        ? (Int16)(borderKey.pos[0].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.top != null){
                    format.icvTop   = (int)this.GetColor(borderKey.pos[2].col, false);
                    format.dgTop    = (borderKey.pos[2].styleNo > 0)
                        ? (Int16)(borderKey.pos[2].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.right != null){
                    format.icvRight = (int)this.GetColor(borderKey.pos[1].col, false);
                    format.dgRight  = (borderKey.pos[1].styleNo > 0)
                        ? (Int16)(borderKey.pos[1].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.bottom != null){
                    format.icvBottom = (int)this.GetColor(borderKey.pos[3].col, false);
                    format.dgBottom  = (borderKey.pos[3].styleNo > 0)
                        ? (Int16)(borderKey.pos[3].styleNo - 1) : (Int16)0;
                }
                if(dxf.border.diagonal != null){
                    format.icvDiag  = (int)this.GetColor(borderKey.pos[4].col, false);
                    format.dgDiag   = (borderKey.pos[4].styleNo > 0)
                        ? (Int16)(borderKey.pos[4].styleNo - 1) : (Int16)0;
                }
                format.grbitDiag = (Int16)borderKey.diagonal;
            }

            return format;
        }

        /// <summary>
        /// Returns 0 both when the object is not valid and when there is no sheet data; only the
        /// second case records CELLDATA_NOT_FOUND.
        /// </summary>
        public int GetHyperlinkCount(){
            if(!this.IsValid()){ return 0; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return 0;
            }
            return this.xlsxBookInfo.xlsxSheetData.GetHyperlinkCount();
        }

        /// <summary>
        /// Returns null on failure, and also for an entry that has no r_id.
        /// </summary>
        public Hyperlink GetHyperlink(
            int index
        ){
            if(!this.IsValid()){ return null; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return null;
            }
            Hyperlink hyperlink = null;
            TYPE.CT_hyperlink hlink = this.xlsxBookInfo.xlsxSheetData.GetHyperlink(index);
            // Only hyperlinks carrying a relationship id produce a result; an entry without r_id
            // gives null, just as a missing index does.
            if((hlink != null) && (hlink.r_id != null)){
                hyperlink = new Hyperlink();
                // The cell position is parsed from the hyperlink's reference attribute text.
                hyperlink.cellPosition = new CellPosition(hlink.reference.value);
                int ino = -1;
                // The link target is resolved through the sheet's relationships by id; the index
                // written to ino is not used afterwards.
                TYPE.CT_Relationship r = this.xlsxBookInfo.xlsxSheetData.sheetRelationships.SelectId(hlink.r_id.value, ref ino);
                hyperlink.hyperlink = r.Target.value;
            }
            return hyperlink;
        }

        //**************************************************
        //** プリンタ設定
        //**************************************************
        public void SetMargin(
            int left,
            int right,
            int top,
            int bottom
        ){
            // Negative arguments are replaced before the sheet-data check: 20 for left and right,
            // 25 for top and bottom.
            if(!this.IsValid()){ return; }

            //既定値に戻す
            if(left < 0){
                left = 20;
            }
            if(right < 0){
                right = 20;
            }
            if(top < 0){
                top = 25;
            }
            if(bottom < 0){
                bottom = 25;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            // Each value is divided by 25.4, for example 20 becomes about 0.787 and 25 about
            // 0.984. Header and footer are passed as -1, whereas SetMargin2 passes converted
            // values for them.
            if(!this.xlsxBookInfo.xlsxSheetData.SetPageMargins(
                left   / 25.4,
                right  / 25.4,
                top    / 25.4,
                bottom / 25.4,
                -1,
                -1
            )){
                // A failed SetPageMargins call is recorded as MALLOC here, while SetMargin2
                // records ILLEGAL_COLUMN for the same failure.
                this.SetError(ErrorNo.MALLOC);
            }
        }

        //**************************************************
        //** 行
        //**************************************************
        public void RowDelete(
            int sy,
            int count
        ){
            // Removes count rows starting at zero-based row sy by calling the sheet data's
            // RowDelete with true; RowClear makes the same call with false.
            if(!this.IsValid()){ return; }
            if (this.streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            // sy must lie in 0.._MAX_ROW, otherwise ILLEGAL_ROW is recorded.
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            // count must be at least 1 and the last row, sy + count - 1, must not pass _MAX_ROW.
            // For example, sy 10 with count 5 covers rows 10 to 14. A bad count is recorded as
            // ILLEGAL_COLUMN.
            if((count <= 0) || (((sy + count) - 1) > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.RowDelete(sy, count, true);
        }

        public void TableRowDelete(
            int sy,
            int count
        ){
            // Uses the same checks as RowDelete but calls the sheet data's TableRowDelete, which
            // takes no flag.
            if(!this.IsValid()){ return; }
            if (this.streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count <= 0) || (((sy + count) - 1) > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.TableRowDelete(sy, count);
        }

        public void RowClear(
            int sy,
            int count
        ){
            // Uses the same checks and call as RowDelete, but passes false as the third RowDelete
            // argument.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count <= 0) || (((sy + count) - 1) > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.RowDelete(sy, count, false);
        }

        public void RowInsert(
            int sy,
            int count
        ){
            // Checks sy and count exactly as RowDelete does, then calls the sheet data's
            // RowInsert.
            if(!this.IsValid()){ return; }
            if (this.streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count <= 0) || (((sy + count) - 1) > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.RowInsert(sy, count);
        }

         /// <summary>
         /// Uses the same checks as RowInsert but hands the work to the sheet data's
         /// TableRowInsert.
         /// </summary>
         public void TableRowInsert(
            int sy,
            int count
        ){
            if(!this.IsValid()){ return; }
            if (this.streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count <= 0) || (((sy + count) - 1) > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.TableRowInsert(sy, count);
        }

        public void RowCopy(
            int sy,
            int dy
        ){
            // Copies the single row sy to row dy on the same sheet by clipping it and pasting it.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            // dy may be -1, which clips the row without pasting it. A later RowPaste can then
            // place it. A copy onto the same row (sy == dy) is rejected.
            if((sy < 0) || (sy > XlsxCore._MAX_ROW) || ((((dy < 0) || (dy > XlsxCore._MAX_ROW)) && (dy != -1))) || (sy == dy)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            // A failed clip records CLIPBOARD_FAILURE but does not stop the paste; if the paste
            // also fails, PASTE_FAILURE replaces it.
            if(!this.xlsxBookInfo.xlsxSheetData.RowClip(sy, 1)){
                ret = ErrorNo.CLIPBOARD_FAILURE;
            }
            if(dy != -1){
                if(!this.xlsxBookInfo.xlsxSheetData.RowPaste(dy)){
                    ret = ErrorNo.PASTE_FAILURE;
                }
            }
            // SetError receives NO_ERROR when both steps succeed.
            this.SetError(ret);
        }

        public void RowPaste(
            int dy
        ){
            // Pastes at row dy whatever the sheet data's RowClip last held, for example after
            // RowCopy with dy -1.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((dy < 0) || (dy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.RowPaste(dy)){
                ret = ErrorNo.PASTE_FAILURE;
            }
            this.SetError(ret);
        }

        public void RowCopyEx(
            int sheetNo,
            int sy,
            int dy,
            int count
        ){
            // Clips count rows from sy on the current sheet and pastes them at dy on the book's
            // sheet sheetNo. Unlike the other row methods, it range-checks before it checks for
            // sheet data.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if((sy < 0) || (sy > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            // dy of -1 passes this check even though it lies below 0.
            if((dy < 0) || (dy > XlsxCore._MAX_ROW)){
                if(dy != -1){
                    this.SetError(ErrorNo.ILLEGAL_ROW);
                    return;
                }
            }
            // The last target row, dy + count - 1, must stay within _MAX_ROW. For example, dy 100
            // with count 3 ends at row 102.
            if((dy + count - 1) > XlsxCore._MAX_ROW){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            // Unlike RowCopy, a failed clip returns at once, and nothing is pasted.
            if(!this.xlsxBookInfo.xlsxSheetData.RowClip(sy, count)){
                this.SetError(ErrorNo.CLIPBOARD_FAILURE);
                return;
            }
            // The destination sheet is looked up in the book by sheetNo; if it is not found,
            // CELLDATA_NOT_FOUND is recorded.
            TYPE.XlsxSheetData destSheet = this.xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
            if(destSheet == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            // A failed paste here is recorded as CLIPBOARD_FAILURE, not as PASTE_FAILURE.
            if(!destSheet.RowPaste(dy)){
                ret = ErrorNo.CLIPBOARD_FAILURE;
            }
            this.SetError(ret);
        }

        //**************************************************
        //** カラム
        //**************************************************
        public void ColumnDelete(
            int sx,
            int count
        ){
            // Column counterpart of RowDelete, limited by _MAX_COLUMN. A bad start column is
            // recorded as ILLEGAL_ROW.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sx < 0) || (sx > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            // Only a negative count is rejected, so count 0 reaches ColumnDelete, unlike the row
            // methods. For example, sx 2 with count 3 covers columns 2 to 4.
            if((count < 0) || (((sx + count) - 1) > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.ColumnDelete(sx, count, true);
        }

        public void ColumnClear(
            int sx,
            int count
        ){
            // Uses the same checks as ColumnDelete, but passes false as the third ColumnDelete
            // argument.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sx < 0) || (sx > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count < 0) || (((sx + count) - 1) > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.ColumnDelete(sx, count, false);
        }

        public void ColumnInsert(
            int sx,
            int count
        ){
            // Checks sx and count as ColumnDelete does, so count 0 is accepted, then calls the
            // sheet data's ColumnInsert.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sx < 0) || (sx > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            if((count < 0) || (((sx + count) - 1) > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            this.xlsxBookInfo.xlsxSheetData.ColumnInsert(sx, count);
        }

        public void ColumnCopy(
            int sx,
            int dx
        ){
            // Column counterpart of RowCopy. dx of -1 clips without pasting, sx == dx is rejected,
            // and the error codes are the same.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sx < 0) || (sx > XlsxCore._MAX_COLUMN) || ((((dx < 0) || (dx > XlsxCore._MAX_COLUMN)) && (dx != -1))) || (sx == dx)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            // A clip failure is kept only if the paste that follows succeeds or is skipped.
            if(!this.xlsxBookInfo.xlsxSheetData.ColumnClip(sx, 1)){
                ret = ErrorNo.CLIPBOARD_FAILURE;
            }
            if(dx != -1){
                if(!this.xlsxBookInfo.xlsxSheetData.ColumnPaste(dx)){
                    ret = ErrorNo.PASTE_FAILURE;
                }
            }
            this.SetError(ret);
        }

        public void ColumnPaste(
            int dx
        ){
            // Pastes at column dx whatever the sheet data's ColumnClip last held.
            if(!this.IsValid()){ return; }
            if(streamMode == StreamMode.STREAM_WRITE){
                this.SetError(ErrorNo.STREAM_WRITE_MODE);
                return;
            }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((dx < 0) || (dx > XlsxCore._MAX_COLUMN)){
                this.SetError(ErrorNo.ILLEGAL_ROW);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.ColumnPaste(dx)){
                ret = ErrorNo.PASTE_FAILURE;
            }
            this.SetError(ret);
        }

        //**************************************************
        //** プリンタ設定
        //**************************************************
        public void SetPrintCenter(
            int center
        ){
            // center 0 is replaced with 4 before it reaches SetPrintOptions; other values pass
            // through unchanged. A false result is recorded as ILLEGAL_COLUMN.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.SetPrintOptions(center == 0 ? 4 : center)){
                ret = ErrorNo.ILLEGAL_COLUMN;
            }
            this.SetError(ret);
        }

        public void SetSheetMode(
            bool gridline,
            bool blackWhite,
            bool draft,
            bool headno,
            int  comment,
            int  order
        ){
            // Only order reaches the sheet data, as the fourth SetPageSetup argument. The first
            // three positions, which SetPageMode2 uses for paper size, scale and orientation, get
            // -1.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.SetPageSetup(-1, -1, -1, order)){
                ret = ErrorNo.ILLEGAL_COLUMN;
            }
            this.SetError(ret);
        }

        public void SetMargin2(
            int left,
            int right,
            int top,
            int bottom,
            int header,
            int footer
        ){
            // Unlike SetMargin, this does not replace negative values with defaults. All six
            // values are divided by 25.4, for example 10 becomes about 0.394.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.SetPageMargins(
                left   / 25.4,
                right  / 25.4,
                top    / 25.4,
                bottom / 25.4,
                header / 25.4,
                footer / 25.4
            )){
                ret = ErrorNo.ILLEGAL_COLUMN;
            }
            this.SetError(ret);
        }

        public void SetPageMode2(
            int orientation,
            int scale,
            int paperSize,
            int pageStart
        ){
            // The arguments reach SetPageSetup in a different order from the parameters:
            // paperSize, scale, orientation, then -1 for order.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(!this.xlsxBookInfo.xlsxSheetData.SetPageSetup(
                paperSize,
                scale,
                orientation,
                -1
            )){
                ret = ErrorNo.ILLEGAL_COLUMN;
            }
            this.SetError(ret);
        }

        public void SetPaperSize(
            double height,
            double width,
            string paperName,
            string printerName
        ){
            // Starts from an empty printer-settings blob, which the five-argument SetPaperSize
            // overload fills through ref.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            TYPE.XlsxPrinterSettingsBin bin = new  TYPE.XlsxPrinterSettingsBin();
            bin.size = 0;
            bin.data = null;
            // Sizes are multiplied by 10 and truncated to short, for example 297.0 becomes 2970
            // and 210.55 becomes 2105. A return of -1 means failure and is recorded as MALLOC.
            int devMode = this.SetPaperSize(
                (short)(height * 10),
                (short)(width  * 10),
                paperName,
                printerName,
                ref bin
            );
            if(devMode == -1){
                if(bin.data != null){
                    bin.data = null;
                }
                this.SetError(ErrorNo.MALLOC);
                return;
            }
            // The printer-settings blob is stored on the sheet only when the overload reported a
            // non-zero size.
            if(bin.size != 0){
                this.xlsxBookInfo.xlsxSheetData.SetPrinterSettingsBin(bin);
            }
            if(bin.data != null){
                bin.data = null;
            }
            // 基本用紙サイズ
            if(devMode != -1){
                // The returned value becomes the paper size argument of SetPageSetup; scale,
                // orientation and order get -1.
                this.xlsxBookInfo.xlsxSheetData.SetPageSetup(devMode, -1, -1, -1);
            }
        }

        public void PrintArea(
            int sx,
            int sy,
            int ex,
            int ey
        ){
            // Stores one rectangular print area for the current sheet as the sheet-local defined
            // name "_xlnm.Print_Area".
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            // All four coordinates must be zero-based and within the row and column limits; any
            // violation is recorded as ILLEGAL_COLUMN.
            if((sx < 0) || (sx > XlsxCore._MAX_COLUMN)
                || (ex < 0) || (ex > XlsxCore._MAX_COLUMN)
                || (sy < 0) || (sy > XlsxCore._MAX_ROW)
                || (ey < 0) || (ey > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            // Corners are swapped so that the area runs from the smaller to the larger index. For
            // example, sx 5 with ex 2 becomes columns 2 to 5.
            if(sx > ex){
                int wk = ex; ex = sx; sx = wk;
            }
            if(sy > ey){
                int wk = ey; ey = sy; sy = wk;
            }
            string sname = SHARED.GetSheetNameString(this.xlsxBookInfo.xlsxSheetData.GetSheetName());
            // The two corner cells are named through SHARED.Cells.GetName, and the area text
            // becomes "sheet!from:to".
            SHARED.Cells f = new SHARED.Cells(sx, sy, 0);
            SHARED.Cells t = new SHARED.Cells(ex, ey, 0);
            TYPE.DefinedNameKey key = new TYPE.DefinedNameKey();
            // createMode is true here and false in the getters. A search result of -1 is recorded
            // as MALLOC.
            key.createMode   = true;
            key.localSheetId = this.xlsxBookInfo.sheetNo;
            key.name         = "_xlnm.Print_Area";
            key.areas        = string.Format("{0}!{1}:{2}", sname, f.GetName(), t.GetName());
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(this.xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key) == -1){
                ret = ErrorNo.MALLOC;
            }
            this.SetError(ret);
        }

        public Rectangle[] GetPrintArea(){
            // Collects every print-area rectangle that refers to the current sheet, or returns
            // null when there are none.
            if(!this.IsValid()){ return null; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return null;
            }
            TYPE.DefinedNameKey key = new TYPE.DefinedNameKey();
            key.name         = "_xlnm.Print_Area";
            key.createMode   = false;
            key.localSheetId = this.xlsxBookInfo.sheetNo;
            List<Rectangle> areaList = new List<Rectangle>();
            // Runs at most two passes: first for a name local to this sheet (localSheetId =
            // sheetNo), then for one with localSheetId -1. For example, sheetNo 2 searches 2, then
            // -1, then stops.
            while(true){
                int ino = this.xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if(ino >= 0){
                    TYPE.CT_definedName definedName = this.xlsxBookInfo.xlsxBookData.GetDefinedName(ino);
                    if(definedName != null){
                        // sheetNo starts at 1 and is overwritten by each GetAreaAddress call,
                        // which also fills sx, sy, width and height.
                        int sheetNo = 1;
                        int sx = -1; int sy = -1; int width = 0; int height = 0;
                        TYPE.FormulaCtrl fCtrl = new TYPE.FormulaCtrl();
                        fCtrl.AnalysString(definedName.nodeValue, null, this.xlsxBookInfo.xlsxBookData);
                        for(int i = 0; ; i++){
                            int depth = 0;
                            // Areas are read by index until GetAreaAddress fails or reports depth
                            // 0.
                            if(!fCtrl.GetAreaAddress(i, ref depth, ref sheetNo, ref sx, ref sy, ref width, ref height) || (depth == 0)){
                                break;
                            }
                            int sn = -1;
                            // The area's sheet number is compared with the sheet's sheetId parsed
                            // from text, not with xlsxBookInfo.sheetNo; text that does not parse
                            // yields 0.
                            int.TryParse(this.xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sn);
                            if(sheetNo == sn){
                                areaList.Add(new Rectangle(sx, sy, width, height));
                            }
                        }
                    }
                }
                // After the -1 pass the loop ends. If the sheet's own sheetNo is already -1, only
                // one pass runs.
                if(key.localSheetId == -1){ break; }
                key.localSheetId = -1;
            }
            return (areaList.Count != 0) ? areaList.ToArray() : null;
        }

        /// <param name="sx">開始カラムは-1の場合はデフォルト値</param>
        /// <param name="ex">終了カラムは-1の場合はデフォルト値</param>
        /// <param name="sy">開始行は-1の場合はデフォルト値</param>
        /// <param name="ey">終了行は-1の場合はデフォルト値</param>
        public void PrintTitle(
            int sy,
            int ey,
            int sx,
            int ex
        ){
            // Only upper limits are checked here, since -1 stands for a default on any of the four
            // arguments.
            if(!this.IsValid()){ return; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return;
            }
            if((sx > XlsxCore._MAX_COLUMN) || (ex > XlsxCore._MAX_COLUMN)
                || (sy > XlsxCore._MAX_ROW) || (ey > XlsxCore._MAX_ROW)){
                this.SetError(ErrorNo.ILLEGAL_COLUMN);
                return;
            }
            StringBuilder area = new StringBuilder();
            string sheetName = SHARED.GetSheetNameString(this.xlsxBookInfo.xlsxSheetData.GetSheetName());
            // 開始,終了カラムどちらか一つが-1の場合はもう一方同じ値を代入する
            if((sx == -1) && (ex != -1)){
                // When only one end of a column pair is given, the other copies it. For example,
                // sx -1 with ex 2 becomes columns 2 to 2.
                sx = ex;
            }else if((sx != -1) && (ex == -1)){
                ex = sx;
            }
            // 開始,終了行どちらか一つが-1の場合はもう一方同じ値を代入する
            if((sy == -1) && (ey != -1)){
                sy = ey;
            }else if((sy != -1) && (ey == -1)){
                ey = sy;
            }
            // カラム指定
            if((sx >= 0) && (ex >= 0)){
                // The columns are swapped so that the smaller index comes first.
                if(sx > ex){
                    int wk = ex; ex = sx; sx = wk;
                }
                // Columns and rows are written with $. For example, sx 0 and ex 0 give "!$A:$A"
                // after the sheet name, sy 0 and ey 1 give "!$1:$2".
                area.Append(string.Format("{0}!{1}:{2}", sheetName, SHARED.GetColumnStr(sx, true), SHARED.GetColumnStr(ex, true)));
            }
            // 行指定
            if((sy >= 0) && (ey >= 0)){
                // The rows are swapped as well, and the text uses one-based row numbers. For
                // example, sy 4 with ey 6 gives "!$5:$7".
                if(sy > ey){
                    int wk = ey; ey = sy; sy = wk;
                }
                // When both columns and rows are given, the two ranges are joined by a comma into
                // one defined-name value.
                if(area.Length != 0){ area.Append(","); }
                area.Append(string.Format("{0}!${1}:${2}", sheetName, (sy + 1), (ey + 1)));
            }
            // With neither columns nor rows given, the method returns without calling SetError.
            if(area.Length == 0){ return; }
            TYPE.DefinedNameKey key = new TYPE.DefinedNameKey();
            // Stored like PrintArea, as a defined name local to this sheet; a -1 result from the
            // search is recorded as MALLOC.
            key.createMode   = true;
            key.localSheetId = this.xlsxBookInfo.sheetNo;
            key.name         = "_xlnm.Print_Titles";
            key.areas        = area.ToString();
            ErrorNo ret = ErrorNo.NO_ERROR;
            if(this.xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key) == -1){
                ret = ErrorNo.MALLOC;
            }
            this.SetError(ret);
        }

        /// <summary>
        /// PrintTitle()の指定での取得
        /// </summary>
        public Rectangle GetPrintTitle(){
            // All four fields start at -1, and any field that no matching area sets stays -1.
            Rectangle title = new Rectangle(-1, -1, -1, -1);
            if(!this.IsValid()){ return title; }
            if(this.xlsxBookInfo.xlsxSheetData == null){
                this.SetError(ErrorNo.CELLDATA_NOT_FOUND);
                return title;
            }
            TYPE.DefinedNameKey key = new TYPE.DefinedNameKey();
            key.name         = "_xlnm.Print_Titles";
            key.createMode   = false;
            key.localSheetId = this.xlsxBookInfo.sheetNo;
            // Uses the same two-pass search as GetPrintArea: first the sheet-local name, then
            // localSheetId -1.
            while(true){
                int ino = this.xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if(ino >= 0){
                    TYPE.CT_definedName definedName = this.xlsxBookInfo.xlsxBookData.GetDefinedName(ino);
                    if(definedName != null){
                        int sheetNo = 1;
                        int sx = -1; int sy = -1; int width = 0; int height = 0;
                        TYPE.FormulaCtrl fCtrl = new TYPE.FormulaCtrl();
                        fCtrl.AnalysString(definedName.nodeValue, null, this.xlsxBookInfo.xlsxBookData);
                        for(int i = 0; ; i++){
                            int depth = 0;
                            if(!fCtrl.GetAreaAddress(i, ref depth, ref sheetNo, ref sx, ref sy, ref width, ref height) || (depth == 0)){
                                break;
                            }
                            int sn = -1;
                            int.TryParse(this.xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sn);
                            if(sheetNo == sn){
                                // Each matching area overwrites only the fields it reports as
                                // non-negative, so later areas win field by field.
                                if(sx >= 0){ title.X = sx; }
                                if(sy >= 0){ title.Y = sy; }
                                if(width  >= 0){ title.Width  = width;  }
                                if(height >= 0){ title.Height = height; }
                            }
                        }
                    }
                }
                if(key.localSheetId == -1){ break; }
                key.localSheetId = -1;
            }
            // A start found without an extent gets the start as its extent. For example, X 3 with
            // Width -1 becomes Width 3.
            if((title.X >= 0) && (title.Width  < 0)){ title.Width  = title.X; }
            if((title.Y >= 0) && (title.Height < 0)){ title.Height = title.Y; }
            return title;
        }
    }
}
