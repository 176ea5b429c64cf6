/*
 * Opens, creates and switches workbooks and works on sheets inside XlsxCore. It also sets page
 * breaks, page setup and cell format numbers, and answers position queries. Two fields are shared:
 * workBookInfo is the single default book slot, and xlsxBookInfo is the book every other member
 * acts on, together with its current xlsxSheetData. The plain Create/Read/Open methods fill
 * workBookInfo, refuse with ALREADY while it holds a book, and then make it current. The Ex
 * variants build a new XlsxBookInfo on each call and hand it back as an object, to be passed later
 * to SelectBook or CloseBookEx. Stream variants work on a temporary file name and store the output
 * stream on the book info; errors go through SetError, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using System.IO;

using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx
{
	public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// Places or removes page breaks at the current position from GetCurrentPos. A known column
        /// gives a column break and a known row gives a row break, so both can be set at once. The
        /// sheet calls receive the negation of the assigned value.
        /// </summary>
        public bool Break
        {
            set
            {
                if (!IsValid())
                    return;
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NOT_SHEET);
                    return;
                }
                // Both coordinates start at -1, so a coordinate that GetCurrentPos leaves unset
                // still reads as unknown below.
                int xPos = -1, yPos = -1;
                GetCurrentPos(xlsxBookInfo.xlsxBookData, ref xPos, ref yPos);
                // This is a position error only when neither coordinate was resolved; one known
                // coordinate is enough to place a break on that axis.
                if (xPos == -1 && yPos == -1)
                {
                    SetError(ErrorNo.CELL_POS);
                    return;
                }
                // A non-zero result from either sheet call counts as failure, and zero means
                // success.
                int error1 = 0;
                int error2 = 0;
                if (xPos != -1)
                {
                    error1 = xlsxBookInfo.xlsxSheetData.SetColBreak((int)xPos, !value);
                }
                if (yPos != -1)
                {
                    error2 = xlsxBookInfo.xlsxSheetData.SetRowBreak((int)yPos, !value);
                }
                // The sheet returns codes that are cast straight to ErrorNo. When both calls fail,
                // the row break's code is the one reported.
                if (error1 != 0 || error2 != 0)
                {
                    if (error2 != 0)
                    {
                        SetError((ErrorNo)error2);
                    }
                    else
                    {
                        SetError((ErrorNo)error1);
                    }
                }
            }
        }

        /// <summary>
        /// The getter reads one cell's internals value. The setter writes an XFNO value to each
        /// cell of the current designation, or to each position defined for a variable name.
        /// </summary>
        public int AttrNo
        {
            get
            {
                int attrNo = -1;
                if (!IsValid())
                    return attrNo;
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NOT_SHEET);
                    return attrNo;
                }
                // The getter parses cellString once and ignores nextCell and varName. Only the
                // top-left cell of the first area is read.
                string wkString = cellString;
                string nextCell = null;
                string varName = null;
                Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, wkString, ref nextCell, ref varName);
                if (rect.X == -1 || rect.Y == -1)
                {
                    SetError(ErrorNo.CELL_POS);
                    return attrNo;
                }
                // A cell with no entry in the sheet data comes back as null. That case sets
                // AUTO_SET_OPEN and returns -1.
                CT_c c = xlsxBookInfo.xlsxSheetData.worksheet.sheetData.SelectCell(rect.X, rect.Y);
                if (c == null)
                {
                    SetError(ErrorNo.AUTO_SET_OPEN);
                    return attrNo;
                }
                return c.internals;
            }
            set
            {
                if (!IsValid())
                    return;
                if (xlsxBookInfo.xlsxSheetData == null)
                {
                    SetError(ErrorNo.NOT_SHEET);
                    return;
                }

				// The attribute travels through the same WriteValue path as cell values, as an
				// XlsxCellValue tagged XFNO.
				XlsxCellValue attr = new XlsxCellValue();
                attr.valueType = XlsxCellValueType.XFNO;
                attr.xfno = value;
                string wkString = cellString;
                // These start empty rather than null. The loop takes any non-empty nextCell
                // returned by CellToPosition as the next designation to process.
                string nextCell = "";
                string varName = "";
                ErrorNo rno = ErrorNo.OK;
                do
                {
                    if (!String.IsNullOrEmpty(nextCell))
                        wkString = nextCell;
                    Rectangle rect = CellToPosition(xlsxBookInfo.xlsxBookData, wkString, ref nextCell, ref varName);

                    // When CellToPosition reports a variable name, the name's definitions are used
                    // instead of the rectangle's area. GetVarIndexPosition gives the index of the
                    // first definition and how many there are.
                    if (!String.IsNullOrEmpty(varName))
                    {
                        int varStrPos = -1;
                        int varCount = -1;
                        bool rb = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varName, ref varStrPos, ref varCount);
                        if (rb)
                        {
                            for (int i = 0; i < varCount; i++)
                            {
                                XlsxVarNameDef vd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varStrPos + i);
                                // Only definitions with a zero txtBoxId or a null txBody are
                                // written; the rest are skipped, and a skipped one is not an
                                // error.
                                if (vd.txtBoxId == 0 || vd.txBody == null)
                                {
                                    // Each definition is offset by the parsed rectangle origin.
                                    // For example, a definition at sx=2, sy=5 with rect.X=1 and
                                    // rect.Y=0 writes to column 3, row 5.
                                    rb = xlsxBookInfo.xlsxSheetData.WriteValue(vd.sx + (int)rect.X, vd.sy + (int)rect.Y, attr);
                                    if (!rb)
                                        break;
                                }
                            }
                        }
                        // A name that is not found also leaves rb false, so it is reported as
                        // READ_PRTED just like a failed write.
                        if (!rb)
                            rno = ErrorNo.READ_PRTED;
                        // varName is cleared so that a later pass cannot reuse this name if
                        // CellToPosition leaves the field untouched.
                        varName = "";
                    }
                    else
                    {
                        // Coordinates up to and including _MAX_COLUMN and _MAX_ROW are accepted.
                        // An out-of-range area returns right away, and areas already written in
                        // earlier passes stay written.
                        if (rect.X == -1 || rect.Y == -1 || rect.X > _MAX_COLUMN || rect.Y > _MAX_ROW)
                        {
                            SetError(ErrorNo.CELL_POS);
                            return;
                        }
                        // rect.Width and rect.Height hold the end column and end row, not sizes,
                        // and -1 means a single cell. For example, X=1, Y=2, Width=3, Height=-1
                        // writes (1,2), (2,2) and (3,2).
                        for (int y = (int)rect.Y; y <= (rect.Height == -1 ? rect.Y : (int)rect.Height); y++)
                        {
                            for (int x = (int)rect.X; x <= (rect.Width == -1 ? rect.X : (int)rect.Width); x++)
                            {
                                if (!xlsxBookInfo.xlsxSheetData.WriteValue(x, y, attr))
                                {
                                    rno = ErrorNo.READ_PRTED;
                                    break;
                                }
                            }
                            // Ends the outer loop as well after the first failed write, so the
                            // do-while condition then stops further areas.
                            if (rno != ErrorNo.OK)
                                break;
                        }
                    }
                } while (!String.IsNullOrEmpty(nextCell) && rno == ErrorNo.OK);

                // SetError is called even when every write succeeded, with ErrorNo.OK.
                SetError(rno);
            }
        }

        /// <summary>
        /// Public form of the position lookup. A failed lookup returns -1 in both coordinates. When
        /// IsValid fails, x and y keep the values the caller passed in.
        /// </summary>
        public void GetCurrentPos(ref int x, ref int y)
        {
            if (!IsValid())
            {
                return;
            }
            int px = 0;
            int py = 0;
            if (!GetCurrentPos(xlsxBookInfo.xlsxBookData, ref px, ref py))
            {
                x = y = -1;
                return;
            }
            x = px;
            y = py;
        }

        /// <summary>
        /// Adds up column widths from column sx until the total reaches width, and returns the
        /// column index after the last one added. For example, width 100 with columns of 56 each
        /// gives 56, then 112, and returns sx+2. Zero or negative width returns sx.
        /// </summary>
        public int GetEndPointX(int sx, double width)
        {
            if (!IsValid())
            {
                return -1;
            }
            double current = 0;
            int move = sx;
            while (current < width)
            {
                double wkW = 0;
                // The fallback runs only when GetColWidth fails and leaves a non-positive width.
                // Index -1 asks the sheet for its default. If that is still negative,
                // GetDefaultColWidth is divided by 256 to reach the same units.
                if (!xlsxBookInfo.xlsxSheetData.GetColWidth(move, ref wkW) && wkW <= 0.0)
                {
                    xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref wkW);
                    if (wkW < 0.0)
                    {
                        wkW = GetDefaultColWidth() / 256.0;
                    }
                }
                // Widths are in characters and are multiplied by GetDefCharWidth, so width must be
                // given in the units that method returns.
                double width1 = wkW * GetDefCharWidth();
                current += width1;
                move++;
            }
            return move;
        }

        /// <summary>
        /// Same walk as GetEndPointX, but over rows, and heights are converted before they are
        /// summed. For example, rows of 15 each give 20 per row after conversion, so a height of 50
        /// sums 20, 40, 60 and returns sy+3.
        /// </summary>
        public int GetEndPointY(int sy, double height)
        {
            if (!IsValid())
            {
                return -1;
            }
            double current = 0;
            int move = sy;
            while (current < height)
            {
                double wkH = 0;
                if (!xlsxBookInfo.xlsxSheetData.GetRowHeight(move, ref wkH) && wkH <= 0.0)
                {
                    // Unlike the column case there is no second fallback. Whatever the default
                    // lookup leaves in wkH is used.
                    xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref wkH);
                }
                double height2 = wkH * 96.0 / 72.0;  //72DPI -> 96DPI
                current += height2;
                move++;
            }
            return move;
        }

        #region XlsBook Ctrl function

        /// <summary>
        /// Uses the single default slot and refuses with ALREADY while it holds book data. The
        /// filled info becomes the current book even when res reports a failure.
        /// </summary>
        public int CreateBook(string fileName, int sheetMax, xlsxVersion fileVersion)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            InitBookInfo(workBookInfo);
            int res = CreateBook(fileName, sheetMax, fileVersion, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            return res;
        }

        /// <summary>
        /// The book is created under a temporary file name. The output stream is stored on the book
        /// info after creation, whatever res is.
        /// </summary>
        public int CreateBook(Stream outStream, int sheetMax, xlsxVersion fileVersion)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            string fileName = GetTemporaryFileName();
            InitBookInfo(workBookInfo);
            int res = CreateBook(fileName, sheetMax, fileVersion, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            xlsxBookInfo.outStream = outStream;
            return res;
        }

        /// <summary>
        /// Has no ALREADY check, because each call builds its own XlsxBookInfo; the local variable
        /// shadows the field. Several books can be open this way, and each stays reachable only
        /// through the returned bookInfo object.
        /// </summary>
        public int CreateBookEx(string fileName, int sheetMax, xlsxVersion fileVersion, out object bookInfo)
        {
            XlsxBookInfo workBookInfo = new XlsxBookInfo();
            InitBookInfo(workBookInfo);
            int res = CreateBook(fileName, sheetMax, fileVersion, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            bookInfo = workBookInfo;
            return res;
        }

        /// <summary>
        /// Stream form of CreateBookEx. It creates under a temporary name and attaches outStream to
        /// the new info before making that info current.
        /// </summary>
        public int CreateBookEx(Stream outStream, int sheetMax, xlsxVersion fileVersion, out object bookInfo)
        {
            string fileName = GetTemporaryFileName();
            XlsxBookInfo workBookInfo = new XlsxBookInfo();
            InitBookInfo(workBookInfo);
            int res = CreateBook(fileName, sheetMax, fileVersion, ref workBookInfo);
            workBookInfo.outStream = outStream;
            xlsxBookInfo = workBookInfo;
            bookInfo = workBookInfo;
            return res;
        }
        
		/// <summary>
		/// Reads an existing file into the default slot, with the same ALREADY guard and the same
		/// switch of the current book as CreateBook.
		/// </summary>
		public int ReadBook(string fileName)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            InitBookInfo(workBookInfo);
            int res = ReadBook(fileName, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            return res;
        }

        /// <summary>
        /// Reads into a new book info with no ALREADY check. The result becomes current and is
        /// returned through bookInfo.
        /// </summary>
        public int ReadBookEx(string fileName, out object bookInfo)
        {
            XlsxBookInfo wb = new XlsxBookInfo();
            InitBookInfo(wb);
            int res = ReadBook(fileName, ref wb);
            xlsxBookInfo = wb;
            bookInfo = wb;
            return res;
        }

		/// <summary>
		/// Overloads that take no password forward null as the password.
		/// </summary>
		public int OpenBook(string fileName, string templateName)
        {
			return OpenBook(fileName, templateName, null);
        }

        /// <summary>
        /// Opens fileName using templateName as the template, in the default slot. The new book
        /// becomes current even if OpenBook fails.
        /// </summary>
        public int OpenBook(string fileName, string templateName, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            InitBookInfo(workBookInfo);
            int res = OpenBook(fileName, templateName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            return res;
        }

        public int OpenBook(Stream outStream, string templateName)
        {
			return OpenBook(outStream, templateName, null);
        }

        /// <summary>
        /// Output goes to a temporary file name, and outStream is recorded on the default book info
        /// after the open.
        /// </summary>
        public int OpenBook(Stream outStream, string templateName, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            string fileName = GetTemporaryFileName();
            InitBookInfo(workBookInfo);
            int res = OpenBook(fileName, templateName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            xlsxBookInfo.outStream = outStream;
            return res;
        }

        public int OpenBookEx(string fileName, string templateName, out object bookInfo)
        {
			return OpenBookEx(fileName, templateName, null, out bookInfo);
        }

        /// <summary>
        /// Opens into a new book info with no ALREADY check and returns it through bookInfo.
        /// </summary>
        public int OpenBookEx(string fileName, string templateName, string password, out object bookInfo)
        {
            XlsxBookInfo workBookInfo = new XlsxBookInfo();
            InitBookInfo(workBookInfo);
            int res = OpenBook(fileName, templateName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            bookInfo = workBookInfo;
            return res;
        }

        public int OpenBookEx(Stream outStream, string templateName, out object bookInfo)
        {
			return OpenBookEx(outStream, templateName, null, out bookInfo);
        }

        /// <summary>
        /// Stream form of OpenBookEx, with a temporary working file name and outStream attached to
        /// the new info.
        /// </summary>
        public int OpenBookEx(Stream outStream, string templateName, string password, out object bookInfo)
        {
            string fileName = GetTemporaryFileName();
            XlsxBookInfo workBookInfo = new XlsxBookInfo();
            InitBookInfo(workBookInfo);
            int res = OpenBook(fileName, templateName, password, ref workBookInfo);
            workBookInfo.outStream = outStream;
            xlsxBookInfo = workBookInfo;
            bookInfo = workBookInfo;
            return res;
        }

        public int OpenBookEmbed(string fileName, byte[] bytes)
        {
            return OpenBookEmbed(fileName, bytes, null);
        }

        /// <summary>
        /// The template arrives as bytes and is first written to its own temporary file, which then
        /// serves as the template path. A write failure gives ERROR_UNKNOWN, and no book state has
        /// been touched at that point.
        /// </summary>
        public int OpenBookEmbed(string fileName, byte[] bytes, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            // The null check comes before any temporary file is created.
            if (bytes == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            try
            {
                using (FileStream stream = new FileStream(embedName, FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
            }
            catch (Exception)
            {
                SetError(ErrorNo.ERROR_UNKNOWN);
                return -1;
            }
            // embedName is set after InitBookInfo and before OpenBook, so the book info records
            // the template file that is being opened.
            InitBookInfo(workBookInfo);
            workBookInfo.embedName = embedName;
            int res = OpenBook(fileName, workBookInfo.embedName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            return res;
        }

        public int OpenBookEmbed(string fileName, Stream templateStream)
        {
            return OpenBookEmbed(fileName, templateStream, null);
        }

        /// <summary>
        /// Same as the byte overload, but the template bytes come from a stream.
        /// </summary>
        public int OpenBookEmbed(string fileName, Stream templateStream, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            if (templateStream == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                // Allocates the stream's full Length and issues one Read from the current
                // position. The position is then restored, so the caller's stream is left where it
                // was.
                long pos = templateStream.Position;
                byte[] bytes = new byte[templateStream.Length];
                templateStream.Read(bytes, 0, (int)templateStream.Length);
                templateStream.Seek(pos, SeekOrigin.Begin);
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            InitBookInfo(workBookInfo);
            workBookInfo.embedName = embedName;
            int res = OpenBook(fileName, workBookInfo.embedName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            return res;
        }
        
        public int OpenBookEmbed(Stream outStream, byte[] bytes)
        {
            return OpenBookEmbed(outStream, bytes, null);
        }

        /// <summary>
        /// Uses two separate temporary files: embedName holds the template bytes and fileName is
        /// the working output. outStream is attached to the book info after the open.
        /// </summary>
        public int OpenBookEmbed(Stream outStream, byte[] bytes, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            if (bytes == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            string fileName = GetTemporaryFileName();
            InitBookInfo(workBookInfo);
            workBookInfo.embedName = embedName;
            int res = OpenBook(fileName, workBookInfo.embedName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            xlsxBookInfo.outStream = outStream;
            return res;
        }

        public int OpenBookEmbed(Stream outStream, Stream templateStream)
        {
            return OpenBookEmbed(outStream, templateStream, null);
        }

        /// <summary>
        /// Stream-template form of the output-stream overload. It copies the template the same way,
        /// with the position restored, then opens under a second temporary name.
        /// </summary>
        public int OpenBookEmbed(Stream outStream, Stream templateStream, string password)
        {
            if (workBookInfo.xlsxBookData != null)
            {
                SetError(ErrorNo.ALREADY);
                return -1;
            }
            if (templateStream == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                long pos = templateStream.Position;
                byte[] bytes = new byte[templateStream.Length];
                templateStream.Read(bytes, 0, (int)templateStream.Length);
                templateStream.Seek(pos, SeekOrigin.Begin);
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            string fileName = GetTemporaryFileName();
            InitBookInfo(workBookInfo);
            workBookInfo.embedName = embedName;
            int res = OpenBook(fileName, workBookInfo.embedName, password, ref workBookInfo);
            xlsxBookInfo = workBookInfo;
            xlsxBookInfo.outStream = outStream;
            return res;
        }

        public int OpenBookEmbedEx(string fileName, byte[] bytes, out object bookInfo)
        {
            return OpenBookEmbedEx(fileName, bytes, null, out bookInfo);
        }

        /// <summary>
        /// bookInfo is set to null first so the out parameter has a value on every early return.
        /// Like the other Ex forms, it skips the ALREADY check and uses a new book info.
        /// </summary>
        public int OpenBookEmbedEx(string fileName, byte[] bytes, string password, out object bookInfo)
        {
            bookInfo = null;
            if (bytes == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            XlsxBookInfo wb = new XlsxBookInfo();
            InitBookInfo(wb);
            wb.embedName = embedName;
            int res = OpenBook(fileName, wb.embedName, password, ref wb);
            xlsxBookInfo = wb;
            bookInfo = wb;
            return res;
        }
        public int OpenBookEmbedEx(string fileName, Stream templateStream, out object bookInfo)
        {
            return OpenBookEmbedEx(fileName, templateStream, null, out bookInfo);
        }

        /// <summary>
        /// Ex form with a stream template. The stream is copied to a temporary file and its
        /// position restored before the open.
        /// </summary>
        public int OpenBookEmbedEx(string fileName, Stream templateStream, string password, out object bookInfo)
        {
            bookInfo = null;
            if (templateStream == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                long pos = templateStream.Position;
                byte[] bytes = new byte[templateStream.Length];
                templateStream.Read(bytes, 0, (int)templateStream.Length);
                templateStream.Seek(pos, SeekOrigin.Begin);
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            XlsxBookInfo wb = new XlsxBookInfo();
            InitBookInfo(wb);
            wb.embedName = embedName;
            int res = OpenBook(fileName, wb.embedName, password, ref wb);
            xlsxBookInfo = wb;
            bookInfo = wb;
            return res;
        }

        public int OpenBookEmbedEx(Stream outStream, byte[] bytes, out object bookInfo)
        {
            return OpenBookEmbedEx(outStream, bytes, null, out bookInfo);
        }

        /// <summary>
        /// Ex form with an output stream and template bytes. There are two temporary names, and
        /// outStream is attached to the new info before it is returned.
        /// </summary>
        public int OpenBookEmbedEx(Stream outStream, byte[] bytes, string password, out object bookInfo)
        {
            bookInfo = null;
            if (bytes == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            string fileName = GetTemporaryFileName();
            XlsxBookInfo wb = new XlsxBookInfo();
            InitBookInfo(wb);
            wb.embedName = embedName;
            int res = OpenBook(fileName, wb.embedName, password, ref wb);
            wb.outStream = outStream;
            xlsxBookInfo = wb;
            bookInfo = wb;
            return res;
        }
        public int OpenBookEmbedEx(Stream outStream, Stream templateStream, out object bookInfo)
        {
            return OpenBookEmbedEx(outStream, templateStream, null, out bookInfo);
        }

        /// <summary>
        /// Ex form with both an output stream and a template stream. It combines the stream copy
        /// with the second temporary working name.
        /// </summary>
        public int OpenBookEmbedEx(Stream outStream, Stream templateStream, string password, out object bookInfo)
        {
            bookInfo = null;
            if (templateStream == null)
            {
                SetError(ErrorNo.NULLPTR);
                return -1;
            }
            string embedName = GetTemporaryFileName();
            {
                long pos = templateStream.Position;
                byte[] bytes = new byte[templateStream.Length];
                templateStream.Read(bytes, 0, (int)templateStream.Length);
                templateStream.Seek(pos, SeekOrigin.Begin);
                try
                {
                    using (FileStream stream = new FileStream(embedName, FileMode.Create))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    SetError(ErrorNo.ERROR_UNKNOWN);
                    return -1;
                }
            }
            string fileName = GetTemporaryFileName();
            XlsxBookInfo wb = new XlsxBookInfo();
            InitBookInfo(wb);
            wb.embedName = embedName;
            int res = OpenBook(fileName, wb.embedName, password, ref wb);
            wb.outStream = outStream;
            xlsxBookInfo = wb;
            bookInfo = wb;
            return res;
        }

		/// <summary>
		/// Closes the book held in the default slot and passes closeMode through unchanged.
		/// </summary>
		public void CloseBook(bool closeMode)
        {
            CloseBook(closeMode, workBookInfo);
        }

        /// <summary>
        /// The object must be an XlsxBookInfo returned by one of the Ex methods. Any other type
        /// fails at the cast with InvalidCastException.
        /// </summary>
        public void CloseBookEx(bool closeMode, object bookInfo)
        {
            CloseBook(closeMode, (XlsxBookInfo)bookInfo);
        }

        /// <summary>
        /// Null selects the default slot, which fails with NOT_BOOK only if the field itself is
        /// null. Any other object is cast to XlsxBookInfo and becomes current.
        /// </summary>
        public void SelectBook(object bookInfo)
        {
            if (bookInfo == null)
            {
                if (workBookInfo == null)
                {
                    SetError(ErrorNo.NOT_BOOK);
                    return;
                }
                xlsxBookInfo = workBookInfo;
                return;
            }
            xlsxBookInfo = (XlsxBookInfo)bookInfo;
        }
        #endregion

        #region Sheet Ctrl
        /// <summary>
        /// Negative arguments are replaced by defaults before the sheet check: paper 9, scale 100,
        /// and 13 for each margin. Orientation is passed through unchanged.
        /// </summary>
        public void PageMode(int pageMode, int scale, int orientation,  int headerMargin, int footerMargin)
        {
            if (!IsValid())
                return;
            if (pageMode < 0) pageMode = 9;     //A4
            if (scale < 0) scale = 100;
            if (headerMargin < 0) headerMargin = 13;
            if (footerMargin < 0) footerMargin = 13;
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return;
            }
            // The fourth argument to SetPageSetup is always 0 here.
            if (!xlsxBookInfo.xlsxSheetData.SetPageSetup(pageMode, scale, orientation, 0))
            {
                SetError(ErrorNo.READ_PRTED);
                return;
            }
            // The header and footer margins are divided by 25.4, so 13 becomes about 0.512. The
            // other four margin arguments are passed as -1.
            if(!xlsxBookInfo.xlsxSheetData.SetPageMargins(-1,-1,-1,-1, headerMargin/25.4, footerMargin/25.4))
            {
                SetError(ErrorNo.READ_PRTED);
                return;
            }
        }

        /// <summary>
        /// Adds sheetCount new sheets. A negative position becomes -1 and is passed as -1 for every
        /// sheet. Otherwise the positions step up from insertPosition so the new sheets keep their
        /// order. A position beyond the sheet count is clamped to it.
        /// </summary>
        public void AddSheet(int sheetCount, int insertPosition)
        {
            if (!IsValid())
                return;
            if (sheetCount <= 0)
            {
                SetError(ErrorNo.INV_PARM);
                return;
            }
            if (insertPosition < 0)
                insertPosition = -1;
            // For example, with 3 sheets, insertPosition 10 and sheetCount 2, the position becomes
            // 3 and the sheets are inserted at 3 and 4.
            if (xlsxBookInfo.xlsxBookData.GetSheetCount() < insertPosition)
                insertPosition = xlsxBookInfo.xlsxBookData.GetSheetCount();

            ErrorNo rno = ErrorNo.OK;
            // readError holds the success result of CreateNewSheet. A false value stops the loop
            // and is reported as READ_PRTED, and sheets added before that remain.
            bool readError = false;
            for (int i = 0; i < sheetCount; i++)
            {
                readError = xlsxBookInfo.xlsxBookData.CreateNewSheet(null, insertPosition == -1 ? insertPosition : insertPosition + i, null);
                if (!readError)
                    break;
            }
            if (!readError)
                rno = ErrorNo.READ_PRTED;
            SetError(rno);
        }

        /// <summary>
        /// Deletes deleteCount sheets starting at sheetNo, then reselects the current sheet. The
        /// range check runs before a non-positive count is raised to 1.
        /// </summary>
        public void DeleteSheet(int sheetNo, int deleteCount)
        {
            if (!IsValid())
                return;
            int sc = xlsxBookInfo.xlsxBookData.GetSheetCount();
            if (sheetNo < 0 || sheetNo >= sc)
            {
                SetError(ErrorNo.NOT_SHEET);
                return;
            }
            // Rejects a count equal to the whole sheet count, or one that runs past the end. For
            // example, with sc=5, sheetNo 3 with count 2 passes, but count 3 is rejected.
            if (sc == deleteCount || sheetNo + deleteCount > sc)
            {
                SetError(ErrorNo.INV_PARM);
                return;
            }
            if (deleteCount <= 0)
                deleteCount = 1;
            deleteCount = Math.Min(sc - (int)sheetNo, deleteCount);

            ErrorNo rno = ErrorNo.OK;
            // Each deletion removes the sheet at sheetNo, so the next sheet moves into that index
            // and is deleted on the following pass. The index advances only when nothing is found
            // there.
            for (int i = 0; i < deleteCount; i++)
            {
                if (xlsxBookInfo.xlsxBookData.SelectSheet((int)sheetNo) == null) //指定シートなし
                {
                    sheetNo++;
                    continue;
                }
                if (!xlsxBookInfo.xlsxBookData.DeleteSheet((int)sheetNo, 1))
                {
                    rno = ErrorNo.INV_PARM;
                    break;
                }
            }
            // Uses the original count sc. In the example above (sc 5, deleting 2), a current index
            // of 3 or more moves to 2, and index 0 is the fallback if that cannot be selected.
            if (xlsxBookInfo.sheetNo >= sc - deleteCount)
            {
                xlsxBookInfo.sheetNo = sc - deleteCount - 1;
                XlsxSheetData sd = xlsxBookInfo.xlsxBookData.SelectSheet(xlsxBookInfo.sheetNo);
                if (sd == null)
                {
                    xlsxBookInfo.sheetNo = 0;
                    sd = xlsxBookInfo.xlsxBookData.SelectSheet(xlsxBookInfo.sheetNo);
                }
                xlsxBookInfo.xlsxSheetData = sd;
            }
            else
            {
                // The cached sheet data is fetched again in both branches, so it matches the index
                // after the deletion.
                xlsxBookInfo.xlsxSheetData = xlsxBookInfo.xlsxBookData.SelectSheet(xlsxBookInfo.sheetNo);
            }
            SetError(rno);
        }

        /// <summary>
        /// Copies a sheet by index, passing its name to the book data. Not allowed in RefXpath
        /// stream mode. An empty sheetName passes null as the new name, and any copy failure is
        /// reported as GEN_SHEET.
        /// </summary>
        public void CopySheet(int sheetNo, int insertPosition, string sheetName)
        {
            if (!IsValid())
                return;
            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return;
            }
            if (sheetNo < 0)
            {
                SetError(ErrorNo.INV_PARM);
                return;
            }
            XlsxSheetData sd = xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
            if (sd == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return;
            }
            ErrorNo rno = ErrorNo.OK;
            string srcName = sd.GetSheetName();
            if (String.IsNullOrEmpty(sheetName))
            {
                if (!xlsxBookInfo.xlsxBookData.CopySheet(srcName, null, insertPosition))
                {
                    rno = ErrorNo.GEN_SHEET;
                }
                SetError(rno);
                return;
            }
            // Names longer than 31 characters are rejected before the copy, which matches the
            // Excel limit on sheet names.
            if (sheetName.Length > 31) //シート名が31文字オーバー
            {
                SetError(ErrorNo.INV_PARM);
                return;
            }
            if (!xlsxBookInfo.xlsxBookData.CopySheet(srcName, sheetName, insertPosition))
            {
                rno = ErrorNo.GEN_SHEET;
            }
            SetError(rno);
        }

        /// <summary>
        /// Returns an empty string, not null, when the book is invalid or the index selects no
        /// sheet.
        /// </summary>
        public string SheetName2(int sheetNo)
        {
            if (!IsValid())
                return "";
            XlsxSheetData sd = xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
            if (sd == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return "";
            }
            return sd.GetSheetName();
        }

        /// <summary>
        /// Compares names case-insensitively across sheetDataList and returns the first matching
        /// index. A miss returns -1 without SetError, and so do empty or over-31-character names.
        /// </summary>
        public int SheetNo2(string sheetName)
        {
            if (!IsValid())
                return -1;
            if (string.IsNullOrEmpty(sheetName))
                return -1;
            if (sheetName.Length > 31)
                return -1;
            int sc = xlsxBookInfo.xlsxBookData.GetSheetCount();
            for (int i = 0; i < sc; i++)
            {
                XlsxSheetData xd = xlsxBookInfo.xlsxBookData.sheetDataList[i];
                if (xd == null)
                    continue;
                string wkName = xd.GetSheetName();
                if (String.Compare(wkName, sheetName, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Asks the sheet for its last position with the third flag true. For EndPoint, a second
        /// call with the fourth flag true follows, taking the first call's results through the ref
        /// arguments.
        /// </summary>
        public Point MaxData(MaxEndPoint maxEndPoint)
        {
            if (!IsValid())
                return new Point(-1, -1);
            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return new Point(-1, -1);
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return new Point(-1, -1);
            }
            int xPos = 0;
            int yPos = 0;
            bool rb = xlsxBookInfo.xlsxSheetData.GetLastPos(ref xPos, ref yPos, true, false);
            if (!rb)
            {
                SetError(ErrorNo.AUTO_SET_OPEN);
                return new Point(-1, -1);
            }
            if (maxEndPoint == MaxEndPoint.EndPoint)
            {
                rb = xlsxBookInfo.xlsxSheetData.GetLastPos(ref xPos, ref yPos, true, true);
                if (!rb)
                {
                    SetError(ErrorNo.AUTO_SET_OPEN);
                    return new Point(-1, -1);
                }
            }
            return new Point(xPos, yPos);
        }

        /// <summary>
        /// Same sequence as MaxData, except the third GetLastPos flag is false in both calls.
        /// </summary>
        public Point MaxArea(MaxEndPoint maxEndPoint)
        {
            if (!IsValid())
                return new Point(-1, -1);
            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return new Point(-1, -1);
            }

            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return new Point(-1, -1);
            }
            int xPos = 0;
            int yPos = 0;
            bool rb = xlsxBookInfo.xlsxSheetData.GetLastPos(ref xPos, ref yPos, false, false);
            if (!rb)
            {
                SetError(ErrorNo.AUTO_SET_OPEN);
                return new Point(-1, -1);
            }
            if (maxEndPoint == MaxEndPoint.EndPoint)
            {
                rb = xlsxBookInfo.xlsxSheetData.GetLastPos(ref xPos, ref yPos, false, true);
                if (!rb)
                {
                    SetError(ErrorNo.AUTO_SET_OPEN);
                    return new Point(-1, -1);
                }
            }
            return new Point(xPos,yPos);
        }

        /// <summary>
        /// index is zero-based among the name's definitions. For example, a name with 3 definitions
        /// accepts 0 to 2, and 3 gives NOT_FIND. The definition's own sx and sy are returned,
        /// without the offset that the AttrNo setter adds.
        /// </summary>
        public Point VarNamePos(string varName, int index)
        {
            if (!IsValid())
                return new Point(-1, -1);
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return new Point(-1, -1);
            }
            int varStrPos = -1;
            int varCount = -1;
            bool rb = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varName, ref varStrPos, ref varCount);
            if (!rb || varCount == 0 || varCount <= index || index < 0)
            {
                SetError(ErrorNo.NOT_FIND);
                return new Point(-1, -1);
            }
            XlsxVarNameDef vd = xlsxBookInfo.xlsxSheetData.GetVarNameDef(varStrPos + index);
            if (vd == null)
            {
                SetError(ErrorNo.NOT_FIND);
                return new Point(-1, -1);
            }
            return new Point(vd.sx, vd.sy);
        }
        
        /// <summary>
        /// Looks up a defined name in the current sheet's scope first, then with localSheetId -1.
        /// The name's formula is parsed, and its first address is returned only if that address is
        /// on the current sheet. Only the top-left corner is returned.
        /// </summary>
        public Point NamePos(string cellName)
        {
            if (!IsValid())
                return new Point(-1, -1);
            if (string.IsNullOrEmpty(cellName))
                return new Point(-1, -1);
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return new Point(-1, -1);
            }
            DefinedNameKey key = new DefinedNameKey();
            key.name = cellName;
            key.createMode = false;
            key.localSheetId = xlsxBookInfo.sheetNo;
            do
            {
                int nm = xlsxBookInfo.xlsxBookData.SearchDefinedNameNo(key);
                if (nm >= 0)
                {
                    CT_definedName dn = xlsxBookInfo.xlsxBookData.GetDefinedName(nm);
                    if (dn != null)
                    {
                        int sheetId = 1;
                        int sx=-1;
                        int sy=-1;
                        int ex=-1;
                        int ey=-1;
                        FormulaCtrl fc = new FormulaCtrl();
                        fc.AnalysString(dn.nodeValue, null, xlsxBookInfo.xlsxBookData);
                        bool rb = fc.GetFirstAddress(ref sheetId, ref sx, ref sy, ref ex, ref ey);
                        int sheetNo = -1;
                        // If the sheetId attribute does not parse, TryParse leaves sheetNo at 0,
                        // and the compare uses that.
                        int.TryParse(xlsxBookInfo.xlsxSheetData.sheet.sheetId.value, out sheetNo);
                        if (rb && sheetNo == sheetId)
                        {
                            return new Point(sx, sy);

                        }
                    }
                }
                // The loop runs at most twice. A local miss, or a match that points at another
                // sheet, falls through to the search with localSheetId -1.
                if (key.localSheetId == -1)
                    break;
                key.localSheetId = -1;

            } while (true);
            return new Point(-1, -1);
        }
        /// <summary>
        /// True only when the name has at least one definition on the current sheet. An empty name
        /// returns false without calling SetError.
        /// </summary>
        public bool VarCheck(string varName)
        {
            if (!IsValid())
                return false;
            if (String.IsNullOrEmpty(varName))
                return false;

            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return false;
            }
            if (xlsxBookInfo.xlsxSheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return false;
            }
            int varStrPos = -1;
            int varCount = -1;
            bool rb = xlsxBookInfo.xlsxSheetData.GetVarIndexPosition(varName, ref varStrPos, ref varCount);
            if (!rb || varCount == 0)
            {
                return false;
            }
            return true;
        }

        public int VarNameCount()
        {
            return VarNameCount(xlsxBookInfo.sheetNo);
        }
        
        /// <summary>
        /// Counts the entries in the selected sheet's varName search table, or returns 0 with an
        /// error.
        /// </summary>
        public int VarNameCount(int sheetNo)
        {
            if (!IsValid())
                return 0;

            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return 0;
            }

            XlsxSheetData sheetData = xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
            if (sheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return 0;
            }
            return sheetData.varName.searchTable.Count;

        }
        
        public CellPosition[] GetVarNames()
        {
            return GetVarNames(xlsxBookInfo.sheetNo);
        }
        
        /// <summary>
        /// Returns null instead of an empty array when the sheet has no entries. Otherwise each
        /// search-table entry becomes a CellPosition at its sx and sy, carrying its name, in table
        /// order.
        /// </summary>
        public CellPosition[] GetVarNames(int sheetNo)
        {
            if (!IsValid())
                return null;

            if (streamMode == StreamMode.RefXpath)
            {
                SetError(ErrorNo.STREAM_MODE);
                return null;
            }

            XlsxSheetData sheetData = xlsxBookInfo.xlsxBookData.SelectSheet(sheetNo);
            if (sheetData == null)
            {
                SetError(ErrorNo.NOT_SHEET);
                return null;
            }
            int varCount = sheetData.varName.searchTable.Count;
            if (varCount == 0)
            {
                return null;
            }

            List<CellPosition> cpList = new List<CellPosition>();
            for (int i = 0; i < varCount; i++)
            {
                XlsxVarNameDef vd = sheetData.varName.searchTable[i];
                CellPosition cp = new CellPosition(vd.sx, vd.sy);
                cp.VarName = vd.name;
                cpList.Add(cp);
            }
            return cpList.ToArray();
        }
        #endregion

    }
}
