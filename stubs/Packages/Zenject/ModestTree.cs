// Stand-in for Zenject's ModestTree helpers: the LINQ extension the callers use.
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        /// <summary>True if the sequence has at least <paramref name="amount"/> items (stops counting there).</summary>
        public static bool HasAtLeast<T>(this IEnumerable<T> enumerable, int amount)
        {
            if (amount <= 0) return true;
            var count = 0;
            foreach (var _ in enumerable)
                if (++count >= amount) return true;
            return false;
        }
    }
}
