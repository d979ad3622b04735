using System;

namespace Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection
{
    /// <summary>
    /// An installed product version known from the catalogue.
    /// </summary>
    public interface IDeterminedProductVersion : IInstalledProductVersion
    {
        DateTime LaunchDate { get; }

        LicenseType LicenseType { get; }
    }
}
