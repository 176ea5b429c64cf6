// Placeholder until the issue that owns PDF output (the view/print rendering) replaces it: only the
// members its callers use are declared, and each body throws NotImplementedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// Page data read from a saved workbook for drawing it (PDF, images), with the PDF settings.
    /// </summary>
    public class Document : IDisposable
    {
        internal Document(string name, StreamMode streamMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Folder for work files; null or empty uses the system temp folder.
        /// </summary>
        internal static string TemporaryPath => throw new NotImplementedException();

        internal bool IsValid => throw new NotImplementedException();

        internal List<ViewData> ViewData => throw new NotImplementedException();

        internal ExcelFileType ExcelFileType
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool DoubleMode
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool ApplyPrintTitle
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool ApplyConditionalFormat
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool ApplyFormula
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool DrawTextLinkMode
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal Point LimitCellPosition
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal List<CanvasImage> CanvasImages
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfTitle
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfAuthor
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfSubject
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfApplication
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfProducer
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string[] PdfEmbedFonts
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal ImageType PdfImageType
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal int PdfQuality
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal int PdfPatternQuality
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfOwnerPassword
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string PdfUserPassword
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal PdfEncryptionType PdfEncryptionType
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal PdfPermit PdfPermit
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal string[][] PdfEUDCFiles
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool PdfIsReplaceYenSign
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool PdfIsRegacyFontStyle
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool PdfApplyPrintArea
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal bool PdfCreateFileWithoutSignature
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        internal PdfSignature PdfSignature
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the workbook's sheets into ViewData; returns the number of sheets.
        /// </summary>
        internal int SetViewData(string fileName)
        {
            throw new NotImplementedException();
        }

        internal void Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        internal void Read(ref int value)
        {
            throw new NotImplementedException();
        }

        internal int GetTextInfoCount()
        {
            throw new NotImplementedException();
        }

        internal void ReadTextInfo(TextInfo[] textInfos)
        {
            throw new NotImplementedException();
        }

        internal void Close()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
