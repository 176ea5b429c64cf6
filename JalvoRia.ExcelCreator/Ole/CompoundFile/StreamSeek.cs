/*
 * Seek origins: start, current position or end, numbered 0 to 2.
 */
namespace JalvoRia.Ole.CompoundFile
{
    public enum StreamSeek
    {
        Set,
        Current,
        End,
    }
}
