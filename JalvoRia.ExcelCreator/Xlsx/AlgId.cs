/*
 * Algorithm codes with explicit values; ByFlags is zero.
 */
namespace JalvoRia.Xlsx
{
    internal enum AlgId
    {
        ByFlags = 0,
        RC4 = 0x6801,
        AES128 = 0x660E,
        AES192 = 0x660F,
        AES256 = 0x6610,
    }
}
