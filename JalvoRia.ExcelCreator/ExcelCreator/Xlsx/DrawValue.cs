/*
 * A mutable set of drawing settings for lines, arrow ends, fill, font and text placement. Colors,
 * styles and alignments are plain int codes, and isNoFill and islnNoFill are the two on/off flags.
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    public struct DrawValue
    {
        public int lineColor;
        public int lineWeight;
        public int lineStyle;
        public int arrowTypeS;
        public int arrowTypeE;
        public int fillColor;
        public string fontName;
        public int fontPoint;
        public int fontColor;
        public int fontStyle;
        public int fontULine;
        public int textAnchor;
        public int textVertical;
        public int textAlign;
        public bool isNoFill;
        public bool islnNoFill;
    }
}
