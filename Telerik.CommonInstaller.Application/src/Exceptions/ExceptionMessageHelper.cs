/*
 * Maps exception types to short, user-facing descriptions used in crash reports. Connectivity
 * failures, service data failures and failed exe installations each share one message, and any
 * other type gets a generic message saying the application needs to close. The map is filled once
 * in the static constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Installation.Exe;
using Telerik.CommonInstaller.Operations.Download;
using Telerik.CommonInstaller.ProductInfoService;
using Telerik.CommonInstaller.ProductVersionService;

namespace Telerik.CommonInstaller.Application.Exceptions
{
    public static class ExceptionMessageHelper
    {
        private static readonly string DefaultMessage = "Application needs to close";
        private static readonly string ConnectivityErrorMessage = "Internet connectivity failure";       
        private static readonly string ServiceErrorMessage = "Failed to retrieve data from Telerik web service";
        private static readonly string ExeInstallationFailedErrorMessage = "Fatal error occured during installation";

        /// <summary>
        /// Keys are exact runtime types, so a subclass of a registered exception finds no entry and
        /// falls back to the default message.
        /// </summary>
        private static Dictionary<Type, string> exceptionShortDescription = new Dictionary<Type, string>();

        static ExceptionMessageHelper()
        {
            exceptionShortDescription.Add(typeof(ProductInfoServiceConnectivityException), ConnectivityErrorMessage);
            exceptionShortDescription.Add(typeof(ProductVersionServiceConnectivityException), ConnectivityErrorMessage);
            exceptionShortDescription.Add(typeof(DownloadOperationException), ConnectivityErrorMessage);

            exceptionShortDescription.Add(typeof(ProductInfoServiceException), ServiceErrorMessage);
            exceptionShortDescription.Add(typeof(ProductVersionServiceException), ServiceErrorMessage);
            exceptionShortDescription.Add(typeof(WebSiteDataInconsistentException), ServiceErrorMessage);
            exceptionShortDescription.Add(typeof(MissingProductInfoDataException), ServiceErrorMessage);

            exceptionShortDescription.Add(typeof(ExeInstallerException), ExeInstallationFailedErrorMessage);
        }

        public static string GetShortDescription(Exception exception)
        {
            // Only the outer exception's type is checked; an inner exception of a mapped type does
            // not change the result. A null exception throws NullReferenceException here.
            var exceptionType = exception.GetType();

            if (exceptionShortDescription.ContainsKey(exceptionType))
            {
                return exceptionShortDescription[exceptionType];
            }
            else
            {
                return DefaultMessage;
            }
        }
    }
}
