/*
 * Provider type codes with explicit values; Any is zero.
 */
namespace JalvoRia.Xlsx
{
    internal enum ProviderType
    {
        Any = 0,
        RC4 = 1,
        AES = 24,
    }
}
