/*
 * Maps product codes to the processes listed for them in Resources\InterferingProcesses.xml beside
 * the executing assembly. The file is parsed on the first access to InterferingProcesses, and the
 * resulting dictionary is cached in a static field, so both public lookups share one load. A load
 * or parse failure is logged and produces an empty map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Telerik.CommonInstaller.Logging;

namespace Telerik.CommonInstaller.InstallerUIBase.InterferingProcesses
{
    public static class InterferingProcessRetriever
    {
        private const string InterferingProcessesXmlSubPath = @"Resources\InterferingProcesses.xml";

        private static readonly LoggingService logger = new LoggingService();

        private static Dictionary<string, List<InterferingProcessInfo>> interferingProcesses;

        private static Dictionary<string, List<InterferingProcessInfo>> InterferingProcesses
        {
            get
            {
                // The empty dictionary returned after a failure is cached as well, so the file is
                // not read again.
                if (interferingProcesses == null)
                {
                    interferingProcesses = GetInterferingProcessesInfo();
                }

                return interferingProcesses;
            }
        }

        public static Dictionary<string, List<InterferingProcessInfo>> GetInterferingProcesses()
        {
            // The cached dictionary itself is returned, so changes a caller makes are seen by
            // later lookups.
            return InterferingProcesses;
        }

        public static List<InterferingProcessInfo> GetInterferingProcesses(string productCode)
        {
            if (InterferingProcesses.ContainsKey(productCode))
            {
                return InterferingProcesses[productCode];
            }

            // An unknown code gets a fresh empty list that is not stored in the cache.
            return new List<InterferingProcessInfo>();
        }

        private static Dictionary<string, List<InterferingProcessInfo>> GetInterferingProcessesInfo()
        {
            Dictionary<string, List<InterferingProcessInfo>> iProcesses = new Dictionary<string, List<InterferingProcessInfo>>();

            try
            {
                string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                string interferingProcessesXmlPath = Path.Combine(assemblyPath, InterferingProcessesXmlSubPath);
                XDocument xdoc = XDocument.Load(interferingProcessesXmlPath);

                foreach (var productElement in xdoc.Element("InterferingProcesses").Elements("Product"))
                {
                    var interferingProccessElements = productElement.Elements("InterferingProcess");
                    // Products with no InterferingProcess entries are skipped and never become
                    // keys.
                    if (interferingProccessElements.Count() == 0)
                    {
                        continue;
                    }

                    string productCode = productElement.Attribute("ProductCode").Value;
                    List<InterferingProcessInfo> interferingProcessInfos = interferingProccessElements.Select(x => new InterferingProcessInfo(x.Attribute("ProcessName").Value, x.Attribute("ApplicationName").Value)).ToList();
                    // A repeated ProductCode makes Add throw, and the catch below turns that into
                    // an empty map for all products.
                    iProcesses.Add(productCode, interferingProcessInfos);
                }

                return iProcesses;
            }
            catch (Exception ex)
            {
                logger.LogError(ex.ToString());
                return new Dictionary<string, List<InterferingProcessInfo>>();
            }
        }

    }
}
