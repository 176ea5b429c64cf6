namespace JalvoRia.ExcelCreator
{
    using Xls;
    using Xlsx;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// ブックの内容を HTML に出力します。
    /// </summary>
    /// <remarks>
    /// A sheet of the open book becomes one table: values as the number format displays them,
    /// merged cells as colspan/rowspan, column widths and row heights in pixels and the cell
    /// attributes (font, colour, fill, borders, alignment) as inline styles, so that the table part
    /// (HtmlOutputType.TABLE) needs nothing from the page head. The xlsx core gives the attributes,
    /// widths, heights and pictures; the xls core gives values, formats and merged cells only.
    /// </remarks>
    internal class HtmlCreator : IDisposable
    {
        /// <summary> セル一つ分の表示内容 </summary>
        private class CellItem
        {
            /// <summary> 表示する文字列 </summary>
            internal string text = "";
            /// <summary> 数値か (標準の配置で右寄せ) </summary>
            internal bool isNumber;
            /// <summary> 表示形式で決まった文字色 (0x00BBGGRR)、なければ -1 </summary>
            internal int color = -1;
            /// <summary> 計算式 (なければ null) </summary>
            internal string formula;
            /// <summary> 書式情報 (xlsx のみ) </summary>
            internal CellAttrInfo attr;
            /// <summary> フォント (xlsx のみ) </summary>
            internal FontInfo font;
        }

        /// <summary> 表にするシート一つ分の内容 </summary>
        private class SheetItem
        {
            internal Dictionary<Point, CellItem> cells = new Dictionary<Point, CellItem>();
            internal int maxX = -1;
            internal int maxY = -1;
            internal int[] colPx;
            internal int[] rowPx;
            /// <summary> セル結合範囲 (X, Y が始点、Width, Height が終点のセル) </summary>
            internal Rectangle[] merges;
            internal FontInfo defFont;
            internal List<KeyValuePair<SHAPEPOSITION, byte[]>> images = new List<KeyValuePair<SHAPEPOSITION, byte[]>>();
        }

        /// <summary> Excel の既定の行高 (13.5 pt) と既定の列幅 (9 文字、1/256 文字単位) </summary>
        const int defaultRowHeight = 1350;
        const int defaultColWidth = 9 * 256;

        XlsCore xlsCore;
        XlsxCore xlsxCore;

        DocType docType;
        string htmlTitle = "";
        string scriptPath = "";
        List<string> headers = new List<string>();
        int editMode;
        int tableScale = 100;
        int pageZoom;
        Rectangle tableMargin;
        int dateFormat;
        Color errorFormulaCellColor = Color.Empty;
        string imagePath = "";
        Rectangle[] namedCells;
        string[] refSheets;
        bool reCalcValue;
        Point limitCellPosition = new Point(-1, -1);
        License license;
        LicenseManager licenseManager;
        Size tableSize;

        /// <summary>
        /// Folder of the HTML file being saved; relative image paths are taken from there.
        /// </summary>
        string baseFolder;

        internal HtmlCreator(XlsCore xlsCore)
        {
            this.xlsCore = xlsCore;
        }

        internal HtmlCreator(XlsxCore xlsxCore)
        {
            this.xlsxCore = xlsxCore;
        }

        internal DocType DocType { set => docType = value; }

        internal string HtmlTitle { set => htmlTitle = value; }

        /// <summary>
        /// Folder (as the page refers to it) of the script that an editable page loads.
        /// </summary>
        internal string ScriptPath { set => scriptPath = value; }

        /// <summary>
        /// 0 no editing, 1 every cell is an input field, 2 only the cells of NamedCells.
        /// </summary>
        internal int EditMode { set => editMode = value; }

        /// <summary>
        /// Percent applied to the widths, heights, font sizes and pictures of the table.
        /// </summary>
        internal int TableScale { set => tableScale = value; }

        /// <summary>
        /// Percent zoom of the page body; 0 leaves the page unzoomed.
        /// </summary>
        internal int PageZoom { set => pageZoom = value; }

        /// <summary>
        /// Pixels around the table: X left, Y top, Width right, Height bottom.
        /// </summary>
        internal Rectangle TableMargin { set => tableMargin = value; }

        /// <summary>
        /// 0 dates as the cell format shows them, 1 as yyyy-MM-dd.
        /// </summary>
        internal int DateFomart { set => dateFormat = value; }

        /// <summary>
        /// Background of the cells whose formula gives an error value; Color.Empty leaves them as they are.
        /// </summary>
        internal Color ErrorFormulaCellColor { set => errorFormulaCellColor = value; }

        /// <summary>
        /// Folder the pictures are written to and referred from; empty puts them into the page as data URIs.
        /// </summary>
        internal string ImagePath { set => imagePath = value; }

        /// <summary>
        /// Cell ranges of the names (X, Y start, Width, Height end) that are editable in edit mode 2.
        /// </summary>
        internal Rectangle[] NamedCells { set => namedCells = value; }

        /// <summary>
        /// Names of the sheets to output, each as a table; null or empty outputs the current sheet.
        /// </summary>
        internal string[] RefSheets { set => refSheets = value; }

        /// <summary>
        /// Gives formula cells their formula (data-formula) so that the page's script can calculate them again.
        /// </summary>
        internal bool ReCalcValue { set => reCalcValue = value; }

        /// <summary>
        /// Last column (X) and row (Y) to output; -1 means no limit.
        /// </summary>
        internal Point LimitCellPosition { set => limitCellPosition = value; }

        internal License License { set => license = value; }

        internal LicenseManager LicenseManager { set => licenseManager = value; }

        /// <summary>
        /// Size in pixels of the last table written.
        /// </summary>
        internal Size TableSize => tableSize;

        /// <summary>
        /// Lines put into the page head as they are. They are copied, so the caller may clear its list.
        /// </summary>
        internal void AddHeader(List<string> headers)
        {
            this.headers.AddRange(headers);
        }

        internal ErrorNo SaveAs(string fileName)
        {
            FileStream fs;
            // As PdfCreator.SaveAs: a bad name and a file that cannot be made are told apart.
            try
            {
                fs = new FileStream(fileName, FileMode.Create);
            }
            catch (ArgumentException)
            {
                return ErrorNo.INVALIDFILENAME;
            }
            catch
            {
                return ErrorNo.FILE_OPEN_ERR;
            }

            baseFolder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            ErrorNo ret = SaveAs(fs);
            fs.Close();
            return ret;
        }

        /// <summary>
        /// Writes the whole page in UTF-8. The stream stays open.
        /// </summary>
        internal ErrorNo SaveAs(Stream stream)
        {
            string html = GetHtml("excelcreator", HtmlOutputType.FULL);
            if (html.Length == 0)
            {
                return ErrorNo.NotOpen;
            }
            byte[] bytes = new UTF8Encoding(false).GetBytes(html);
            try
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            catch
            {
                return ErrorNo.WriteError;
            }
            return ErrorNo.NO_ERROR;
        }

        /// <summary>
        /// The page (FULL) or only its tables (TABLE); "" when no book is open.
        /// </summary>
        /// <param name="tableName">Id of the table, and prefix of the input names and picture files</param>
        internal string GetHtml(string tableName, HtmlOutputType htmlOutputType)
        {
            if (SheetCount() <= 0)
            {
                return "";
            }

            // The sheets to output; names that are not in the book are skipped.
            int current = CurrentSheet();
            List<int> sheetNos = new List<int>();
            if (refSheets != null)
            {
                foreach (string name in refSheets)
                {
                    int no = xlsCore != null ? xlsCore.SheetNo2(name) : xlsxCore.SheetNo2(name);
                    if (no >= 0)
                    {
                        sheetNos.Add(no);
                    }
                }
            }
            if (sheetNos.Count == 0)
            {
                sheetNos.Add(current);
            }

            StringBuilder body = new StringBuilder();
            for (int i = 0; i < sheetNos.Count; i++)
            {
                SelectSheet(sheetNos[i]);
                SheetItem sheet = xlsCore != null ? ReadXlsSheet() : ReadXlsxSheet();
                WriteTable(body, sheetNos.Count == 1 ? tableName : tableName + "_" + (i + 1), sheet);
            }
            SelectSheet(current);

            // 体験版はページ下部にメッセージを出す
            if (licenseManager.ValidateLicense(license) != ErrorNo.NO_ERROR)
            {
                body.AppendLine("<p>" + Escape(string.Format("{0} の {1} 体験版で作成されています。", Product.CompanyName, Product.ProductName)) + "</p>");
            }

            if (htmlOutputType == HtmlOutputType.TABLE)
            {
                return body.ToString();
            }

            StringBuilder html = new StringBuilder();
            if (docType == DocType.HTML5)
            {
                html.AppendLine("<!DOCTYPE html>");
            }
            html.AppendLine("<html>");
            html.AppendLine("<head>");
            html.AppendLine("<meta charset=\"utf-8\">");
            html.AppendLine("<title>" + Escape(htmlTitle) + "</title>");
            foreach (string header in headers)
            {
                html.AppendLine(header);
            }
            if (editMode != 0)
            {
                html.AppendLine("<script src=\"" + Escape(scriptPath + "excelcreator.js") + "\"></script>");
            }
            html.AppendLine("</head>");
            html.AppendLine(pageZoom > 0 ? "<body style=\"zoom:" + pageZoom + "%\">" : "<body>");
            html.Append(body.ToString());
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }

        public void Dispose()
        {
            xlsCore = null;
            xlsxCore = null;
            headers.Clear();
        }

        #region シートの読み込み

        int SheetCount() => xlsCore != null ? xlsCore.SheetCount : xlsxCore.SheetCount;

        int CurrentSheet() => xlsCore != null ? xlsCore.SheetNo2(xlsCore.SheetName) : xlsxCore.SheetNo2(xlsxCore.SheetName);

        void SelectSheet(int sheetNo)
        {
            if (xlsCore != null)
            {
                xlsCore.SheetNo = sheetNo;
            }
            else
            {
                xlsxCore.SheetNo = sheetNo;
            }
        }

        bool InLimit(int x, int y)
        {
            return (limitCellPosition.X < 0 || x <= limitCellPosition.X) && (limitCellPosition.Y < 0 || y <= limitCellPosition.Y);
        }

        void AddCell(SheetItem sheet, int x, int y, CellItem item)
        {
            sheet.cells[new Point(x, y)] = item;
            sheet.maxX = Math.Max(sheet.maxX, x);
            sheet.maxY = Math.Max(sheet.maxY, y);
        }

        /// <summary>
        /// A merged range often stores only its top-left cell, so the table reaches its end too (within the limit).
        /// </summary>
        void SetMerges(SheetItem sheet, Rectangle[] merges)
        {
            sheet.merges = merges ?? new Rectangle[0];
            foreach (Rectangle merge in sheet.merges)
            {
                if (InLimit(merge.X, merge.Y))
                {
                    sheet.maxX = Math.Max(sheet.maxX, limitCellPosition.X < 0 ? merge.Width : Math.Min(merge.Width, limitCellPosition.X));
                    sheet.maxY = Math.Max(sheet.maxY, limitCellPosition.Y < 0 ? merge.Height : Math.Min(merge.Height, limitCellPosition.Y));
                }
            }
        }

        /// <summary>
        /// Reads the current sheet of the xlsx book: every stored cell (also those with a style only),
        /// its attributes and font, merged cells, widths, heights and the pictures.
        /// </summary>
        SheetItem ReadXlsxSheet()
        {
            SheetItem sheet = new SheetItem();
            Dictionary<int, CellAttrInfo> attrs = new Dictionary<int, CellAttrInfo>();
            Dictionary<int, FontInfo> fonts = new Dictionary<int, FontInfo>();
            sheet.defFont = GetXlsxFont(fonts, 0);

            int x = 0, y = 0, xfno = 0, dataType = 0, intData = 0, offset = 0, nextOffset = -1;
            double dblData = 0;
            string stringData = null, formula = null;
            while (true)
            {
                stringData = null;
                formula = null;
                xlsxCore.GetReadBin(ref x, ref y, ref xfno, ref stringData, ref dataType, ref dblData, ref intData, ref formula, offset, ref nextOffset);
                if (nextOffset == -1)
                {
                    break;
                }
                offset = nextOffset;
                if (!InLimit(x, y))
                {
                    continue;
                }

                CellAttrInfo attr;
                if (!attrs.TryGetValue(xfno, out attr))
                {
                    attr = new CellAttrInfo();
                    xlsxCore.GetAttr(xfno, ref attr);
                    attrs.Add(xfno, attr);
                }
                CellItem item = new CellItem();
                item.attr = attr;
                item.font = GetXlsxFont(fonts, attr.ifnt);
                item.formula = formula;
                // dataType 0 is a cell with a style only, 1 text, 2 a double, 3 an integer or boolean.
                if (dataType != 0)
                {
                    item.isNumber = dataType != 1;
                    SetText(item, stringData, dataType == 3 ? intData : dblData, xlsxCore.GetFormat(attr.ifmt), attr.ifmt);
                }
                AddCell(sheet, x, y, item);
            }

            SetMerges(sheet, xlsxCore.GetMergeCellScope());

            // Widths and heights also reach the cells the pictures are anchored to.
            int colCount = sheet.maxX + 1, rowCount = sheet.maxY + 1;
            int count = 0, pos = 0;
            xlsxCore.GetShapeCount(ref count, ref pos);
            for (int i = 0; i < count; i++)
            {
                SHAPEDATA shapeData = new SHAPEDATA();
                SHAPEPOSITION shapePosition = new SHAPEPOSITION();
                xlsxCore.GetShapeData(i, ref shapeData, ref shapePosition);
                // Metafiles are left out: browsers do not show them.
                if (shapeData.isImage && !shapeData.bMetafile && shapeData.image != null)
                {
                    sheet.images.Add(new KeyValuePair<SHAPEPOSITION, byte[]>(shapePosition, shapeData.image));
                    colCount = Math.Max(colCount, shapePosition.ex + 1);
                    rowCount = Math.Max(rowCount, shapePosition.ey + 1);
                }
            }

            int[] widths = new int[colCount];
            int[] heights = new int[rowCount];
            xlsxCore.GetColWidthEx(ref widths, colCount);
            xlsxCore.GetRowHeightEx(heights, rowCount);
            SetSizes(sheet, widths, heights);
            return sheet;
        }

        FontInfo GetXlsxFont(Dictionary<int, FontInfo> fonts, int fontNo)
        {
            FontInfo font;
            if (!fonts.TryGetValue(fontNo, out font))
            {
                font = new FontInfo();
                xlsxCore.GetFont(fontNo, ref font.fontName, ref font.fontPoint, ref font.fontColor, ref font.fontStyle, ref font.fontULine);
                fonts.Add(fontNo, font);
            }
            return font;
        }

        /// <summary>
        /// Reads the current sheet of the xls book through the calls CoreComponent makes: values,
        /// formats, formulas and merged cells, in the default widths and heights.
        /// </summary>
        SheetItem ReadXlsSheet()
        {
            SheetItem sheet = new SheetItem();
            sheet.defFont = new FontInfo();
            sheet.defFont.fontPoint = 11;

            Point max = xlsCore.MaxData(MaxEndPoint.BOTTOM_RIGHT);
            for (int y = 0; y <= max.Y; y++)
            {
                for (int x = 0; x <= max.X; x++)
                {
                    if (!InLimit(x, y))
                    {
                        continue;
                    }
                    xlsCore.Pos(x, y);
                    object value = xlsCore.Value;
                    if (value == null || value is string && ((string)value).Length == 0)
                    {
                        continue;
                    }
                    // Text (error values too), a boolean, or a number.
                    CellItem item = new CellItem();
                    item.formula = xlsCore.Formula;
                    if (value is bool)
                    {
                        value = (bool)value ? "TRUE" : "FALSE";
                    }
                    item.isNumber = !(value is string);
                    double number = item.isNumber ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
                    SetText(item, item.isNumber ? null : (string)value, number, xlsCore.Format, 0);
                    AddCell(sheet, x, y, item);
                }
            }
            SetMerges(sheet, xlsCore.GetMergeCellScope());

            int[] widths = new int[sheet.maxX + 1];
            int[] heights = new int[sheet.maxY + 1];
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = defaultColWidth;
            }
            for (int i = 0; i < heights.Length; i++)
            {
                heights[i] = defaultRowHeight;
            }
            SetSizes(sheet, widths, heights);
            return sheet;
        }

        /// <summary>
        /// Widths (1/256 character) and heights (1/100 point) in pixels at 96 dpi, scaled. A character is
        /// half the default font's em rounded up (8 px for 11 pt, so the default column is 72 px as in Excel).
        /// </summary>
        void SetSizes(SheetItem sheet, int[] widths, int[] heights)
        {
            int charWidth = (int)Math.Ceiling(sheet.defFont.fontPoint * 96 / 72 / 2);
            sheet.colPx = new int[widths.Length];
            for (int i = 0; i < widths.Length; i++)
            {
                sheet.colPx[i] = Scale((widths[i] * charWidth + 128) / 256);
            }
            sheet.rowPx = new int[heights.Length];
            for (int i = 0; i < heights.Length; i++)
            {
                sheet.rowPx[i] = Scale((heights[i] * 96 + 3600) / 7200);
            }
        }

        /// <summary>
        /// The text the cell shows, by the same steps as XlsxCore.FormatCellData: numbers go to
        /// Format.FormatString behind the (char)1 head, which is taken off the result again.
        /// </summary>
        void SetText(CellItem item, string text, double value, string format, int formatNo)
        {
            bool isDateTime = false;
            int color = -1;
            string data = item.isNumber ? (char)1 + value.ToString(CultureInfo.InvariantCulture) : text;
            string result = Format.FormatString(data, value, format, formatNo, ref color, ref isDateTime, true);
            if (result.Length > 0 && (item.isNumber || result[0] == 2))
            {
                result = result.Substring(1);
            }
            if (isDateTime && dateFormat == (int)JalvoRia.ExcelCreator.DateFormat.Iso8601)
            {
                result = DateTime.FromOADate(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            item.text = result;
            item.color = color;
        }

        int Scale(int px) => px * tableScale / 100;

        #endregion

        #region 表の出力

        /// <summary>
        /// Writes one sheet as a table (and its pictures, positioned over it).
        /// </summary>
        void WriteTable(StringBuilder sb, string tableId, SheetItem sheet)
        {
            // Merged cells: the first shown cell of the range carries colspan and rowspan, the rest are left out.
            Dictionary<Point, Rectangle> anchors = new Dictionary<Point, Rectangle>();
            HashSet<Point> covered = new HashSet<Point>();
            foreach (Rectangle merge in sheet.merges)
            {
                Rectangle r = new Rectangle(merge.X, merge.Y, Math.Min(merge.Width, sheet.maxX), Math.Min(merge.Height, sheet.maxY));
                int ax = FirstShown(sheet.colPx, r.X, r.Width);
                int ay = FirstShown(sheet.rowPx, r.Y, r.Height);
                for (int y = r.Y; y <= r.Height; y++)
                {
                    for (int x = r.X; x <= r.Width; x++)
                    {
                        covered.Add(new Point(x, y));
                    }
                }
                if (ax >= 0 && ay >= 0)
                {
                    anchors[new Point(ax, ay)] = r;
                }
            }

            int width = 0, height = 0;
            for (int x = 0; x <= sheet.maxX; x++)
            {
                width += sheet.colPx[x];
            }
            for (int y = 0; y <= sheet.maxY; y++)
            {
                height += sheet.rowPx[y];
            }
            tableSize = new Size(width, height);

            string margin = string.Format("margin:{0}px {1}px {2}px {3}px", tableMargin.Y, tableMargin.Width, tableMargin.Height, tableMargin.X);
            if (sheet.images.Count != 0)
            {
                sb.AppendLine("<div style=\"position:relative\">");
            }
            sb.Append("<table id=\"" + Escape(tableId) + "\" style=\"border-collapse:collapse;table-layout:fixed;white-space:pre;width:" + width + "px;" + margin);
            if (!string.IsNullOrEmpty(sheet.defFont.fontName))
            {
                sb.Append(";font-family:'" + Escape(sheet.defFont.fontName) + "'");
            }
            sb.Append(";font-size:" + FontSize(sheet.defFont.fontPoint) + "pt");
            if (sheet.defFont.fontColor != 0)
            {
                sb.Append(";color:" + CssColor(sheet.defFont.fontColor));
            }
            sb.AppendLine("\">");

            if (width > 0)
            {
                sb.Append("<colgroup>");
                for (int x = 0; x <= sheet.maxX; x++)
                {
                    if (sheet.colPx[x] > 0)
                    {
                        sb.Append("<col style=\"width:" + sheet.colPx[x] + "px\">");
                    }
                }
                sb.AppendLine("</colgroup>");
            }

            for (int y = 0; y <= sheet.maxY; y++)
            {
                // Hidden rows and columns (0 px) are left out.
                if (sheet.rowPx[y] == 0 || width == 0)
                {
                    continue;
                }
                sb.Append("<tr style=\"height:" + sheet.rowPx[y] + "px\">");
                for (int x = 0; x <= sheet.maxX; x++)
                {
                    Point p = new Point(x, y);
                    if (sheet.colPx[x] == 0 || covered.Contains(p) && !anchors.ContainsKey(p))
                    {
                        continue;
                    }
                    Rectangle range = anchors.ContainsKey(p) ? anchors[p] : new Rectangle(x, y, x, y);
                    WriteCell(sb, tableId, sheet, range);
                }
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table>");

            if (sheet.images.Count != 0)
            {
                for (int i = 0; i < sheet.images.Count; i++)
                {
                    WriteImage(sb, tableId + "_" + (i + 1), sheet, sheet.images[i].Key, sheet.images[i].Value);
                }
                sb.AppendLine("</div>");
            }
        }

        static int FirstShown(int[] px, int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                if (px[i] != 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// One td for a cell or a merged range (X, Y start, Width, Height end). Its content is the
        /// top-left cell's; the right and bottom borders come from the cells on those edges.
        /// </summary>
        void WriteCell(StringBuilder sb, string tableId, SheetItem sheet, Rectangle range)
        {
            CellItem item;
            sheet.cells.TryGetValue(new Point(range.X, range.Y), out item);
            sb.Append("<td");
            int colSpan = 0, rowSpan = 0;
            for (int i = range.X; i <= range.Width; i++)
            {
                colSpan += sheet.colPx[i] != 0 ? 1 : 0;
            }
            for (int i = range.Y; i <= range.Height; i++)
            {
                rowSpan += sheet.rowPx[i] != 0 ? 1 : 0;
            }
            if (colSpan > 1)
            {
                sb.Append(" colspan=\"" + colSpan + "\"");
            }
            if (rowSpan > 1)
            {
                sb.Append(" rowspan=\"" + rowSpan + "\"");
            }
            if (item != null && item.formula != null && reCalcValue)
            {
                sb.Append(" data-formula=\"=" + Escape(item.formula) + "\"");
            }

            StringBuilder style = new StringBuilder();
            if (item != null)
            {
                AppendStyle(style, sheet, item);
            }
            AppendBorder(style, "left", sheet, range.X, range.Y, a => a.dgLeft, a => a.icvLeft);
            AppendBorder(style, "top", sheet, range.X, range.Y, a => a.dgTop, a => a.icvTop);
            AppendBorder(style, "right", sheet, range.Width, range.Y, a => a.dgRight, a => a.icvRight);
            AppendBorder(style, "bottom", sheet, range.X, range.Height, a => a.dgBottom, a => a.icvBottom);
            if (style.Length != 0)
            {
                sb.Append(" style=\"" + style.ToString().TrimEnd(';') + "\"");
            }
            sb.Append(">");

            string text = item != null ? item.text : "";
            if (IsEditable(range.X, range.Y))
            {
                string name = Escape(tableId + "_" + new CellPosition(range.X, range.Y).CellString);
                sb.Append("<input type=\"text\" id=\"" + name + "\" name=\"" + name + "\" value=\"" + Escape(text)
                    + "\" style=\"width:100%;box-sizing:border-box;border:0;padding:0;font:inherit;color:inherit;background:transparent;text-align:inherit\">");
            }
            else
            {
                sb.Append(Escape(text));
            }
            sb.Append("</td>");
        }

        bool IsEditable(int x, int y)
        {
            if (editMode == 1)
            {
                return true;
            }
            if (editMode == 2 && namedCells != null)
            {
                // As the names give them: one cell has no end (-1), whole columns no rows (-1) and whole
                // rows no columns (-1); an area on another sheet is all -1.
                foreach (Rectangle r in namedCells)
                {
                    if (r.X < 0 && r.Y < 0)
                    {
                        continue;
                    }
                    int ex = r.Width < 0 && r.Height < 0 ? r.X : r.Width;
                    int ey = r.Width < 0 && r.Height < 0 ? r.Y : r.Height;
                    if ((r.X < 0 || r.X <= x && x <= ex) && (r.Y < 0 || r.Y <= y && y <= ey))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Alignment, font, colour and fill of a cell as CSS.
        /// </summary>
        void AppendStyle(StringBuilder style, SheetItem sheet, CellItem item)
        {
            bool isError = item.formula != null && IsErrorValue(item.text);
            CellAttrInfo attr = item.attr;
            int alc = attr != null ? attr.alc : 0;
            // 0 標準: numbers to the right, error values in the centre, text to the left
            if (alc == 0)
            {
                alc = isError ? 2 : item.isNumber ? 3 : 1;
            }
            switch (alc)
            {
                case 2:
                case 6:
                    style.Append("text-align:center;");
                    break;
                case 3:
                    style.Append("text-align:right;");
                    break;
                case 5:
                case 7:
                    style.Append("text-align:justify;");
                    break;
            }

            if (attr != null)
            {
                // alcV: 0 top, 1 centre, 2 bottom, 3 justify, 4 distributed
                style.Append(attr.alcV == 0 ? "vertical-align:top;" : attr.alcV == 2 ? "vertical-align:bottom;" : "vertical-align:middle;");
                if (attr.fWrap != 0)
                {
                    style.Append("white-space:pre-wrap;");
                }
                if (attr.fls > 0)
                {
                    style.Append("background-color:" + CssColor(attr.icvBack) + ";");
                }
            }
            if (isError && !errorFormulaCellColor.IsEmpty)
            {
                style.Append("background-color:" + CssColor(errorFormulaCellColor.R | errorFormulaCellColor.G << 8 | errorFormulaCellColor.B << 16) + ";");
            }

            FontInfo font = item.font;
            if (font != null)
            {
                if (font.fontName != sheet.defFont.fontName)
                {
                    style.Append("font-family:'" + Escape(font.fontName) + "';");
                }
                if (font.fontPoint != sheet.defFont.fontPoint)
                {
                    style.Append("font-size:" + FontSize(font.fontPoint) + "pt;");
                }
                if ((font.fontStyle & 1) != 0)
                {
                    style.Append("font-weight:bold;");
                }
                if ((font.fontStyle & 2) != 0)
                {
                    style.Append("font-style:italic;");
                }
                if (font.fontULine != 0 || (font.fontStyle & 4) != 0)
                {
                    style.Append("text-decoration:" + (font.fontULine != 0 ? "underline " : "") + ((font.fontStyle & 4) != 0 ? "line-through" : "") + ";");
                }
            }
            int color = item.color != -1 ? item.color : font != null ? font.fontColor : sheet.defFont.fontColor;
            if (color != sheet.defFont.fontColor)
            {
                style.Append("color:" + CssColor(color) + ";");
            }
        }

        /// <summary>
        /// One side's border from the attributes of the cell at x, y. Line styles (dg*) are those of
        /// ST_BorderStyle less one: 1 thin, 2 medium, 3 dashed, 4 dotted, 5 thick, 6 double, 7 hair,
        /// 8 medium dashed, 9 dash dot, 10 medium dash dot, 11 dash dot dot, 12 medium dash dot dot,
        /// 13 slant dash dot.
        /// </summary>
        void AppendBorder(StringBuilder style, string side, SheetItem sheet, int x, int y, Func<CellAttrInfo, short> lineStyle, Func<CellAttrInfo, int> lineColor)
        {
            CellItem item;
            if (!sheet.cells.TryGetValue(new Point(x, y), out item) || item.attr == null)
            {
                return;
            }
            string css;
            switch (lineStyle(item.attr))
            {
                case 1: css = "1px solid"; break;
                case 2: css = "2px solid"; break;
                case 3: css = "1px dashed"; break;
                case 4: css = "1px dotted"; break;
                case 5: css = "3px solid"; break;
                case 6: css = "3px double"; break;
                case 7: css = "1px dotted"; break;
                case 8: css = "2px dashed"; break;
                case 9: css = "1px dashed"; break;
                case 10: css = "2px dashed"; break;
                case 11: css = "1px dotted"; break;
                case 12: css = "2px dotted"; break;
                case 13: css = "2px dashed"; break;
                default: return;
            }
            style.Append("border-" + side + ":" + css + " " + CssColor(lineColor(item.attr)) + ";");
        }

        /// <summary>
        /// A picture as an img over the table, placed by its anchor cells and pixel offsets. It is
        /// written to ImagePath, or put into the page as a data URI when ImagePath is empty.
        /// </summary>
        void WriteImage(StringBuilder sb, string name, SheetItem sheet, SHAPEPOSITION position, byte[] image)
        {
            string type = image.Length > 3 && image[0] == 0x89 && image[1] == 'P' ? "png"
                : image.Length > 2 && image[0] == 0xFF && image[1] == 0xD8 ? "jpeg"
                : image.Length > 2 && image[0] == 'G' && image[1] == 'I' ? "gif"
                : image.Length > 2 && image[0] == 'B' && image[1] == 'M' ? "bmp" : null;
            if (type == null)
            {
                return;
            }

            string src;
            if (string.IsNullOrEmpty(imagePath))
            {
                src = "data:image/" + type + ";base64," + Convert.ToBase64String(image);
            }
            else
            {
                string fileName = name + "." + (type == "jpeg" ? "jpg" : type);
                string folder = baseFolder != null ? Path.Combine(baseFolder, imagePath) : imagePath;
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(Path.Combine(folder, fileName), image);
                src = imagePath.Replace('\\', '/').TrimEnd('/') + "/" + fileName;
            }

            int left = tableMargin.X + Offset(sheet.colPx, position.sx) + Scale(position.sxh);
            int top = tableMargin.Y + Offset(sheet.rowPx, position.sy) + Scale(position.syv);
            int right = tableMargin.X + Offset(sheet.colPx, position.ex) + Scale(position.exh);
            int bottom = tableMargin.Y + Offset(sheet.rowPx, position.ey) + Scale(position.eyv);
            sb.AppendLine(string.Format("<img src=\"{0}\" alt=\"\" style=\"position:absolute;left:{1}px;top:{2}px;width:{3}px;height:{4}px\">",
                Escape(src), left, top, Math.Max(right - left, 0), Math.Max(bottom - top, 0)));
        }

        /// <summary>
        /// Pixels before column or row n.
        /// </summary>
        static int Offset(int[] px, int n)
        {
            int sum = 0;
            for (int i = 0; i < n; i++)
            {
                sum += px[i];
            }
            return sum;
        }

        string FontSize(double point) => (point * tableScale / 100).ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>
        /// 0x00BBGGRR as #RRGGBB.
        /// </summary>
        static string CssColor(int color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
        }

        static bool IsErrorValue(string text)
        {
            switch (text)
            {
                case "#NULL!":
                case "#DIV/0!":
                case "#VALUE!":
                case "#REF!":
                case "#NAME?":
                case "#NUM!":
                case "#N/A":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Text for HTML content and attribute values.
        /// </summary>
        static string Escape(string text)
        {
            if (text == null)
            {
                return "";
            }
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        #endregion
    }
}
