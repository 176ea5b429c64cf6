/*
 * Holds cell protection as three int flags for lookup. A new key starts with valid 0, locked 1 and
 * hidden 0. CopyTo creates the target when it is null, and IsEqual compares all three flags.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// 保護（protection）の検索キー
    /// </summary>
    internal class ProtectionKey
    {
        internal int valid;
        internal int locked = 1;
        internal int hidden;

        internal void CopyTo(ref ProtectionKey s)
        {
            if (s == null)
            {
                s = new ProtectionKey();
            }
            s.valid = this.valid;
            s.locked = this.locked;
            s.hidden = this.hidden;
        }

        internal bool IsEqual(ProtectionKey s)
        {
            return this.valid == s.valid && this.locked == s.locked && this.hidden == s.hidden;
        }
    }
}
