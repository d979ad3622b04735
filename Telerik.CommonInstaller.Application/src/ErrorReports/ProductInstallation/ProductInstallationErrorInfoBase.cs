/*
 * Base class for product installation error reports. It keeps the constructor's descriptive values
 * and leaves the subject, the formatted report and the log content to derived classes. Solution,
 * ErrorOverview, ErrorType and ErrorCategory are worked out on first read through
 * ErrorTextHelper.Instance and cached in private fields. Three of them call GetLogFileContent
 * separately, so the log may be produced once for each of those properties.
 */
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation
{
    public abstract class ProductInstallationErrorInfoBase : IProductInstallationErrorInfo, IErrorReport, IErrorTroubleshootingGuide
    {
        #region Private members
        /// <summary>
        /// Null means "not computed yet"; if the helper ever returns null, the matching property
        /// computes again on each read.
        /// </summary>
        private string solution = null;
        private string errorOverview = null;
        private string errorType = null;
        private string errorCategory = null;
        #endregion

        public ProductInstallationErrorInfoBase(string shortDescription, string details, ProductInfo productInfo, string installerName, ErrorClassifier errorClassifier)
        {
            this.ShortDescription = shortDescription;
            this.Details = details;
            this.ProductInfo = productInfo;
            this.InstallerName = installerName;
            this.ErrorClassifier = errorClassifier;
        }

        #region Properties

        public string InstallerName { get; private set; }
        public ProductInfo ProductInfo { get; private set; }

        public string ShortDescription { get; private set; }

        public string Details { get; private set; }

        public ErrorClassifier ErrorClassifier { get; private set; }
        #endregion

        #region IErrorReport members
        public string Solution
        {
            get
            {
                if (this.solution == null)
                {
                    // The log content is requested only here, when the property is first read, so
                    // a derived class must be able to supply it by then rather than during
                    // construction.
                    this.solution = ErrorTextHelper.Instance.GetSolution(this.InstallerName, this.ErrorClassifier, this.GetLogFileContent());
                }

                return this.solution;
            }
        }

        public string ErrorOverview
        {
            get
            {
                if (this.errorOverview == null)
                {
                    this.errorOverview = ErrorTextHelper.Instance.GetErrorOverview(this.InstallerName, this.ErrorClassifier, this.GetLogFileContent());
                }

                return this.errorOverview;
            }
        }

        public string ErrorType
        {
            get
            {
                if (this.errorType == null)
                {
                    // Needs only the classifier, so it never triggers a call to GetLogFileContent.
                    this.errorType = ErrorTextHelper.Instance.GetErrorType(this.ErrorClassifier);
                }

                return this.errorType;
            }
        }

        public string ErrorCategory
        {
            get
            {
                if (this.errorCategory == null)
                {
                    // Asks the analyzer for a category whatever the classifier is, including
                    // download and application errors.
                    this.errorCategory = ErrorTextHelper.Instance.GetInstallationErrorCategory(this.GetLogFileContent());
                }

                return this.errorCategory;
            }
        }
        #endregion

        #region IErrorReport members
        public abstract string GetSubject();

        public abstract string GetFormattedReport();

        public abstract string GetLogFileContent();
        #endregion
    }
}
