/*
 * Maps each license type to a configuration value: Trial to WPF, Commercial to ASPNET and
 * EducationalEdition to MVC.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    using System;
    using Telerik.CommonInstaller.DataModels;
    using Telerik.WebSite.DataContracts;

    public static class LicenseTypeExtensions
    {
        public static Configuration ToConfiguration(this LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.Trial:
                    return Configuration.WPF;
                case LicenseType.Commercial:
                    return Configuration.ASPNET;
                case LicenseType.EducationalEdition:
                    return Configuration.MVC;
                // Any other license type throws ArgumentOutOfRangeException instead of yielding a
                // default configuration.
                default:
                    throw new ArgumentOutOfRangeException("Unexpected license type.");
            }
        }
    }
}
