/*
 * Holds one text body's layout values and paragraphs. ps starts empty and writeStringData is
 * created up front, so both can be filled without null checks, while the other int settings start
 * at 0.
 */
using System.Collections.Generic;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// テキスト本体 (xdr:txBody) の読み取り結果と、新規作成時に書き込む文字列 (writeStringData)。
    /// 余白の既定値は左右 90000、上下 46800 (EMU)
    /// </summary>
    internal class XlsxDrawTxBody
    {
        internal int anchor;
        internal int anchorCtr;
        internal int vert;
        internal int wrap;
        internal int rtlCol;
        internal int lIns = 90000;
        internal int tIns = 46800;
        internal int rIns = 90000;
        internal int bIns = 46800;
        internal List<XlsxDrawTxBody_p> ps = new List<XlsxDrawTxBody_p>();
        internal XlsxDrawTxBody_r writeStringData = new XlsxDrawTxBody_r();
    }
}
