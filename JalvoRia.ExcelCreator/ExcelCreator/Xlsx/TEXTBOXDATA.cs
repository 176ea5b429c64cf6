/*
 * Holds one formatted run of text-box text; TEXTBOXINFO.col gives how many of these make up each
 * paragraph.
 */
namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// テキストボックスの文字列一区切り分とその書式 (GetTextBoxData の結果)
    /// </summary>
    public struct TEXTBOXDATA
    {
        public string text;
        public string fontName;
        public double fontPoint;
        public int fontStyle;
        public int fontULine;
        public int fontColor;
    }
}
