/*
 * Turns a shape's requested placement into the two-cell anchor kept in an XlsxDrawValue. The
 * placement is given as start and end cells plus optional pixel offsets or a pixel size. Column
 * widths and row heights from the book's sheet data are converted to pixels and walked cell by
 * cell, so an offset or size larger than one cell rolls into later columns or rows. Horizontal and
 * vertical placement follow the same pattern independently. Afterwards the anchor is reordered so
 * from never lies after to, with flip flags recording any swap.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Drawing2D;
using JalvoRia.Xlsx;

namespace JalvoRia.ExcelCreator.Xlsx
{
    public partial class XlsxCore : IDisposable
    {
        /// <summary>
        /// rc.X and rc.Y are the start column and row, while rc.Width and rc.Height are the end
        /// column and row, not a size. sx, sy, ex, ey, w and h are pixels, with -1 meaning not
        /// given. A given w or h takes precedence over ex or ey. The method always returns true.
        /// </summary>
        private bool SetShapePosition(XlsxSheetData sheetData, ref XlsxDrawValue drawValue, Rectangle rc, int sx, int sy, int ex, int ey, int w, int h)
        {
            drawValue.from.col = rc.X;
            drawValue.from.row = rc.Y;
            // Pixel offsets are multiplied by 9525 to become anchor offsets, and every offset
            // below uses the same factor.
            drawValue.from.colOff = (sx != -1 ? sx * 9525 : 0);
            drawValue.from.rowOff = (sy != -1 ? sy * 9525 : 0);
            // to.col and to.row start at the end cell. The w and h branches overwrite them, while
            // the ex and ey branches step forward from them.
            drawValue.to.col = rc.Width;
            drawValue.to.row = rc.Height;
            double colwidth;
            double colpixel;
            double rowheight;
            double rowpixel;

            // An offset wider than the start column carries over: each full column width is
            // subtracted from sx and from.col advances. For example, sx=100 over 64-pixel columns
            // ends with from.col+1 and sx=36.
            if (sx > 0)
            {
                for (int i = 0; (rc.X + i) <= _MAX_COLUMN; i++)
                {
                    colwidth = -1;
                    // The width comes from the column itself, then from GetColWidth(-1), then from
                    // GetDefaultColWidth()/256. It is turned into pixels by multiplying by
                    // GetDefCharWidth().
                    xlsxBookInfo.xlsxSheetData.GetColWidth(rc.X + i, ref colwidth);
                    if (colwidth < 0)
                    {
                        xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref colwidth);
                        if (colwidth < 0) colwidth = GetDefaultColWidth() / 256d;
                    }
                    colpixel = colwidth * GetDefCharWidth();
                    if (sx <= colpixel)
                        break;
                    sx = (int)(sx - colpixel);
                    drawValue.from.col++;
                }
                drawValue.from.colOff = sx * 9525;
            }

            // Adds column pixel widths from from.col until the total reaches w, counting only the
            // part of the first column to the right of sx. With 64-pixel columns, sx=0 and w=100,
            // the next column brings the total to 128, giving to.col = from.col+1 and colOff
            // 36*9525.
            if (w != -1)
            {
                double px = 0;
                double x;
                int x_sav = 0, x_sav2 = 0;
                int col = drawValue.from.col;

                while (px < w)
                {
                    colwidth = -1;
                    xlsxBookInfo.xlsxSheetData.GetColWidth(col, ref colwidth);
                    if (colwidth < 0)
                    {
                        xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref colwidth);
                        if (colwidth < 0) colwidth = GetDefaultColWidth() / 256d;
                    }
                    colpixel = colwidth * GetDefCharWidth();
                    // Keeps the last column with a positive width and that width, for use when the
                    // walk passes _MAX_COLUMN.
                    if (colpixel > 0)
                    {
                        x_sav = col;
                        x_sav2 = (int)colpixel;
                    }
                    if (col == drawValue.from.col && sx > 0)
                    {
                        x = px + (colpixel - sx);
                    }
                    else
                    {
                        x = px + colpixel;
                    }
                    if (x >= w || col > _MAX_COLUMN)
                    {
                        // Past the last column, the shape is cut to the width gathered so far.
                        // w-px then equals the saved column's width, so the shape ends at that
                        // column's right edge.
                        if (col > _MAX_COLUMN)
                        {
                            col = x_sav;
                            w = (int)px;
                            px -= x_sav2;
                        }
                        drawValue.to.col = col;
                        drawValue.to.colOff = (int)((w - px) * 9525);
                        // When the end falls in the start column, w-px is measured from sx, so
                        // from.colOff is added to count from the column's left edge. For example,
                        // sx=10 and w=30 give 40*9525.
                        if (col != drawValue.from.col || sx == 0)
                        {
                            break;
                        }
                        drawValue.to.colOff += drawValue.from.colOff;
                        break;
                    }
                    px += colpixel;
                    if (col == drawValue.from.col && sx > 0)
                    {
                        px -= sx;
                    }
                    col++;
                }
            }
            else if (ex != -1)
            {
                // The same carry as for sx, but starting at the end column and advancing to.col.
                for (int i = 0; (rc.Width + i) <= _MAX_COLUMN; i++)
                {
                    colwidth = -1;
                    xlsxBookInfo.xlsxSheetData.GetColWidth(rc.Width + i, ref colwidth);
                    if (colwidth < 0)
                    {
                        xlsxBookInfo.xlsxSheetData.GetColWidth(-1, ref colwidth);
                        if (colwidth < 0) colwidth = GetDefaultColWidth() / 256d;
                    }
                    colpixel = colwidth * GetDefCharWidth();
                    if (ex <= colpixel)
                        break;
                    ex = (int)(ex - colpixel);
                    drawValue.to.col++;
                }
                drawValue.to.colOff = ex * 9525;
            }
            else
            {
                // With neither w nor ex, the shape ends at the left edge of the next column, so it
                // covers the whole end column.
                drawValue.to.col = rc.Width + 1;
                drawValue.to.colOff = 0;
            }

            //for y
            if (sy > 0)
            {
                for (int i = 0; (rc.Y + i) <= _MAX_ROW; i++)
                {
                    rowheight = 0;
                    // Falls back to GetRowHeight(-1) only when the row lookup fails and gave no
                    // positive height. The result is scaled by 96/72 into the pixel units used for
                    // columns.
                    if (!xlsxBookInfo.xlsxSheetData.GetRowHeight(rc.Y + i, ref rowheight) && rowheight <= 0)
                        xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref rowheight);
                    rowpixel = (rowheight * 96 / 72);
                    if (sy <= rowpixel)
                        break;
                    sy = (int)(sy - rowpixel);
                    drawValue.from.row++;
                }
                drawValue.from.rowOff = sy * 9525;
            }
            // Mirrors the width walk, with row heights in place of column widths and _MAX_ROW as
            // the limit.
            if (h != -1)
            {
                double py = 0;
                double y;
                int y_sav = 0, y_sav2 = 0;
                int row = drawValue.from.row;

                while (py < h)
                {
                    rowheight = 0;
                    if( !xlsxBookInfo.xlsxSheetData.GetRowHeight(row, ref rowheight) && rowheight <= 0 )
                        xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref rowheight);
                    rowpixel = (rowheight * 96 / 72);
                    if (rowpixel > 0)
                    {
                        y_sav = row;
                        y_sav2 = (int)rowpixel;
                    }
                    if (row == drawValue.from.row && sy > 0)
                    {
                        y = py + (rowpixel - sy);
                    }
                    else
                    {
                        y = py + rowpixel;
                    }
                    if (y >= h || row > _MAX_ROW)
                    {
                        // Past the last row, the height is cut so the shape ends at the bottom of
                        // the last row with a positive height.
                        if (row > _MAX_ROW)
                        {
                            row = y_sav;
                            h = (int)py;
                            py -= y_sav2;
                        }
                        drawValue.to.row = row;
                        drawValue.to.rowOff = (int)((h - py) * 9525);
                        // If sy is -1, from.rowOff is 0, so the sy <= 0 test gives the same result
                        // as adding that offset.
                        if (row != drawValue.from.row || sy <= 0)
                        {
                            break;
                        }
                        drawValue.to.rowOff += drawValue.from.rowOff;
                        break;
                    }
                    py += rowpixel;
                    if (row == drawValue.from.row && sy > 0)
                    {
                        py -= sy;
                    }
                    row++;
                }
            }
            else if (ey != -1)
            {
                for (int i = 0; (rc.Height + i) <= _MAX_ROW; i++)
                {
                    rowheight = 0;
                    if (!xlsxBookInfo.xlsxSheetData.GetRowHeight(rc.Height + i, ref rowheight) && rowheight <= 0)
                        xlsxBookInfo.xlsxSheetData.GetRowHeight(-1, ref rowheight);
                    rowpixel = (rowheight * 96 / 72);
                    if (ey <= rowpixel)
                        break;
                    ey = (int)(ey - rowpixel);
                    drawValue.to.row++;
                }
                drawValue.to.rowOff = ey * 9525;
            }
            else
            {
                // With neither h nor ey, the shape covers the whole end row and ends at the top of
                // the next one.
                drawValue.to.row = rc.Height + 1;
                drawValue.to.rowOff = 0;
            }

            // A start column to the right of the end column, e.g. from ex with rc.Width < rc.X,
            // swaps with its offset and sets isFlipH. This keeps the anchor ordered while
            // recording the mirrored direction.
            if (drawValue.from.col > drawValue.to.col)
            {
                int n = drawValue.from.col;
                drawValue.from.col = drawValue.to.col;
                drawValue.to.col = n;
                n = drawValue.from.colOff;
                drawValue.from.colOff = drawValue.to.colOff;
                drawValue.to.colOff = n;
                drawValue.isFlipH = true;
            }
            else if (drawValue.from.col == drawValue.to.col && drawValue.from.colOff > drawValue.to.colOff)
            {
                int n = drawValue.from.colOff;
                drawValue.from.colOff = drawValue.to.colOff;
                drawValue.to.colOff = n;
                drawValue.isFlipH = true;
            }
            // The vertical counterpart sets isFlipV.
            if (drawValue.from.row > drawValue.to.row)
            {
                int n = drawValue.from.row;
                drawValue.from.row = drawValue.to.row;
                drawValue.to.row = n;
                n = drawValue.from.rowOff;
                drawValue.from.rowOff = drawValue.to.rowOff;
                drawValue.to.rowOff = n;
                drawValue.isFlipV = true;
            }
            else if (drawValue.from.row == drawValue.to.row && drawValue.from.rowOff > drawValue.to.rowOff)
            {
                int n = drawValue.from.rowOff;
                drawValue.from.rowOff = drawValue.to.rowOff;
                drawValue.to.rowOff = n;
                drawValue.isFlipV = true;
            }

            return true;
        }

        #region XLSX Sheet
        /// <summary>
        /// A static pass-through to XlsxShared.A1toXYW. All outputs and the return value come from
        /// that call.
        /// </summary>
        public static bool XlsxSharedA1toXYW(string A1String, ref int sx, ref int sy, ref int ex, ref int ey, ref int sRelativFlg, ref int eRelativFlg)
        {
            return XlsxShared.A1toXYW(A1String, ref sx, ref sy, ref ex, ref ey, ref sRelativFlg, ref eRelativFlg);
        }
        #endregion // XLSX Sheet
    }
}
