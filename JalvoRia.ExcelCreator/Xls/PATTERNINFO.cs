/*
 * Holds two short arrays, txture and pattern; Init sets both to null.
 */
namespace JalvoRia.Xls
{
    /// <summary>図形の描画方法を示す情報を格納するクラス</summary>
    internal class PATTERNINFO
    {
        /// <summary>Bitmapの座標</summary>
        internal short[] txture;
        /// <summary>規定パターンの座標</summary>
        internal short[] pattern;
        internal void Init()
        {
            txture = pattern = null;
        }
    }
}
