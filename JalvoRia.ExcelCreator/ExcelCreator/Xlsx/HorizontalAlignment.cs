namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// セルの横位置。20 以上は ST_HorizontalAlignment の順番 + 19、20 未満の値は左詰めのインデント量
    /// </summary>
    public enum HorizontalAlignment
    {
        /// <summary>標準 (general)</summary>
        General = 20,
        /// <summary>左詰め (left)</summary>
        Left = 21,
        /// <summary>中央揃え (center)</summary>
        Center = 22,
        /// <summary>右詰め (right)</summary>
        Right = 23,
        /// <summary>繰り返し (fill)</summary>
        Fill = 24,
        /// <summary>両端揃え (justify)</summary>
        Justify = 25,
        /// <summary>選択範囲内で中央 (centerContinuous)</summary>
        CenterContinuous = 26,
        /// <summary>均等割り付け (distributed)</summary>
        Distributed = 27
    }
}
