namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 罫線の種類（上位 8 ビットが線の種類。XlsxCore.GetLineType で取り出し、+1 が BorderDefine.styleNo）
    /// </summary>
    public enum BorderStyle
    {
        /// <summary>なし</summary>
        None = 0,
        /// <summary>細線 (thin)</summary>
        Thin = 0x01000000,
        /// <summary>中線 (medium)</summary>
        Medium = 0x02000000,
        /// <summary>破線 (dashed)</summary>
        Dashed = 0x03000000,
        /// <summary>点線 (dotted)</summary>
        Dotted = 0x04000000,
        /// <summary>太線 (thick)</summary>
        Thick = 0x05000000,
        /// <summary>二重線 (double)</summary>
        Double = 0x06000000,
        /// <summary>極細線 (hair)</summary>
        Hair = 0x07000000,
        /// <summary>中破線 (mediumDashed)</summary>
        MediumDashed = 0x08000000,
        /// <summary>一点鎖線 (dashDot)</summary>
        DashDot = 0x09000000,
        /// <summary>中一点鎖線 (mediumDashDot)</summary>
        MediumDashDot = 0x0A000000,
        /// <summary>二点鎖線 (dashDotDot)</summary>
        DashDotDot = 0x0B000000,
        /// <summary>中二点鎖線 (mediumDashDotDot)</summary>
        MediumDashDotDot = 0x0C000000,
        /// <summary>斜め一点鎖線 (slantDashDot)</summary>
        SlantDashDot = 0x0D000000
    }
}
