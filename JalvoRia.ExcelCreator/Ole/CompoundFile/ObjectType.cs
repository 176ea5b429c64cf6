/*
 * Compound-file object kinds; RootStorage is fixed at 5, so 3 and 4 go unnamed.
 */
namespace JalvoRia.Ole.CompoundFile
{
    internal enum ObjectType
    {
        Unknown,
        Storage,
        Stream,
        RootStorage = 5,
    }
}
