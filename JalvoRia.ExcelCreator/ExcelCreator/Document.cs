/*
 * Reads a saved workbook through an IBookReader (XlsCore for xls, XlsxCore otherwise) and turns
 * each sheet into a ViewData for drawing, and holds the PDF output settings as plain properties.
 * SetViewData clears any earlier sheets, reads the book, opens one data stream and calls ReadSheet
 * for each sheet in turn. ReadSheet gathers page setup, fonts, formats, merges and matching
 * conditional rules, writes one record per drawn cell, and has ReadShapes write the text of text
 * boxes; each record's stream position is kept in its CellData or ShapeInfo. The view then reads a
 * record by calling Seek with that position, followed by Read, GetTextInfoCount and ReadTextInfo,
 * whose field order must mirror WriteTextInfo. Close only flushes the stream, and Dispose releases
 * every ViewData together with the stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using JalvoRia.ExcelCreator.Xlsx;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Page data read from a saved workbook for drawing it (PDF, images), with the PDF settings.
    /// SetViewData reads every sheet into a ViewData (paper, margins, column widths, row heights,
    /// breaks, formats, fonts, shapes) and writes the cell texts to a data stream that the view
    /// reads back with Seek, Read, GetTextInfoCount and ReadTextInfo. A cell record holds the
    /// format index, a text flag (0 none, 1 text) and, with text, the text pieces.
    /// </summary>
    public class Document : IDisposable
    {
        /// <summary>
        /// Passed to the XlsxCore constructor whenever a book is read as xlsx.
        /// </summary>
        private const int xlsxCoreKey = 800912677;
        /// <summary>
        /// Page range from 1 to the largest Int32, stored in every ViewData's area so that, by
        /// default, no page is left out.
        /// </summary>
        private const string allPages = "1-2147483647";

        /// <summary>
        /// Paper sizes by their number (as in DEVMODE and the xlsx pageSetup): number, width and
        /// height in tenths of a millimetre.
        /// </summary>
        private static readonly int[] papers =
        {
            1, 2159, 2794, 2, 2159, 2794, 3, 2794, 4318, 4, 4318, 2794, 5, 2159, 3556, 6, 1397, 2159, 7, 1842, 2667,
            8, 2970, 4200, 9, 2100, 2970, 10, 2100, 2970, 11, 1480, 2100, 12, 2570, 3640, 13, 1820, 2570, 14, 2159, 3302,
            15, 2150, 2750, 16, 2540, 3556, 17, 2794, 4318, 18, 2159, 2794, 19, 984, 2254, 20, 1048, 2413, 21, 1143, 2635,
            22, 1207, 2794, 23, 1270, 2921, 24, 4318, 5588, 25, 5588, 8636, 26, 8636, 11176, 27, 1100, 2200, 28, 1620, 2290,
            29, 3240, 4580, 30, 2290, 3240, 31, 1140, 1620, 32, 1140, 2290, 33, 2500, 3530, 34, 1760, 2500, 35, 1760, 1250,
            36, 1100, 2300, 37, 984, 1905, 38, 921, 1651, 39, 3778, 2794, 40, 2159, 3048, 41, 2159, 3302, 42, 2500, 3530,
            43, 1000, 1480, 44, 2286, 2794, 45, 2540, 2794, 46, 3810, 2794, 47, 2200, 2200, 50, 2413, 3048, 51, 2413, 3810,
            52, 2969, 4572, 53, 2355, 3223, 54, 2102, 2794, 55, 2100, 2970, 56, 2413, 3048, 57, 2270, 3560, 58, 3050, 4870,
            59, 2159, 3223, 60, 2100, 3300, 61, 1480, 2100, 62, 1820, 2570, 63, 3220, 4450, 64, 1740, 2350, 65, 2010, 2760,
            66, 4200, 5940, 67, 2970, 4200, 68, 3220, 4450, 69, 2000, 1480, 70, 1050, 1480, 71, 2400, 3320, 72, 2160, 2770,
            73, 1200, 2350, 74, 900, 2050, 75, 2794, 2159, 76, 4200, 2970, 77, 2970, 2100, 78, 2100, 1480, 79, 3640, 2570,
            80, 2570, 1820, 81, 1480, 1000, 82, 1480, 2000, 83, 1480, 1050, 88, 1280, 1820, 89, 1820, 1280, 90, 3048, 2794
        };

        /// <summary>
        /// Read by OpenStream and by TemporaryPath; when null or empty, OpenStream uses
        /// Path.GetTempPath instead.
        /// </summary>
        private static string temporaryPath;

        /// <summary>
        /// Base name of the work file that OpenStream creates when the stream is not in memory.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Memory keeps the records in a MemoryStream; any other mode writes them to a work file.
        /// </summary>
        private readonly StreamMode streamMode;
        /// <summary>
        /// Shared by writer and reader, which also share its position, so each read must start with
        /// a Seek to a stored record position.
        /// </summary>
        private Stream stream;
        private BinaryWriter writer;
        private BinaryReader reader;
        /// <summary>
        /// One entry per sheet, in sheet order; entry i has sheetNo i.
        /// </summary>
        private readonly List<ViewData> viewData = new List<ViewData>();
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Built only from inside the assembly; the settings are assigned through the properties
        /// before SetViewData is called.
        /// </summary>
        internal Document(string name, StreamMode streamMode)
        {
            this.name = name;
            this.streamMode = streamMode;
            // (-1, -1) means neither columns nor rows are limited; see LimitCellPosition.
            LimitCellPosition = new Point(-1, -1);
            // ReadSheet hands each image to the sheet whose number matches its sheetNo.
            CanvasImages = new List<CanvasImage>();
        }

        /// <summary>
        /// Folder for work files; null or empty uses the system temp folder.
        /// </summary>
        internal static string TemporaryPath
        {
            get { return temporaryPath; }
        }

        /// <summary>
        /// True once a workbook has been read and its data can be drawn.
        /// </summary>
        internal bool IsValid
        {
            // Stream is set only by OpenStream, which SetViewData runs after ReadBook succeeds;
            // Close leaves it set, and Dispose clears it.
            get { return stream != null; }
        }

        internal List<ViewData> ViewData
        {
            get { return viewData; }
        }

        /// <summary>
        /// Xls selects XlsCore in SetViewData; every other value selects XlsxCore.
        /// </summary>
        internal ExcelFileType ExcelFileType { get; set; }

        internal bool DoubleMode { get; set; }

        internal bool ApplyPrintTitle { get; set; }

        /// <summary>
        /// Draw the cells with the formats of their conditional formatting rules that hold
        /// ("cellIs" rules with constant operands).
        /// </summary>
        internal bool ApplyConditionalFormat { get; set; }

        internal bool ApplyFormula { get; set; }

        /// <summary>
        /// Text boxes linked to a cell show that cell's text.
        /// </summary>
        internal bool DrawTextLinkMode { get; set; }

        /// <summary>
        /// The last column (X) and row (Y) that is drawn; -1 for no limit.
        /// </summary>
        internal Point LimitCellPosition { get; set; }

        /// <summary>
        /// ReadSheet also accepts null here and treats it as an empty list.
        /// </summary>
        internal List<CanvasImage> CanvasImages { get; set; }

        internal string PdfTitle { get; set; }

        internal string PdfAuthor { get; set; }

        internal string PdfSubject { get; set; }

        internal string PdfApplication { get; set; }

        internal string PdfProducer { get; set; }

        internal string[] PdfEmbedFonts { get; set; }

        internal ImageType PdfImageType { get; set; }

        internal int PdfQuality { get; set; }

        internal int PdfPatternQuality { get; set; }

        internal string PdfOwnerPassword { get; set; }

        internal string PdfUserPassword { get; set; }

        internal PdfEncryptionType PdfEncryptionType { get; set; }

        internal PdfPermit PdfPermit { get; set; }

        internal string[][] PdfEUDCFiles { get; set; }

        internal bool PdfIsReplaceYenSign { get; set; }

        internal bool PdfIsRegacyFontStyle { get; set; }

        /// <summary>
        /// When true, ReadSheet widens the drawn column and row range so that it covers every print
        /// area.
        /// </summary>
        internal bool PdfApplyPrintArea { get; set; }

        internal bool PdfCreateFileWithoutSignature { get; set; }

        internal PdfSignature PdfSignature { get; set; }

        #region data stream

        /// <summary>
        /// Opens the data stream: in memory for StreamMode.Memory, else a work file (deleted when
        /// closed) in TemporaryPath or the system temp folder.
        /// </summary>
        private void OpenStream()
        {
            // Closing first means a second SetViewData call does not leave the previous stream or
            // work file open.
            CloseStream();
            if (streamMode == StreamMode.Memory)
            {
                stream = new MemoryStream();
            }
            else
            {
                // Falls back to the system temp folder when no temporary path has been set.
                string folder = string.IsNullOrEmpty(temporaryPath) ? Path.GetTempPath() : temporaryPath;
                string file = null;
                // Tools.GetRandomFileName fills file with a new name inside folder, built from
                // name and the "tmp" extension.
                Tools.GetRandomFileName(folder, name, "tmp", ref file);
                // CreateNew throws if the file already exists; DeleteOnClose removes the file when
                // the stream is disposed in CloseStream.
                stream = new FileStream(file, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 65536, FileOptions.DeleteOnClose);
            }
            // Both wrappers use UTF-8 and leaveOpen true, so disposing them in CloseStream leaves
            // the stream for its own Dispose.
            writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
            reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
        }

        private void CloseStream()
        {
            // Writer is disposed before the stream so its buffered bytes are flushed first;
            // setting stream to null makes IsValid false again.
            if (stream != null)
            {
                writer.Dispose();
                reader.Dispose();
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// Offsets are the positions stored in CellData.pos or ShapeInfo.shapeText.pos, used with
        /// SeekOrigin.Begin.
        /// </summary>
        internal void Seek(long offset, SeekOrigin origin)
        {
            stream.Seek(offset, origin);
        }

        /// <summary>
        /// At a cell record, the first call gives the index into ViewData.attrInfo, and the second
        /// gives the text flag (1 when text pieces follow).
        /// </summary>
        internal void Read(ref int value)
        {
            value = reader.ReadInt32();
        }

        /// <summary>
        /// Reads the number of text pieces that follows.
        /// </summary>
        internal int GetTextInfoCount()
        {
            // The caller must fill an array of this length with TextInfo instances before
            // ReadTextInfo, which sets fields on the existing elements.
            return reader.ReadInt32();
        }

        internal void ReadTextInfo(TextInfo[] textInfos)
        {
            foreach (TextInfo textInfo in textInfos)
            {
                // Field order matches WriteTextInfo: text, a flag for a font name, the name if
                // flagged, point size, colour, style and underline.
                textInfo.text = reader.ReadString();
                textInfo.fontName = reader.ReadBoolean() ? reader.ReadString() : null;
                textInfo.fontPoint = reader.ReadDouble();
                textInfo.fontColor = reader.ReadInt32();
                textInfo.fontStyle = reader.ReadInt32();
                textInfo.fontULine = reader.ReadInt32();
            }
        }

        /// <summary>
        /// Writes a count followed by one entry per piece; a null text is written as an empty
        /// string, so it reads back as "" and not null.
        /// </summary>
        private void WriteTextInfo(List<TextInfo> textInfos)
        {
            writer.Write(textInfos.Count);
            foreach (TextInfo textInfo in textInfos)
            {
                writer.Write(textInfo.text ?? "");
                // The flag lets a null font name come back as null, so the view can tell a missing
                // name from an empty one.
                writer.Write(textInfo.fontName != null);
                if (textInfo.fontName != null)
                {
                    writer.Write(textInfo.fontName);
                }
                writer.Write(textInfo.fontPoint);
                writer.Write(textInfo.fontColor);
                writer.Write(textInfo.fontStyle);
                writer.Write(textInfo.fontULine);
            }
        }

        /// <summary>
        /// Ends the reading of the workbook; the view data and the data stream stay readable.
        /// </summary>
        internal void Close()
        {
            // Does not close the stream; the records stay readable until Dispose.
            if (writer != null)
            {
                writer.Flush();
            }
        }

        public void Dispose()
        {
            // Each ViewData is disposed before the list is cleared, and then the stream, and with
            // it any work file, is closed.
            if (!disposed)
            {
                foreach (ViewData data in viewData)
                {
                    data.Dispose();
                }
                viewData.Clear();
                CloseStream();
                disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Reads the workbook's sheets into ViewData; returns the number of sheets (0 when the
        /// book cannot be read). Xlsx books are read through XlsxCore, xls books through XlsCore.
        /// </summary>
        internal int SetViewData(string fileName)
        {
            // Old sheets are dropped even when the new file turns out to be missing or unreadable,
            // so a failed call leaves the list empty.
            foreach (ViewData data in viewData)
            {
                data.Dispose();
            }
            viewData.Clear();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return 0;
            }
            // The using block disposes the reader on every path, including the early return when
            // ReadBook fails.
            using (IBookReader core = ExcelFileType == ExcelFileType.Xls ? (IBookReader)new JalvoRia.Xls.XlsCore() : new XlsxCore(xlsxCoreKey))
            {
                // Must be set before ReadBook, because it affects how the book is read.
                core.DrawTextLinkMode = DrawTextLinkMode;
                // Any nonzero result counts as failure; in that case no new stream is opened.
                if (core.ReadBook(fileName) != 0)
                {
                    return 0;
                }
                OpenStream();
                int count = core.SheetCount;
                for (int sheet = 0; sheet < count; sheet++)
                {
                    // SheetNo selects the sheet that the following reader calls describe, so it
                    // must be set before ReadSheet runs.
                    core.SheetNo = sheet;
                    viewData.Add(ReadSheet(core, sheet));
                }
                core.CloseBook(false);
            }
            // Puts every record written by ReadSheet and ReadShapes into the stream before the
            // view starts reading.
            writer.Flush();
            return viewData.Count;
        }

        /// <summary>
        /// Builds one sheet's ViewData; all cell and text box records for the sheet are appended to
        /// the stream during this call.
        /// </summary>
        private ViewData ReadSheet(IBookReader core, int sheet)
        {
            ViewData vd = new ViewData();
            vd.sheetNo = sheet;
            vd.sheetName = core.SheetName;
            vd.isVisible = core.IsVisibleSheet;
            vd.isDspZeros = core.IsDspZeros;
            vd.area = allPages;

            // Paper, scale, orientation and resolution.
            int paperSize = -1, scale = -1, orientation = -1, resolution = 600;
            // Values that the reader leaves unchanged keep the defaults above: -1 for unknown and
            // 600 for the resolution.
            core.GetPageMode2(ref paperSize, ref scale, ref orientation, ref resolution);
            vd.paperKind = paperSize;
            vd.scale = scale;
            vd.orientation = orientation;
            vd.resolution = resolution;
            // Table size for a known paper number; any other number, such as -1, gives A4 at 2100
            // by 2970.
            vd.paperInfo = PaperOf(paperSize);
            int paperHeight = 0, paperWidth = 0;
            string paperName = "";
            core.GetPaperSize(ref paperHeight, ref paperWidth, ref paperName);
            // A positive width and height from the book replace the table size and mark the paper
            // as user defined.
            if (paperHeight > 0 && paperWidth > 0)
            {
                vd.paperInfo.Width = paperWidth;
                vd.paperInfo.Height = paperHeight;
                vd.userPaper = true;
            }
            if (!string.IsNullOrEmpty(paperName))
            {
                vd.paperInfo.PaperName = paperName;
            }
            vd.paperName = vd.paperInfo.PaperName;
            vd.paperWidthOrg = vd.paperInfo.Width;
            vd.paperHeightOrg = vd.paperInfo.Height;

            Rectangle margin = new Rectangle();
            short header = 0, footer = 0;
            core.GetMargin(ref margin, ref header, ref footer);
            vd.marginOrg = margin;
            // Header and footer distances are kept at ten times the value the reader returns; for
            // example, 8 becomes 80.
            vd.headerOrg = header * 10;
            vd.footerOrg = footer * 10;
            string headerString = null, footerString = null;
            bool alignWithMargins = true;
            core.GetHeaderFooter2(ref headerString, ref footerString, ref alignWithMargins);
            vd.headerString = headerString;
            vd.footerString = footerString;
            vd.alignWithMargins = alignWithMargins;
            int order = 0, center = 0;
            // The following mask keeps the two low bits of center, so 4 becomes 0, 5 becomes 1 and
            // 6 becomes 2.
            core.GetSheetMode(ref order, ref center);
            vd.order = order;
            // 4 is "not centred".
            vd.center = center & 3;
            vd.printAreas = core.GetPrintArea();
            vd.printTitle = core.GetPrintTitle();

            // Default font.
            vd.defFontName = core.DefaultFontName;
            // Name and point size are set before GetFont(0, ...) so that they stay the sheet
            // defaults if the reader leaves them unchanged.
            vd.defFontPoint = core.DefaultFontPoint;
            string fontName = vd.defFontName;
            double fontPoint = vd.defFontPoint;
            int fontColor = 0, fontStyle = 0, fontULine = 0;
            core.GetFont(0, ref fontName, ref fontPoint, ref fontColor, ref fontStyle, ref fontULine);
            vd.defFontColor = fontColor;
            vd.defFontStyle = fontStyle;
            vd.defFontULine = fontULine;

            int attrCount = 0, formatCount = 0, fontCount = 0;
            core.GetAttrCount(ref attrCount, ref formatCount, ref fontCount);
            vd.fontCount = fontCount;
            // List index equals font index, because cells later pick their font with attr.ifnt;
            // each entry starts with the default name and size.
            for (int i = 0; i < fontCount; i++)
            {
                FontInfo info = new FontInfo { fontName = vd.defFontName, fontPoint = vd.defFontPoint };
                core.GetFont(i, ref info.fontName, ref info.fontPoint, ref info.fontColor, ref info.fontStyle, ref info.fontULine);
                vd.fontInfo.Add(info);
            }
            // Has at least one entry, so the xfs[0] fallback used for out-of-range xf values
            // always exists, even when attrCount is 0.
            CellAttrInfo[] xfs = new CellAttrInfo[Math.Max(attrCount, 1)];
            for (int i = 0; i < xfs.Length; i++)
            {
                xfs[i] = new CellAttrInfo();
                core.GetAttr(i, ref xfs[i]);
            }
            // Fills vd.attrInfo as cells are read, creating one entry per distinct format
            // combination.
            AttrTable attrs = new AttrTable(vd);

            // A null result becomes an empty array so that MergeOf can loop over it without
            // checks.
            Rectangle[] merges = core.GetMergeCellScope() ?? new Rectangle[0];
            vd.mergeRectArray = merges;
            List<ConditionalFormatting> conditions = new List<ConditionalFormatting>();
            // Rules are collected only when conditional formats apply; null entries from the
            // reader are skipped, and Matched fills matchedFormattings.
            if (ApplyConditionalFormat)
            {
                int conditionCount = core.GetConditionalFormattingCount();
                for (int i = 0; i < conditionCount; i++)
                {
                    ConditionalFormatting formatting = core.GetConditionalFormatting(i);
                    if (formatting != null)
                    {
                        conditions.Add(formatting);
                    }
                }
                vd.conditionalFormattings = conditions.ToArray();
                vd.matchedFormattings = new Dictionary<Point, Formatting>();
            }

            // Cells, in row order (the view relies on it).
            Point limit = LimitCellPosition;
            // Last column and row in use; -1 means none, which gives zero-length width and height
            // arrays further down.
            int maxX = -1, maxY = -1;
            Dictionary<Point, int> cellXf = new Dictionary<Point, int>();
            int x = 0, y = 0, xf = 0, dataType = 0, intData = 0, next = 0;
            double number = 0;
            string text = null, formula = null;
            // The xfs of all cells first: a merged cell takes the borders of cells read after it.
            for (int offset = 0; ; offset = 1)
            {
                // Offset 0 starts again at the first cell and offset 1 moves to the next; next ==
                // -1 ends the pass, so the second loop reads the same cells again.
                core.GetReadBin(ref x, ref y, ref xf, ref text, ref dataType, ref number, ref intData, ref formula, offset, ref next);
                if (next == -1)
                {
                    break;
                }
                cellXf[new Point(x, y)] = xf;
            }
            // Second pass, which builds the cell records in the order the reader returns them.
            for (int offset = 0; ; offset = 1)
            {
                // Reset so that a cell the reader leaves without text or formula does not take the
                // values of the cell before it.
                text = null;
                formula = null;
                dataType = 0;
                core.GetReadBin(ref x, ref y, ref xf, ref text, ref dataType, ref number, ref intData, ref formula, offset, ref next);
                if (next == -1)
                {
                    break;
                }
                // Cells past the limit get no record and do not widen maxX or maxY.
                if ((limit.X >= 0 && x > limit.X) || (limit.Y >= 0 && y > limit.Y))
                {
                    continue;
                }
                cellXf[new Point(x, y)] = xf;
                // Only the top-left cell of a merge is drawn; for a merge from (2,3) to (4,5),
                // cell (3,3) is skipped, and (2,3) gets a record covering the whole merge.
                Rectangle merge = MergeOf(merges, x, y);
                if (!merge.IsEmpty && (merge.X != x || merge.Y != y))
                {
                    continue;
                }
                // Moves integer values into number so the sign, zero and format steps below all
                // work on a single field.
                if (dataType == 3)
                {
                    number = intData;
                }
                // A text cell with no text but with a formula is treated as type 2, so its number
                // is formatted instead of an empty string.
                if (dataType == 1 && string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(formula))
                {
                    dataType = 2;
                }
                CellData cell = new CellData();
                cell.type = dataType;
                // Rectangle holds start column, start row, end column and end row, so Width and
                // Height are end coordinates and not sizes; a single cell is (x, y, x, y).
                cell.start = merge.IsEmpty ? new Rectangle(x, y, x, y) : merge;
                cell.formula = formula;
                cell.isValidFormula = !string.IsNullOrEmpty(formula);
                // For numeric types: 0 when positive, 1 when zero, -1 when negative (so -2.5 gives
                // -1); always 0 for text.
                cell.sign = (short)(dataType >= 2 ? (number > 0 ? 0 : number == 0 ? 1 : -1) : 0);
                // An xf past the end of the table falls back to the first format.
                CellAttrInfo attr = xf < xfs.Length ? xfs[xf] : xfs[0];
                cell.fmt = core.GetFormat(attr.ifmt);

                List<TextInfo> pieces = new List<TextInfo>();
                // -1 means the number format supplied no colour, so the font's own colour is used.
                int color = -1;
                if (dataType != 0)
                {
                    string shown;
                    bool isDateTime = false;
                    // A zero is shown blank when the sheet hides zeros; blank text gives no piece
                    // and sets the text flag to 0.
                    if (dataType >= 2 && number == 0 && !vd.isDspZeros)
                    {
                        shown = "";
                    }
                    else
                    {
                        // Text is passed only for type 1; numeric types are formatted from number
                        // with the cell's format, and color receives any format colour.
                        shown = core.FormatCellData(dataType, dataType == 1 ? text : null, number, cell.fmt, attr.ifmt, true, ref color, ref isDateTime);
                    }
                    if (!string.IsNullOrEmpty(shown))
                    {
                        // A font index past the list uses a font with the sheet's default name and
                        // size.
                        FontInfo font = attr.ifnt < vd.fontInfo.Count ? vd.fontInfo[attr.ifnt] : new FontInfo { fontName = vd.defFontName, fontPoint = vd.defFontPoint };
                        pieces.Add(new TextInfo
                        {
                            text = shown,
                            fontName = font.fontName,
                            fontPoint = font.fontPoint,
                            fontColor = color != -1 ? color : font.fontColor,
                            fontStyle = font.fontStyle,
                            fontULine = font.fontULine
                        });
                    }
                }

                // General alignment: numbers to the right, text to the left.
                int horizontal = attr.alc == 0 && dataType >= 2 ? 3 : attr.alc;
                // Rules are checked at the merge's top-left cell; numeric cells pass their value,
                // and text cells pass only the text.
                CellAttrInfo conditional = ApplyConditionalFormat ? Matched(vd, conditions, cell.start.X, cell.start.Y, dataType >= 2 ? (double?)number : null, text) : null;
                // A matching rule with a nonzero colour recolours only the first text piece.
                if (conditional != null && conditional is Formatting && ((Formatting)conditional).rgb != 0 && pieces.Count > 0)
                {
                    pieces[0].fontColor = (int)((Formatting)conditional).rgb;
                }
                // Returns an index into vd.attrInfo; cells with the same xf, alignment, merge and
                // rule share one entry.
                int attrIndex = attrs.Get(xf, attr, horizontal, merge, merges, cellXf, xfs, conditional);

                // Position is taken just before the write, so a Seek to cell.pos lands on the
                // format index that Read returns first.
                cell.pos = stream.Position;
                writer.Write(attrIndex);
                writer.Write(pieces.Count > 0 ? 1 : 0);
                if (pieces.Count > 0)
                {
                    WriteTextInfo(pieces);
                }
                vd.cellData.Add(cell);
                // Width and Height are the end column and row, so a merge widens the range to its
                // far edge.
                maxX = Math.Max(maxX, cell.start.Width);
                maxY = Math.Max(maxY, cell.start.Height);
            }
            vd.dataCount = vd.cellData.Count;
            vd.attrCount = vd.attrInfo.Count;

            // Shapes can reach past the last cell, so they widen maxX and maxY as well.
            ReadShapes(core, vd, ref maxX, ref maxY);
            foreach (CanvasImage image in CanvasImages ?? new List<CanvasImage>())
            {
                if (image.sheetNo == sheet)
                {
                    vd.canvasImages.Add(image);
                    // Charts are measured by their chart position's end; other images use the
                    // larger of their start and end cells.
                    maxX = Math.Max(maxX, image.isChart ? image.chartPosition.ex : Math.Max(image.x, image.ex));
                    maxY = Math.Max(maxY, image.isChart ? image.chartPosition.ey : Math.Max(image.y, image.ey));
                }
            }
            if (PdfApplyPrintArea && vd.printAreas != null)
            {
                foreach (Rectangle area in vd.printAreas)
                {
                    // Print areas use the same start and end form; they count only when
                    // PdfApplyPrintArea is set.
                    maxX = Math.Max(maxX, Math.Max(area.X, area.Width));
                    maxY = Math.Max(maxY, Math.Max(area.Y, area.Height));
                }
            }
            // The limit caps the range even when shapes, images or print areas reach beyond it.
            if (limit.X >= 0)
            {
                maxX = Math.Min(maxX, limit.X);
            }
            if (limit.Y >= 0)
            {
                maxY = Math.Min(maxY, limit.Y);
            }

            // Counts are last index plus one; maxX 9 gives 10 columns, and -1 gives 0, which skips
            // the width and height calls.
            int columns = maxX + 1;
            int rows = maxY + 1;
            vd.widthOrg = new int[columns];
            vd.heightOrg = new int[rows];
            if (columns > 0)
            {
                core.GetColWidthEx(ref vd.widthOrg, columns);
            }
            if (rows > 0)
            {
                core.GetRowHeightEx(vd.heightOrg, rows);
            }

            // Page breaks; the view skips the last entry.
            int vCount = 0, hCount = 0;
            // The arrays are sized from the counts, and each list then ends with -1 after the real
            // breaks.
            core.GetBreakCount(ref vCount, ref hCount);
            int[] vBreaks = new int[vCount];
            int[] hBreaks = new int[hCount];
            core.GetVBreak(vBreaks, vCount);
            core.GetHBreak(hBreaks, hCount);
            vd.breakV.AddRange(vBreaks);
            vd.breakV.Add(-1);
            vd.breakH.AddRange(hBreaks);
            vd.breakH.Add(-1);
            vd.setPage = true;
            return vd;
        }

        /// <summary>
        /// Walks the table three entries at a time; with no match, it returns the A4 entry (number
        /// 9).
        /// </summary>
        private static PaperInfo PaperOf(int kind)
        {
            for (int i = 0; i < papers.Length; i += 3)
            {
                if (papers[i] == kind)
                {
                    // The name is the System.Drawing.Printing.PaperKind name for the number.
                    return new PaperInfo { Kind = kind, PaperName = ((System.Drawing.Printing.PaperKind)kind).ToString(), Width = papers[i + 1], Height = papers[i + 2] };
                }
            }
            return new PaperInfo { Kind = 9, PaperName = "A4", Width = 2100, Height = 2970 };
        }

        /// <summary>
        /// Returns the first merge containing the cell, with bounds inclusive and Width and Height
        /// read as end column and row; Rectangle.Empty when none does.
        /// </summary>
        private static Rectangle MergeOf(Rectangle[] merges, int x, int y)
        {
            foreach (Rectangle merge in merges)
            {
                if (x >= merge.X && x <= merge.Width && y >= merge.Y && y <= merge.Height)
                {
                    return merge;
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// The formatting of the first rule that holds for a cell: "cellIs" comparisons of the
        /// value with constant operands.
        /// </summary>
        private static Formatting Matched(ViewData vd, List<ConditionalFormatting> conditions, int x, int y, double? value, string text)
        {
            // Each formatting adds its rules at most once, because the inner loop stops at the
            // first range that contains the cell.
            List<ConditionalFormattingRule> rules = new List<ConditionalFormattingRule>();
            foreach (ConditionalFormatting formatting in conditions)
            {
                foreach (CellPosition position in formatting.cellPositions)
                {
                    if (x >= position.sx && x <= position.ex && y >= position.sy && y <= position.ey)
                    {
                        rules.AddRange(formatting.cfRules);
                        break;
                    }
                }
            }
            // Lower priority values are tried first, and the first rule that holds wins.
            rules.Sort((a, b) => a.priority.CompareTo(b.priority));
            foreach (ConditionalFormattingRule rule in rules)
            {
                // Only cellIs rules with a dxf and at least one operand are tested; every other
                // rule is skipped.
                if (rule.type != ST_CfType.GetIndex("cellIs") || rule.dxf == null || rule.formula == null || rule.formula.Length == 0)
                {
                    continue;
                }
                string op = ST_ConditionalFormattingOperatorType.GetName(rule._operator);
                // With a single operand, second stays 0; between and notBetween use min and max,
                // so between 10 and 5 matches 7.
                double first, second = 0;
                bool match;
                // Both operands must parse as invariant-culture numbers; a numeric cell with a
                // non-numeric operand falls through to the skip.
                if (value.HasValue && double.TryParse(rule.formula[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out first) &&
                    (rule.formula.Length < 2 || double.TryParse(rule.formula[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out second)))
                {
                    double v = value.Value;
                    switch (op)
                    {
                        case "lessThan": match = v < first; break;
                        case "lessThanOrEqual": match = v <= first; break;
                        case "equal": match = v == first; break;
                        case "notEqual": match = v != first; break;
                        case "greaterThanOrEqual": match = v >= first; break;
                        case "greaterThan": match = v > first; break;
                        case "between": match = v >= Math.Min(first, second) && v <= Math.Max(first, second); break;
                        case "notBetween": match = v < Math.Min(first, second) || v > Math.Max(first, second); break;
                        default: match = false; break;
                    }
                }
                else if (!value.HasValue && text != null && (op == "equal" || op == "notEqual"))
                {
                    // Text cells support only equal and notEqual; surrounding quotes are trimmed,
                    // so the operand "abc" in quotes matches the text abc.
                    match = (rule.formula[0].Trim('"') == text) == (op == "equal");
                }
                else
                {
                    continue;
                }
                if (match)
                {
                    // Recorded under the cell's top-left position so the view can find the rule
                    // that applied.
                    vd.matchedFormattings[new Point(x, y)] = rule.dxf;
                    return rule.dxf;
                }
            }
            return null;
        }

        /// <summary>
        /// The formats of a sheet's cells. An entry is the cell's xf with the general alignment
        /// worked out, and for a merged cell the borders of the cells on the merge's edges.
        /// </summary>
        private sealed class AttrTable
        {
            /// <summary>
            /// Owner of attrInfo; Get appends new entries to it.
            /// </summary>
            private readonly ViewData vd;
            /// <summary>
            /// Maps a combination key to its index in vd.attrInfo.
            /// </summary>
            private readonly Dictionary<string, int> index = new Dictionary<string, int>();

            internal AttrTable(ViewData vd)
            {
                this.vd = vd;
            }

            /// <summary>
            /// Key for xf 5 with right alignment and no merge or rule is "5|3"; a merge or rule
            /// makes the key longer, and so gives a separate entry.
            /// </summary>
            internal int Get(int xf, CellAttrInfo attr, int horizontal, Rectangle merge, Rectangle[] merges,
                Dictionary<Point, int> cellXf, CellAttrInfo[] xfs, CellAttrInfo conditional)
            {
                string key = xf + "|" + horizontal + (merge.IsEmpty ? "" : "|" + merge) + (conditional == null ? "" : "|c" + conditional.GetHashCode());
                int found;
                if (index.TryGetValue(key, out found))
                {
                    return found;
                }
                CellAttrInfo copy = new CellAttrInfo();
                // Copies every public field through reflection, so the table's own CellAttrInfo is
                // never changed.
                foreach (System.Reflection.FieldInfo field in typeof(CellAttrInfo).GetFields())
                {
                    field.SetValue(copy, field.GetValue(attr));
                }
                copy.alc = (short)horizontal;
                if (!merge.IsEmpty)
                {
                    // Bottom border is taken from the merge's bottom-left cell and the right
                    // border from its top-right cell; cellXf has every cell from the first pass.
                    CellAttrInfo bottom = At(cellXf, xfs, merge.X, merge.Height);
                    CellAttrInfo right = At(cellXf, xfs, merge.Width, merge.Y);
                    if (bottom != null)
                    {
                        copy.dgBottom = bottom.dgBottom;
                        copy.icvBottom = bottom.icvBottom;
                    }
                    if (right != null)
                    {
                        copy.dgRight = right.dgRight;
                        copy.icvRight = right.icvRight;
                    }
                }
                // A dxf fill with no pattern type (fls -1, its colour in icvBack) is a solid fill in
                // that colour; -1 with icvBack 0 is a rule without a fill.
                if (conditional != null && (conditional.fls > 0 || (conditional.fls < 0 && conditional.icvBack != 0)))
                {
                    // A positive pattern is kept, and -1 becomes 1 (solid).
                    copy.fls = conditional.fls > 0 ? conditional.fls : (short)1;
                    copy.icvFore = conditional.icvFore;
                    copy.icvBack = conditional.icvBack;
                }
                vd.attrInfo.Add(copy);
                index[key] = vd.attrInfo.Count - 1;
                return vd.attrInfo.Count - 1;
            }

            /// <summary>
            /// Returns null when no cell was read at that position or its xf is past the table; in
            /// that case the copy keeps its own border.
            /// </summary>
            private static CellAttrInfo At(Dictionary<Point, int> cellXf, CellAttrInfo[] xfs, int x, int y)
            {
                int xf;
                return cellXf.TryGetValue(new Point(x, y), out xf) && xf < xfs.Length ? xfs[xf] : null;
            }
        }

        /// <summary>
        /// Reads the sheet's shapes (those printed with the sheet) into shapeInfo, with the text
        /// of text boxes written to the data stream.
        /// </summary>
        private void ReadShapes(IBookReader core, ViewData vd, ref int maxX, ref int maxY)
        {
            // Only count is used; each shape is then fetched by index.
            int count = 0, pos = 0;
            core.GetShapeCount(ref count, ref pos);
            for (int i = 0; i < count; i++)
            {
                SHAPEDATA data = new SHAPEDATA();
                SHAPEPOSITION position = new SHAPEPOSITION();
                core.GetShapeData(i, ref data, ref position);
                // Shapes not printed with the sheet get no ShapeInfo and do not widen the drawn
                // range.
                if (!data.fPrintsWithSheet)
                {
                    continue;
                }
                ShapeInfo shape = new ShapeInfo();
                shape.name = data.name;
                shape.shapeType = data.shapeType;
                // The reader's angle is kept at ten times its value.
                shape.angle = data.angle * 10;
                shape.yellowPoint1 = data.yellowPoint1;
                shape.yellowPoint2 = data.yellowPoint2;
                // Same start and end form as cells: start column and row, end column and row;
                // rectRelative holds the offsets inside those cells.
                shape.rect = new Rectangle(position.sx, position.sy, position.ex, position.ey);
                shape.rectRelative = new Rectangle(position.sxh, position.syv, position.exh, position.eyv);
                shape.flipH = data.flipH;
                shape.flipV = data.flipV;
                if (data.isImage && data.image != null)
                {
                    shape.image = data.image;
                    // bMetafile decides whether the view treats the bytes as a metafile or a
                    // bitmap.
                    shape.imageType = data.bMetafile ? typeof(JalvoRia.Drawing.Imaging.Metafile) : typeof(JalvoRia.Drawing.Bitmap);
                }
                // Line width in EMU (12700 a point) to hundredths of a point; colours are 0x00BBGGRR.
                shape.shapeLine.width = data.lineColor == -1 ? 0 : data.lineWidth / 127;
                // A lineColor of -1 gives width 0; for example, 12700 EMU / 127 gives 100, which
                // is one point. Negative dash values become 0.
                shape.shapeLine.style = (uint)Math.Max(0, data.lineDash);
                shape.shapeLine.foreColor = ColorOf(data.lineColor, 255);
                shape.shapeLine.arrowStyleS = (byte)data.arrowStyleS;
                shape.shapeLine.arrowSizeS = (byte)data.arrowSizeS;
                shape.shapeLine.arrowStyleE = (byte)data.arrowStyleE;
                shape.shapeLine.arrowSizeE = (byte)data.arrowSizeE;
                shape.shapeFill.style = data.isNoFill ? 0u : 1u;
                // Half-transparent fills get alpha 128; all others are opaque.
                shape.shapeFill.foreColor = ColorOf(data.fillColor, data.isHalfCls ? 128 : 255);
                shape.shapeText.margin = data.textMargin;

                TEXTBOXINFO info = new TEXTBOXINFO();
                // Text is written only when the reader returns text box info with at least one
                // row; otherwise shapeText.pos keeps its default.
                if (data.isTextBox && core.GetTextBoxInfo(i, ref info) && info.row > 0)
                {
                    List<TextInfo> pieces = new List<TextInfo>();
                    for (int row = 0; row < info.row; row++)
                    {
                        for (int col = 0; col < info.col[row]; col++)
                        {
                            // Preset with the sheet's default colour so that a run the reader
                            // leaves without a colour uses it.
                            TEXTBOXDATA run = new TEXTBOXDATA { fontColor = vd.defFontColor };
                            core.GetTextBoxData(i, row, col, ref run);
                            pieces.Add(new TextInfo
                            {
                                text = run.text,
                                fontName = string.IsNullOrEmpty(run.fontName) ? null : run.fontName,
                                fontPoint = run.fontPoint,
                                fontColor = run.fontColor,
                                fontStyle = run.fontStyle,
                                fontULine = run.fontULine
                            });
                        }
                        // Lines are joined by appending a newline to the last piece so far; the
                        // last row gets none.
                        if (row + 1 < info.row && pieces.Count > 0)
                        {
                            pieces[pieces.Count - 1].text += "\n";
                        }
                    }
                    // Cell-style codes: 1 left, 2 centre, 3 right; 0 top, 1 centre, 2 bottom.
                    string align = ST_TextAlignType.GetName(info.alcH);
                    // "ctr" maps to 2 and "r" to 3; any other value maps to 1. For vertical
                    // anchors, "ctr" maps to 1, "b" to 2, and any other value to 0.
                    shape.shapeText.alcH = (byte)(align == "ctr" ? 2 : align == "r" ? 3 : 1);
                    string anchor = ST_TextAnchoringType.GetName(info.alcV);
                    shape.shapeText.alcV = (byte)(anchor == "ctr" ? 1 : anchor == "b" ? 2 : 0);
                    // Stored before WriteTextInfo, so a Seek there lands on the piece count that
                    // GetTextInfoCount reads.
                    shape.shapeText.pos = stream.Position;
                    WriteTextInfo(pieces);
                }
                vd.shapeInfo.Add(shape);
                maxX = Math.Max(maxX, Math.Max(shape.rect.X, shape.rect.Width));
                maxY = Math.Max(maxY, Math.Max(shape.rect.Y, shape.rect.Height));
            }
            vd.shapeCount = vd.shapeInfo.Count;
        }

        /// <summary>
        /// Splits 0x00BBGGRR into channels; 0x0000FF gives red 255, and 0xFF0000 gives blue 255.
        /// </summary>
        private static Color ColorOf(int bgr, int alpha)
        {
            return Color.FromArgb(alpha, bgr & 0xff, (bgr >> 8) & 0xff, (bgr >> 16) & 0xff);
        }
    }
}
