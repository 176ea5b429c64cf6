/*
 * Wraps System.Drawing.StringFormat for text layout: alignment, flags and measurable character
 * ranges. Graphics unwraps it for DrawString, MeasureString and MeasureCharacterRanges. Clone
 * wraps a GDI+ copy, and Dispose releases the wrapped format.
 */
using System;
using System.Drawing;
using SrcStringFormat = System.Drawing.StringFormat;

namespace JalvoRia.Drawing
{
    public sealed class StringFormat
    : 
        System.IDisposable, System.ICloneable
    {
        internal SrcStringFormat source;

        static public StringFormat GenericDefault
        {
            get{
                // Returns a new wrapper on every read.
                return( new StringFormat( SrcStringFormat.GenericDefault ) );
            }
        }

        static public StringFormat GenericTypographic
        {
            get{
                return( new StringFormat( SrcStringFormat.GenericTypographic ) );
            }
        }

        /// <summary>
        /// Because this constructor is private, wrappers over existing GDI+ formats are made only
        /// by the generic properties and Clone.
        /// </summary>
        private StringFormat( SrcStringFormat source )
        {
            this.source = source;
        }

        public StringFormat()
        {
            this.source = new SrcStringFormat();
        }

        public StringFormat(StringFormatFlags flags)
        {
            this.source = new SrcStringFormat( (System.Drawing.StringFormatFlags)flags );
        }

        public StringAlignment Alignment
        {
            get{
                return( (StringAlignment)this.source.Alignment );
            }
            set{
                // Alignment is along the line: Near, Center or Far, relative to the reading
                // direction.
                this.source.Alignment = (System.Drawing.StringAlignment)value;
            }
        }

        public void
        SetMeasurableCharacterRanges( CharacterRange[] ranges )
        {
            // Copies each range's First and Length into a GDI+ CharacterRange.
            // Graphics.MeasureCharacterRanges then returns one region per range, in this order;
            // for example, ranges {0, 3} and {5, 2} yield two regions.
            System.Drawing.CharacterRange[] srcRanges = new System.Drawing.CharacterRange[ranges.Length];

            for( int i = 0; i < ranges.Length; i++ )
            {
                srcRanges[i] = new System.Drawing.CharacterRange( ranges[i].First, ranges[i].Length );
            }

            this.source.SetMeasurableCharacterRanges( srcRanges );
        }

        public object Clone()
        {
            return( new StringFormat( (System.Drawing.StringFormat)source.Clone() ) );
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }
}
