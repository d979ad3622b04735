namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    /// <summary>
    /// Where an error happened: downloading or installing a vendor or third-party product, or in
    /// the application itself.
    /// </summary>
    public enum ErrorClassifier
    {
        NotClassified,
        TelerikProductDownload,
        TelerikProductInstallation,
        NonTelerikProductDownload,
        NonTelerikProductInstallation,
        ApplicationError
    }
}
