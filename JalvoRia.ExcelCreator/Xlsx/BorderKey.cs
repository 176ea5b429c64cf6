/*
 * Groups the five border sides and the diagonal flags into one key. CopyTo deep-copies each side
 * through BorderDefine.CopyTo, and IsEqual needs equal diagonal flags and every side equal.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 罫線（border）の検索キー
    /// pos: 0 left, 1 right, 2 top, 3 bottom, 4 diagonal
    /// diagonal: 1 diagonalDown, 2 diagonalUp
    /// </summary>
    internal class BorderKey
    {
        internal BorderDefine[] pos = new BorderDefine[]
        {
            new BorderDefine(), new BorderDefine(), new BorderDefine(), new BorderDefine(), new BorderDefine(),
        };
        internal int diagonal;

        internal void CopyTo(ref BorderKey s)
        {
            if (s == null)
            {
                s = new BorderKey();
            }
            for (int i = 0; i < this.pos.Length; ++i)
            {
                // The array slot is passed by ref, so a null side in the target is filled with a
                // new BorderDefine instead of sharing this one.
                this.pos[i].CopyTo(ref s.pos[i]);
            }
            s.diagonal = this.diagonal;
        }

        internal bool IsEqual(BorderKey s)
        {
            // Diagonal flags are checked first, so keys that differ only there fail without
            // comparing any side.
            if (this.diagonal != s.diagonal)
            {
                return false;
            }
            for (int i = 0; i < this.pos.Length; ++i)
            {
                if (!this.pos[i].IsEqual(s.pos[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
