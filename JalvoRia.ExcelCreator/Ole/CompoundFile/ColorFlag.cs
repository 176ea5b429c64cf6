/*
 * Red-black tree node colors; Red is 0, so default(ColorFlag) is Red.
 */
namespace JalvoRia.Ole.CompoundFile
{
    internal enum ColorFlag
    {
        Red,
        Black,
    }
}
