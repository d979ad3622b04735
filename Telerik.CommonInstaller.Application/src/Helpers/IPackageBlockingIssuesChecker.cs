using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Lists what keeps a package from being installed.
    /// </summary>
    public interface IPackageBlockingIssuesChecker
    {
        IEnumerable<string> GetPackageBlockingIssues(IInstallPackage package);

        string GetBlockingIssuesShortDescription(IInstallPackage package);
    }
}
