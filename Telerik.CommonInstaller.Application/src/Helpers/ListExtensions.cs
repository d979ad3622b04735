using System.Collections.Generic;
using System.Linq;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Provides extensions of generic IList generic T
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Adds an items to the collection if the collection does not contain the matching items.
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="sequence">The sequence.</param>
        /// <param name="range">Items to be added</param>
        public static void AddIfNotPresent<T>(this IList<T> sequence, IEnumerable<T> range)
        {
            // Items are checked one at a time, so duplicates inside the range itself are also
            // added only once.
            foreach (var item in range)
            {
                sequence.AddIfNotPresent(item);
            }
        }

        /// <summary>
        /// Adds an item to the collection if the collection does not contain the matching item.
        /// </summary>
        /// <typeparam name="T">Item type</typeparam>
        /// <param name="sequence">The sequence.</param>
        /// <param name="item">Item to be added</param>
        public static void AddIfNotPresent<T>(this IList<T> sequence, T item)
        {
            // Uses Equals on the existing elements, so a null element in the list throws. The
            // search is linear, making bulk adds quadratic.
            if (sequence.Any(x => x.Equals(item)))
            {
                return;
            }

            sequence.Add(item);
        }
    }
}
