/*
 * Small helpers on arrays. RemoveAt and Add return new arrays one element shorter or longer, and
 * Resize copies into a new array of a given size. Fill and Max work on the given array itself.
 */
using System;

namespace JalvoRia.Ole.CompoundFile
{
    internal static class Extensions
    {
        internal static T[] RemoveAt<T>(this T[] source, uint index)
        {
            // Removing index 1 from [a, b, c, d] copies a, then shifts c and d down, giving [a, c,
            // d]. An empty source makes the new length negative, which throws.
            var destination = new T[source.Length - 1];

            if (index > 0)
                Array.Copy(source, 0, destination, 0, index);

            if (index < source.Length - 1)
                Array.Copy(source, index + 1, destination, index, source.Length - (index + 1));

            return destination;
        }

        internal static T[] Add<T>(this T[] source, T item)
        {
            var destination = new T[source.Length + 1];
            Array.Copy(source, 0, destination, 0, source.Length);
            // The source is left unchanged, and the item goes in the new last slot.
            destination[destination.Length - 1] = item;
            return destination;
        }

        internal static void Fill<T>(this T[] source, T item)
        {
            for (int i = 0; i < source.Length; i++)
                source[i] = item;
        }

        internal static T Max<T>(this T[] source) where T : IComparable<T>
        {
            // Throws on an empty array. On ties the earliest maximum is kept, because only a
            // strictly greater value replaces it.
            var max = source[0];

            for (int i = 0; i < source.Length; i++)
            {
                if (max.CompareTo(source[i]) < 0)
                    max = source[i];
            }

            return max;
        }

        internal static T[] Resize<T>(this T[] source, long size)
        {
            // size must be at least source.Length, because the whole source is copied. Any extra
            // slots hold default values.
            var destination = new T[size];
            Array.Copy(source, 0, destination, 0, source.Length);
            return destination;
        }
    }
}
