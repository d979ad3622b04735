/*
 * Declares a second exception type built the same way, with one constructor that forwards a
 * message and an inner exception to Exception.
 */
using System;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.ProductInfoService
{
    public class ProductInfoServiceException : Exception
    {
        public ProductInfoServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
