/*
 * IMAGEPOSITION packs nine 16-bit values into an 18-byte record and reads them back in the same
 * order. IMAGEPROPERTIES bundles one IMAGEPOSITION with drawing, line, fill and font attributes,
 * many of which start at preset defaults. OverlayInfo serializes two file names, each into its own
 * fixed 512-byte slot, followed by one flag byte.
 */
using JalvoRia.ExcelCreator;
using System;
using System.IO;
using System.Text;

namespace JalvoRia.Xls
{
    /// <summary>
    /// 図形データの位置を指す構造体です。
    /// サイズは18バイトです。
    /// </summary>
    public class IMAGEPOSITION
    {
        /// <summary>
        /// 左上列
        /// </summary>
        public ushort sx_cellno;
        /// <summary>
        /// 左上位置
        /// </summary>
        public ushort sx_ofs_per1024;
        /// <summary>
        /// 左上行
        /// </summary>
        public ushort sy_cellno;
        /// <summary>
        /// 左上位置
        /// </summary>
        public ushort sy_ofs_per256;
        /// <summary>
        /// 右下列
        /// </summary>
        public ushort ex_cellno;
        /// <summary>
        /// 右下位置
        /// </summary>
        public ushort ex_ofs_per1024 = 1023;
        /// <summary>
        /// 右下行
        /// </summary>
        public ushort ey_cellno;
        /// <summary>
        /// 右下位置
        /// </summary>
        public ushort ey_ofs_per256 = 255;
        /// <summary>
        /// Declared last, but written and read first in the byte layout.
        /// </summary>
        public ushort wRsv1;

        /// <summary>
        /// 18 bytes are nine 2-byte fields.
        /// </summary>
        internal const byte RECORD_SIZE = 18;

