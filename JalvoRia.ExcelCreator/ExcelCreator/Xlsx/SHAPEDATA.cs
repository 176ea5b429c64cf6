/*
 * Holds one shape's attributes as plain public fields, filled in by GetShapeData. System.Drawing
 * is imported only for the Rectangle that carries the text margins. The units of each value are
 * those given in the summary below, and the struct does no checking or converting of its own.
 */
using System.Drawing;

namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 図形データ (GetShapeData の結果)。色は RGB、線幅は EMU、角度は度、
    /// 黄点 (調整値) は 0～21600、余白は 0.1 mm 単位
    /// </summary>
    public struct SHAPEDATA
    {
        public string name;
        public int shapeType;
        public int drawType;
        public int yellowPoint1;
        public int yellowPoint2;
        public int lineCap;
        public int lineColor;
        public int lineDash;
        public int lineStyle;
        public int lineWidth;
        public int angle;
        public bool flipH;
        public bool flipV;
        public int arrowStyleS;
        public int arrowSizeS;
        public int arrowStyleE;
        public int arrowSizeE;
        public bool isNoFill;
        public bool isHalfCls;
        public int fillColor;
        public bool isImage;
        /// <summary>
        /// These are the raw picture bytes; they stand next to the isImage and bMetafile flags.
        /// </summary>
        public byte[] image;
        public bool bMetafile;
        public bool isTextBox;
        /// <summary>
        /// The Rectangle carries four margin values in 0.1 mm units, not a position on the sheet.
        /// </summary>
        public Rectangle textMargin;
        public bool fPrintsWithSheet;
    }
}
