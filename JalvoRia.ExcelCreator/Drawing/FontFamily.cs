/*
 * Wraps System.Drawing.FontFamily. Each wrapper is made from a name, from an existing GDI+ family,
 * or from the installed and generic families. The metric methods cast the library's FontStyle to
 * GDI+'s and return GDI+'s answer unchanged, in the family's design units. Dispose releases the
 * wrapped family.
 */
using System;
using System.Drawing;
using SrcFontFamily = System.Drawing.FontFamily;

namespace JalvoRia.Drawing {
    public sealed class FontFamily
    : 
        System.IDisposable
    {
        internal SrcFontFamily source;

        // プロパティ
        static public FontFamily[] Families
        {
            get{
                // Each read lists the installed families again and wraps each one in a new object,
                // so neither the array nor its members are shared between calls.
                SrcFontFamily[] source = SrcFontFamily.Families;

                FontFamily[] result = new FontFamily[ source.Length ];

                for( int i = 0; i < result.Length; i++ ){
                    result[i] = new FontFamily( source[i] );
                }

                return( result );
            }
        }

        static public FontFamily GenericSansSerif
        {
            get{
                // Returns a new wrapper on every read.
                return( new FontFamily( System.Drawing.FontFamily.GenericSansSerif ) );
            }
        }

        // コンストラクタ
        internal FontFamily( SrcFontFamily source ){
            this.source = source;
        }

        /// <summary>
        /// GDI+ throws ArgumentException if no installed family has this name.
        /// </summary>
        public FontFamily( string name ){
            this.source = new SrcFontFamily( name );
        }

        // プロパティ
        public string Name
        {
            get{
                return( this.source.Name );
            }
        }

        public string
        GetName( int language )
        {
            return( this.source.GetName( language ) );
        }

        public int
        GetCellAscent( FontStyle style )
        {
            return( this.source.GetCellAscent( (System.Drawing.FontStyle)style ) );
        }

        public int
        GetCellDescent( FontStyle style )
        {
            return( this.source.GetCellDescent( (System.Drawing.FontStyle)style ) );
        }

        /// <summary>
        /// Ascent, descent, em height and line spacing all come in design units. Scaling by font
        /// size divided by GetEmHeight converts them: an ascent of 1854 with an em height of 2048
        /// at 12 pixels gives 1854*12/2048, about 10.9 pixels.
        /// </summary>
        public int
        GetEmHeight( FontStyle style )
        {
            return( this.source.GetEmHeight( (System.Drawing.FontStyle)style ) );
        }

        public int
        GetLineSpacing( FontStyle style )
        {
            return( this.source.GetLineSpacing( (System.Drawing.FontStyle)style ) );
        }

        /// <summary>
        /// Lets callers check a style before building a Font, since GDI+ refuses to create a font
        /// in a style the family lacks.
        /// </summary>
        public bool
        IsStyleAvailable( FontStyle style )
        {
            return( this.source.IsStyleAvailable( (System.Drawing.FontStyle)style ) );
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }
}
