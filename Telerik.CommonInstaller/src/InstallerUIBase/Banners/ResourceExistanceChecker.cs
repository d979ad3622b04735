/*
 * Decides whether a resource URI exists by trying to open it through WPF's
 * Application.GetRemoteStream. A call that returns counts as present; any exception is reported as
 * a handled MissingResourceFileError and counts as absent.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Banners
{
  using System;
  using System.Windows;
  using System.Windows.Resources;
  using Telerik.CommonInstaller.DataAccess.Helpers;

  public class ResourceExistanceChecker
  {
    private readonly HandledErrorMetricsReporter metricsReporter;

    public ResourceExistanceChecker()
      : this(new HandledErrorMetricsReporter())
    {
    }

    public ResourceExistanceChecker(HandledErrorMetricsReporter metricsReporter)
    {
      this.metricsReporter = metricsReporter;
    }

    public virtual bool Exists(string path)
    {
      try
      {
        this.GetRemoteStream(path);

        return true;
      }
      catch (Exception e)
      {
        this.metricsReporter.ReportAsync(e, "MissingResourceFileError");
        return false;
      }
    }

    /// <summary>
    /// Virtual, so a subclass can replace the stream lookup without changing how Exists interprets
    /// the result.
    /// </summary>
    protected virtual StreamResourceInfo GetRemoteStream(string path)
    {
      return Application.GetRemoteStream(new Uri(path));
    }
  }
}
