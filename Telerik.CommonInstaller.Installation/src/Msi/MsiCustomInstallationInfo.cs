namespace Telerik.CommonInstaller.Installation.Msi
{
    using System.Collections.Generic;
    using Helpers;

    /// <summary>
    /// Used to describe a custom installation operation with a specified features set.
    /// </summary>
    public class MsiCustomInstallationInfo : MsiInstallationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MsiCustomInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        /// <param name="features">List of the feature IDs to be installed.</param>
        public MsiCustomInstallationInfo(string filePath, IList<string> features) : 
            this(filePath, features, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiCustomInstallationInfo" /> class.
        /// </summary>
        /// <param name="filePath">The file path of the MSI to be installed.</param>
        /// <param name="features">List of the feature IDs to be installed.</param>
        /// <param name="arguments">Additional arguments to be passed.</param>
        public MsiCustomInstallationInfo(string filePath, IList<string> features, string arguments) 
            : base(filePath, arguments)
        {
            // Null features throws ArgumentNullException. An empty list makes BuildArgumentsString
            // throw ArgumentException, and a null or empty ID throws InvalidOperationException,
            // all from this constructor.
            var builder = new MsiArgumentsBuilder();
            builder.FeaturesToInstall.AddRange(features);
            // The fixed properties and caller arguments built by the base constructor become the
            // trailing part, so ADDLOCAL comes first, e.g. [A, B] gives "ADDLOCAL=A,B
            // DISABLE_FINISH_URL=TRUE ...".
            builder.AdditionalArguments = this.Arguments;

            this.Arguments = builder.BuildArgumentsString();
        }
    }
}
