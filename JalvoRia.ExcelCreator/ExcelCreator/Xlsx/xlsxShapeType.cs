namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 図形の種類（値は ST_ShapeType の順番 + 1。XlsxDrawValue.ShapeType と同じ）
    /// </summary>
    public enum xlsxShapeType
    {
        /// <summary>triangle</summary>
        ICON3 = 3,
        /// <summary>parallelogram</summary>
        ICON7 = 7,
        /// <summary>trapezoid</summary>
        ICON8 = 8,
        /// <summary>hexagon</summary>
        ICON11 = 11,
        /// <summary>octagon</summary>
        ICON13 = 13,
        /// <summary>roundRect</summary>
        ICON26 = 26,
        /// <summary>plaque</summary>
        ICON34 = 34,
        /// <summary>cube</summary>
        ICON73 = 73,
        /// <summary>can</summary>
        ICON74 = 74,
        /// <summary>foldedCorner</summary>
        ICON82 = 82,
        /// <summary>bevel</summary>
        ICON83 = 83,
        /// <summary>leftBracket</summary>
        ICON90 = 90,
        /// <summary>rightBracket</summary>
        ICON91 = 91,
        /// <summary>leftBrace</summary>
        ICON92 = 92,
        /// <summary>rightBrace</summary>
        ICON93 = 93,
        /// <summary>bracketPair</summary>
        ICON94 = 94,
        /// <summary>bracePair</summary>
        ICON95 = 95,
        /// <summary>plus</summary>
        ICON131 = 131
    }
}
