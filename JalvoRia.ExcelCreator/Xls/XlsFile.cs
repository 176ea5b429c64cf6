/*
 * Converts between an in-memory XlsBookInfo model and the BIFF8 record stream named Workbook
 * inside an OLE compound file. Writing gathers the distinct cell strings into a shared string
 * table and emits the global records. It then emits each sheet's records and rewrites the globals,
 * so each BOUNDSHEET carries the stream offset of its sheet. Reading walks the global records,
 * collecting fonts, formats, XFs, names and shared strings, and remembers each worksheet's offset.
 * It then parses every sheet from that offset, keeping records it does not interpret as raw
 * XlsRecord lists so they can be written back. The RK, string and SST helpers serve both
 * directions, so the byte layouts the writer produces are the ones the reader expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xls
{
	/// <summary>
	/// Reads and writes the BIFF8 "Workbook" stream of an xls file inside an OLE compound file.
	/// Writing makes the book from the model in XlsBookInfo; reading fills that model.
	/// </summary>
	internal static class XlsFile
	{
		/// <summary>
		/// Record type ids. Each record in the stream is a 2-byte id, a 2-byte data length and that
		/// many data bytes, all little-endian, as WriteList writes them and ReadWorkbookStream
		/// parses them.
		/// </summary>
		internal const ushort BOF = 0x0809, EOF = 0x000A, CODEPAGE = 0x0042, WINDOW1 = 0x003D, DATEMODE = 0x0022;
		internal const ushort FONT = 0x0031, FORMAT = 0x041E, XF = 0x00E0, STYLE = 0x0293, PALETTE = 0x0092;
		internal const ushort BOUNDSHEET = 0x0085, SST = 0x00FC, EXTSST = 0x00FF, CONTINUE = 0x003C, FILEPASS = 0x002F;
		internal const ushort SUPBOOK = 0x01AE, EXTERNSHEET = 0x0017, NAME = 0x0018;
		internal const ushort DIMENSIONS = 0x0200, ROW = 0x0208, LABELSST = 0x00FD, LABEL = 0x0204, RSTRING = 0x00D6;
		internal const ushort NUMBER = 0x0203, RK = 0x027E, MULRK = 0x00BD, BLANK = 0x0201, MULBLANK = 0x00BE;
		internal const ushort BOOLERR = 0x0205, FORMULA = 0x0006, STRING = 0x0207, SHRFMLA = 0x04BC, ARRAY = 0x0221, TABLE = 0x0236;
		internal const ushort WINDOW2 = 0x023E, SCL = 0x00A0, HEADER = 0x0014, FOOTER = 0x0015, HCENTER = 0x0083, VCENTER = 0x0084;
		internal const ushort LEFTMARGIN = 0x0026, RIGHTMARGIN = 0x0027, TOPMARGIN = 0x0028, BOTTOMMARGIN = 0x0029, SETUP = 0x00A1;
		internal const ushort PRINTGRIDLINES = 0x002B, PRINTHEADERS = 0x002A, PROTECT = 0x0012;
		internal const ushort COLINFO = 0x007D, DEFCOLWIDTH = 0x0055, DEFAULTROWHEIGHT = 0x0225, WSBOOL = 0x0081;
		internal const ushort MERGEDCELLS = 0x00E5, HEADERFOOTER = 0x089C;
		internal const ushort CFHEADER = 0x01B0, CF = 0x01B1, HLINK = 0x01B8, HLINKTOOLTIP = 0x0800, DVAL = 0x01B2, DV = 0x01BE, PLS = 0x004D;

		/// <summary>Most data bytes one record may hold; longer data goes on in CONTINUE records.</summary>
		internal const int MAX_RECORD_DATA = 8224;

		/// <summary>Default cell XF of a book: the sixteenth XF, after the fifteen style XFs.</summary>
		internal const ushort DEFAULT_XF = 15;

		#region new book

		/// <summary>
		/// Fills a new book: sheetCount sheets named Sheet1.., five FONT records of the default font,
		/// the fifteen style XFs, the default cell XF and the Normal style.
		/// </summary>
		internal static void InitNewBook(XlsBookInfo book, int sheetCount, string fontName, double fontPoint)
		{
			// Each sheet is named by its 1-based position: three sheets give Sheet1, Sheet2 and
			// Sheet3.
			for (int i = 0; i < sheetCount; i++)
			{
				book.sheets.Add(new XlsSheetData("Sheet" + (i + 1)));
			}
			// sheetCount must be at least 1, since the first sheet is indexed here
			// unconditionally.
			book.sheets[0].tabSelected = true;

			// Font index 4 does not exist in BIFF, so four records give indexes 0-3 and the
			// fifth gives 5.
			for (int i = 0; i < 5; i++)
			{
				book.fonts.Add(MakeFont(fontName, fontPoint));
			}
			for (int i = 0; i < 15; i++)
			{
				// The first style XF uses font 0 and the other fourteen use font 1; all of them
				// take format 0.
				book.xfs.Add(MakeXf(0, i == 0 ? 0 : 1, true));
			}
			// This sixteenth XF is DEFAULT_XF, the one plain cells refer to.
			book.xfs.Add(MakeXf(0, 0, false));
			book.styles.Add(new byte[] { 0x00, 0x80, 0x00, 0xFF });
		}

		/// <summary>
		/// Builds FONT record data: a 14-byte fixed part followed by the name with a one-byte
		/// length. The height is stored in twentieths of a point, so 11 pt becomes 220 and 10.5 pt
		/// becomes 210.
		/// </summary>
		internal static byte[] MakeFont(string fontName, double fontPoint)
		{
			using (MemoryStream stm = new MemoryStream())
			{
				WriteUInt16(stm, (ushort)Math.Round(fontPoint * 20));
				WriteUInt16(stm, 0);          // grbit
				WriteUInt16(stm, 0x7FFF);     // icv: window text
				WriteUInt16(stm, 400);        // bls: normal weight
				WriteUInt16(stm, 0);          // sss
				stm.WriteByte(0);             // uls
				stm.WriteByte(0);             // bFamily
				// The character set byte follows whether the name fits in 8-bit characters, the
				// same test WriteString uses to pick the name's encoding.
				stm.WriteByte((byte)(IsCompressible(fontName) ? 0 : 128));  // bCharSet
				stm.WriteByte(0);
				WriteString(stm, fontName, false);
				return stm.ToArray();
			}
		}

		/// <summary>
		/// A 20-byte XF: style XFs are locked with parent 0xFFF; cell XFs are locked with parent 0.
		/// </summary>
		internal static byte[] MakeXf(ushort ifmt, int ifnt, bool isStyle)
		{
			byte[] xf = new byte[20];
			// Bytes 0-1 hold the font index and bytes 2-3 the format index, little-endian like
			// every field here.
			Array.Copy(BitConverter.GetBytes((ushort)ifnt), 0, xf, 0, 2);
			Array.Copy(BitConverter.GetBytes(ifmt), 0, xf, 2, 2);
			Array.Copy(BitConverter.GetBytes((ushort)(isStyle ? 0xFFF5 : 0x0001)), 0, xf, 4, 2);
			xf[6] = 0x20;                     // alcV bottom
			// Only a cell XF with a non-zero format sets this bit; style XFs and format-0 cell XFs
			// leave it clear.
			xf[9] = (byte)(isStyle ? 0x00 : (ifmt != 0 ? 0x04 : 0x00));
			xf[18] = 0xC0;                    // icvFore 64, icvBack 65
			xf[19] = 0x20;
			return xf;
		}

		#endregion

		#region write

		/// <summary>
		/// Writes the book to path as an OLE compound file with one "Workbook" stream.
		/// </summary>
		internal static void Write(string path, XlsBookInfo book)
		{
			// The whole stream is built in memory first, because BOUNDSHEET offsets are only known
			// once every sheet has been laid out.
			byte[] workbook = BuildWorkbookStream(book);

			var compoundFile = new JalvoRia.Ole.CompoundFile.CompoundFile();
			var storage = compoundFile.StgCreateDocfile(path);
			// This name must match the one Read opens.
			var stream = storage.CreateStream("Workbook");
			uint written;
			stream.Write(workbook, (uint)workbook.Length, out written);
			storage.Commit();
		}

		/// <summary>
		/// Produces the Workbook stream bytes: the globals, then each sheet in book.sheets order.
		/// </summary>
		internal static byte[] BuildWorkbookStream(XlsBookInfo book)
		{
			// Shared strings in the order the cells are written.
			List<string> sst = new List<string>();
			// Maps each distinct string to its SST index, and the first occurrence sets it. If two
			// cells hold "a" and "a" came first, both share index 0.
			Dictionary<string, int> sstIndex = new Dictionary<string, int>();
			// Counts every string cell, duplicates included, for the SST total; sst.Count is the
			// unique count.
			int sstTotal = 0;
			foreach (XlsSheetData sheet in book.sheets)
			{
				foreach (var line in sheet.rows.Values)
				{
					foreach (XlsCellData cell in line.Values)
					{
						string s = cell.value as string;
						// Formula cells are skipped because AppendCell writes them from their
						// stored FORMULA record, never as LABELSST. This rule must match
						// AppendCell, or the sstIndex lookup there fails.
						if (s == null || cell.formulaRecord != null)
							continue;
						sstTotal++;
						if (!sstIndex.ContainsKey(s))
						{
							sstIndex.Add(s, sst.Count);
							sst.Add(s);
						}
					}
				}
			}

			XlsList globals = new XlsList();
			Append(globals, BOF, MakeBof(0x0005));
			Append(globals, CODEPAGE, BitConverter.GetBytes((ushort)1200));
			byte[] window1 = new byte[18];
			Array.Copy(BitConverter.GetBytes((ushort)0x3000), 0, window1, 4, 2);
			Array.Copy(BitConverter.GetBytes((ushort)0x2000), 0, window1, 6, 2);
			Array.Copy(BitConverter.GetBytes((ushort)0x0038), 0, window1, 8, 2);
			// The active sheet index goes at offset 10, where ReadWorkbookStream reads it back.
			Array.Copy(BitConverter.GetBytes((ushort)book.activeSheet), 0, window1, 10, 2);
			Array.Copy(BitConverter.GetBytes((ushort)1), 0, window1, 14, 2);
			Array.Copy(BitConverter.GetBytes((ushort)600), 0, window1, 16, 2);
			Append(globals, WINDOW1, window1);
			// DATEMODE is only written for the 1904 system; without it the reader leaves date1904
			// as it was.
			if (book.date1904)
				Append(globals, DATEMODE, BitConverter.GetBytes((ushort)1));
			foreach (byte[] font in book.fonts)
				Append(globals, FONT, font);
			foreach (var format in book.formats)
			{
				// Each FORMAT record is its index followed by the format string with a 16-bit
				// length.
				using (MemoryStream stm = new MemoryStream())
				{
					WriteUInt16(stm, format.Key);
					WriteString(stm, format.Value, true);
					Append(globals, FORMAT, stm.ToArray());
				}
			}
			foreach (byte[] xf in book.xfs)
				Append(globals, XF, xf);
			foreach (byte[] style in book.styles)
				Append(globals, STYLE, style);
			if (book.palette != null)
				Append(globals, PALETTE, book.palette);

			List<XlsListNode> boundSheets = new List<XlsListNode>();
			foreach (XlsSheetData sheet in book.sheets)
			{
				using (MemoryStream stm = new MemoryStream())
				{
					// Zero for now, because the sheet's stream offset is unknown until the globals
					// have been written.
					WriteUInt32(stm, 0);       // lbPlyPos, set below
					stm.WriteByte(sheet.hsState);
					stm.WriteByte(0);          // worksheet
					WriteString(stm, sheet.name, false);
					Append(globals, BOUNDSHEET, stm.ToArray());
					// The node just appended is kept so its first four data bytes can be patched
					// with the real offset later.
					boundSheets.Add(globals.appendNode);
				}
			}
			foreach (XlsRecord rec in book.nameRecords)
			{
				byte[] data = rec.data;
				// The SUPBOOK of this book's own sheets holds the sheet count.
				if (rec.id == SUPBOOK && data.Length == 4 && data[2] == 0x01 && data[3] == 0x04)
				{
					// Cloned so the record held by the book is not changed by writing. The sheet
					// count goes over the first two bytes, so a book read with three sheets and
					// saved with four gets 4.
					data = (byte[])data.Clone();
					Array.Copy(BitConverter.GetBytes((ushort)book.sheets.Count), 0, data, 0, 2);
				}
				Append(globals, rec.id, data);
			}

			byte[] extsst;
			// BuildSst takes this as the stream position of the SST record, since every record
			// before it is already in globals; that lets EXTSST hold absolute positions.
			List<byte[]> sstRecords = BuildSst(sst, sstTotal, globals.dataSize, out extsst);
			for (int i = 0; i < sstRecords.Count; i++)
				Append(globals, i == 0 ? SST : CONTINUE, sstRecords[i]);
			Append(globals, EXTSST, extsst);
			Append(globals, EOF, new byte[0]);

			using (MemoryStream output = new MemoryStream())
			{
				// First pass: writing the globals leaves output.Position at the start of the first
				// sheet.
				WriteList(output, globals);
				for (int i = 0; i < book.sheets.Count; i++)
				{
					// Each sheet's start position goes into its BOUNDSHEET's first four bytes
					// before that sheet is written.
					Array.Copy(BitConverter.GetBytes((uint)output.Position), 0, boundSheets[i].data, 0, 4);
					WriteList(output, BuildSheet(book, book.sheets[i], i, sstIndex));
				}
				// The offsets were patched into the nodes after the globals went out, so they are
				// written again.
				output.Position = 0;
				// Only four bytes per BOUNDSHEET changed and no length did, so rewriting from 0
				// overwrites the globals in place without moving the sheets.
				WriteList(output, globals);
				return output.ToArray();
			}
		}

		/// <summary>
		/// Builds one worksheet substream in a fixed order. Page setup and kept layout records come
		/// first, then DIMENSIONS, ROW records, cells, window records, merged areas, kept feature
		/// records and EOF.
		/// </summary>
		static XlsList BuildSheet(XlsBookInfo book, XlsSheetData sheet, int sheetIndex, Dictionary<string, int> sstIndex)
		{
			XlsList list = new XlsList();
			// Substream type 0x0010 is used here and 0x0005 for the globals; the reader treats a
			// nested BOF of type 0x0020 as a chart.
			Append(list, BOF, MakeBof(0x0010));
			Append(list, PRINTHEADERS, BitConverter.GetBytes((ushort)(sheet.printHeaders ? 1 : 0)));
			Append(list, PRINTGRIDLINES, BitConverter.GetBytes((ushort)(sheet.printGridLines ? 1 : 0)));
			Append(list, HEADER, MakeHeaderFooter(sheet.header));
			Append(list, FOOTER, MakeHeaderFooter(sheet.footer));
			Append(list, HCENTER, BitConverter.GetBytes((ushort)(sheet.hCenter ? 1 : 0)));
			Append(list, VCENTER, BitConverter.GetBytes((ushort)(sheet.vCenter ? 1 : 0)));
			Append(list, LEFTMARGIN, BitConverter.GetBytes(sheet.leftMargin));
			Append(list, RIGHTMARGIN, BitConverter.GetBytes(sheet.rightMargin));
			Append(list, TOPMARGIN, BitConverter.GetBytes(sheet.topMargin));
			Append(list, BOTTOMMARGIN, BitConverter.GetBytes(sheet.bottomMargin));
			// SETUP data is 34 bytes: six 16-bit fields, two 16-bit values of 600, the header and
			// footer margins as doubles at offsets 16 and 24, and a trailing 16-bit 1. ReadSheet
			// takes the margins from the same offsets.
			using (MemoryStream stm = new MemoryStream())
			{
				WriteUInt16(stm, sheet.paperSize);
				WriteUInt16(stm, sheet.scale);
				WriteUInt16(stm, sheet.pageStart);
				WriteUInt16(stm, sheet.fitWidth);
				WriteUInt16(stm, sheet.fitHeight);
				WriteUInt16(stm, sheet.setupFlags);
				WriteUInt16(stm, 600);
				WriteUInt16(stm, 600);
				stm.Write(BitConverter.GetBytes(sheet.headerMargin), 0, 8);
				stm.Write(BitConverter.GetBytes(sheet.footerMargin), 0, 8);
				WriteUInt16(stm, 1);
				Append(list, SETUP, stm.ToArray());
			}
			if (sheet.printerSettings != null)
				Append(list, PLS, sheet.printerSettings);
			if (sheet.isProtected)
				Append(list, PROTECT, BitConverter.GetBytes((ushort)1));
			// COLINFO, DEFCOLWIDTH, DEFAULTROWHEIGHT and WSBOOL records captured by ReadSheet are
			// written back unchanged, in read order.
			foreach (XlsRecord rec in sheet.layoutRecords)
				Append(list, rec.id, rec.data);

			// Finds the bounding box of all cells; the first cell seeds all four values so the min
			// and max start from real data.
			int firstRow = 0, lastRow = 0, firstCol = 0, lastCol = 0;
			bool any = false;
			foreach (var line in sheet.rows)
			{
				foreach (int col in line.Value.Keys)
				{
					if (!any)
					{
						firstRow = lastRow = line.Key;
						firstCol = lastCol = col;
						any = true;
					}
					firstRow = Math.Min(firstRow, line.Key);
					lastRow = Math.Max(lastRow, line.Key);
					firstCol = Math.Min(firstCol, col);
					lastCol = Math.Max(lastCol, col);
				}
			}
			byte[] dim = new byte[14];
			// Last row and column are stored one past the end, so a sheet whose only cell is at
			// row 2, column 3 gives rows 2-3 and columns 3-4. A sheet with no cells keeps all
			// fourteen bytes zero.
			if (any)
			{
				Array.Copy(BitConverter.GetBytes(firstRow), 0, dim, 0, 4);
				Array.Copy(BitConverter.GetBytes(lastRow + 1), 0, dim, 4, 4);
				Array.Copy(BitConverter.GetBytes((ushort)firstCol), 0, dim, 8, 2);
				Array.Copy(BitConverter.GetBytes((ushort)(lastCol + 1)), 0, dim, 10, 2);
			}
			Append(list, DIMENSIONS, dim);

			foreach (var row in sheet.rowRecords)
			{
				// Cloned so the row number can be overwritten with the dictionary key without
				// touching the stored record.
				byte[] data = (byte[])row.Value.Clone();
				Array.Copy(BitConverter.GetBytes((ushort)row.Key), 0, data, 0, 2);
				Append(list, ROW, data);
			}

			foreach (var line in sheet.rows)
			{
				foreach (var pair in line.Value)
				{
					AppendCell(list, line.Key, pair.Key, pair.Value, sstIndex);
				}
			}

			byte[] window2 = new byte[18];
			// These four bits are set on every sheet; showGrid adds 0x0002, which ReadSheet maps
			// back to showGrid.
			ushort grbit = 0x0004 | 0x0010 | 0x0020 | 0x0080;
			if (sheet.showGrid) grbit |= 0x0002;
			// The active sheet always gets 0x0200, even when tabSelected is false, and only the
			// active sheet gets 0x0400. ReadSheet maps 0x0200 back to tabSelected.
			if (sheet.tabSelected || sheetIndex == book.activeSheet) grbit |= 0x0200;
			if (sheetIndex == book.activeSheet) grbit |= 0x0400;
			Array.Copy(BitConverter.GetBytes(grbit), 0, window2, 0, 2);
			Array.Copy(BitConverter.GetBytes((ushort)64), 0, window2, 6, 2);
			Append(list, WINDOW2, window2);
			// SCL is written as zoom/100 only when zoom differs from 100; zoom 75 gives 75/100.
			if (sheet.zoom != 100)
			{
				byte[] scl = new byte[4];
				Array.Copy(BitConverter.GetBytes((ushort)sheet.zoom), 0, scl, 0, 2);
				Array.Copy(BitConverter.GetBytes((ushort)100), 0, scl, 2, 2);
				Append(list, SCL, scl);
			}
			// At most 1026 areas fit one MERGEDCELLS record.
			for (int i = 0; i < sheet.mergedCells.Count; i += 1026)
			{
				// At 2 + 8 * 1026 = 8210 bytes a full record stays under MAX_RECORD_DATA; 2500
				// areas give records of 1026, 1026 and 448.
				int count = Math.Min(1026, sheet.mergedCells.Count - i);
				byte[] data = new byte[2 + 8 * count];
				Array.Copy(BitConverter.GetBytes((ushort)count), 0, data, 0, 2);
				for (int j = 0; j < count; j++)
				{
					// Each 8-byte area is written as Y, Height, X, Width. ReadSheet fills the
					// Rectangle from the same slots, so the values round-trip unchanged.
					System.Drawing.Rectangle rc = sheet.mergedCells[i + j];
					Array.Copy(BitConverter.GetBytes((ushort)rc.Y), 0, data, 2 + 8 * j, 2);
					Array.Copy(BitConverter.GetBytes((ushort)rc.Height), 0, data, 4 + 8 * j, 2);
					Array.Copy(BitConverter.GetBytes((ushort)rc.X), 0, data, 6 + 8 * j, 2);
					Array.Copy(BitConverter.GetBytes((ushort)rc.Width), 0, data, 8 + 8 * j, 2);
				}
				Append(list, MERGEDCELLS, data);
			}
			// Conditional format, hyperlink and data validation records kept by ReadSheet go back
			// unchanged.
			foreach (XlsRecord rec in sheet.featureRecords)
				Append(list, rec.id, rec.data);
			// HEADERFOOTER is only needed when there is an even-page or first-page text or the
			// align flag is off.
			if (sheet.headerEven.Length > 0 || sheet.footerEven.Length > 0 || sheet.headerFirst.Length > 0 || sheet.footerFirst.Length > 0 || !sheet.alignWithMargins)
			{
				Append(list, HEADERFOOTER, MakeHeaderFooterExt(sheet));
			}
			Append(list, EOF, new byte[0]);
			return list;
		}

		/// <summary>
		/// Writes one cell record. The 6-byte head of row, column and XF index is shared by every
		/// record type chosen below.
		/// </summary>
		static void AppendCell(XlsList list, int row, int col, XlsCellData cell, Dictionary<string, int> sstIndex)
		{
			byte[] head = new byte[6];
			Array.Copy(BitConverter.GetBytes((ushort)row), 0, head, 0, 2);
			Array.Copy(BitConverter.GetBytes((ushort)col), 0, head, 2, 2);
			Array.Copy(BitConverter.GetBytes(cell.xf), 0, head, 4, 2);

			if (cell.formulaRecord != null)
			{
				// A formula cell reuses the FORMULA record read from the file, with its first six
				// bytes overwritten so a moved cell or changed XF is written correctly. The
				// records that followed it are written right after, in the order the reader
				// collected them.
				byte[] data = (byte[])cell.formulaRecord.Clone();
				Array.Copy(head, data, 6);
				Append(list, FORMULA, data);
				foreach (XlsRecord rec in cell.formulaExtra)
					Append(list, rec.id, rec.data);
				return;
			}

			object value = cell.value;
			if (value == null)
			{
				Append(list, BLANK, head);
			}
			else if (value is string)
			{
				// The index comes from the sstIndex built in BuildWorkbookStream, which holds
				// every non-formula string cell.
				Append(list, LABELSST, Concat(head, BitConverter.GetBytes(sstIndex[(string)value])));
			}
			else if (value is bool)
			{
				// The second byte is 0 for a boolean and 1 for an error, which is what ReadSheet
				// tests in data[7].
				Append(list, BOOLERR, Concat(head, new byte[] { (byte)((bool)value ? 1 : 0), 0 }));
			}
			else if (value is XlsErrorValue)
			{
				Append(list, BOOLERR, Concat(head, new byte[] { ((XlsErrorValue)value).code, 1 }));
			}
			else
			{
				int rk;
				// Any other value is a number: an RK when it encodes without loss, otherwise an
				// 8-byte double in a NUMBER record.
				if (TryEncodeRk(value, out rk))
					Append(list, RK, Concat(head, BitConverter.GetBytes(rk)));
				else
					Append(list, NUMBER, Concat(head, BitConverter.GetBytes(Convert.ToDouble(value))));
			}
		}

		/// <summary>
		/// An int that fits 30 bits is written as an integer RK; a double whose low 34 bits are
		/// zero as a floating RK; one that is a whole number of hundredths as an integer or
		/// floating RK divided by 100. Anything else needs a NUMBER record.
		/// </summary>
		internal static bool TryEncodeRk(object value, out int rk)
		{
			// Bit 1 of an RK marks an integer and bit 0 marks division by 100; the other 30 bits
			// hold the number.
			rk = 0;
			if (value is int)
			{
				int n = (int)value;
				// Signed 30-bit range, -536870912 to 536870911, so shifting left by 2 still fits
				// an int. For example, 1 encodes as (1<<2)|2 = 6.
				if (n >= -(1 << 29) && n < (1 << 29))
				{
					rk = (n << 2) | 0x02;
					return true;
				}
				return false;
			}
			// Non-int values, including other integer types, are tested as doubles.
			double d = Convert.ToDouble(value);
			long bits = BitConverter.DoubleToInt64Bits(d);
			// A floating RK keeps only the top 30 bits of the double, so the low 34 bits must be
			// zero. For example, 1.5 has bits 0x3FF8000000000000, giving rk 0x3FF80000.
			if ((bits & 0x3FFFFFFFFL) == 0)
			{
				rk = (int)(bits >> 32);
				return true;
			}
			double d100 = Math.Round(d * 100);
			// The division check rejects values that only round to hundredths. 0.01 gives d100 = 1
			// and 1/100 equals 0.01, so rk = (1<<2)|3 = 7. 0.001 gives d100 = 0 and fails.
			if (d100 >= -(1 << 29) && d100 < (1 << 29) && d100 / 100 == d)
			{
				rk = ((int)d100 << 2) | 0x03;
				return true;
			}
			d100 = d * 100;
			bits = BitConverter.DoubleToInt64Bits(d100);
			// The last form scales by 100 as a floating RK and is accepted only if decoding gives
			// back exactly d.
			if ((bits & 0x3FFFFFFFFL) == 0 && DecodeRk((int)(bits >> 32) | 0x01).Equals(d))
			{
				rk = (int)(bits >> 32) | 0x01;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Value of an RK number: an int for an integer RK that is not divided by 100, else a
		/// double.
		/// </summary>
		internal static object DecodeRk(int rk)
		{
			bool div100 = (rk & 0x01) != 0;
			if ((rk & 0x02) != 0)
			{
				// The arithmetic shift keeps the sign: rk -2, which is how -1 encodes, gives -2 >>
				// 2 = -1.
				int n = rk >> 2;
				if (!div100)
					return n;
				return n / 100.0;
			}
			// The two flag bits are cleared and the 30 bits become the high half of a double whose
			// low 32 bits are zero.
			double d = BitConverter.Int64BitsToDouble((long)(rk & unchecked((int)0xFFFFFFFC)) << 32);
			return div100 ? d / 100 : d;
		}

		/// <summary>
		/// The SST record data and its CONTINUE records. A string is never started without room
		/// for its header and first character; when its characters run on into a CONTINUE record,
		/// that record starts with the string's option byte again. extsst gets the EXTSST data with
		/// the stream position of every dsst-th string (sstPosition is where the SST record starts).
		/// </summary>
		internal static List<byte[]> BuildSst(List<string> strings, int total, int sstPosition, out byte[] extsst)
		{
			List<byte[]> records = new List<byte[]>();
			int recordStart = sstPosition;
			MemoryStream cur = new MemoryStream();
			// SST starts with the total string cell count and the unique count, 8 bytes before the
			// first string.
			WriteUInt32(cur, (uint)total);
			WriteUInt32(cur, (uint)strings.Count);

			// One EXTSST entry is written per dsst strings, with dsst at least 8. 300 strings give
			// (300+127)/128 = 3, so 8; 2000 strings give 16.
			int dsst = Math.Max(8, (strings.Count + 127) / 128);
			MemoryStream ext = new MemoryStream();
			WriteUInt16(ext, (ushort)dsst);

			for (int i = 0; i < strings.Count; i++)
			{
				string s = strings[i];
				bool compressed = IsCompressible(s);
				int unit = compressed ? 1 : 2;
				// A new record starts when the 3-byte header (16-bit length and option byte) plus
				// one character would not fit, so a string never begins at the very end of a
				// record.
				if (cur.Length + 3 + unit > MAX_RECORD_DATA)
				{
					records.Add(cur.ToArray());
					// recordStart tracks the stream position of the current record's 4-byte
					// header.
					recordStart += (int)cur.Length + 4;
					cur = new MemoryStream();
				}
				if (i % dsst == 0)
				{
					// Each entry is the string's absolute stream position, then its offset within
					// its record counting the 4-byte header, then a zero reserved word.
					WriteUInt32(ext, (uint)(recordStart + 4 + cur.Length));
					WriteUInt16(ext, (ushort)(4 + cur.Length));
					WriteUInt16(ext, 0);
				}
				WriteUInt16(cur, (ushort)s.Length);
				cur.WriteByte((byte)(compressed ? 0 : 1));
				int pos = 0;
				while (true)
				{
					// Counts the characters that still fit. A compressed 10-character string
					// started at length 8220 passes the check (8224 is not over), reaches 8223
					// after its header and has room for 1. The other 9 go to a CONTINUE record
					// after a fresh option byte.
					int room = (MAX_RECORD_DATA - (int)cur.Length) / unit;
					int n = Math.Min(room, s.Length - pos);
					WriteChars(cur, s, pos, n, compressed);
					pos += n;
					if (pos >= s.Length)
						break;
					records.Add(cur.ToArray());
					recordStart += (int)cur.Length + 4;
					cur = new MemoryStream();
					// The option byte repeats the string's compression; ReadSst reads it at the
					// start of each segment that carries characters.
					cur.WriteByte((byte)(compressed ? 0 : 1));
				}
			}
			// The final record is added even when it holds only the 8-byte counts, so an empty
			// list still yields one SST record.
			records.Add(cur.ToArray());
			extsst = ext.ToArray();
			return records;
		}

		static byte[] MakeBof(ushort dt)
		{
			// BOF data is 16 bytes with version 0x0600 first, the value ReadWorkbookStream checks
			// at stream offset 4.
			byte[] bof = new byte[16];
			Array.Copy(BitConverter.GetBytes((ushort)0x0600), 0, bof, 0, 2);
			Array.Copy(BitConverter.GetBytes(dt), 0, bof, 2, 2);
			Array.Copy(BitConverter.GetBytes((ushort)0x0DBB), 0, bof, 4, 2);
			Array.Copy(BitConverter.GetBytes((ushort)0x07CC), 0, bof, 6, 2);
			bof[12] = 0x06;
			return bof;
		}

		static byte[] MakeHeaderFooter(string text)
		{
			// An empty or null text gives a zero-length record, which ReadSheet reads back as an
			// empty string.
			if (string.IsNullOrEmpty(text))
				return new byte[0];
			using (MemoryStream stm = new MemoryStream())
			{
				WriteString(stm, text, true);
				return stm.ToArray();
			}
		}

		/// <summary>
		/// HEADERFOOTER: even and first page headers and footers and the align-with-margins flag.
		/// </summary>
		static byte[] MakeHeaderFooterExt(XlsSheetData sheet)
		{
			using (MemoryStream stm = new MemoryStream())
			{
				// The record data repeats its own id first. The flags then sit at offset 28, the
				// four counts at 30-37 and the texts from 38, the offsets ReadSheet uses.
				WriteUInt16(stm, HEADERFOOTER);
				stm.Write(new byte[10 + 16], 0, 26);   // grbitFrt, reserved, guidSView
				ushort flags = 0;
				if (sheet.headerEven.Length > 0 || sheet.footerEven.Length > 0) flags |= 0x01;
				if (sheet.headerFirst.Length > 0 || sheet.footerFirst.Length > 0) flags |= 0x02;
				flags |= 0x04;
				if (sheet.alignWithMargins) flags |= 0x08;
				WriteUInt16(stm, flags);
				string[] texts = { sheet.headerEven, sheet.footerEven, sheet.headerFirst, sheet.footerFirst };
				foreach (string text in texts)
					WriteUInt16(stm, (ushort)text.Length);
				// The texts are XLUnicodeStringNoCch: their lengths are the four counts above.
				foreach (string text in texts)
				{
					// Empty texts contribute neither option byte nor characters; their zero count
					// tells the reader to skip them.
					if (text.Length > 0)
					{
						bool compressed = IsCompressible(text);
						stm.WriteByte((byte)(compressed ? 0 : 1));
						WriteChars(stm, text, 0, text.Length, compressed);
					}
				}
				return stm.ToArray();
			}
		}

		static void Append(XlsList list, ushort id, byte[] data)
		{
			// Ids and lengths are narrowed to short; WriteList casts them back to ushort, which
			// restores the original bits.
			list.Append((short)id, (short)data.Length, data);
		}

		static void WriteList(Stream output, XlsList list)
		{
			short id = 0, len = 0;
			byte[] data = null;
			// Writes each node from the first one on as a 4-byte header of id and length, followed
			// by its data.
			list.Top();
			while (list.Read(ref id, ref len, ref data) == 0)
			{
				WriteUInt16(output, (ushort)id);
				WriteUInt16(output, (ushort)len);
				output.Write(data, 0, (ushort)len);
			}
		}

		static byte[] Concat(byte[] a, byte[] b)
		{
			byte[] r = new byte[a.Length + b.Length];
			Array.Copy(a, r, a.Length);
			Array.Copy(b, 0, r, a.Length, b.Length);
			return r;
		}

		internal static bool IsCompressible(string s)
		{
			// Returns true when every character fits in one byte, and also for an empty string;
			// such strings are stored with option byte 0 and one byte per character.
			foreach (char c in s)
			{
				if (c > 0xFF)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A string with its length (two bytes when cch16, else one) and option byte.
		/// </summary>
		static void WriteString(Stream stm, string s, bool cch16)
		{
			// Used with a one-byte length for FONT and BOUNDSHEET names, and with a two-byte
			// length for FORMAT and header or footer texts.
			bool compressed = IsCompressible(s);
			if (cch16)
				WriteUInt16(stm, (ushort)s.Length);
			else
				stm.WriteByte((byte)s.Length);
			stm.WriteByte((byte)(compressed ? 0 : 1));
			WriteChars(stm, s, 0, s.Length, compressed);
		}

		static void WriteChars(Stream stm, string s, int start, int count, bool compressed)
		{
			for (int i = start; i < start + count; i++)
			{
				// The low byte comes first, then the high byte for 16-bit strings; compressed
				// strings have a zero high byte, so it is dropped.
				stm.WriteByte((byte)s[i]);
				if (!compressed)
					stm.WriteByte((byte)(s[i] >> 8));
			}
		}

		static void WriteUInt16(Stream stm, ushort v)
		{
			// Little-endian, the byte order of every field in the stream.
			stm.WriteByte((byte)v);
			stm.WriteByte((byte)(v >> 8));
		}

		static void WriteUInt32(Stream stm, uint v)
		{
			WriteUInt16(stm, (ushort)v);
			WriteUInt16(stm, (ushort)(v >> 16));
		}

		#endregion

		#region read

		/// <summary>
		/// Reads the Workbook stream of path into book. Returns NO_ERROR, FILE_OPEN_ERR when the
		/// file is no compound file or has no Workbook stream, XLS_VERSION for a book older than
		/// BIFF8, or XLS_TEMP_OPEN_ERR for an encrypted one.
		/// </summary>
		internal static ErrorNo Read(string path, XlsBookInfo book)
		{
			byte[] workbook;
			// Any exception while opening or reading the compound file is reported as
			// FILE_OPEN_ERR.
			try
			{
				var compoundFile = new JalvoRia.Ole.CompoundFile.CompoundFile();
				var storage = compoundFile.StgOpenStorage(path);
				if (storage == null)
					return ErrorNo.FILE_OPEN_ERR;
				var stream = storage.OpenStream("Workbook");
				long size = (long)stream.Stat().CbSize;
				workbook = new byte[size];
				uint read;
				stream.Read(workbook, (uint)size, out read);
			}
			catch
			{
				return ErrorNo.FILE_OPEN_ERR;
			}
			return ReadWorkbookStream(workbook, book);
		}

		internal static ErrorNo ReadWorkbookStream(byte[] wb, XlsBookInfo book)
		{
			// The stream must start with a BOF whose version word, the first data field at stream
			// offset 4, is 0x0600.
			if (wb.Length < 8 || XlsBitConverter.ToUInt16(wb, 0) != BOF || XlsBitConverter.ToUInt16(wb, 4) != 0x0600)
				return ErrorNo.XLS_VERSION;

			List<uint> sheetPositions = new List<uint>();
			List<string> sst = new List<string>();
			int pos = 0;
			// Walks the global records until EOF. A record cut off by the end of the buffer is
			// shortened by Slice, and pos then moves past the end, which ends the loop.
			while (pos + 4 <= wb.Length)
			{
				ushort id = XlsBitConverter.ToUInt16(wb, pos);
				int len = XlsBitConverter.ToUInt16(wb, pos + 2);
				byte[] data = Slice(wb, pos + 4, len);
				pos += 4 + len;
				switch (id)
				{
					case FILEPASS:
						// An encrypted book stops reading at once; records already collected stay
						// in book.
						return ErrorNo.XLS_TEMP_OPEN_ERR;
					case WINDOW1:
						book.activeSheet = XlsBitConverter.ToUInt16(data, 10);
						break;
					case DATEMODE:
						book.date1904 = XlsBitConverter.ToUInt16(data, 0) == 1;
						break;
					case FONT:
						book.fonts.Add(data);
						break;
					case FORMAT:
						{
							int p = 2;
							// A repeated format index replaces the earlier string.
							book.formats[XlsBitConverter.ToUInt16(data, 0)] = ReadString(data, ref p, true);
						}
						break;
					case XF:
						book.xfs.Add(data);
						break;
					case STYLE:
						book.styles.Add(data);
						break;
					case PALETTE:
						book.palette = data;
						break;
					case BOUNDSHEET:
						{
							int p = 6;
							// Only worksheets are kept; chart and macro sheets are dropped.
							if (data[5] != 0)
								break;
							// Offsets are kept in the same order as book.sheets, so index i in
							// both refers to the same sheet.
							sheetPositions.Add(XlsBitConverter.ToUInt32(data, 0));
							XlsSheetData sheet = new XlsSheetData(ReadString(data, ref p, false));
							// Only the low two bits of the state byte are kept.
							sheet.hsState = (byte)(data[4] & 0x03);
							book.sheets.Add(sheet);
						}
						break;
					case SUPBOOK:
					case EXTERNSHEET:
					case NAME:
						// These records are stored raw and written back in order;
						// BuildWorkbookStream updates the sheet count of the self-reference
						// SUPBOOK.
						book.nameRecords.Add(new XlsRecord(id, data));
						break;
					case SST:
						{
							List<byte[]> segments = new List<byte[]> { data };
							// The CONTINUE records after SST are consumed here, so the main loop
							// never sees them; each one becomes a segment for ReadSst.
							while (pos + 4 <= wb.Length && XlsBitConverter.ToUInt16(wb, pos) == CONTINUE)
							{
								int clen = XlsBitConverter.ToUInt16(wb, pos + 2);
								segments.Add(Slice(wb, pos + 4, clen));
								pos += 4 + clen;
							}
							sst = ReadSst(segments);
						}
						break;
				}
				if (id == EOF)
					break;
			}
			// Returned when the book holds only chart or macro sheets, which leaves no worksheet
			// to edit.
			if (book.sheets.Count == 0)
				return ErrorNo.XLS_SHEETERR;
			// Dropping non-worksheets can leave the active index past the kept sheets; it then
			// falls back to the first.
			if (book.activeSheet >= book.sheets.Count)
				book.activeSheet = 0;

			for (int i = 0; i < book.sheets.Count; i++)
			{
				ReadSheet(wb, (int)sheetPositions[i], book.sheets[i], sst);
			}
			return ErrorNo.NO_ERROR;
		}

		/// <summary>
		/// Parses one sheet substream starting at its BOF and fills sheet until the EOF that brings
		/// depth back to 0.
		/// </summary>
		static void ReadSheet(byte[] wb, int pos, XlsSheetData sheet, List<string> sst)
		{
			int depth = 0;
			bool inChart = false;
			XlsCellData lastFormula = null;
			while (pos + 4 <= wb.Length)
			{
				ushort id = XlsBitConverter.ToUInt16(wb, pos);
				int len = XlsBitConverter.ToUInt16(wb, pos + 2);
				byte[] data = Slice(wb, pos + 4, len);
				pos += 4 + len;

				// Charts inside the sheet are kept apart for GetChartData; other substreams are
				// skipped.
				if (id == BOF)
				{
					depth++;
					// Only a BOF directly inside the sheet with substream type 0x0020 starts a
					// chart; a deeper BOF clears inChart.
					inChart = depth == 2 && len >= 4 && XlsBitConverter.ToUInt16(data, 2) == 0x0020;
					if (inChart)
						sheet.charts.Add(new List<XlsRecord>());
					continue;
				}
				if (id == EOF)
				{
					if (--depth == 0)
						break;
					continue;
				}
				// Records at depth 2 are kept only while inChart, and anything deeper is dropped.
				if (depth != 1)
				{
					if (depth == 2 && inChart)
						sheet.charts[sheet.charts.Count - 1].Add(new XlsRecord(id, data));
					continue;
				}

				// STRING, SHRFMLA, ARRAY and TABLE belong to the FORMULA just before them. Any
				// other record ends that run, so stray ones are never attached to an older
				// formula.
				if (id != STRING && id != SHRFMLA && id != ARRAY && id != TABLE)
					lastFormula = null;

				// Most cell records start with row, column and XF; records too short for them get
				// zeros, which their cases do not use.
				int row = len >= 4 ? XlsBitConverter.ToUInt16(data, 0) : 0;
				int col = len >= 4 ? XlsBitConverter.ToUInt16(data, 2) : 0;
				ushort xf = len >= 6 ? XlsBitConverter.ToUInt16(data, 4) : (ushort)0;
				switch (id)
				{
					case LABELSST:
						{
							int isst = XlsBitConverter.ToInt32(data, 6);
							// An index past the table yields an empty string rather than an
							// exception.
							SetCell(sheet, col, row, isst < sst.Count ? sst[isst] : "", xf);
						}
						break;
					case LABEL:
					case RSTRING:
						{
							int p = 6;
							SetCell(sheet, col, row, ReadString(data, ref p, true), xf);
						}
						break;
					case NUMBER:
						SetCell(sheet, col, row, BitConverter.ToDouble(data, 6), xf);
						break;
					case RK:
						SetCell(sheet, col, row, DecodeRk(XlsBitConverter.ToInt32(data, 6)), xf);
						break;
					case MULRK:
						{
							CellReadCtrl ctrl = new CellReadCtrl();
							// MULRK data is row, first column, 6-byte XF/RK pairs and a 2-byte
							// last column. With 3 cells len is 4 + 18 + 2 = 24, and (24 - 6) / 6 =
							// 3; the loop also stops at the length of rkRec.
							ctrl.rkCount = (len - 6) / 6;
							for (int i = 0; i < ctrl.rkCount && i < ctrl.rkRec.Length; i++)
							{
								ctrl.rkRec[i].ixfe = XlsBitConverter.ToUInt16(data, 4 + i * 6);
								ctrl.rkRec[i].rk = XlsBitConverter.ToInt32(data, 6 + i * 6);
								SetCell(sheet, col + i, row, DecodeRk(ctrl.rkRec[i].rk), ctrl.rkRec[i].ixfe);
							}
						}
						break;
					case BLANK:
						SetCell(sheet, col, row, null, xf);
						break;
					case MULBLANK:
						// MULBLANK has the same frame with 2-byte XF entries, giving (len - 6) / 2
						// cells.
						for (int i = 0; i < (len - 6) / 2; i++)
							SetCell(sheet, col + i, row, null, XlsBitConverter.ToUInt16(data, 4 + i * 2));
						break;
					case BOOLERR:
						// When byte 7 is 0, byte 6 is a boolean value; otherwise byte 6 is an
						// error code.
						if (data[7] == 0)
							SetCell(sheet, col, row, data[6] != 0, xf);
						else
							SetCell(sheet, col, row, new XlsErrorValue(data[6]), xf);
						break;
					case FORMULA:
						{
							object value;
							// The 8-byte result at offset 6 is a double unless its last two bytes
							// are 0xFFFF. Then byte 6 gives the kind: 1 is a boolean and 2 an
							// error, each with its value in byte 8. Anything else gives an empty
							// string that a following STRING record may fill.
							if (XlsBitConverter.ToUInt16(data, 12) != 0xFFFF)
								value = BitConverter.ToDouble(data, 6);
							else if (data[6] == 0x01)
								value = data[8] != 0;
							else if (data[6] == 0x02)
								value = new XlsErrorValue(data[8]);
							else
								value = "";
							XlsCellData cell = SetCell(sheet, col, row, value, xf);
							// The raw record is kept so AppendCell can write the formula back
							// unchanged apart from its head.
							cell.formulaRecord = data;
							cell.formulaExtra = new List<XlsRecord>();
							lastFormula = cell;
						}
						break;
					case STRING:
					case SHRFMLA:
					case ARRAY:
					case TABLE:
						if (lastFormula != null)
						{
							lastFormula.formulaExtra.Add(new XlsRecord(id, data));
							if (id == STRING)
							{
								int p = 0;
								// The formula's cached string result replaces the empty
								// placeholder.
								lastFormula.value = ReadString(data, ref p, true);
							}
						}
						break;
					case ROW:
						// A later ROW for the same row replaces the earlier one.
						sheet.rowRecords[row] = data;
						break;
					case COLINFO:
					case DEFCOLWIDTH:
					case DEFAULTROWHEIGHT:
					case WSBOOL:
						sheet.layoutRecords.Add(new XlsRecord(id, data));
						break;
					case CFHEADER:
					case CF:
					case HLINK:
					case HLINKTOOLTIP:
					case DVAL:
					case DV:
						sheet.featureRecords.Add(new XlsRecord(id, data));
						break;
					case PLS:
						sheet.printerSettings = data;
						break;
					case MERGEDCELLS:
						{
							// Each area is 8 bytes after the 2-byte count, read into the Rectangle
							// from the slots BuildSheet writes.
							int count = XlsBitConverter.ToUInt16(data, 0);
							for (int i = 0; i < count; i++)
							{
								sheet.mergedCells.Add(new System.Drawing.Rectangle(
									XlsBitConverter.ToUInt16(data, 6 + 8 * i), XlsBitConverter.ToUInt16(data, 2 + 8 * i),
									XlsBitConverter.ToUInt16(data, 8 + 8 * i), XlsBitConverter.ToUInt16(data, 4 + 8 * i)));
							}
						}
						break;
					case HEADER:
					case FOOTER:
						{
							string text = "";
							if (len > 0)
							{
								int p = 0;
								text = ReadString(data, ref p, true);
							}
							if (id == HEADER) sheet.header = text; else sheet.footer = text;
						}
						break;
					case HEADERFOOTER:
						{
							// Offsets match MakeHeaderFooterExt: flags at 28, the four character
							// counts at 30-37 and the text data from 38.
							ushort flags = XlsBitConverter.ToUInt16(data, 28);
							sheet.alignWithMargins = (flags & 0x08) != 0;
							int p = 38;
							string[] texts = new string[4];
							for (int i = 0; i < 4; i++)
							{
								int cch = XlsBitConverter.ToUInt16(data, 30 + 2 * i);
								texts[i] = "";
								if (cch > 0)
								{
									// Each non-empty text has its own option byte, whose bit 0
									// selects 16-bit or 8-bit characters.
									bool high = (data[p++] & 0x01) != 0;
									texts[i] = high ? Encoding.Unicode.GetString(data, p, cch * 2) : Encoding.GetEncoding(28591).GetString(data, p, cch);
									p += high ? cch * 2 : cch;
								}
							}
							sheet.headerEven = texts[0];
							sheet.footerEven = texts[1];
							sheet.headerFirst = texts[2];
							sheet.footerFirst = texts[3];
						}
						break;
					case HCENTER: sheet.hCenter = data[0] != 0; break;
					case VCENTER: sheet.vCenter = data[0] != 0; break;
					case PRINTGRIDLINES: sheet.printGridLines = data[0] != 0; break;
					case PRINTHEADERS: sheet.printHeaders = data[0] != 0; break;
					case LEFTMARGIN: sheet.leftMargin = BitConverter.ToDouble(data, 0); break;
					case RIGHTMARGIN: sheet.rightMargin = BitConverter.ToDouble(data, 0); break;
					case TOPMARGIN: sheet.topMargin = BitConverter.ToDouble(data, 0); break;
					case BOTTOMMARGIN: sheet.bottomMargin = BitConverter.ToDouble(data, 0); break;
					case PROTECT: sheet.isProtected = data[0] != 0; break;
					case SETUP:
						sheet.paperSize = XlsBitConverter.ToUInt16(data, 0);
						sheet.scale = XlsBitConverter.ToUInt16(data, 2);
						sheet.pageStart = XlsBitConverter.ToUInt16(data, 4);
						sheet.fitWidth = XlsBitConverter.ToUInt16(data, 6);
						sheet.fitHeight = XlsBitConverter.ToUInt16(data, 8);
						sheet.setupFlags = XlsBitConverter.ToUInt16(data, 10);
						sheet.headerMargin = BitConverter.ToDouble(data, 16);
						sheet.footerMargin = BitConverter.ToDouble(data, 24);
						break;
					case WINDOW2:
						{
							ushort grbit = XlsBitConverter.ToUInt16(data, 0);
							sheet.showGrid = (grbit & 0x0002) != 0;
							sheet.tabSelected = (grbit & 0x0200) != 0;
						}
						break;
					case SCL:
						{
							// Zoom is numerator * 100 / denominator in integer math, so 3/4 gives
							// 75; a zero denominator leaves zoom unchanged.
							int den = XlsBitConverter.ToUInt16(data, 2);
							if (den != 0)
								sheet.zoom = XlsBitConverter.ToUInt16(data, 0) * 100 / den;
						}
						break;
				}
			}
		}

		static XlsCellData SetCell(XlsSheetData sheet, int col, int row, object value, ushort xf)
		{
			// Creates the cell if needed and overwrites both value and XF, so a later record for
			// the same cell wins.
			XlsCellData cell = sheet.GetOrAddCell(col, row);
			cell.value = value;
			cell.xf = xf;
			return cell;
		}

		/// <summary>
		/// Reads the strings of an SST record and its CONTINUE records (segments). Character data
		/// that runs on into the next segment starts there with a new option byte, which says
		/// whether the rest is 8- or 16-bit; rich text runs and phonetic data are skipped.
		/// </summary>
		internal static List<string> ReadSst(List<byte[]> segments)
		{
			List<string> strings = new List<string>();
			// Strings start at offset 8 of the first segment, after the two counts; the unique
			// count at offset 4 sets how many are read.
			int seg = 0, p = 8;
			int count = XlsBitConverter.ToInt32(segments[0], 4);
			// take reads n bytes across segment boundaries without expecting an option byte; it
			// serves string headers and the skipped run and phonetic data.
			Func<int, byte[]> take = n =>
			{
				byte[] r = new byte[n];
				for (int i = 0; i < n; i++)
				{
					while (p >= segments[seg].Length)
					{
						seg++;
						p = 0;
					}
					r[i] = segments[seg][p++];
				}
				return r;
			};
			for (int k = 0; k < count; k++)
			{
				// Stops early once the last segment is used up, so a count larger than the stored
				// strings does not run past the data.
				if (seg >= segments.Count - 1 && p >= segments[seg].Length)
					break;
				byte[] h = take(3);
				int cch = h[0] | (h[1] << 8);
				byte grbit = h[2];
				int runs = 0, ext = 0;
				if ((grbit & 0x08) != 0)
				{
					byte[] b = take(2);
					runs = b[0] | (b[1] << 8);
				}
				if ((grbit & 0x04) != 0)
					ext = XlsBitConverter.ToInt32(take(4), 0);
				bool high = (grbit & 0x01) != 0;
				StringBuilder sb = new StringBuilder(cch);
				while (sb.Length < cch)
				{
					// Only character data that crosses a boundary gets a new option byte, which
					// may switch between 8-bit and 16-bit for the rest of the string.
					if (p >= segments[seg].Length)
					{
						seg++;
						p = 0;
						high = (segments[seg][p++] & 0x01) != 0;
					}
					if (high)
					{
						sb.Append((char)(segments[seg][p] | (segments[seg][p + 1] << 8)));
						p += 2;
					}
					else
					{
						sb.Append((char)segments[seg][p]);
						p++;
					}
				}
				// Rich text runs are 4 bytes each, and ext is the byte length of the phonetic
				// data.
				take(runs * 4 + ext);
				strings.Add(sb.ToString());
			}
			return strings;
		}

		/// <summary>
		/// Reads a string at p: length (two bytes when cch16, else one), option byte, characters;
		/// rich text runs and phonetic data after the characters are stepped over.
		/// </summary>
		internal static string ReadString(byte[] data, ref int p, bool cch16)
		{
			// p ends past everything the string occupies, so callers can go on reading what
			// follows.
			int cch;
			if (cch16)
			{
				cch = XlsBitConverter.ToUInt16(data, p);
				p += 2;
			}
			else
			{
				cch = data[p++];
			}
			byte grbit = data[p++];
			int runs = 0, ext = 0;
			if ((grbit & 0x08) != 0)
			{
				runs = XlsBitConverter.ToUInt16(data, p);
				p += 2;
			}
			if ((grbit & 0x04) != 0)
			{
				ext = XlsBitConverter.ToInt32(data, p);
				p += 4;
			}
			string s;
			if ((grbit & 0x01) != 0)
			{
				// Bit 0 of the option byte selects 16-bit little-endian characters; otherwise each
				// byte is one character code.
				s = Encoding.Unicode.GetString(data, p, cch * 2);
				p += cch * 2;
			}
			else
			{
				char[] chars = new char[cch];
				for (int i = 0; i < cch; i++)
					chars[i] = (char)data[p + i];
				s = new string(chars);
				p += cch;
			}
			p += runs * 4 + ext;
			return s;
		}

		static byte[] Slice(byte[] data, int start, int len)
		{
			// Copies up to len bytes from start, clamped to what remains, so a start at the end
			// gives an empty array.
			len = Math.Max(0, Math.Min(len, data.Length - start));
			byte[] r = new byte[len];
			Array.Copy(data, start, r, 0, len);
			return r;
		}

		#endregion
	}
}
