namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// セルの縦位置（ST_VerticalAlignment の順番 + 1）
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>上詰め (top)</summary>
        Top = 1,
        /// <summary>中央揃え (center)</summary>
        Center = 2,
        /// <summary>下詰め (bottom)</summary>
        Bottom = 3,
        /// <summary>両端揃え (justify)</summary>
        Justify = 4,
        /// <summary>均等割り付け (distributed)</summary>
        Distributed = 5
    }
}
