/*
 * Turns an ErrorClassifier and optional installer log text into the user-facing overview, the
 * suggested solution, a failure-type tag and an error category. For Telerik product installation
 * errors it asks the InstallationLogAnalyzer first. It falls back to the fixed texts when the log
 * is null or empty or when the analyzer returns nothing. The shared Instance builds its analyzer
 * from the error categories in ConfigurationInfoService on first use.
 */
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.ErrorLogAnalysis;

namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    /// <summary>
    /// This class is responsible for receiving information from the log analyzer and using this information composing
    /// the user friendly output of the analysis.
    /// </summary>
    internal class ErrorTextHelper
    {
        internal const string DownloadErrorFormatString = "An error occurred while downloading {0}";
        internal const string GenericInstallErrorFormatString = "A fatal error occurred while installing {0}";
        internal const string UnexpectedErrorString = "An unexpected error occurred";
        internal const string NonTelerikProductSolutionFormatString = "Please attempt another install of your Telerik product after downloading and installing {0} from the appropriate vendor's website.";

        internal const string TelerikProductDownloadErrorSolution = "Please attempt another install or download our offline installation package from the \"Your Account\" section on the Telerik website.";

        internal const string UnexpectedErrorGenericSolution = "Please submit your error report and contact Telerik support for assistance";

        /// <summary>
        /// Failure-type tags returned by GetErrorType, one for each group of classifiers plus a
        /// catch-all.
        /// </summary>
        internal const string InstallationFailureType = "InstallationFailureUserSubmitted";
        internal const string DownloadFailureType = "DownloadFailureUserSubmitted";
        internal const string ApplicationFailureType = "ApplicationFailureUserSubmitted";
        internal const string UnknownFailureType = "UnknownFailureUserSubmitted";

        private InstallationLogAnalyzer installationLogAnalyzer;

        private static ErrorTextHelper instance;

        internal ErrorTextHelper(InstallationLogAnalyzer installationLogAnalyzer)
        {
            this.installationLogAnalyzer = installationLogAnalyzer;
        }

        /// <summary>
        /// Both download classifiers give the download message; for example, installerName "X"
        /// gives "An error occurred while downloading X". Non-Telerik installation failures always
        /// get the generic install message.
        /// </summary>
        public string GetErrorOverview(string installerName, ErrorClassifier errorClassifier, string logFileContent)
        {
            if (errorClassifier == ErrorClassifier.TelerikProductDownload || errorClassifier == ErrorClassifier.NonTelerikProductDownload)
            {
                return string.Format(DownloadErrorFormatString, installerName);
            }

            if (errorClassifier == ErrorClassifier.NonTelerikProductInstallation)
            {
                return string.Format(GenericInstallErrorFormatString, installerName);
            }

            if (errorClassifier == ErrorClassifier.TelerikProductInstallation)
            {
                if (!string.IsNullOrEmpty(logFileContent))
                {
                    // The analyzer is consulted only for Telerik installations that have log text,
                    // and its result is used only when it is non-empty.
                    string errorOverview = this.installationLogAnalyzer.GetErrorOverview(logFileContent);
                    if (!string.IsNullOrEmpty(errorOverview))
                    {
                        return errorOverview;
                    }
                }

                // Used when there is no log or the analyzer found nothing, so a Telerik
                // installation failure never falls through to the unexpected-error text.
                return string.Format(GenericInstallErrorFormatString, installerName);
            }

            // Any other classifier, including ApplicationError, ends here.
            return UnexpectedErrorString;
        }

        public string GetSolution(string installerName, ErrorClassifier errorClassifier, string logFileContent)
        {
            // Non-Telerik download and installation failures share one solution that names the
            // installer to obtain from its vendor.
            if(errorClassifier == ErrorClassifier.NonTelerikProductInstallation || 
               errorClassifier == ErrorClassifier.NonTelerikProductDownload)
            {
                return string.Format(NonTelerikProductSolutionFormatString, installerName);
            }

            if (errorClassifier == ErrorClassifier.TelerikProductDownload)
            {
                return TelerikProductDownloadErrorSolution;
            }

            // A Telerik installation without log text skips the analyzer. It joins every unmatched
            // classifier in the generic support message below.
            if (errorClassifier == ErrorClassifier.TelerikProductInstallation && !string.IsNullOrEmpty(logFileContent))
            {
                string solution = this.installationLogAnalyzer.GetSolution(logFileContent);
                if(!string.IsNullOrEmpty(solution))
                {
                    return solution;
                }
            }

            return UnexpectedErrorGenericSolution;
        }

        /// <summary>
        /// Depends only on the classifier and never on the log. ApplicationError has its own tag,
        /// and unmatched values get the unknown tag.
        /// </summary>
        public string GetErrorType(ErrorClassifier errorClassifier)
        {
            if(errorClassifier == ErrorClassifier.NonTelerikProductDownload || errorClassifier == ErrorClassifier.TelerikProductDownload)
            {
                return DownloadFailureType;
            }

            if(errorClassifier == ErrorClassifier.NonTelerikProductInstallation || errorClassifier == ErrorClassifier.TelerikProductInstallation)
            {
                return InstallationFailureType;
            }

            if (errorClassifier == ErrorClassifier.ApplicationError)
            {
                return ApplicationFailureType;
            }

            return UnknownFailureType;
        }

        /// <summary>
        /// Passes the log text to the analyzer as is, without the null or empty check the other
        /// methods make.
        /// </summary>
        public string GetInstallationErrorCategory(string logFileContent)
        {
            return this.installationLogAnalyzer.GetErrorCategoryName(logFileContent);
        }

        public static ErrorTextHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    // The analyzer is created once with the categories configured at first access.
                    // Later changes to that configuration do not reach this cached instance.
                    var analyzer = new InstallationLogAnalyzer(ConfigurationInfoService.Instance.ErrorClassifier.ErrorCategories);
                    instance = new ErrorTextHelper(analyzer);
                }

                return instance;
            }
        }
    }
}
