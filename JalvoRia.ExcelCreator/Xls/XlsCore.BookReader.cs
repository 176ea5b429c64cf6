using System;
using System.Collections.Generic;
using System.Drawing;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;

namespace JalvoRia.Xls
{
	/// <summary>
	/// The reader calls of Document.SetViewData (PDF and image output), with the meaning XlsxCore
	/// gives them, worked out from the BIFF8 records the book keeps: FONT, FORMAT, XF, PALETTE,
	/// COLINFO, DEFCOLWIDTH, DEFAULTROWHEIGHT, ROW, MERGEDCELLS, SETUP, PLS, margins, header and
	/// footer, and the Print_Area / Print_Titles names. Page breaks and drawings are not kept by
	/// this engine, so a sheet has none.
	/// </summary>
	public partial class XlsCore : IBookReader
	{
		/// <summary>Cells of the current sheet in row order for GetReadBin, and the next one.</summary>
		List<KeyValuePair<Point, XlsCellData>> readCells;
		int readIndex;

		// Text boxes are not kept, so there is no linked text to draw.
		bool IBookReader.DrawTextLinkMode { set { } }

		int IBookReader.ReadBook(string fileName) => ReadBook(fileName);

		void IBookReader.CloseBook(bool closeMode) => CloseBook(closeMode);

		int IBookReader.SheetCount => SheetCount;

		int IBookReader.SheetNo { set => SheetNo = value; }

		string IBookReader.SheetName => SheetName;

		bool IBookReader.IsVisibleSheet => IsVisibleSheet;

		// Books are saved with fDspZeros set in WINDOW2.
		bool IBookReader.IsDspZeros => true;

		/// <summary>Name of the book's font 0.</summary>
		string IBookReader.DefaultFontName
		{
			get
			{
				string name = defaultFontName;
				double point = defaultFontPoint;
				int color = 0, style = 0, uline = 0;
				((IBookReader)this).GetFont(0, ref name, ref point, ref color, ref style, ref uline);
				return name;
			}
		}

		double IBookReader.DefaultFontPoint
		{
			get
			{
				string name = defaultFontName;
				double point = defaultFontPoint;
				int color = 0, style = 0, uline = 0;
				((IBookReader)this).GetFont(0, ref name, ref point, ref color, ref style, ref uline);
				return point;
			}
		}

		/// <summary>
		/// SETUP: paper number, scale and orientation (1 landscape, 2 portrait) unless fNoPls says
		/// they are unset (then 9, 100, 2); the resolution of the PLS DEVMODE when it has one.
		/// </summary>
		void IBookReader.GetPageMode2(ref int paperSize, ref int scale, ref int orientation, ref int resolution)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			bool noPls = (sheet.setupFlags & 0x0004) != 0;
			paperSize = noPls ? 9 : sheet.paperSize;
			scale = noPls ? 100 : sheet.scale;
			orientation = noPls || (sheet.setupFlags & 0x0040) != 0 || (sheet.setupFlags & 0x0002) != 0 ? 2 : 1;
			byte[] pls = sheet.printerSettings;
			if (pls != null && pls.Length >= 2 + 92 && XlsBitConverter.ToInt16(pls, 2 + 90) > 0)
				resolution = XlsBitConverter.ToInt16(pls, 2 + 90);
		}

		/// <summary>
		/// Paper length and width (tenths of a millimetre) and form name of the PLS DEVMODE (after
		/// its two-byte rt); A4 gives 0, 0. Without a PLS the values stay.
		/// </summary>
		void IBookReader.GetPaperSize(ref int height, ref int width, ref string paperName)
		{
			if (!IsValid()) return;
			byte[] pls = book.Sheet.printerSettings;
			if (pls == null || pls.Length < 2 + 166) return;
			height = XlsBitConverter.ToInt16(pls, 2 + 80);
			width = XlsBitConverter.ToInt16(pls, 2 + 82);
			if (height == 2970 && width == 2100)
			{
				height = 0;
				width = 0;
			}
			paperName = System.Text.Encoding.Unicode.GetString(pls, 2 + 102, 64);
			int end = paperName.IndexOf('\0');
			if (end >= 0) paperName = paperName.Substring(0, end);
		}

