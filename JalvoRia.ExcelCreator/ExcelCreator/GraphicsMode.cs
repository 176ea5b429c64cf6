namespace JalvoRia.ExcelCreator
{
    /// <summary> Represents a graphics type. </summary>
    public enum GraphicsMode
    {
        /// <summary> A value representing the graphics of image. </summary>
        Graphics = 0,

        /// <summary> A value representing the graphics of PDF. </summary>
        Pdf = 1,
        
        /// <summary> A value representing the Calc mode. </summary>
        Calc = 2
    }
}
