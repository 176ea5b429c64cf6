/*
 * Reserved sector markers at the top of the 32-bit range; MaxRegSect is the highest regular sector
 * number.
 */
namespace JalvoRia.Ole.CompoundFile
{
    internal enum SectorName : uint
    {
        MaxRegSect = 0xFFFFFFFA,
        NotApplicable = 0xFFFFFFFB,
        DifSect = 0xFFFFFFFC,
        FatSect = 0xFFFFFFFD,
        EndOfChain = 0xFFFFFFFE,
        FreeSect = 0xFFFFFFFF,
    }
}
