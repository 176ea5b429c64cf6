/*
 * Splits a package part path at its last slash and builds the path of that part's relationships
 * file, which sits in a "_rels" folder beside it.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// パッケージ内のファイル名（"xl/worksheets/sheet1.xml" など）
    /// </summary>
    internal class InternalFileName
    {
        private string directoryName;
        private string fileName;

        internal InternalFileName(string fullName)
        {
            // With no slash, LastIndexOf gives -1. The directory becomes empty and the whole path
            // is the file name, so "workbook.xml" gives "_rels/workbook.xml.rels".
            int slash = fullName.LastIndexOf('/');
            this.directoryName = slash >= 0 ? fullName.Substring(0, slash + 1) : "";
            this.fileName = fullName.Substring(slash + 1);
        }

        /// <summary>
        /// リレーションファイル名（"xl/worksheets/_rels/sheet1.xml.rels"）
        /// </summary>
        internal string GetRelationsipsFileName()
        {
            return this.directoryName + "_rels/" + this.fileName + ".rels";
        }
    }
}
