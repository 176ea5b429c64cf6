/*
 * A 64-bit time value split into high and low 32-bit int halves.
 */
namespace JalvoRia.Ole
{
    internal struct FILETIME
    {
        internal int dwHighDateTime;
        internal int dwLowDateTime;
    }
}