        public IMAGEPOSITION()
        {
        }
        /// <summary>
        /// The result of SetBytes is ignored, so a failed parse leaves default or partly read
        /// values.
        /// </summary>
        public IMAGEPOSITION(byte[] bytes)
        {
            SetBytes(bytes);
        }
        public IMAGEPOSITION(byte[] bytes, int index)
        {
            SetBytes(bytes, index);
        }
        /// <summary>
        /// Field order is wRsv1, then the start column/offset, start row/offset, end column/offset
        /// and end row/offset. The stream wraps a fixed 18-byte array, and GetBuffer returns that
        /// array.
        /// </summary>
        internal byte[] GetBytes()
        {
            using (var byteStream = new MemoryStream(new byte[18], 0, 18, true, true))
            {
                try
                {
                    byteStream.Write(BitConverter.GetBytes(wRsv1), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(sx_cellno), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(sx_ofs_per1024), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(sy_cellno), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(sy_ofs_per256), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(ex_cellno), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(ex_ofs_per1024), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(ey_cellno), 0, 2);
                    byteStream.Write(BitConverter.GetBytes(ey_ofs_per256), 0, 2);

                    return byteStream.GetBuffer();
                }
                catch { return null; }
            }
        }
        internal bool SetBytes(byte[] bytes)
        {
            return SetBytes(bytes, 0);
        }
        /// <summary>
        /// Unlike the XlsBase records, no starting offset is stored. A null array returns false
        /// before anything is read. Any exception while reading also returns false, and fields
        /// already read keep their new values.
        /// </summary>
        internal bool SetBytes(byte[] bytes, int index)
        {
            if (bytes == null)
                return false;

            try
            {
                // The read order mirrors GetBytes, so bytes from GetBytes parse back into the same
                // values.
                wRsv1 = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.sx_cellno = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.sx_ofs_per1024 = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.sy_cellno = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.sy_ofs_per256 = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.ex_cellno = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.ex_ofs_per1024 = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.ey_cellno = XlsBitConverter.ToUInt16(bytes, index);
                index += 2;
                this.ey_ofs_per256 = XlsBitConverter.ToUInt16(bytes, index);

                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Copies field by field, so destination stays a separate object from this one. Only its
        /// fields are assigned; the reference itself is not replaced. A null destination throws,
        /// because nothing here catches it.
        /// </summary>
        internal void CopyTo(ref IMAGEPOSITION destination)
        {
            destination.wRsv1 = wRsv1;
            destination.sx_cellno = this.sx_cellno;
            destination.sx_ofs_per1024 = this.sx_ofs_per1024;
            destination.sy_cellno = this.sy_cellno;
            destination.sy_ofs_per256 = this.sy_ofs_per256;
            destination.ex_cellno = this.ex_cellno;
            destination.ex_ofs_per1024 = this.ex_ofs_per1024;
            destination.ey_cellno = this.ey_cellno;
            destination.ey_ofs_per256 = this.ey_ofs_per256;
        }
    }
    /// <summary>
    /// 図形データの形状等の情報を指す構造体です。
    /// </summary>
    public class IMAGEPROPERTIES
    {
        /// <summary>
        /// 共通属性-左上行列座標
        /// </summary>
        public IMAGEPOSITION pos = new IMAGEPOSITION();
        public bool isOle;
        /// <summary>
        /// 不定形/線属性-上下左右余白
        /// </summary>
        public System.Drawing.Rectangle margin = new System.Drawing.Rectangle(5, 0, 5, 0);
        /// <summary>
        /// フォント属性-回転角度
        /// </summary>
        public ushort angle = 65535;
        /// <summary>
        /// テキストボックスに表示される文字列
        /// </summary>
        public string textBoxStr = "";
        public uint yellowPoint = 0xffffffff;
        public uint yellowPoint2 = 0xffffffff;
        public int wmfMode;
        public uint grfPersistent;
        /// <summary>
        /// AREAFILL/LINE属性
        /// </summary>
        public ushort fillEffect = 65535;
        /// <summary>
        /// AREAFILL/LINE属性
        /// </summary>
        public uint backColor = 134217793;
        /// <summary>
        /// AREAFILL/LINE属性
        /// </summary>
        public ushort patternNo = 65535;
        /// <summary>
        /// AREAFILL属性
        /// </summary>
        public ushort gradation = 65535;
        /// <summary>
        /// AREAFILL属性
        /// </summary>
        public uint variation = 0xffffffff;
        /// <summary>
        /// AREAFILL属性
        /// </summary>
        public ushort fixedType = 65535;
        /// <summary>
        /// AREAFILL属性
        /// </summary>
        public uint colorType = 0xffffffff;
        /// <summary>
        /// LINE属性
        /// </summary>
        public uint lineForeColor = 134217792;
        /// <summary>
        /// LINE属性
        /// </summary>
        public uint lineBackColor = 134217793;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort linePattern = 65535;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort lineStyle;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort arrowStyleS;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort arrowStyleE;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort arrowSizeS;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort arrowSizeE;
        /// <summary>
        /// LINE属性
        /// </summary>
        public uint lineWidth = 9525;
        /// <summary>
        /// LINE属性
        /// </summary>
        public ushort lineDash;
        public uint foreColor;
        public bool halfTrans;
        public bool isNoFill;
        /// <summary>
        /// フォント属性
        /// </summary>
        public ushort textFontNo;
        /// <summary>
        /// フォント属性
        /// </summary>
        public ushort textGrbit;
        /// <summary>
        /// フォント属性
        /// </summary>
        public ushort text_rot;
        /// <summary>
        /// 画像ファイル名
        /// </summary>
        public string bitmapFile = "";
        /// <summary>
        /// 不定形属性-画像の境界を示す四角形
        /// </summary>
        public System.Drawing.Rectangle wmfBounds = new System.Drawing.Rectangle(0, 0, 32, 32);
        /// <summary>
        /// 不定形属性-画像のサイズ
        /// </summary>
        public System.Drawing.Point wmfSize = new System.Drawing.Point(295359, 295310);
    }
    /// <summary>
    /// オーバーレイファイル情報
    /// </summary>
    internal class OverlayInfo
    {
        /// <summary>
        /// Encoded as UTF-16, so it fits the 512-byte slot only up to 256 characters. A longer name
        /// makes Array.Copy throw, and GetBytes then returns null.
        /// </summary>
        internal string fileName;
        internal string templateFileName;
        internal bool isOverWrite;
        /// <summary>
        /// 1025 bytes are two 512-byte name slots plus one flag byte.
        /// </summary>
        internal const ushort RECORD_SIZE = 1025;
        internal const ushort MAX_PATH = 512;
        internal byte[] GetBytes()
        {
            // RECORD_SIZE is only the initial capacity. ToArray returns a copy of the bytes
            // actually written, which comes to 1025 on success.
            using (var m = new MemoryStream(RECORD_SIZE))
            {
                try
                {
                    // The zero-filled slot pads short names; for example, "ab" gives 4 bytes
                    // followed by 508 zeros. A null name leaves the whole slot zero.
                    byte[] bytes = new byte[MAX_PATH];
                    byte[] b = null;
                    if (fileName != null)
                    {
                        b = Encoding.Unicode.GetBytes(fileName);
                        Array.Copy(b, bytes, b.Length);
                        b = null;
                    }
                    m.Write(bytes, 0, bytes.Length);
                    bytes = null;
                    // A fresh array keeps the first name's bytes out of the template slot.
                    bytes = new byte[MAX_PATH];
                    if (templateFileName != null)
                    {
                        b = Encoding.Unicode.GetBytes(templateFileName);
                        Array.Copy(b, bytes, b.Length);
                        b = null;
                    }
                    m.Write(bytes, 0, bytes.Length);
                    // BitConverter.GetBytes on a bool yields one byte, 1 for true and 0 for false.
                    m.Write(BitConverter.GetBytes(isOverWrite), 0, 1);
                    return m.ToArray();
                }
                catch { return null; }
            }
        }
    }
}
