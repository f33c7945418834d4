/*
 * Breaks a sequence into consecutive arrays of at most size items, filled in source order, with a
 * shorter final array for any remainder.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.Collections
{
    public static class EnumerableExtensions
    {
        // Arrays get their own overload: otherwise C# 14 binds int[].Split(size) to the span Split of MemoryExtensions.
        public static IEnumerable<T[]> Split<T>(this T[] source, int size)
        {
            return Split((IEnumerable<T>)source, size);
        }

        public static IEnumerable<T[]> Split<T>(this IEnumerable<T> source, int size)
        {
            var block = new List<T>(size);
            foreach (var item in source)
            {
                block.Add(item);
                // Example: seven items with size 3 yield [1,2,3] and [4,5,6] here, then [7] from
                // the trailing check; an empty source yields nothing.
                if (block.Count == size)
                {
                    yield return block.ToArray();
                    block.Clear();
                }
            }

            if (block.Count > 0)
            {
                yield return block.ToArray();
            }
        }
    }
}
