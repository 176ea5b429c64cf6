/*
 * Wraps a System.Drawing.Bitmap so the library's imaging types can lock, read and recolor its
 * pixels. Each constructor builds or receives a GDI+ bitmap and hands it to the Image base, which
 * keeps it in its source field; the private source property here reads that field back as a
 * bitmap. LockBits and UnlockBits pass the library's enums through numeric casts and must be used
 * in pairs. GetPixelBytes and IsAlphablend follow the same order: lock, copy the pixel memory out,
 * unlock, then rearrange the copied bytes into a tight array.
 */
using System;
using System.Drawing;
using SrcBitmap = System.Drawing.Bitmap;
using View = JalvoRia.Drawing;
using JalvoRia.Drawing.Imaging;

namespace JalvoRia.Drawing
{
    public class Bitmap : Image
    {
        /// <summary>
        /// Hides the base field behind a typed view. Every constructor here passes a
        /// System.Drawing.Bitmap to the base, so the cast holds for instances built by this class.
        /// </summary>
        private SrcBitmap source
        {
            get { return( (SrcBitmap)base.source ); }
        }

        /// <summary>
        /// Wraps the given bitmap without copying it, so disposing this wrapper disposes that
        /// bitmap.
        /// </summary>
        internal Bitmap( System.Drawing.Bitmap source )
        : base( source )
        {
        }

        /// <summary>
        /// Builds a separate GDI+ bitmap from the other image's pixels, so disposing one wrapper
        /// leaves the other usable.
        /// </summary>
        public Bitmap( Image image )
        : base( new System.Drawing.Bitmap( image.source ) )
        {
        }

        /// <summary>
        /// Like the copy above, but the new bitmap is scaled to width by height.
        /// </summary>
        public Bitmap( View.Image image, int width, int height )
        : base( new SrcBitmap( image.source, width, height ) )
        {
        }

        /// <summary>
        /// GDI+ may read from the stream again later, so the stream should stay open while the
        /// bitmap lives.
        /// </summary>
        public Bitmap( System.IO.Stream stream )
        : base( new SrcBitmap( stream ))
        {
        }

        public Bitmap( int width, int height )
        : base( new SrcBitmap( width, height ) )
        {
        }

        /// <summary>
        /// The cast converts by underlying number, so the library's PixelFormat values must match
        /// System.Drawing's.
        /// </summary>
        public Bitmap( int width, int height, PixelFormat format )
        : base ( new SrcBitmap( width, height, (System.Drawing.Imaging.PixelFormat)format ) )
        {
        }

        public void SetResolution(float dpiX, float dpiY)
        {
            this.source.SetResolution(dpiX, dpiY);
        }

        /// <summary>
        /// Returns a wrapper over the locked data. Its Scan0 memory is valid only until UnlockBits
        /// is called with this same object.
        /// </summary>
        public BitmapData
        LockBits(
            System.Drawing.Rectangle  rect,
            ImageLockMode lockMode,
            PixelFormat   format
        )
        {
            return(
                new BitmapData(
                    source.LockBits( 
                        rect,
                        (System.Drawing.Imaging.ImageLockMode)lockMode,
                        (System.Drawing.Imaging.PixelFormat)format
                    )
                )
            );
        }

        public void
        UnlockBits(
            BitmapData bitmapData
        )
        {
            this.source.UnlockBits( bitmapData.source );
        }

        /// <summary>
        /// The new keyword hides Image.GetSource with a typed return; a call made through an Image
        /// reference still gets the base method and its System.Drawing.Image result.
        /// </summary>
        public new System.Drawing.Bitmap GetSource()
        {
            return( this.source );
        }