		/// <summary>Margins in millimetres: X left, Y top, Width right, Height bottom.</summary>
		void IBookReader.GetMargin(ref Rectangle margin, ref short header, ref short footer)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			margin.X = (int)Math.Round(sheet.leftMargin * 25.4d, 0);
			margin.Y = (int)Math.Round(sheet.topMargin * 25.4d, 0);
			margin.Width = (int)Math.Round(sheet.rightMargin * 25.4d, 0);
			margin.Height = (int)Math.Round(sheet.bottomMargin * 25.4d, 0);
			header = (short)Math.Round(sheet.headerMargin * 25.4);
			footer = (short)Math.Round(sheet.footerMargin * 25.4);
		}

		/// <summary>The odd-page header and footer (null when empty).</summary>
		void IBookReader.GetHeaderFooter2(ref string header, ref string footer, ref bool alignWithMargins)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			header = sheet.header.Length > 0 ? sheet.header : null;
			footer = sheet.footer.Length > 0 ? sheet.footer : null;
			alignWithMargins = sheet.alignWithMargins;
		}

		/// <summary>order 1 across then down; center 1 horizontal, 2 vertical, 3 both, 4 none.</summary>
		void IBookReader.GetSheetMode(ref int order, ref int center)
		{
			if (!IsValid()) return;
			XlsSheetData sheet = book.Sheet;
			order = sheet.setupFlags & 0x0001;
			center = (sheet.hCenter ? 1 : 0) | (sheet.vCenter ? 2 : 0);
			if (center == 0) center = 4;
		}

		/// <summary>The Print_Area areas on the current sheet (X, Y first, Width, Height last); null for none.</summary>
		Rectangle[] IBookReader.GetPrintArea()
		{
			if (!IsValid()) return null;
			List<Rectangle> list = new List<Rectangle>();
			foreach (int[] a in BuiltinAreas("_xlnm.Print_Area"))
				list.Add(new Rectangle(a[3], a[1], a[4], a[2]));
			return list.Count != 0 ? list.ToArray() : null;
		}

		/// <summary>Print_Titles: X, Width the title columns and Y, Height the title rows; -1 where none.</summary>
		Rectangle IBookReader.GetPrintTitle()
		{
			Rectangle title = new Rectangle(-1, -1, -1, -1);
			if (!IsValid()) return title;
			foreach (int[] a in BuiltinAreas("_xlnm.Print_Titles"))
			{
				Rectangle rc = AreaRectangle(a);
				if (rc.X >= 0) { title.X = rc.X; title.Width = rc.Width < 0 ? rc.X : rc.Width; }
				if (rc.Y >= 0) { title.Y = rc.Y; title.Height = rc.Height < 0 ? rc.Y : rc.Height; }
			}
			return title;
		}

		/// <summary>Areas of a built-in name (the sheet's own, then the book's) on the current sheet.</summary>
		List<int[]> BuiltinAreas(string text)
		{
			List<int[]> areas = new List<int[]>();
			foreach (int itab in new[] { book.sheetNo + 1, 0 })
			{
				XlsName name = FindName(text, itab);
				if (name == null) continue;
				foreach (int[] a in XlsFormula.NameAreas(name.rgce))
				{
					if (SheetOfIxti(a[0]) == book.sheetNo) areas.Add(a);
				}
			}
			return areas;
		}

		/// <summary>
		/// FONT fontNo (BIFF numbering: there is no font 4, so 5 and up are records 4 and up):
		/// style bits 1 bold, 2 italic, 4 strike, 8 superscript, 16 subscript; underline 1 single,
		/// 2 double, 3 and 4 the accounting ones; colours 0x00BBGGRR. A missing font leaves the values.
		/// </summary>
		void IBookReader.GetFont(int fontNo, ref string fontName, ref double fontPoint, ref int fontColor, ref int fontStyle, ref int fontULine)
		{
			if (book == null || fontNo < 0 || fontNo == 4) return;
			int index = fontNo > 4 ? fontNo - 1 : fontNo;
			if (index >= book.fonts.Count) return;
			byte[] font = book.fonts[index];
			int p = 14;
			fontName = XlsFile.ReadString(font, ref p, false);
			fontPoint = XlsBitConverter.ToUInt16(font, 0) / 20.0;
			fontColor = PaletteColor(XlsBitConverter.ToUInt16(font, 4));
			ushort grbit = XlsBitConverter.ToUInt16(font, 2);
			ushort sss = XlsBitConverter.ToUInt16(font, 8);
			fontStyle = (XlsBitConverter.ToUInt16(font, 6) >= 700 ? 1 : 0) | ((grbit & 0x02) != 0 ? 2 : 0) | ((grbit & 0x08) != 0 ? 4 : 0)
				| (sss == 1 ? 8 : sss == 2 ? 16 : 0);
			switch (font[10])
			{
				case 0x01: fontULine = 1; break;
				case 0x02: fontULine = 2; break;
				case 0x21: fontULine = 3; break;
				case 0x22: fontULine = 4; break;
			}
		}

		/// <summary>Counts of XF and FORMAT records; fonts counted in BIFF numbering (with the missing 4).</summary>
		void IBookReader.GetAttrCount(ref int attr, ref int format, ref int font)
		{
			if (book == null) return;
			attr = book.xfs.Count;
			format = book.formats.Count;
			font = book.fonts.Count > 4 ? book.fonts.Count + 1 : book.fonts.Count;
		}

		/// <summary>
		/// The fields of XF xfno. The fill is given as XlsxCore gives it: for a solid fill icvBack
		/// holds the fill colour (the XF's pattern colour) and icvFore the other one.
		/// </summary>
		void IBookReader.GetAttr(int xfno, ref CellAttrInfo attr)
		{
			if (book == null || xfno < 0 || xfno >= book.xfs.Count) return;
			byte[] xf = book.xfs[xfno];
			attr.ifnt = (short)XlsBitConverter.ToUInt16(xf, 0);
			attr.ifmt = (short)XlsBitConverter.ToUInt16(xf, 2);
			attr.fLocked = (short)(xf[4] & 0x01);
			attr.fHidden = (short)((xf[4] >> 1) & 0x01);
			attr.alc = (short)(xf[6] & 0x07);
			attr.fWrap = (short)((xf[6] >> 3) & 0x01);
			attr.alcV = (short)((xf[6] >> 4) & 0x07);
			attr.trot = xf[7];
			attr.alcO = (short)(xf[7] == 255 ? 1 : 0);
			attr.cIndent = (short)(xf[8] & 0x0F);
			attr.fShrinkToFit = (short)((xf[8] >> 4) & 0x01);
			attr.fMergeCell = (short)((xf[8] >> 5) & 0x01);
			uint border1 = XlsBitConverter.ToUInt32(xf, 10);
			uint border2 = XlsBitConverter.ToUInt32(xf, 14);
			attr.dgLeft = (short)(border1 & 0x0F);
			attr.dgRight = (short)((border1 >> 4) & 0x0F);
			attr.dgTop = (short)((border1 >> 8) & 0x0F);
			attr.dgBottom = (short)((border1 >> 12) & 0x0F);
			attr.icvLeft = PaletteColor((int)(border1 >> 16) & 0x7F);
			attr.icvRight = PaletteColor((int)(border1 >> 23) & 0x7F);
			attr.grbitDiag = (short)(border1 >> 30);
			attr.icvTop = PaletteColor((int)border2 & 0x7F);
			attr.icvBottom = PaletteColor((int)(border2 >> 7) & 0x7F);
			attr.icvDiag = PaletteColor((int)(border2 >> 14) & 0x7F);
			attr.dgDiag = (short)((border2 >> 21) & 0x0F);
			attr.fls = (short)(border2 >> 26);
			ushort fill = XlsBitConverter.ToUInt16(xf, 18);
			int fore = PaletteColor(fill & 0x7F), back = PaletteColor((fill >> 7) & 0x7F);
			attr.icvFore = attr.fls == 1 ? back : fore;
			attr.icvBack = attr.fls == 1 ? fore : back;
		}

		/// <summary>
		/// Colour of palette index icv as 0x00BBGGRR: the book's PALETTE for 8 to 63, else the
		/// default palette; 65 (window background) white, other system colours black.
		/// </summary>
		int PaletteColor(int icv)
		{
			if (icv == 65) return 0xFFFFFF;
			if (icv < 0 || icv >= 64) return 0;
			int at = 2 + (icv - 8) * 4;
			byte[] palette = book.palette;
			if (icv >= 8 && palette != null && at + 3 <= palette.Length)
				return palette[at] | (palette[at + 1] << 8) | (palette[at + 2] << 16);
			return (int)Tools.GetDefaultPaletteRGB(icv);
		}

		Rectangle[] IBookReader.GetMergeCellScope() => GetMergeCellScope();

		int IBookReader.GetConditionalFormattingCount() => GetConditionalFormattingCount();

		ConditionalFormatting IBookReader.GetConditionalFormatting(int index) => GetConditionalFormatting(index);

		/// <summary>
		/// The cells of the current sheet one by one in row order, from the first with offset 0;
		/// nextOffset -1 when none is left. dataType 0 format only, 1 text (error values too),
		/// 2 number, 3 integer or boolean (intData); formula the formula text, when there is one.
		/// </summary>
		void IBookReader.GetReadBin(ref int x, ref int y, ref int xfno, ref string stringData, ref int dataType, ref double dbldata, ref int intData, ref string formula, int offset, ref int nextOffset)
		{
			if (!IsValid()) return;
			if (offset == 0)
			{
				readCells = new List<KeyValuePair<Point, XlsCellData>>();
				foreach (var line in book.Sheet.rows)
					foreach (var pair in line.Value)
						readCells.Add(new KeyValuePair<Point, XlsCellData>(new Point(pair.Key, line.Key), pair.Value));
				readIndex = 0;
				nextOffset = 1;
			}
			if (readCells == null || readIndex >= readCells.Count)
			{
				nextOffset = -1;
				return;
			}
			Point at = readCells[readIndex].Key;
			XlsCellData cell = readCells[readIndex++].Value;
			x = at.X;
			y = at.Y;
			xfno = cell.xf;
			object value = cell.value;
			if (value == null)
				dataType = 0;
			else if (value is int || value is bool)
			{
				dataType = 3;
				intData = value is bool ? ((bool)value ? 1 : 0) : (int)value;
			}
			else if (value is double)
			{
				dataType = 2;
				dbldata = (double)value;
			}
			else
			{
				dataType = 1;
				stringData = value.ToString();
			}
			if (cell.formulaRecord != null)
			{
				Pos(x, y);
				string text = Formula;
				if (text.Length > 0) formula = text;
			}
		}

		/// <summary>Format text of number fmtNo: a FORMAT record, else a built-in one (1 to 58); "" for General.</summary>
		string IBookReader.GetFormat(int fmtNo)
		{
			string format;
			if (book != null && book.formats.TryGetValue((ushort)fmtNo, out format)) return format;
			return fmtNo > 0 && fmtNo <= 58 ? JalvoRia.Xlsx.CT_numFmt.GetBuiltinNumFmt(fmtNo) ?? "" : "";
		}

		/// <summary>
		/// The text a cell shows, by the steps of XlsxCore.FormatCellData: numbers go to
		/// Format.FormatString behind a (char)1 head, which is taken off the result again.
		/// </summary>
		string IBookReader.FormatCellData(int dataType, string stringData, double dblData, string format, int formatNo, bool formatMode, ref int color, ref bool isDateTime)
		{
			int retColor = -1;
			bool number = dataType == 2 || dataType == 3;
			string data = number ? (char)1 + (string.IsNullOrEmpty(stringData) ? dblData.ToString() : stringData) : stringData ?? "";
			string text = JalvoRia.ExcelCreator.Format.FormatString(data, dblData, format, formatNo, ref retColor, ref isDateTime, formatMode);
			if (text.Length == 0) return text;
			if (retColor != -1) color = retColor;
			if (text[0] != 0 && (number || text[0] == 2)) text = text.Substring(1);
			return text;
		}

		/// <summary>
		/// Widths of the first col columns in 1/256 characters: COLINFO (0 when hidden), else
		/// the DEFCOLWIDTH characters (8 when none) and the padding of the default font, as the
		/// xlsx engine's default (2304 for 11 pt).
		/// </summary>
		void IBookReader.GetColWidthEx(ref int[] colWidth, int col)
		{
			if (!IsValid() || col == 0) return;
			string name = null;
			double point = defaultFontPoint;
			int color = 0, style = 0, uline = 0;
			((IBookReader)this).GetFont(0, ref name, ref point, ref color, ref style, ref uline);
			int charWidth = (int)((int)(point * 96.0 / 72.0 + 0.5) / 2.0 + 0.5);
			int chars = 8;
			foreach (XlsRecord rec in book.Sheet.layoutRecords)
			{
				if (rec.id == XlsFile.DEFCOLWIDTH) chars = XlsBitConverter.ToUInt16(rec.data, 0);
			}
			for (int i = 0; i < col; i++)
				colWidth[i] = chars * 256 + 2048 / Math.Max(1, charWidth);
			foreach (XlsRecord rec in book.Sheet.layoutRecords)
			{
				if (rec.id != XlsFile.COLINFO) continue;
				int width = (XlsBitConverter.ToUInt16(rec.data, 8) & 0x0001) != 0 ? 0 : XlsBitConverter.ToUInt16(rec.data, 4);
				for (int j = XlsBitConverter.ToUInt16(rec.data, 0); j <= XlsBitConverter.ToUInt16(rec.data, 2) && j < col; j++)
					colWidth[j] = width;
			}
		}

		/// <summary>
		/// Heights of the first row rows in 1/100 points: the ROW record (0 when hidden), else
		/// DEFAULTROWHEIGHT, else the default font's height as for a new xlsx sheet.
		/// </summary>
		void IBookReader.GetRowHeightEx(int[] rowHeight, int row)
		{
			if (!IsValid() || row == 0) return;
			string name = defaultFontName;
			double point = defaultFontPoint;
			int color = 0, style = 0, uline = 0;
			((IBookReader)this).GetFont(0, ref name, ref point, ref color, ref style, ref uline);
			int height = (int)(JalvoRia.Xlsx.XlsxInitial.DefaultRowHeight(name, point) * 100);
			foreach (XlsRecord rec in book.Sheet.layoutRecords)
			{
				if (rec.id == XlsFile.DEFAULTROWHEIGHT) height = XlsBitConverter.ToUInt16(rec.data, 2) * 5;
			}
			for (int i = 0; i < row; i++)
				rowHeight[i] = height;
			foreach (var pair in book.Sheet.rowRecords)
			{
				if (pair.Key >= row) break;
				ushort miyRw = XlsBitConverter.ToUInt16(pair.Value, 6);
				if ((XlsBitConverter.ToUInt16(pair.Value, 12) & 0x0020) != 0)
					rowHeight[pair.Key] = 0;
				else if ((miyRw & 0x8000) == 0)
					rowHeight[pair.Key] = miyRw * 5;
			}
		}

		void IBookReader.GetBreakCount(ref int vCount, ref int hCount)
		{
			vCount = 0;
			hCount = 0;
		}

		void IBookReader.GetVBreak(int[] vBreak, int count)
		{
		}

		void IBookReader.GetHBreak(int[] hBreak, int count)
		{
		}

		void IBookReader.GetShapeCount(ref int count, ref int pos)
		{
			count = 0;
		}

		void IBookReader.GetShapeData(int pos, ref SHAPEDATA shapeData, ref SHAPEPOSITION shapePosition)
		{
		}

		bool IBookReader.GetTextBoxInfo(int pos, ref TEXTBOXINFO textBoxInfo)
		{
			return false;
		}

		void IBookReader.GetTextBoxData(int pos, int row, int col, ref TEXTBOXDATA textBoxData)
		{
		}
	}
}
