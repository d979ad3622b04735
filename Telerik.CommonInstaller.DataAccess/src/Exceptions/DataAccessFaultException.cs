/*
 * Plain exception that wraps a data access failure with a message and a cause; it carries no URL.
 */
using System;

namespace Telerik.CommonInstaller.DataAccess.Exceptions
{
    public class DataAccessFaultException : Exception
    {
        public DataAccessFaultException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
