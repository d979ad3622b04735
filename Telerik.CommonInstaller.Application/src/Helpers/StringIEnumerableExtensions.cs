/*
 * Joins strings with single spaces: each item is appended with a trailing space and Trim removes
 * the last one, so a and b give "a b".
 */
using System.Collections.Generic;
using System.Text;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class StringIEnumerableExtensions
    {
        public static string SpaceSeparatedConcat(this IEnumerable<string> strings)
        {
            StringBuilder resultBuilder = new StringBuilder();
            foreach (var s in strings)
            {
                resultBuilder.AppendFormat("{0} ", s);
            }

            return resultBuilder.ToString().Trim();
        }
    }
}
