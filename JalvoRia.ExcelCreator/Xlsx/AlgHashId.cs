/*
 * Hash algorithm codes with explicit values; Any is zero.
 */
namespace JalvoRia.Xlsx
{
    internal enum AlgHashId
    {
        Any = 0,
        RC4 = 0x8000,
        SHA1 = 0x8004,
    }
}
