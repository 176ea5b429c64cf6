// Placeholder until the issue that owns HTML output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
namespace JalvoRia.ExcelCreator
{
    using Xls;
    using Xlsx;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// ブックの内容を HTML に出力します。
    /// </summary>
    internal class HtmlCreator : IDisposable
    {
        internal HtmlCreator(XlsCore xlsCore)
        {
            throw new NotImplementedException();
        }

        internal HtmlCreator(XlsxCore xlsxCore)
        {
            throw new NotImplementedException();
        }

        internal DocType DocType
        {
            set => throw new NotImplementedException();
        }

        internal string HtmlTitle
        {
            set => throw new NotImplementedException();
        }

        internal string ScriptPath
        {
            set => throw new NotImplementedException();
        }

        internal int EditMode
        {
            set => throw new NotImplementedException();
        }

        internal int TableScale
        {
            set => throw new NotImplementedException();
        }

        internal int PageZoom
        {
            set => throw new NotImplementedException();
        }

        internal Rectangle TableMargin
        {
            set => throw new NotImplementedException();
        }

        internal int DateFomart
        {
            set => throw new NotImplementedException();
        }

        internal Color ErrorFormulaCellColor
        {
            set => throw new NotImplementedException();
        }

        internal string ImagePath
        {
            set => throw new NotImplementedException();
        }

        internal Rectangle[] NamedCells
        {
            set => throw new NotImplementedException();
        }

        internal string[] RefSheets
        {
            set => throw new NotImplementedException();
        }

        internal bool ReCalcValue
        {
            set => throw new NotImplementedException();
        }

        internal Point LimitCellPosition
        {
            set => throw new NotImplementedException();
        }

        internal License License
        {
            set => throw new NotImplementedException();
        }

        internal LicenseManager LicenseManager
        {
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Size of the last table written.
        /// </summary>
        internal Size TableSize => throw new NotImplementedException();

        internal void AddHeader(List<string> headers)
        {
            throw new NotImplementedException();
        }

        internal ErrorNo SaveAs(string fileName)
        {
            throw new NotImplementedException();
        }

        internal ErrorNo SaveAs(Stream stream)
        {
            throw new NotImplementedException();
        }

        internal string GetHtml(string tableName, HtmlOutputType htmlOutputType)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
