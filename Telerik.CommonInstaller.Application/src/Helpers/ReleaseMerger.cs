/*
 * Combines both release lists with LINQ Union: purchased releases come first, duplicates by
 * Release equality are dropped, and evaluation is deferred until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class ReleaseMerger
    {
        public static IEnumerable<Release> Merge(IEnumerable<Release> publicReleases, IEnumerable<Release> purchasedReleases)
        {
            var result = purchasedReleases.Union(publicReleases);
            return result;
        }
    }
}
