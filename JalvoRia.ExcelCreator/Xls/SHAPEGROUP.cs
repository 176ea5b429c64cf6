/*
 * Holds grouping flags, two sets of four corner values, size, type and coordinate maxima for a
 * shape. Init resets every field to false or zero, so one instance can be reused for the next
 * shape.
 */
namespace JalvoRia.Xls
{
    /// <summary>グループ化された図形の位置情報</summary>
    internal class SHAPEGROUP
    {
        /// <summary>
        /// 図形がグループ化されているか
        /// </summary>
        internal bool isGroup;
        /// <summary>
        ///  図形がグループ化されている時true
        /// OBJレコードの最初の図形であるときのみtrue
        /// </summary>
        internal bool isGroupFirst;
        /// <summary>
        /// sx..ey and wsx..wey are two separate unsigned corner sets, and Init zeroes both.
        /// </summary>
        internal uint sx;
        internal uint sy;
        internal uint ex;
        internal uint ey;
        internal uint wsx;
        internal uint wsy;
        internal uint wex;
        internal uint wey;
        /// <summary>図形グループの範囲</summary>
        internal int groupLength;
        internal int type;
        /// <summary>
        /// 対象の図形がコピーであるか
        /// </summary>
        internal bool isCopy;

        internal int width;

        internal int height;

        /// <summary>更新時に
        /// 座標の最大値を格納する
        /// </summary>
        internal short maxY;
        /// <summary>
        /// Paired with maxY and cleared along with it in Init.
        /// </summary>
        internal short maxX;
        internal void Init()
        {
            isGroup = isGroupFirst = isCopy = false;
            sx = sy = ex = ey = wsx = wsy = wex = wey = 0;
            groupLength = type = width = height = 0;
            maxY = maxX = 0;
        }
    }
}
