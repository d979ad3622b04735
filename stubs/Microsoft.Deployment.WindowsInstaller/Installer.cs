// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): the
// static Installer class. It installs, repairs, modifies and removes the text packages described
// in Package.cs by recording them in the product table (ProductTable.cs); nothing else on the
// machine changes. While it works it sends the external UI handler the messages Windows Installer
// sends: ActionStart ("Action hh:mm:ss: Name. Description"), ActionData, and Progress records
// ("1: 0 2: total 3: 0 " resets the progress, "1: 1 2: ticks 3: 1 " sets the ticks of each
// ActionData, "1: 2 2: ticks " reports progress), 100 ticks for each feature and 100 for
// registering. A Cancel answer to any message throws InstallCanceledException and leaves the table
// as it was.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Installs and removes products, with a process-wide external UI handler and log file.
    /// </summary>
    public static class Installer
    {
        private const int TicksPerStep = 100;

        private static readonly Regex PropertyRegex = new Regex("(?<name>[A-Za-z_][A-Za-z0-9_.]*)=(\"(?<value>[^\"]*)\"|(?<value>\\S*))");

        private static ExternalUIHandler externalUI;
        private static InstallLogModes externalUIFilter;
        private static InstallUIOptions internalUI;
        private static InstallLogModes logModes;
        private static string logFile;
        private static bool logAppend;

        /// <summary>
        /// Logs the messages of the following installs to logFile; None or an empty path stops
        /// logging. Without append, each install starts the file afresh.
        /// </summary>
        public static void EnableLog(InstallLogModes logModes, string logFile, bool append, bool flushEveryLine)
        {
            Installer.logModes = logModes;
            Installer.logFile = logFile;
            Installer.logAppend = append;
        }

        public static ExternalUIHandler SetExternalUI(ExternalUIHandler uiHandler, InstallLogModes messageFilter)
        {
            var previous = externalUI;
            externalUI = uiHandler;
            externalUIFilter = messageFilter;
            return previous;
        }

        public static InstallUIOptions SetInternalUI(InstallUIOptions uiOptions)
        {
            var previous = internalUI;
            internalUI = uiOptions;
            return previous;
        }

        /// <summary>
        /// Installs the package, or changes the installed product of the same ProductCode:
        /// REINSTALL repairs it (the product must be installed), ADDLOCAL adds features (ALL for
        /// every one), REMOVE removes them (removing every one removes the product). A first
        /// install without either property installs every feature.
        /// </summary>
        public static void InstallProduct(string packagePath, string commandLine)
        {
            var package = Package.Read(packagePath);
            var properties = ParseProperties(commandLine);
            var installed = ProductTable.Find(package.ProductCode);

            List<string> features;
            if (properties.ContainsKey("REINSTALL"))
            {
                if (installed == null)
                {
                    throw new InstallerException("This action is only valid for products that are currently installed.");
                }

                features = installed.Features;
            }
            else
            {
                features = installed != null ? installed.Features
                    : properties.ContainsKey("ADDLOCAL") || properties.ContainsKey("REMOVE") ? new List<string>()
                    : package.Features;
                features = features.Union(SelectFeatures(properties, "ADDLOCAL", package.Features))
                    .Except(SelectFeatures(properties, "REMOVE", package.Features))
                    .ToList();
            }

            Run(package.ProductName, () =>
            {
                SendProgress(features.Count, "InstallFiles", "Copying new files", features);
                if (package.FailureText != null)
                {
                    Send(InstallMessage.Error, package.FailureText, MessageButtons.OK);
                    throw new InstallerException(package.FailureText);
                }

                SendRegistration("RegisterProduct", "Registering product");
                ProductTable.Save(package.ProductCode, features.Count == 0 && properties.ContainsKey("REMOVE") ? null : new ProductRecord
                {
                    ProductCode = package.ProductCode,
                    UpgradeCode = package.UpgradeCode,
                    ProductName = package.ProductName,
                    ProductVersion = package.ProductVersion,
                    Features = features
                });
            });
        }

        /// <summary>
        /// Only removal (InstallState.Absent) is supported; a product that is not installed throws
        /// InstallerException.
        /// </summary>
        public static void ConfigureProduct(string productCode, int installLevel, InstallState installState, string commandLine)
        {
            if (installState != InstallState.Absent)
            {
                throw new NotSupportedException("The Windows Installer stand-in only removes products.");
            }

            var installed = ProductTable.Find(productCode);
            if (installed == null)
            {
                throw new InstallerException("This action is only valid for products that are currently installed.");
            }

            Run(installed.ProductName, () =>
            {
                SendProgress(installed.Features.Count, "RemoveFiles", "Removing files", installed.Features);
                SendRegistration("UnregisterProduct", "Unregistering product");
                ProductTable.Save(installed.ProductCode, null);
            });
        }

        private static IEnumerable<string> SelectFeatures(Dictionary<string, string> properties, string name, List<string> packageFeatures)
        {
            string value;
            if (!properties.TryGetValue(name, out value))
            {
                return Enumerable.Empty<string>();
            }

            return value == "ALL" ? packageFeatures : value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static Dictionary<string, string> ParseProperties(string commandLine)
        {
            var properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in PropertyRegex.Matches(commandLine ?? string.Empty))
            {
                properties[match.Groups["name"].Value] = match.Groups["value"].Value;
            }

            return properties;
        }

        /// <summary>
        /// Runs one install session, with its log opened and closed around it.
        /// </summary>
        private static void Run(string productName, Action work)
        {
            if (logModes != InstallLogModes.None && !string.IsNullOrEmpty(logFile) && !logAppend)
            {
                File.WriteAllText(logFile, string.Empty);
            }

            Log(string.Format(CultureInfo.InvariantCulture, "=== Logging started: {0:yyyy-MM-dd HH:mm:ss} ===", DateTime.Now));
            var outcome = "failed";
            try
            {
                work();
                outcome = "completed successfully";
            }
            catch (InstallCanceledException)
            {
                outcome = "cancelled";
                throw;
            }
            finally
            {
                Log(string.Format("Product: {0} -- Installation {1}.", productName, outcome));
                Log(string.Format(CultureInfo.InvariantCulture, "=== Logging stopped: {0:yyyy-MM-dd HH:mm:ss} ===", DateTime.Now));
            }
        }

        private static void SendProgress(int featureCount, string action, string description, IEnumerable<string> features)
        {
            Send(InstallMessage.Progress, string.Format("1: 0 2: {0} 3: 0 ", (featureCount + 1) * TicksPerStep), MessageButtons.OK);
            SendActionStart(action, description);
            Send(InstallMessage.Progress, string.Format("1: 1 2: {0} 3: 1 ", TicksPerStep), MessageButtons.OK);
            foreach (var feature in features)
            {
                Send(InstallMessage.ActionData, "Feature: " + feature, MessageButtons.OK);
            }
        }

        private static void SendRegistration(string action, string description)
        {
            SendActionStart(action, description);
            Send(InstallMessage.Progress, string.Format("1: 2 2: {0} ", TicksPerStep), MessageButtons.OK);
        }

        private static void SendActionStart(string action, string description)
        {
            Send(InstallMessage.ActionStart, string.Format(CultureInfo.InvariantCulture, "Action {0:HH:mm:ss}: {1}. {2}", DateTime.Now, action, description), MessageButtons.OK);
        }

        /// <summary>
        /// Logs the message and hands it to the external UI handler when its filter takes the
        /// message's kind.
        /// </summary>
        private static void Send(InstallMessage messageType, string message, MessageButtons buttons)
        {
            Log(string.Format("{0}: {1}", messageType, message));

            var handler = externalUI;
            if (handler == null || (externalUIFilter & (InstallLogModes)(1 << (int)messageType)) == 0)
            {
                return;
            }

            if (handler(messageType, message, buttons, MessageIcon.None, MessageDefaultButton.Button1) == MessageResult.Cancel)
            {
                throw new InstallCanceledException();
            }
        }

        private static void Log(string line)
        {
            if (logModes != InstallLogModes.None && !string.IsNullOrEmpty(logFile))
            {
                File.AppendAllText(logFile, line + Environment.NewLine);
            }
        }
    }
}
