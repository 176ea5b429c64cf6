/*
 * Passive holder for one gradient fill. gsLst starts as an empty list, so stops can be appended
 * without a null check, and both Rectangle fields start as Rectangle.Empty.
 */
using System.Collections.Generic;
using System.Drawing;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// グラデーション塗りつぶし (a:gradFill) の読み取り結果
    /// </summary>
    internal class XlsxDrawGradFill
    {
        internal int rotWithShape;
        internal string flip;
        internal string path;
        internal Rectangle path_fillToRect;
        internal List<XlsxDrawGradFillGs> gsLst = new List<XlsxDrawGradFillGs>();
        internal Rectangle tileRect;
        internal bool lin_Valid;
        internal int lin_ang;
        internal int lin_scaled;
    }
}
