// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Resources shared by the pages (fonts to embed, image format, transparency).
    /// </summary>
    internal class ResourcesObject
    {
        internal string[] EmbedFonts
        {
            set => throw new NotImplementedException();
        }

        internal ImageObject.ImageType ImageType
        {
            set => throw new NotImplementedException();
        }

        internal bool DisableTransparent
        {
            set => throw new NotImplementedException();
        }
    }
}
