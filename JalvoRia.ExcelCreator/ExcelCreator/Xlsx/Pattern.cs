namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// 塗りつぶしのパターン（上位 8 ビットが ST_PatternType の順番 + 1）
    /// </summary>
    public enum Pattern
    {
        /// <summary>なし (none)</summary>
        None = 0x01000000,
        /// <summary>塗りつぶし (solid)</summary>
        Solid = 0x02000000,
        /// <summary>50% 灰色 (mediumGray)</summary>
        MediumGray = 0x03000000,
        /// <summary>75% 灰色 (darkGray)</summary>
        DarkGray = 0x04000000,
        /// <summary>25% 灰色 (lightGray)</summary>
        LightGray = 0x05000000,
        /// <summary>横縞 (darkHorizontal)</summary>
        DarkHorizontal = 0x06000000,
        /// <summary>縦縞 (darkVertical)</summary>
        DarkVertical = 0x07000000,
        /// <summary>右下がり斜線縞 (darkDown)</summary>
        DarkDown = 0x08000000,
        /// <summary>右上がり斜線縞 (darkUp)</summary>
        DarkUp = 0x09000000,
        /// <summary>格子 (darkGrid)</summary>
        DarkGrid = 0x0A000000,
        /// <summary>斜線格子 (darkTrellis)</summary>
        DarkTrellis = 0x0B000000,
        /// <summary>実線 横 (lightHorizontal)</summary>
        LightHorizontal = 0x0C000000,
        /// <summary>実線 縦 (lightVertical)</summary>
        LightVertical = 0x0D000000,
        /// <summary>実線 右下がり斜線 (lightDown)</summary>
        LightDown = 0x0E000000,
        /// <summary>実線 右上がり斜線 (lightUp)</summary>
        LightUp = 0x0F000000,
        /// <summary>実線 格子 (lightGrid)</summary>
        LightGrid = 0x10000000,
        /// <summary>実線 斜線格子 (lightTrellis)</summary>
        LightTrellis = 0x11000000,
        /// <summary>12.5% 灰色 (gray125)</summary>
        Gray125 = 0x12000000,
        /// <summary>6.25% 灰色 (gray0625)</summary>
        Gray0625 = 0x13000000
    }
}
