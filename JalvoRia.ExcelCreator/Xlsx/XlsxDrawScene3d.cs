/*
 * Passive holder for one 3-D scene. Both rotation holders are created with the instance, so they
 * are never null and their values start at zero.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 3-D シーン (a:scene3d) の読み取り結果
    /// </summary>
    internal class XlsxDrawScene3d
    {
        internal string camera_prst;
        internal XlsxDrawScene3d_rot camera_rot = new XlsxDrawScene3d_rot();
        internal string lightRig_rig;
        internal string lightRig_dir;
        internal XlsxDrawScene3d_rot lightRig_rot = new XlsxDrawScene3d_rot();
    }
}
