using System;
using Telerik.CommonInstaller.DataAccess.Exceptions;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// The exception texts that metrics carry: the message of the innermost exception.
    /// </summary>
    public static class MetricsHelper
    {
        public static string GetInnerMostExceptionMessage(Exception e)
        {
            return InnerExceptionSearcher.GetInnerMostException(e).Message;
        }
    }
}
