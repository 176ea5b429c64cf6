/*
 * Rewrites chart XML that exists only as raw bytes in an XmlsEntry, so that it follows row and
 * column shifts and sheet copies. Both internal methods take the same path. Load parses
 * entry.fileData into an XmlDocument. Every element whose qualified name is c:f or c15:sqref then
 * has its text rewritten. Save runs only when at least one text changed. It writes the document
 * back into fileData and fileDataSize, then builds a new reader over the new bytes on
 * entry.xlsxXml, so later reads of the entry see the edited XML.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 読み込まれていないグラフ (charts/chart?.xml) のエントリを直接書き換え、
    /// セル参照 (c:f, c15:sqref) の移動やシート名の置き換えを行う。
    /// 書き換えたデータは entry.fileData に戻し、読み込み用の reader も作り直す
    /// </summary>
    internal class DirectChangeChart
    {
        /// <summary>
        /// These are compared with XmlElement.Name, which includes the prefix. An element written
        /// with another prefix for the same namespace is never matched.
        /// </summary>
        private static readonly string[] nodeNames = { "c:f", "c15:sqref" };

        /// <summary>
        /// 行・列の挿入削除に合わせてグラフ内のセル参照を変更する
        /// </summary>
        internal void ChangeCtrlAddress(XmlsEntry entry, XlsxBookData xlsxBookData, int sheetId, int baseX, int baseY, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, bool absoluteChange)
        {
            XmlDocument document = Load(entry);
            if (document == null)
            {
                return;
            }

            bool modify = false;
            foreach (XmlElement element in document.GetElementsByTagName("*"))
            {
                if (System.Array.IndexOf(nodeNames, element.Name) < 0 || string.IsNullOrEmpty(element.InnerText))
                {
                    continue;
                }

                // Each element gets its own FormulaCtrl, so parsed state from one reference cannot
                // carry into the next. Only results flagged isModify are written back, so elements
                // that did not move keep their exact original text.
                FormulaCtrl formulaCtrl = new FormulaCtrl();
                formulaCtrl.AnalysString(element.InnerText, null, xlsxBookData);
                formulaCtrl.ChangeCtrlAddress(sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange, false);
                if (formulaCtrl.isModify)
                {
                    string result = "";
                    formulaCtrl.FlashString(ref result);
                    element.InnerText = result;
                    modify = true;
                }
            }

            if (modify)
            {
                Save(entry, document);
            }
        }

        /// <summary>
        /// シートのコピーに合わせて、コピー元シート名の参照をコピー先シート名に置き換える。
        /// シートは SelectSheet の番号で指定する
        /// </summary>
        internal void ChangeSheetName(XmlsEntry entry, XlsxBookData xlsxBookData, int sourceSheetId, int destinationSheetId)
        {
            XlsxSheetData sourceSheet = xlsxBookData.SelectSheet(sourceSheetId);
            XlsxSheetData destinationSheet = xlsxBookData.SelectSheet(destinationSheetId);
            if (sourceSheet == null || destinationSheet == null)
            {
                return;
            }

            XmlDocument document = Load(entry);
            if (document == null)
            {
                return;
            }

            // Both names get a trailing "!" so that only sheet-qualified references are replaced.
            // For example, if the formatted names are Sheet1 and Sheet2, "Sheet1!$A$1:$A$5"
            // becomes "Sheet2!$A$1:$A$5".
            string oldName = XlsxShared.GetSheetNameString(sourceSheet.GetSheetName()) + "!";
            string newName = XlsxShared.GetSheetNameString(destinationSheet.GetSheetName()) + "!";
            bool modify = false;
            foreach (XmlElement element in document.GetElementsByTagName("*"))
            {
                if (System.Array.IndexOf(nodeNames, element.Name) < 0 || string.IsNullOrEmpty(element.InnerText))
                {
                    continue;
                }

                string s = element.InnerText.Replace(oldName, newName);
                if (s != element.InnerText)
                {
                    element.InnerText = s;
                    modify = true;
                }
            }

            if (modify)
            {
                Save(entry, document);
            }
        }

        private XmlDocument Load(XmlsEntry entry)
        {
            if (entry == null || entry.fileData == null)
            {
                return null;
            }

            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            // Only the first fileDataSize bytes are parsed, because the buffer can be longer than
            // the XML it holds.
            document.Load(new MemoryStream(entry.fileData, 0, (int)entry.fileDataSize));
            return document;
        }

        private void Save(XmlsEntry entry, XmlDocument document)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            // The output is UTF-8 without a byte-order mark.
            writerSettings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(stream, writerSettings))
            {
                document.Save(writer);
            }
            // The array and its size are replaced together, so the next Load reads exactly the new
            // content.
            entry.fileData = stream.ToArray();
            entry.fileDataSize = (uint)entry.fileData.Length;

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.IgnoreComments = true;
            readerSettings.IgnoreProcessingInstructions = true;
            // The old reader on xlsxXml is replaced by one over the edited bytes, so the entry is
            // read again from the new XML. Comments and processing instructions are skipped.
            entry.xlsxXml.reader = XmlReader.Create(new MemoryStream(entry.fileData), readerSettings);
            entry.xlsxXml.Attach();
            entry.xlsxXml.namespaceURI = entry.xlsxXml.reader.NamespaceURI;
        }
    }
}
