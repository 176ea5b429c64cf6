/*
 * Gives read access to a worksheet's hyperlinks, data validations, conditional formats and
 * drawings, and adds new pictures and shapes to the sheet's drawing part. Most count and index
 * accessors read the worksheet and xlsxDrawing objects directly and give 0 or null when a part or
 * index is missing. CreateDrawData makes sure a drawing part exists through CreateDrawing, builds
 * the XML for one twoCellAnchor with the Append helpers, parses it back into node objects and
 * inserts the anchor into the sheet's wsDr. For pictures, CreateImageEntry copies the file into
 * the package and links it from the drawing's relationship file, which CreateDrawing creates, so
 * CreateDrawing must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// ハイパーリンク、入力規則、条件付き書式、描画 (画像・図形・グラフ)
    /// </summary>
    internal partial class XlsxSheetData
    {
        //------------------------------------------
        //          ハイパーリンク・入力規則
        //------------------------------------------

        internal int GetHyperlinkCount()
        {
            // A sheet with no hyperlinks element counts as 0, so GetHyperlink gives null for every
            // index.
            return (worksheet.hyperlinks == null) ? 0 : worksheet.hyperlinks.GetMainChildCount();
        }

        internal CT_hyperlink GetHyperlink(int index)
        {
            // An index with no entry gives null, as GetChartValue does.
            return (index < 0 || index >= GetHyperlinkCount()) ? null : (CT_hyperlink)worksheet.hyperlinks.mainNodeList[index];
        }

        internal int GetDataValidationCount()
        {
            return (worksheet.dataValidations == null) ? 0 : worksheet.dataValidations.GetMainChildCount();
        }

        internal CT_dataValidation GetDataValidation(int index)
        {
            return (index < 0 || index >= GetDataValidationCount()) ? null : (CT_dataValidation)worksheet.dataValidations.mainNodeList[index];
        }

        //------------------------------------------
        //               条件付き書式
        //------------------------------------------

        private List<CT_conditionalFormatting> GetConditionalFormattingList()
        {
            // A new list is built on every call, so calling GetConditionalFormattingCount and then
            // GetConditionalFormatting(i) collects the nodes twice. Index i is the position at the
            // moment of the call.
            List<CT_conditionalFormatting> list = new List<CT_conditionalFormatting>();
            CollectNodes(worksheet, list, false);
            return list;
        }

        private List<CT_EXT_conditionalFormatting> GetExtConditionalFormattingList()
        {
            // Extension conditional formats are looked for only under extLst, so a sheet without
            // it gives an empty list.
            List<CT_EXT_conditionalFormatting> list = new List<CT_EXT_conditionalFormatting>();
            if (worksheet.extLst != null)
            {
                CollectNodes(worksheet.extLst, list, true);
            }
            return list;
        }

        internal int GetConditionalFormattingCount()
        {
            return GetConditionalFormattingList().Count;
        }

        internal CT_conditionalFormatting GetConditionalFormatting(int index)
        {
            List<CT_conditionalFormatting> list = GetConditionalFormattingList();
            return (index < 0 || index >= list.Count) ? null : list[index];
        }

        internal int GetExtConditionalFormattingCount()
        {
            return GetExtConditionalFormattingList().Count;
        }

        internal CT_EXT_conditionalFormatting GetExtConditionalFormatting(int index)
        {
            return GetExtConditionalFormattingList()[index];
        }

        /// <summary>
        /// 行・列の挿入削除に合わせて条件付き書式の範囲をずらす
        /// </summary>
        internal void ChangeConditionalFomattingAddress(int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount)
        {
            // Inserted and deleted counts combine into one shift. Deleting 2 rows and inserting
            // none gives offsetY = -2, and inserting 3 gives +3.
            int offsetX = moveXCount - deleteXCount;
            int offsetY = moveYCount - deleteYCount;
            // The loop runs over a list separate from the node tree, so removing a format from its
            // parent during the loop does not disturb it.
            foreach (CT_conditionalFormatting cf in GetConditionalFormattingList())
            {
                if (cf.ChangeAddress(baseX, baseY, offsetX, offsetY, changeRefSheetFlg) == 0)
                {
                    cf.parent.RemoveChildNode(cf);
                }
            }
            foreach (CT_EXT_conditionalFormatting cf in GetExtConditionalFormattingList())
            {
                if (cf.OffsetAddress(baseX, baseY, offsetX, offsetY, changeRefSheetFlg) == 0)
                {
                    cf.parent.RemoveChildNode(cf);
                }
            }
        }

        /// <summary>
        /// 範囲 (sx, sy)-(ex, ey) から条件付き書式を外す。範囲の無くなった書式は取り除く
        /// </summary>
        internal void ClearConditionalFormatting(int sx, int sy, int ex, int ey)
        {
            foreach (CT_conditionalFormatting cf in GetConditionalFormattingList())
            {
                // IsContainsAddress is checked first, and && keeps RemoveAddress from running on
                // formats that do not touch the area.
                if (cf.IsContainsAddress(sx, sy, ex, ey) && cf.RemoveAddress(sx, sy, ex, ey) == 0)
                {
                    cf.parent.RemoveChildNode(cf);
                }
            }
            foreach (CT_EXT_conditionalFormatting cf in GetExtConditionalFormattingList())
            {
                if (cf.IsContainsAddress(sx, sy, ex, ey) && cf.RemoveAddress(sx, sy, ex, ey) == 0)
                {
                    cf.parent.RemoveChildNode(cf);
                }
            }
        }

        //------------------------------------------
        //                  描画
        //------------------------------------------

        internal int GetDrawCount()
        {
            // With no drawing part the sheet has 0 drawings, so GetDrawValue returns null for any
            // pos; charts work the same way.
            return (xlsxDrawing == null) ? 0 : xlsxDrawing.drawValueList.Count;
        }

        /// <summary>
        /// pos 番目の描画。範囲外なら null
        /// </summary>
        internal XlsxDrawValue GetDrawValue(int pos)
        {
            if (pos < 0 || pos >= GetDrawCount())
            {
                return null;
            }
            return xlsxDrawing.drawValueList[pos];
        }

        internal int GetChartCount()
        {
            return (xlsxDrawing == null) ? 0 : xlsxDrawing.chartValueList.Count;
        }

        internal XlsxChartValue GetChartValue(int pos)
        {
            if (pos < 0 || pos >= GetChartCount())
            {
                return null;
            }
            return xlsxDrawing.chartValueList[pos];
        }

        /// <summary>
        /// 同じ名前の画像があれば true
        /// </summary>
        internal bool CheckImageName(string name)
        {
            // Without a drawing part there are no images, so both CheckImageName and DeleteImage
            // return false.
            return xlsxDrawing != null && xlsxDrawing.CheckImageName(name);
        }

        /// <summary>
        /// 画像の名前の一覧。描画が無ければ null
        /// </summary>
        internal string[] ImageNames()
        {
            return (xlsxDrawing == null) ? null : xlsxDrawing.ImageNames();
        }

        /// <summary>
        /// 名前の一致する最初の画像を取り除く
        /// </summary>
        internal bool DeleteImage(string name)
        {
            return xlsxDrawing != null && xlsxDrawing.DeleteImage(name);
        }

        /// <summary>
        /// 画像・図形を描画に加える。pos が -1 なら末尾
        /// </summary>
        internal void CreateDrawData(XlsxDrawValue drawValue, int pos)
        {
            // Runs first so that xlsxDrawing and its relationship file exist before the id scan
            // and before CreateImageEntry adds to them.
            CreateDrawing();

            // The new id is one above both the largest id in drawValueList and the stored maxId.
            // Ids 1, 2 and 5 with maxId 7 give 8, and an empty list with maxId 0 gives 1.
            int id = 1;
            foreach (XlsxDrawValue value in xlsxDrawing.drawValueList)
            {
                if (value.id >= id)
                {
                    id = value.id + 1;
                }
            }
            if (xlsxDrawing.maxId >= id)
            {
                id = xlsxDrawing.maxId + 1;
            }
            xlsxDrawing.maxId = id;

            StringBuilder xml = new StringBuilder();
            // The anchor is wrapped in a complete wsDr element that declares the xdr, a and r
            // prefixes, so the text can be parsed on its own below; only the anchor is kept
            // afterwards.
            xml.Append("<xdr:wsDr xmlns:xdr=\"").Append(NS_XDR).Append("\" xmlns:a=\"").Append(NS_A).Append("\" xmlns:r=\"").Append(NS_R).Append("\">");
            // Pictures get editAs "oneCell", and shapes use the default.
            xml.Append((drawValue.DrawType == XlsxDrawType.Picture) ? "<xdr:twoCellAnchor editAs=\"oneCell\">" : "<xdr:twoCellAnchor>");
            // AppendMarker raises any negative column, row or offset to 0.
            AppendMarker(xml, "xdr:from", drawValue.from);
            AppendMarker(xml, "xdr:to", drawValue.to);
            if (drawValue.DrawType == XlsxDrawType.Picture)
            {
                // The image part and its relationship are created before the XML is finished,
                // because the blip needs the relationship id.
                string rId = CreateImageEntry(drawValue.fileName);
                // An empty name falls back to "Picture " plus the id, such as "Picture 8". Every
                // name is escaped for XML.
                string name = string.IsNullOrEmpty(drawValue.name) ? "Picture " + id : drawValue.name;
                xml.Append("<xdr:pic><xdr:nvPicPr><xdr:cNvPr id=\"").Append(id).Append("\" name=\"").Append(Escape(name)).Append("\"/>");
                xml.Append("<xdr:cNvPicPr><a:picLocks noChangeAspect=\"1\"/></xdr:cNvPicPr></xdr:nvPicPr>");
                xml.Append("<xdr:blipFill><a:blip r:embed=\"").Append(rId).Append("\"/><a:stretch><a:fillRect/></a:stretch></xdr:blipFill>");
                xml.Append("<xdr:spPr>");
                AppendXfrm(xml, drawValue);
                xml.Append("<a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></xdr:spPr></xdr:pic>");
            }
            else
            {
                // Shapes are named "TextBox 8" or "Shape 8" in the same way, and only text boxes
                // get txBox="1" and a txBody.
                string name = string.IsNullOrEmpty(drawValue.name) ? (drawValue.isTextBox ? "TextBox " : "Shape ") + id : drawValue.name;
                xml.Append("<xdr:sp macro=\"\" textlink=\"\"><xdr:nvSpPr><xdr:cNvPr id=\"").Append(id).Append("\" name=\"").Append(Escape(name)).Append("\"/>");
                xml.Append(drawValue.isTextBox ? "<xdr:cNvSpPr txBox=\"1\"/>" : "<xdr:cNvSpPr/>").Append("</xdr:nvSpPr>");
                xml.Append("<xdr:spPr>");
                AppendXfrm(xml, drawValue);
                string prst = ST_ShapeType.GetName(drawValue.ShapeType);
                // A shape type with no name falls back to the rectangle preset.
                xml.Append("<a:prstGeom prst=\"").Append(string.IsNullOrEmpty(prst) ? "rect" : prst).Append("\"><a:avLst/></a:prstGeom>");
                AppendFill(xml, drawValue.isNoFill, drawValue.solidFill.srgbClr_val);
                AppendLine(xml, drawValue.ln);
                xml.Append("</xdr:spPr>");
                if (drawValue.isTextBox)
                {
                    AppendTextBody(xml, drawValue.txBody);
                }
                xml.Append("</xdr:sp>");
            }
            // fPrintsWithSheet="0" is written only when the drawing should not print; otherwise
            // the attribute is left out.
            xml.Append(drawValue.fPrintsWithSheet ? "<xdr:clientData/>" : "<xdr:clientData fPrintsWithSheet=\"0\"/>");
            xml.Append("</xdr:twoCellAnchor></xdr:wsDr>");

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            // Comments are skipped while reading, and MoveToContent places the reader on the wsDr
            // element before CT_wsDr is built from it.
            XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()), settings);
            reader.MoveToContent();
            CT_wsDr work = new CT_wsDr(reader, null);
            CT_twoCellAnchor anchor = (CT_twoCellAnchor)work.mainNodeList[0];

            CT_wsDr wsDr = xlsxDrawing.wsDr;
            // The anchor is moved under the sheet's own wsDr, and the parsed wrapper is then
            // dropped.
            anchor.SetParent(wsDr, null);
            // A pos below 0 or past the end appends, so -1 puts the drawing last. A pos equal to
            // the count also ends up last, through Insert.
            if (pos < 0 || pos > wsDr.GetMainChildCount())
            {
                wsDr.mainNodeList.Add(anchor);
            }
            else
            {
                wsDr.mainNodeList.Insert(pos, anchor);
            }
            wsDr.SetModify();
            xlsxDrawing.LoadDrawTableSingle(anchor);
        }

        private const string NS_XDR = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
        private const string NS_A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string NS_R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        // リレーションの種類 (strict では名前空間が変わる)
        private string GetRelationType(string name)
        {
            // Strict books use the purl.oclc.org namespace for relationship types, and others use
            // the transitional one, so "drawing" becomes NS_R + "/drawing".
            return (xlsxBookData.isStrict ? "http://purl.oclc.org/ooxml/officeDocument/relationships/" : NS_R + "/") + name;
        }

        // シートに描画のパートが無ければ作る
        private void CreateDrawing()
        {
            if (xlsxDrawing == null)
            {
                // The number from GetNextSerial names the part. The same name is used for the
                // entry, the content type override and the sheet's relationship target.
                int serial = xlsxBookData.baseXlsxZip.GetNextSerial("xl/drawings/drawing");
                string fileName = "drawing" + serial + ".xml";
                // The part starts as an empty wsDr that declares only the xdr and a prefixes.
                XmlsEntry entry = xlsxBookData.AppendEntry("xl/drawings/" + fileName, null,
                    "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n<xdr:wsDr xmlns:xdr=\"" + NS_XDR + "\" xmlns:a=\"" + NS_A + "\"/>");
                xlsxBookData.contentTypes.CreateOverrideOfficedocument("/xl/drawings/" + fileName, ".drawing+xml");

                xlsxDrawing = new XlsxDrawing(entry.xlsxXml.reader);
                xlsxDrawing.xlsxBookData = xlsxBookData;
                xlsxDrawing.xmlsEntry = entry;
                xlsxDrawing.wsDr.SetModify();

                // The sheet's relationship points to the drawing through "../drawings/", which is
                // relative to the sheet's folder.
                CT_Relationship rel = CreateRelationships().Add(GetRelationType("drawing"), "../drawings/" + fileName);
                rel.xmlsEntry = entry;
                // An existing drawing element on the worksheet is reused, and only its r:id is set
                // to the new relationship.
                if (worksheet.drawing == null)
                {
                    worksheet.drawing = worksheet.CreateChild<CT_drawing>("drawing");
                }
                SetAttr(worksheet.drawing, ref worksheet.drawing.r_id, "r:id", rel.Id.value);
            }
            // This check also runs when the drawing part already existed, so a drawing without a
            // relationship file gets one before images are added.
            if (xlsxDrawing.drawingRelationships == null)
            {
                xlsxDrawing.drawingRelationships = xlsxDrawing.CreateRelationFile();
            }
        }

        // 画像ファイルを xl/media に入れ、描画からのリレーション ID を返す
        private string CreateImageEntry(string fileName)
        {
            // The whole file is read into memory. A missing or unreadable file throws here, before
            // anything is added to the media folder.
            byte[] data = File.ReadAllBytes(fileName);
            // The extension is lowercased for both the content type and the new file name, so
            // "Logo.PNG" is stored with the extension "png".
            string ext = Path.GetExtension(fileName).TrimStart('.').ToLower();
            string contentType;
            switch (ext)
            {
            case "jpg":
            case "jpeg":
                contentType = "image/jpeg";
                break;
            case "gif":
                contentType = "image/gif";
                break;
            case "bmp":
                contentType = "image/bmp";
                break;
            case "tif":
            case "tiff":
                contentType = "image/tiff";
                break;
            case "emf":
                contentType = "image/x-emf";
                break;
            case "wmf":
                contentType = "image/x-wmf";
                break;
            // Any other extension, "png" included, is registered as image/png.
            default:
                contentType = "image/png";
                break;
            }

            // The stored name keeps the source extension, and CreateDefault registers a content
            // type for that extension in the package.
            int serial = xlsxBookData.baseXlsxZip.GetNextSerial("xl/media/image");
            string name = "image" + serial + "." + ext;
            XmlsEntry entry = xlsxBookData.baseXlsxZip.AppendBinaryEntry("xl/media/" + name, data, (uint)data.Length);
            xlsxBookData.contentTypes.CreateDefault(ext, contentType);

            // The relationship goes into the drawing's own relationship file with a target under
            // "../media/". Its id is what the blip's r:embed points to.
            CT_Relationship rel = xlsxDrawing.drawingRelationships.Add(GetRelationType("image"), "../media/" + name);
            rel.xmlsEntry = entry;
            xlsxDrawing.drawingRelationships.SetModify();
            return rel.Id.value;
        }

        private static string Escape(string s)
        {
            // SecurityElement.Escape replaces &, <, >, " and ' with entities, so the result can go
            // in both attribute values and element text.
            return SecurityElement.Escape(s);
        }

        private static void AppendMarker(StringBuilder xml, string name, XlsxDrawMarker marker)
        {
            xml.Append('<').Append(name).Append('>');
            xml.Append("<xdr:col>").Append(Math.Max(marker.col, 0)).Append("</xdr:col>");
            xml.Append("<xdr:colOff>").Append(Math.Max(marker.colOff, 0)).Append("</xdr:colOff>");
            xml.Append("<xdr:row>").Append(Math.Max(marker.row, 0)).Append("</xdr:row>");
            xml.Append("<xdr:rowOff>").Append(Math.Max(marker.rowOff, 0)).Append("</xdr:rowOff>");
            xml.Append("</").Append(name).Append('>');
        }

        private static void AppendXfrm(StringBuilder xml, XlsxDrawValue drawValue)
        {
            xml.Append("<a:xfrm");
            // rot, flipH and flipV are written only when set. off and ext are always written, zero
            // included.
            if (drawValue.xfrm_rot != 0)
            {
                xml.Append(" rot=\"").Append(drawValue.xfrm_rot).Append('"');
            }
            if (drawValue.isFlipH)
            {
                xml.Append(" flipH=\"1\"");
            }
            if (drawValue.isFlipV)
            {
                xml.Append(" flipV=\"1\"");
            }
            xml.Append("><a:off x=\"").Append(drawValue.off_x).Append("\" y=\"").Append(drawValue.off_y).Append("\"/>");
            xml.Append("<a:ext cx=\"").Append(drawValue.ext_cx).Append("\" cy=\"").Append(drawValue.ext_cy).Append("\"/></a:xfrm>");
        }

        private static void AppendFill(StringBuilder xml, bool isNoFill, string rgb)
        {
            // noFill is written when it is asked for or when no color is given, so an empty
            // srgbClr_val never reaches the XML.
            if (isNoFill || string.IsNullOrEmpty(rgb))
            {
                xml.Append("<a:noFill/>");
            }
            else
            {
                xml.Append("<a:solidFill><a:srgbClr val=\"").Append(rgb).Append("\"/></a:solidFill>");
            }
        }

        private static void AppendLine(StringBuilder xml, XlsxDrawLn ln)
        {
            xml.Append("<a:ln");
            // Width is written only when positive, and cap and cmpd only when given; a cmpd below
            // 1 is left out.
            if (ln.w > 0)
            {
                xml.Append(" w=\"").Append(ln.w).Append('"');
            }
            if (!string.IsNullOrEmpty(ln.cap))
            {
                xml.Append(" cap=\"").Append(ln.cap).Append('"');
            }
            string cmpd = (ln.cmpd >= 1) ? ST_CompoundLine.GetName(ln.cmpd) : null;
            if (!string.IsNullOrEmpty(cmpd))
            {
                xml.Append(" cmpd=\"").Append(cmpd).Append('"');
            }
            xml.Append('>');
            AppendFill(xml, ln.isNoFill, ln.solidFill.srgbClr_val);
            if (!string.IsNullOrEmpty(ln.prstDash))
            {
                xml.Append("<a:prstDash val=\"").Append(ln.prstDash).Append("\"/>");
            }
            AppendLineEnd(xml, "a:headEnd", ln.headEnd_type, ln.headEnd_w, ln.headEnd_len);
            AppendLineEnd(xml, "a:tailEnd", ln.tailEnd_type, ln.tailEnd_w, ln.tailEnd_len);
            xml.Append("</a:ln>");
        }

        private static void AppendLineEnd(StringBuilder xml, string name, string type, string w, string len)
        {
            // A line end with no type is left out altogether, and its width and length are then
            // ignored.
            if (string.IsNullOrEmpty(type))
            {
                return;
            }
            xml.Append('<').Append(name).Append(" type=\"").Append(type).Append('"');
            if (!string.IsNullOrEmpty(w))
            {
                xml.Append(" w=\"").Append(w).Append('"');
            }
            if (!string.IsNullOrEmpty(len))
            {
                xml.Append(" len=\"").Append(len).Append('"');
            }
            xml.Append("/>");
        }

        private static void AppendTextBody(StringBuilder xml, XlsxDrawTxBody txBody)
        {
            XlsxDrawTxBody_r run = txBody.writeStringData;
            // The body always clips vertical overflow and wraps text. vert and anchor are added
            // only when their type has a name.
            xml.Append("<xdr:txBody><a:bodyPr vertOverflow=\"clip\" wrap=\"square\" rtlCol=\"0\"");
            string vert = ST_TextVerticalType.GetName(txBody.vert);
            if (!string.IsNullOrEmpty(vert))
            {
                xml.Append(" vert=\"").Append(vert).Append('"');
            }
            string anchor = ST_TextAnchoringType.GetName(txBody.anchor);
            if (!string.IsNullOrEmpty(anchor))
            {
                xml.Append(" anchor=\"").Append(anchor).Append('"');
            }
            xml.Append("/><a:lstStyle/><a:p>");
            // All the text goes into one paragraph with one run, and that run is always tagged
            // lang "ja-JP" with altLang "en-US".
            if (!string.IsNullOrEmpty(run.align))
            {
                xml.Append("<a:pPr algn=\"").Append(run.align).Append("\"/>");
            }
            xml.Append("<a:r><a:rPr lang=\"ja-JP\" altLang=\"en-US\"");
            // Sizes below 100 are taken as whole points and scaled, so 11 becomes 1100, while 1100
            // is written unchanged. A size of 0 or less leaves sz out.
            if (run.sz > 0)
            {
                // sz は 1/100 ポイント
                xml.Append(" sz=\"").Append((run.sz < 100) ? run.sz * 100 : run.sz).Append('"');
            }
            if (run.b != 0)
            {
                xml.Append(" b=\"1\"");
            }
            if (run.i != 0)
            {
                xml.Append(" i=\"1\"");
            }
            if (!string.IsNullOrEmpty(run.u))
            {
                xml.Append(" u=\"").Append(run.u).Append('"');
            }
            xml.Append('>');
            // The run color always goes through AppendFill, so a run without a color gets noFill.
            AppendFill(xml, false, run.rPr_solidFill.srgbClr_val);
            AppendFont(xml, "a:latin", run.latin);
            AppendFont(xml, "a:ea", run.ea);
            // A null text is written as an empty run, and any text is escaped.
            xml.Append("</a:rPr><a:t>").Append(Escape(run.t ?? "")).Append("</a:t></a:r></a:p></xdr:txBody>");
        }

        private static void AppendFont(StringBuilder xml, string name, XlsxDrawTxBody_font font)
        {
            // A font without a typeface is left out entirely. A pitchFamily or charset of -1 is
            // not written.
            if (string.IsNullOrEmpty(font.typeface))
            {
                return;
            }
            xml.Append('<').Append(name).Append(" typeface=\"").Append(Escape(font.typeface)).Append('"');
            if (font.pitchFamily != -1)
            {
                xml.Append(" pitchFamily=\"").Append(font.pitchFamily).Append('"');
            }
            if (font.charset != -1)
            {
                xml.Append(" charset=\"").Append(font.charset).Append('"');
            }
            xml.Append("/>");
        }
    }
}
