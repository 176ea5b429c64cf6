/*
 * Contract for converting a type to bytes and filling it from a byte slice.
 */
namespace JalvoRia.Ole.CompoundFile
{
    internal interface IBinaryConvertible
    {
        byte[] GetBytes();
        void SetBytes(byte[] bytes, int index, int length);
    }
}
