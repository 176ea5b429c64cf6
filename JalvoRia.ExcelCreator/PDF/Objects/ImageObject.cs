using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Image XObject of a PDF document: RGB samples compressed with Flate, and the alpha channel
    /// as a soft mask unless transparency is turned off.
    /// </summary>
    public class ImageObject
    {
        /// <summary>
        /// Format an image is stored in (same values as JalvoRia.ExcelCreator.ImageType): Bmp
        /// stores the samples as they are, PNG stores them with the PNG row filters (Flate
        /// predictor 15), which makes photographs and gradients smaller.
        /// </summary>
        public enum ImageType
        {
            Bmp = 0,
            PNG = 1,
        }

        /// <summary> Object number of the image. </summary>
        internal readonly int Number;
        /// <summary> Resource name (Im1, Im2, ...). </summary>
        internal readonly string Name;
        internal readonly int Width;
        internal readonly int Height;

        private ImageObject(int number, string name, int width, int height)
        {
            Number = number;
            Name = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Writes a bitmap as an image XObject.
        /// </summary>
        internal static ImageObject Write(Document document, Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            byte[] argb = new byte[width * height * 4];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * width * 4, width * 4);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            bool transparent = !document.Resources.DisableTransparent;
            bool hasAlpha = false;
            byte[] rgb = new byte[width * height * 3];
            byte[] alpha = new byte[width * height];
            for (int i = 0; i < width * height; i++)
            {
                int b = argb[i * 4], g = argb[i * 4 + 1], r = argb[i * 4 + 2], a = argb[i * 4 + 3];
                if (!transparent && a < 255)
                {
                    // Laid on white.
                    r = (r * a + 255 * (255 - a)) / 255;
                    g = (g * a + 255 * (255 - a)) / 255;
                    b = (b * a + 255 * (255 - a)) / 255;
                    a = 255;
                }
                rgb[i * 3] = (byte)r;
                rgb[i * 3 + 1] = (byte)g;
                rgb[i * 3 + 2] = (byte)b;
                alpha[i] = (byte)a;
                hasAlpha |= a < 255;
            }

            Writer writer = document.Writer;
            ImageType type = document.Resources.ImageType;
            string mask = "";
            if (hasAlpha)
            {
                int maskNumber = document.NewNumber();
                writer.WriteStream(maskNumber, Entries(width, height, "/DeviceGray", 1, type), Samples(alpha, width, height, 1, type), true);
                mask = " /SMask " + maskNumber + " 0 R";
            }
            int number = document.NewNumber();
            writer.WriteStream(number, Entries(width, height, "/DeviceRGB", 3, type) + mask, Samples(rgb, width, height, 3, type), true);
            return new ImageObject(number, document.Resources.NextName("Im"), width, height);
        }

        private static string Entries(int width, int height, string colorSpace, int colors, ImageType type)
        {
            string entries = "/Type /XObject /Subtype /Image /Width " + width + " /Height " + height +
                " /ColorSpace " + colorSpace + " /BitsPerComponent 8";
            if (type == ImageType.PNG)
            {
                entries += " /DecodeParms << /Predictor 15 /Colors " + colors + " /BitsPerComponent 8 /Columns " + width + " >>";
            }
            return entries;
        }

        /// <summary>
        /// The samples row by row; for PNG each row gets the Paeth filter and its filter byte.
        /// </summary>
        private static byte[] Samples(byte[] samples, int width, int height, int colors, ImageType type)
        {
            if (type != ImageType.PNG)
            {
                return samples;
            }
            int row = width * colors;
            MemoryStream filtered = new MemoryStream(samples.Length + height);
            for (int y = 0; y < height; y++)
            {
                filtered.WriteByte(4);
                for (int x = 0; x < row; x++)
                {
                    int i = y * row + x;
                    int left = x >= colors ? samples[i - colors] : 0;
                    int up = y > 0 ? samples[i - row] : 0;
                    int upLeft = x >= colors && y > 0 ? samples[i - row - colors] : 0;
                    int p = left + up - upLeft;
                    int pa = System.Math.Abs(p - left), pb = System.Math.Abs(p - up), pc = System.Math.Abs(p - upLeft);
                    int predictor = pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft;
                    filtered.WriteByte((byte)(samples[i] - predictor));
                }
            }
            return filtered.ToArray();
        }
    }
}
