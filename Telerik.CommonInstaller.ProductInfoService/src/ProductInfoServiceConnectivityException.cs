/*
 * Declares an exception whose only constructor takes a message and an inner exception and passes
 * both unchanged to Exception's constructor.
 */
using System;
using Telerik.CommonInstaller.DataModels;

namespace Telerik.CommonInstaller.ProductInfoService
{
    public class ProductInfoServiceConnectivityException : Exception
    {
        public ProductInfoServiceConnectivityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