        /// <summary>
        /// Returns w*h*3 bytes in row order, three per pixel, with no row padding. Byte 0 of each
        /// triple comes from the source's byte 2 and byte 2 from its byte 0; with GDI+'s
        /// blue-green-red memory order this gives red, green, blue. Alpha is dropped.
        /// </summary>
        public byte[]
        GetPixelBytes(
            Rectangle rect,
            JalvoRia.Drawing.Imaging.ImageLockMode lockMode,
            JalvoRia.Drawing.Imaging.PixelFormat   format
        )
        {
            int w = rect.Width;
            int h = rect.Height;

            byte[] pixelBytes = new byte[ w * h * 3 ];

            JalvoRia.Drawing.Imaging.BitmapData bitmapData = 
                this.LockBits( rect, lockMode, format );

            // This branch reads rows of exactly w*4 bytes, which is the row length a 32-bit format
            // always has.
            if( format.Equals(JalvoRia.Drawing.Imaging.PixelFormat.Format32bppArgb) ){
                byte[] pixels = new byte[ w * h * 4 ];

                // ビットマップの内容をバイト配列にコピー
                System.Runtime.InteropServices.Marshal.Copy(
                    bitmapData.Scan0,
                    pixels,
                    0,
                    pixels.Length
                );
                
                // Unlocking comes only after the copy, since Scan0 stops being valid once the bits
                // are released.
                this.UnlockBits( bitmapData );

                for( int y = 0; y < h; y++ ) {
                    for( int x = 0; x < w; x++ )
                    {
                        //B
                        pixelBytes[(y * w + x) * 3 + 2] = pixels[(y * w + x) * 4];
                        //G
                        pixelBytes[(y * w + x) * 3 + 1] = pixels[(y * w + x) * 4 + 1];
                        //R
                        pixelBytes[(y * w + x) * 3] = pixels[(y * w + x) * 4 + 2];
                    }
                }

                pixels = null;
            }
            else{
                // Rounds the 3-byte row up to a multiple of 4 bytes, the padding GDI+ gives each
                // row. For w=5 the row is 15 bytes, plus (4-3)%4=1, giving 16; for w=4 it is 12,
                // plus (4-0)%4=0, giving 12. Every format other than 32bppArgb is read with this
                // 3-bytes-per-pixel layout.
                int stride = w * 3 + ( 4 - ( w * 3 % 4 ) ) % 4;
                byte[] pixels = new byte[stride * h];

                // ビットマップの内容をバイト配列にコピー
                System.Runtime.InteropServices.Marshal.Copy( 
                    bitmapData.Scan0,
                    pixels,
                    0,
                    pixels.Length
                );

                this.UnlockBits( bitmapData );

                // Indexing from y*stride rather than y*w*3 skips the padding bytes at the end of
                // each row.
                for( int y = 0; y < h; y++ ){
                    for (int x = 0; x < w; x++){
                        //B
                        pixelBytes[(y * w + x) * 3 + 2] = pixels[y * stride + 3 * x];
                        //G
                        pixelBytes[(y * w + x) * 3 + 1] = pixels[y * stride + 3 * x + 1];
                        //R
                        pixelBytes[(y * w + x) * 3] = pixels[y * stride + 3 * x + 2];
                    }
                }

                pixels = null;
            }

            return pixelBytes;
        }


        /// <summary>
        /// Fills pixelBytes with one alpha byte per pixel, taken from byte 3 of each 4-byte pixel,
        /// and returns true when any of them is below 255. The offsets take 4 bytes per pixel with
        /// no row padding, so the format passed should be a 32-bit one. An empty rectangle yields
        /// an empty array and false.
        /// </summary>
        public bool
        IsAlphablend(
            Rectangle rect,
            JalvoRia.Drawing.Imaging.ImageLockMode   lockMode,
            JalvoRia.Drawing.Imaging.PixelFormat     format,
            out byte[] pixelBytes
        )
        {
            int  w                 = rect.Width;
            int  h                 = rect.Height;
            bool isAlphaBitmapFlag = false;

            JalvoRia.Drawing.Imaging.BitmapData bitmapData = 
                this.LockBits( rect, lockMode, format );

            byte[] srcPixels = new byte[w * h * 4];

            pixelBytes = new byte[w * h];
            // ビットマップの内容をバイト配列にコピー
            System.Runtime.InteropServices.Marshal.Copy( bitmapData.Scan0, srcPixels, 0, srcPixels.Length );

            this.UnlockBits( bitmapData );

            for( int y = 0; y < h; y++ ) {
                for( int x = 0; x < w; x++ ) {
                    //A
                    pixelBytes[y * w + x] = srcPixels[(y * w + x) * 4 + 3];
                    // The flag is OR-ed in for every pixel instead of returning early, because the
                    // whole alpha array is still needed.
                    isAlphaBitmapFlag |= (srcPixels[(y * w + x) * 4 + 3] != 255);
                }
            }

            srcPixels = null;

            return isAlphaBitmapFlag;
        }

        /// <summary>
        /// Overwrites palette entries 0 and 1 and returns this same bitmap, changed in place rather
        /// than copied.
        /// </summary>
        public Bitmap
        ReplacePaletteColor(
            System.Drawing.Color foreColor,
            System.Drawing.Color backColor
        )
        {
            // A bitmap with fewer than two palette entries is returned untouched; for example, a
            // non-indexed bitmap has an empty palette.
            if( Palette.Entries.Length < 2 ) {
                return this;
            }

            JalvoRia.Drawing.Imaging.ColorPalette palette = Palette;

            palette.Entries[0] = foreColor;
            palette.Entries[1] = backColor;

            // Each read of Palette gives a new wrapper, so the edited palette only reaches the
            // image when it is assigned back through the setter.
            Palette = palette;

            return this;
        }
    }
}
