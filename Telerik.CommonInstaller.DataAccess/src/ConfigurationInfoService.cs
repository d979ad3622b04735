/*
 * Loads installer configuration objects (installer info repository, error categories, interfering
 * processes) from XML, either downloaded from locations supplied by a ConfigurationFileLocator or
 * read from local Resources files. One of the two InitializeService overloads must run first to
 * create the shared Instance, and that choice fixes whether remote downloads are attempted. Each
 * property deserializes its object on first access and caches it. A failed download is reported
 * through the metrics callback and replaced by the local copy of the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.ErrorLogAnalysis.DataModels;
using Telerik.CommonInstaller.Logging;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.CommonInstaller.DataAccess.Helpers;

namespace Telerik.CommonInstaller.DataAccess
{
    public class ConfigurationInfoService
    {
        /// <summary>
        /// Only CreateProcessClassifier writes to this log. Download failures go through
        /// reportMetricsAsync instead.
        /// </summary>
        private readonly ILoggingService loggingService = new LoggingService();
        private const string InstallerInfoRepositoryFileName = "InstallerInfoRepository";
        private const string ErrorCategoriesFileName = "ErrorCategories";
        private const string InterferingProcessesFileName = "InterferingProcesses";
        /// <summary>
        /// Stays null until one of the InitializeService overloads is called, so Instance returns
        /// null before then.
        /// </summary>
        private static ConfigurationInfoService instance;
        private readonly Action<string, IDictionary<string, object>> reportMetricsAsync;
        private readonly ConfigurationFileLocator configurationFileLocator;
        /// <summary>
        /// When true, GetConfigurationFile skips the network entirely, so configurationFileLocator
        /// and reportMetricsAsync are never touched.
        /// </summary>
        private readonly bool useLocalResources;
        private InstallerInfoRepository installerInfoRepository;
        private ErrorClassifier errorClassifier;
        private ProcessClassifier processClassifier;

        private ConfigurationInfoService(ConfigurationFileLocator configurationFileLocator, Action<string, IDictionary<string, object>> reportMetricsAsync)
        {
            this.configurationFileLocator = configurationFileLocator;
            this.reportMetricsAsync = reportMetricsAsync;
            this.useLocalResources = false;
        }

        /// <summary>
        /// Local-only mode: the locator and the metrics callback stay null. This is harmless only
        /// because useLocalResources routes every load to disk.
        /// </summary>
        private ConfigurationInfoService()
        {
            this.useLocalResources = true;
        }

        public static ConfigurationInfoService Instance
        {
            get
            {
                return instance;
            }
        }

        public InstallerInfoRepository InstallerInfoRepository
        {
            get
            {
                if (installerInfoRepository == null)
                {
                    // Uses the retrying download, unlike ErrorClassifier. Because the result is
                    // cached, Initialize runs only on the first successful load.
                    installerInfoRepository = GetConfigurationFile(InstallerInfoRepositoryFileName, DeserializeRemoteObjectWithRetry<InstallerInfoRepository>);
                    installerInfoRepository.Initialize();
                }

                return installerInfoRepository;
            }
        }

        public ErrorClassifier ErrorClassifier
        {
            get
            {
                if (errorClassifier == null)
                {
                    // A single download attempt with no retry. Any failure falls straight back to
                    // the local file.
                    errorClassifier = GetConfigurationFile(ErrorCategoriesFileName, DeserializeRemoteObject<ErrorClassifier>);
                }

                return errorClassifier;
            }
        }

        public ProcessClassifier ProcessClassifier
        {
            get
            {
                if (processClassifier == null)
                {
                    // Always read from the local file, even in remote mode. It never throws,
                    // because failures yield ProcessClassifier.Empty.
                    processClassifier = CreateProcessClassifier();
                }

                return processClassifier;
            }
        }

        public static void InitializeService(ConfigurationFileLocator configurationFileLocator, Action<string, IDictionary<string, object>> reportMetricsAsync)
        {
            // The first call decides the mode. Later calls of either overload are ignored.
            if (instance == null)
            {
                instance = new ConfigurationInfoService(configurationFileLocator, reportMetricsAsync);
            }
        }

        public static void InitializeService()
        {
            if (instance == null)
            {
                instance = new ConfigurationInfoService();
            }
        }

        private ProcessClassifier CreateProcessClassifier()
        {
            try
            {
                return GetLocalConfigurationFile<ProcessClassifier>(InterferingProcessesFileName);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so callers cannot distinguish a missing
                // file from an empty classifier.
                loggingService.LogError(e.ToString());
                return ProcessClassifier.Empty;
            }
        }

        private T GetConfigurationFile<T>(string fileName, Func<string, T> downloadFunc)
        {
            if (useLocalResources)
            {
                return GetLocalConfigurationFile<T>(fileName);
            }
            return GetRemoteConfigurationFile(fileName, downloadFunc);
        }

        private T GetLocalConfigurationFile<T>(string fileName)
        {
            return DeserializeObject<T>(fileName);
        }

        private T GetRemoteConfigurationFile<T>(string fileName, Func<string, T> downloadFunc)
        {
            T configurationFile = default(T);

            try
            {
                // In remote mode, downloadFunc is DeserializeRemoteObject or its retrying wrapper,
                // and it receives the bare file name, not a URL.
                configurationFile = downloadFunc(fileName);
            }
            catch (Exception e)
            {
                LogConfigurationFileRetrievingError(e);
                // Falls back to the bundled copy. If that read also fails, its exception
                // propagates to the property getter and nothing is cached.
                configurationFile = GetLocalConfigurationFile<T>(fileName);
            }

            return configurationFile;
        }

        private T DeserializeObject<T>(string fileName)
        {
            string fileLocation = GetLocalFileLocation(fileName);
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream fileStream = File.OpenRead(fileLocation))
            {
                using (XmlTextReader reader = new XmlTextReader(fileStream))
                {
                    // Documents containing a DTD are rejected, and with a null resolver no
                    // external resources are fetched during parsing.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    return (T)serializer.Deserialize(reader);
                }
            }
        }

        private string GetLocalFileLocation(string fileName)
        {
            // For example, "ErrorCategories" becomes Resources\ErrorCategories.xml, a relative
            // path that File.OpenRead resolves against the process's current directory.
            string localLocation = string.Format(@"Resources\{0}.xml", fileName);
            return localLocation;
        }

        private T DeserializeRemoteObjectWithRetry<T>(string fileName)
        {
            // RetryHandler invokes LogServiceCallRetryAsync with the retry count and exception for
            // each retry. What it does once its attempts are exhausted is decided by RetryHandler.
            return RetryHandler.Execute(() => DeserializeRemoteObject<T>(fileName), LogServiceCallRetryAsync);
        }

        private T DeserializeRemoteObject<T>(string fileName)
        {
            // The locator turns a logical name such as "InstallerInfoRepository" into the URL to
            // request.
            string url = configurationFileLocator.GetFileLocation(fileName);

            using (WebResponse response = WebRequest.Create(url).GetResponse())
            {
                // The response body is decoded as UTF-8 before the XML reader sees it.
                using (StreamReader content = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    using (var source = new XmlTextReader(content))
                    {
                        source.DtdProcessing = DtdProcessing.Prohibit;
                        source.XmlResolver = null;
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        return (T)serializer.Deserialize(source);
                    }
                }
            }
        }

        private void LogServiceCallRetryAsync(int retryCount, Exception e)
        {
            IDictionary<string, object> payload = PayloadFactory.GetServiceCallRetryPayload(retryCount, e);
            // Uses the "ServiceCallRetry" metric name. The payload content comes entirely from
            // PayloadFactory.
            reportMetricsAsync("ServiceCallRetry", payload);
        }

        private void LogConfigurationFileRetrievingError(Exception e)
        {
            // The URL reported is whatever UrlRetriever extracts from the exception, since the
            // requested URL is not passed in.
            UrlRetriever urlRetriever = new UrlRetriever();

            // The innermost exception message is reported rather than the outer one, which may
            // only be a wrapper.
            var payload = new Dictionary<string, object>
            {
                { "URL", urlRetriever.GetUrl(e) }, { "Exception" , MetricsHelper.GetInnerMostExceptionMessage(e) }
            };
            reportMetricsAsync("ConfigurationFileRetrievingError", payload);
        }
    }
}
