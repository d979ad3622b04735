/*
 * Extracts a URL to report from an exception chain. A URL stored by an IServiceCallException in
 * the chain comes first, taking the deepest one. Otherwise the deepest WebException's response URI
 * is used with its query string removed. An empty string is returned when neither exists.
 */
using System;
using System.Net;
using Telerik.CommonInstaller.ErrorLogAnalysis;
using Telerik.CommonInstaller.Logging;

namespace Telerik.CommonInstaller.DataAccess.Exceptions
{
    public class UrlRetriever
    {
        public string GetUrl(Exception e)
        {
            var urlError = InnerExceptionSearcher.GetInnerMostExceptionOfType<IServiceCallException>(e) as IServiceCallException;
            if (urlError != null)
            {
                return urlError.Url;
            }

            var webException = InnerExceptionSearcher.GetInnerMostExceptionOfType<WebException>(e) as WebException;
            
            if (webException != null && webException.Response != null && webException.Response.ResponseUri != null)
            {
                var responseUri = webException.Response.ResponseUri.AbsoluteUri;
                var responseQuery = webException.Response.ResponseUri.Query;
                if (!string.IsNullOrEmpty(responseUri))
                {
                    // The query is cut out by string replacement; for example, an AbsoluteUri
                    // ending in path?key=v, whose Query is ?key=v, becomes the path alone.
                    if (!string.IsNullOrEmpty(responseQuery))
                    {
                        //replace sensitive response query string with empty string if response uri is not null
                        return responseUri.Replace(responseQuery, string.Empty);
                    }
                    else
                    {
                        return responseUri;
                    }
                }
            }

            //If no match fo all exception types return empty string
            return string.Empty;
        }
    }
}
