/*
 * Builds the start of a sentence from product names, using singular "requires" for one name and
 * plural "require" otherwise.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class ProductNamesConcatenator
    {
        public static string FormatProductNamesString(IEnumerable<string> products)
        {
            switch (products.Count())
            {
                case 1:
                    return string.Format("{0} requires", products.First());
                case 2:
                    return string.Format("{0} and {1} require", products.ElementAt(0), products.ElementAt(1));
                // Three or more names are comma-joined, e.g. "A, B, C require". An empty list also
                // lands here and yields " require".
                default:
                    var productsString = string.Join(", ", products.ToArray());
                    return string.Format("{0} require", productsString);
            }
        }
    }
}
