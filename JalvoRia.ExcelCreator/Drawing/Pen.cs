/*
 * Wraps a System.Drawing.Pen and forwards color, width, miter limit and dash settings to it. The
 * library's dash and pen type enums are converted by numeric cast. Each public constructor builds
 * the GDI+ pen and chains to the internal one that stores it. Graphics reads source directly when
 * drawing.
 */
using System.Drawing;
using SrcPen = System.Drawing.Pen;

namespace JalvoRia.Drawing
{
    public sealed class Pen
    {
        internal SrcPen source;

        internal Pen( SrcPen source ) {
            this.source = source;
        }

        public Pen( System.Drawing.Color color )
        :
            this( new SrcPen( color ) )
        {
        }

        public Pen( System.Drawing.Color color, float width )
        :
            this( new SrcPen( color, width ) )
        {
        }

        /// <summary>
        /// Lines drawn with this pen are painted with the brush's fill; brush.source is handed to
        /// GDI+.
        /// </summary>
        public Pen( Brush brush )
        :
            this( new SrcPen( brush.source ) )
        {
        }

        public System.Drawing.Color Color
        {
            get{
                return( this.source.Color );
            }
            set{
                this.source.Color = value;
            }
        }

        /// <summary>
        /// Width is in the world units of the Graphics it draws on, so transforms and PageUnit
        /// scale it.
        /// </summary>
        public float Width
        {
            get{
                return( this.source.Width );
            }
            set{
                this.source.Width = value;
            }
        }

        /// <summary>
        /// Limits how far a sharp miter join may extend, as a multiple of the pen width; beyond
        /// that limit the join is cut off.
        /// </summary>
        public float MiterLimit {
            get{
                return( this.source.MiterLimit );
            }
            set{
                this.source.MiterLimit = value;
            }
        }

        /// <summary>
        /// Read-only: reports whether the pen draws with a solid color or with a kind of brush.
        /// </summary>
        public JalvoRia.Drawing.Drawing2D.PenType PenType
        {
            get{
                return( (JalvoRia.Drawing.Drawing2D.PenType)this.source.PenType );
            }
        }

        public JalvoRia.Drawing.Drawing2D.DashStyle DashStyle
        {
            get{
                return( (JalvoRia.Drawing.Drawing2D.DashStyle)this.source.DashStyle );
            }
            set{
                this.source.DashStyle = (System.Drawing.Drawing2D.DashStyle)value;
            }
        }

        // プロパティ
        public float[] DashPattern
        {
            get{
                return( this.source.DashPattern );
            }
            // Setting a pattern makes GDI+ switch DashStyle to Custom. The values are alternating
            // dash and gap lengths, in multiples of the pen width.
            set{
                this.source.DashPattern = value;
            }
        }

        public float DashOffset
        {
            get{
                return( this.source.DashOffset );
            }
            set{
                // The distance into the dash pattern at which the line starts, in pen widths.
                this.source.DashOffset = value;
            }
        }
    }
}
