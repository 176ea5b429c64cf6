/*
 * Abstract wrapper over System.Drawing.Image. It holds the GDI+ image in source and forwards size,
 * format, palette, resolution and save calls to it. FromSourceImage decides which concrete wrapper
 * to build, Metafile or Bitmap, and FromFile and FromStream route through it. Enums cross to GDI+
 * by numeric cast. Dispose releases the wrapped image.
 */
using System;
using System.IO;
using SrcBitmap = System.Drawing.Bitmap;
using SrcImage  = System.Drawing.Image;
using View = JalvoRia.Drawing;
using JalvoRia.Drawing.Imaging;

namespace JalvoRia.Drawing
{
    public abstract class Image
    : System.IDisposable
    {
        /// <summary>
        /// Bitmap reads this through a typed property. Graphics, TextureBrush and the Bitmap
        /// constructors pass it straight to GDI+.
        /// </summary>
        internal SrcImage source;

        internal Image( SrcImage source ) {
            this.source = source;
        }

        public JalvoRia.Drawing.Imaging.ImageFormat RawFormat
        {
            get{
                return( JalvoRia.Drawing.Imaging.ImageFormat.FromSource( this.source.RawFormat ) );
            }
        }

        public System.Drawing.Size Size
        {
            get{
                return( this.source.Size );
            }
        }

        public int Width
        {
            get{
                return( this.source.Width );
            }
        }

        public int Height
        {
           get{
                return( this.source.Height );
            }
        }

        public JalvoRia.Drawing.Imaging.PixelFormat PixelFormat
        {
            get{
                return( (JalvoRia.Drawing.Imaging.PixelFormat)this.source.PixelFormat );
            }
        }

        public JalvoRia.Drawing.Imaging.ColorPalette Palette
        {
            get{
                // Each read wraps the palette GDI+ copies out, so edits only take effect once
                // assigned back through the setter, as Bitmap.ReplacePaletteColor does.
                return( new JalvoRia.Drawing.Imaging.ColorPalette( this.source.Palette ) );
            }
            set{
                this.source.Palette = value.source;
            }
        }

        /// <summary>
        /// Resolution in dots per inch, as stored in the image.
        /// </summary>
        public float HorizontalResolution
        {
            get{
                return( this.source.HorizontalResolution );
            }
        }

        public float VerticalResolution
        {
            get{
                return( this.source.VerticalResolution );
            }
        }

        //--------------------------------------------------------------

        static public Image
        FromSourceImage(
            SrcImage sourceImage
        )
        {
            // The metafile check comes first. A GDI+ image that is neither a metafile nor a bitmap
            // raises InvalidOperationException.
            System.Drawing.Imaging.Metafile srcMetafile = sourceImage as System.Drawing.Imaging.Metafile;

            if( srcMetafile != null ){
                return( new JalvoRia.Drawing.Imaging.Metafile( srcMetafile ) );
            }

            SrcBitmap srcBitmap = sourceImage as SrcBitmap;

            if( srcBitmap != null ){
                return( new Bitmap( srcBitmap ));
            }

            throw new System.InvalidOperationException();
        }

        static public Image FromFile(string fileName)
        {
            // GDI+ keeps the file open until the image is disposed.
            return( FromSourceImage( SrcImage.FromFile(fileName) ) );
        }

        static public Image FromStream(Stream stream)
        {
            // The stream should stay open for the image's lifetime, because GDI+ may read from it
            // later.
            return( FromSourceImage( SrcImage.FromStream( stream ) ) );
        }

        public void RotateFlip(RotateFlipType rotateFlipType)
        {
            // Rotating and flipping change the pixels in place; for 90 and 270 degree turns, Width
            // and Height swap.
            this.source.RotateFlip((System.Drawing.RotateFlipType)rotateFlipType);
        }

        // 保存
        public void Save(string fileName
        )
        {
            this.source.Save(fileName);
        }

        // 保存
        public void Save(string fileName, View.Imaging.ImageFormat format)
        {
            // A GDI+ ImageFormat is rebuilt from the format's Guid, so the two format types are
            // matched by GUID.
            source.Save(
                fileName,
                new System.Drawing.Imaging.ImageFormat( format.Guid )
            );
        }

        public void
        Save(
            Stream stream,
            JalvoRia.Drawing.Imaging.ImageFormat format
        )
        {
            source.Save(
                stream,
                new System.Drawing.Imaging.ImageFormat( format.Guid )
            );
        }

        public void
        Save(
            Stream stream,
            JalvoRia.Drawing.Imaging.ImageCodecInfo encoder,
            JalvoRia.Drawing.Imaging.EncoderParameters encoderParams
        )
        {
            // A null encoderParams is passed on as null, so the encoder uses its defaults.
            source.Save(
                stream,
                encoder.source,
                encoderParams!=null ? encoderParams.source : null
            );
        }

        public void Dispose()
        {
            source.Dispose();
        }

        public SrcImage GetSource()
        {
            // Returns the wrapped image itself; disposing it also leaves this wrapper unusable.
            return( source );
        }
    }
}
