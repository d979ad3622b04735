using System;

namespace Telerik.CommonInstaller.ProductVersionService
{
    /// <summary>
    /// Raised when the web service answers with a fault; connectivity failures use
    /// ProductVersionServiceConnectivityException instead.
    /// </summary>
    public class ProductVersionServiceException : Exception
    {
    }
}
