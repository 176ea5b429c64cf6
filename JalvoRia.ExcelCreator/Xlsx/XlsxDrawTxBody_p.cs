/*
 * Holds one text paragraph's alignment value, kept as a string, and its text runs in the order
 * they are added.
 */
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 段落 (a:p) 一つ分
    /// </summary>
    internal class XlsxDrawTxBody_p
    {
        internal string pPr_algn;
        internal List<XlsxDrawTxBody_r> rs = new List<XlsxDrawTxBody_r>();
    }
}
