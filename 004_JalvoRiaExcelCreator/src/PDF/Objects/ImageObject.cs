// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Image XObject of a PDF document.
    /// </summary>
    public class ImageObject
    {
        /// <summary>
        /// Format an image is stored in (same values as JalvoRia.ExcelCreator.ImageType).
        /// </summary>
        public enum ImageType
        {
            Bmp = 0,
            PNG = 1,
        }
    }
}
