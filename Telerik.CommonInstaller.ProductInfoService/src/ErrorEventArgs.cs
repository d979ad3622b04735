/*
 * Carries a failure to ErrorOccurred handlers; a handler sets ShouldRetry to ask
 * ProductInfoService to repeat the failed download.
 */
using System;

namespace Telerik.CommonInstaller.ProductInfoService
{
  public class ErrorEventArgs : EventArgs
  {
    public ErrorEventArgs(Exception e)
    {
      this.Exception = e;
    }

    public Exception Exception { get; private set; }

    public bool ShouldRetry { get; set; }

    public bool Handled { get; set; }
  }
}
