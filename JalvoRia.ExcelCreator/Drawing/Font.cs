/*
 * Wraps a System.Drawing.Font and exposes its read-only properties one to one. The wrapper owns
 * the font it holds: Dispose disposes it, and Clone wraps an independent GDI+ clone. GetSource
 * hands out the same instance, not a copy. Style and unit enums cross between the library and
 * System.Drawing by numeric cast, so their values must match.
 */
using System;
using System.Drawing;
using SrcFont = System.Drawing.Font;

namespace JalvoRia.Drawing
{
    public sealed class Font
    : 
        System.IDisposable,
        System.ICloneable
    {
        internal SrcFont source;

        /// <summary>
        /// Takes the given font as it is; disposing this wrapper disposes that font too.
        /// </summary>
        public Font(SrcFont source)
        {
            this.source = source;
        }

        public Font(
            string familyName,
            float  emSize
        )
        {
            this.source = new SrcFont( familyName, emSize );
        }
    
        public Font(
            string    familyName,
            float     emSize,
            FontStyle style 
        )
        {
            // FontStyle values are flags, so combined styles pass through the cast unchanged.
            this.source = new SrcFont( familyName, emSize, (System.Drawing.FontStyle)style );
        }
    
        public Font(
            string       familyName,
            float        emSize,
            FontStyle    style, 
            GraphicsUnit unit,
            byte         gdiCharSet
        )
        {
            // gdiCharSet goes to GDI+ unchanged as the character set.
            this.source = new SrcFont( familyName, emSize, (System.Drawing.FontStyle)style, (System.Drawing.GraphicsUnit)unit, gdiCharSet );
        }
    
        public bool Bold
        {
            get
            {
                return( this.source.Bold );
            }
        }
    
        public bool Italic
        {
            get
            {
                return( this.source.Italic );
            }
        }
    
        public bool Underline
        {
            get
            {
                return( this.source.Underline );
            }
        }
    
        public bool Strikeout
        {
            get
            {
                return( this.source.Strikeout );
            }
        }
    
        public string Name
        {
            get
            {
                return( this.source.Name );
            }
        }
    
        public string OriginalFontName
        {
            get
            {
                return( this.source.OriginalFontName );
            }
        }
    
        public float Size
        {
            get
            {
                return( this.source.Size );
            }
        }
    
        public float SizeInPoints
        {
            get
            {
                return( this.source.SizeInPoints );
            }
        }
    
        /// <summary>
        /// Height is the font's line spacing in pixels, as GDI+ reports it.
        /// </summary>
        public int Height
        {
            get
            {
                return( this.source.Height );
            }
        }
    
        public FontStyle Style
        {
            get
            {
                return( (FontStyle)this.source.Style );
            }
        }

        public GraphicsUnit Unit
        {
            get
            {
                return( (GraphicsUnit)this.source.Unit );
            }
        }

        /// <summary>
        /// Each read creates a new wrapper around a separate instance of the wrapped font's family.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                return( new FontFamily( new System.Drawing.FontFamily( source.FontFamily.Name ) ) );
            }
        }

        /// <summary>
        /// Returns a GDI font handle created by GDI+. The wrapper keeps no record of it, so
        /// releasing the handle is up to the caller.
        /// </summary>
        public System.IntPtr ToHfont()
        {
            return( source.ToHfont() );
        }

        public void Dispose()
        {
            source.Dispose();
        }

        public object Clone()
        {
            // Cloning goes through GDI+, so the result owns a separate font and can be disposed
            // independently.
            return( new Font( (System.Drawing.Font)source.Clone() ) );
        }

        public System.Drawing.Font GetSource()
        {
            return( source );
        }
    }
}
