namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// テキストボックスの配置と構成 (GetTextBoxInfo の結果)。
    /// row は段落数、col[i] は i 番目の段落の区切り数
    /// </summary>
    public struct TEXTBOXINFO
    {
        public short alcH;
        public short alcV;
        public short rot;
        public int row;
        public int[] col;
    }
}
