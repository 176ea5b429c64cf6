/*
 * Wraps one drawing object from an anchor and exposes it through the single typed field that
 * matches its optionParam. The constructor reads baseDrw.optionParam, so baseDrw must not be null.
 * An as-cast leaves the field null when the actual type differs. Any other optionParam value sets
 * only baseDrw.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// アンカー内の描画ノード一つを、その種類 (optionParam) に合った型で参照する。
    /// 種類に合わない参照は null のまま
    /// </summary>
    internal class DrawParam
    {
        internal XlsxBaseDrw baseDrw;
        internal CT_pic pic;
        internal CT_sp sp;
        internal CT_cxnSp cxnSp;
        internal CT_graphicFrame graphicFrame;
        internal CT_grpSp grpSp;

        internal DrawParam(XlsxBaseDrw baseDrw)
        {
            this.baseDrw = baseDrw;
            switch (baseDrw.optionParam)
            {
            case XlsxDrawType.Picture:
                pic = baseDrw as CT_pic;
                break;

            case XlsxDrawType.Shape:
                sp = baseDrw as CT_sp;
                break;

            case XlsxDrawType.Connect:
                cxnSp = baseDrw as CT_cxnSp;
                break;

            case XlsxDrawType.GraphicFrame:
                graphicFrame = baseDrw as CT_graphicFrame;
                break;

            case XlsxDrawType.Group:
                grpSp = baseDrw as CT_grpSp;
                break;
            }
        }
    }
}
