namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// The disk space one package needs, as the estimation details show it.
    /// </summary>
    public interface IPackageEstimate
    {
        string Name { get; }

        string ProductName { get; }

        double DownloadEstimate { get; }

        double InstallEstimate { get; }
    }
}
