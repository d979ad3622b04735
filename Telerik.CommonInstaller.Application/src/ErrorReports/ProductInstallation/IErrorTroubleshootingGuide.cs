namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    /// <summary>
    /// What went wrong with a product and what the user can do about it.
    /// </summary>
    public interface IErrorTroubleshootingGuide
    {
        ProductInfo ProductInfo { get; }

        string ErrorOverview { get; }

        string Solution { get; }
    }
}
