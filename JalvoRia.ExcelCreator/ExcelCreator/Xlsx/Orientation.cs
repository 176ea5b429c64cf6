namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 文字の方向（これ以外の値は角度として扱う）
    /// </summary>
    public enum Orientation
    {
        /// <summary>回転なし</summary>
        VERZERO = 0,
        /// <summary>縦書き（textRotation 255）</summary>
        VERUP90 = 1,
        /// <summary>textRotation 90</summary>
        VERDOWN90 = 2,
        /// <summary>textRotation 180</summary>
        VER180 = 3
    }
}
