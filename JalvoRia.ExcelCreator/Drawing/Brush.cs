/*
 * Wraps GDI+ brushes behind an abstract Brush that owns the wrapped brush and disposes it.
 * SolidBrush and TextureBrush each build their GDI+ brush in the constructor and read it back
 * through a private typed property that casts the shared field. The drawing methods in Graphics
 * and the Pen constructor pass that field straight to GDI+.
 */
using System;
using System.Drawing;
using SrcBrush = System.Drawing.Brush;

namespace JalvoRia.Drawing
{
    public abstract class Brush
    : 
        System.IDisposable
    {
        /// <summary>
        /// Graphics and Pen read this field directly to unwrap the brush.
        /// </summary>
        internal SrcBrush source;

        internal Brush( SrcBrush source ){
            this.source = source;
        }

        public void Dispose()
        {
            source.Dispose();
        }
    }

    public sealed class SolidBrush
    :
        Brush
    {
        /// <summary>
        /// Casts the base field; the only public constructor stores a System.Drawing.SolidBrush, so
        /// the cast holds.
        /// </summary>
        private System.Drawing.SolidBrush source
        {
            get{ return( (System.Drawing.SolidBrush)base.source ); }
        }

        //------------------------------------------------------------
        public SolidBrush( System.Drawing.Color color )
        : base( new System.Drawing.SolidBrush( color ) )
        {
        }

        //------------------------------------------------------------
        // プロパティ
        public System.Drawing.Color Color
        {
            get{
                return( this.source.Color );
            }
            set{
                this.source.Color = value;
            }
        }
        //------------------------------------------------------------
    }

    public sealed class TextureBrush
    :
        Brush
    {

        private System.Drawing.TextureBrush source
        {
            get{ return( (System.Drawing.TextureBrush)base.source ); }
        }

        /// <summary>
        /// The image's wrapped GDI+ image is handed to the brush at construction.
        /// </summary>
        public TextureBrush( Image image )
        :
            base( new System.Drawing.TextureBrush( image.source ) )
        {
        }

        public Image Image
        {
            get{
                // Each read wraps the brush's image again through Image.FromSourceImage, which
                // throws InvalidOperationException if the image is neither a metafile nor a
                // bitmap.
                return( Image.FromSourceImage( source.Image ) );
            }
        }

        public Drawing2D.Matrix Transform
        {
            get{
                // GDI+ hands out a copy of the matrix and this wraps it anew, so changes made to
                // it reach the brush only when assigned back.
                return( new Drawing2D.Matrix( this.source.Transform ) );
            }
            set{
                this.source.Transform = value.source;
            }
        }
    }
}
