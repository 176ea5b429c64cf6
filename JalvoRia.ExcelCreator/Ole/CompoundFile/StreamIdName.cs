/*
 * Reserved stream ids; NoStream is the all-ones 32-bit value.
 */
namespace JalvoRia.Ole.CompoundFile
{
    internal enum StreamIdName : uint
    {
        MaxRegSId = 0xFFFFFFFA,
        NoStream = 0xFFFFFFFF,
    }
}
