/*
 * Collects one drawing object's data: anchor markers, transform, preset geometry with adjust
 * values, fills, line, 3-D settings, style references, text and picture bytes. Every nested holder
 * except txBody_DontTouch is created with the instance, so readers and callers can set fields
 * without null checks. fPrintsWithSheet starts true and the other flags start false.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 描画オブジェクト (画像・図形・コネクタ・グループ・グラフ枠) 一つ分の値。
    /// 描画の読み込みで作られ、図形の追加では CreateDrawData に渡される
    /// </summary>
    internal class XlsxDrawValue
    {
        internal XlsxDrawType DrawType;
        internal int id;
        internal string name;
        internal string descr;
        internal int GroupLevelNo;
        internal bool fPrintsWithSheet = true;

        // 位置
        internal XlsxDrawMarker from = new XlsxDrawMarker();
        internal XlsxDrawMarker to = new XlsxDrawMarker();
        internal int xfrm_rot;
        internal bool isFlipH;
        internal bool isFlipV;
        internal int off_x;
        internal int off_y;
        internal int ext_cx;
        internal int ext_cy;

        // 図形 (プリセット名は fileName に入る)
        internal int ShapeType;
        internal XlsxDrawAvLst avLst = new XlsxDrawAvLst();
        internal bool isNoFill;
        internal bool isTextBox;
        internal string textLink;
        internal XlsxDrawSolidFill solidFill = new XlsxDrawSolidFill();
        internal XlsxDrawGradFill gradFill = new XlsxDrawGradFill();
        internal XlsxDrawBlipFill blipFill = new XlsxDrawBlipFill();
        internal XlsxDrawLn ln = new XlsxDrawLn();
        internal XlsxDrawScene3d scene3d = new XlsxDrawScene3d();
        internal XlsxDrawSp3d sp3d = new XlsxDrawSp3d();
        internal XlsxDrawStyle style = new XlsxDrawStyle();
        internal XlsxDrawTxBody txBody = new XlsxDrawTxBody();
        /// <summary>
        /// This stays null until assigned, unlike txBody above.
        /// </summary>
        internal CT_txBody txBody_DontTouch;

        // 画像
        internal string fileName;
        /// <summary>
        /// The picture bytes start null and dwSize starts at 0.
        /// </summary>
        internal byte[] pEntry;
        internal uint dwSize;
    }
}
