using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Used to create an argument string for installation of MSIs.
    /// </summary>
    public class MsiArgumentsBuilder
    {
        private const string ParameterSeparator = " ";
        private const string FeaturesToRemoveParameterFormatString = "REMOVE={0}";
        private const string FeaturesToAddFormatString = "ADDLOCAL={0}";
        private const string InvalidFeatureExceptionMessage = "Invalid featureId";
        private const string NoFeaturesExceptionMessage = "featuresToInstall and featuresToRemove are empty";
        private const string ConflictingFeaturesErrorMessageFormatString = "Feature scheduled for both removal and install: {0}";

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiArgumentsBuilder"/> class.
        /// </summary>
        public MsiArgumentsBuilder()
        {
            this.FeaturesToInstall = new List<string>();
            this.FeaturesToRemove = new List<string>();
        }

        /// <summary>
        /// Gets the list that contains the feature identifiers to be installed.
        /// </summary>
        public List<string> FeaturesToInstall
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the list that contains the feature identifiers to be removed.
        /// </summary>
        public List<string> FeaturesToRemove
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the additional arguments (property keys and values that are directly accepted by Windows Installer) to be passed.
        /// </summary>
        public string AdditionalArguments
        {
            get;
            set;
        }

        /// <summary>
        /// Creates an argument string in the following format: ADDLOCAL=feature1Id,feature2Id REMOVE=feature1Id,feature2Id ARGUMENTS
        /// </summary>
        /// <returns>The added feature identifiers string for the specified list</returns>
        public string BuildArgumentsString()
        {
            // Runs first, so nothing is built when both lists are empty or a feature is in both.
            this.Validate();

            var builder = new StringBuilder();

            // Example: install [A, B], remove [C], additional "X=1" gives "ADDLOCAL=A,B REMOVE=C
            // X=1".
            if (this.FeaturesToInstall.Count > 0)
            {
                var featuresString = GetFeaturesString(this.FeaturesToInstall);
                builder.Append(string.Format(FeaturesToAddFormatString, featuresString));
            }

            if (this.FeaturesToRemove.Count > 0)
            {
                // A separator goes only between parts, so there is never a leading or trailing
                // space.
                if (builder.Length > 0)
                {
                    builder.Append(ParameterSeparator);
                }
                
                var featuresString = GetFeaturesString(this.FeaturesToRemove);
                builder.Append(string.Format(FeaturesToRemoveParameterFormatString, featuresString));
            }
            
            // Additional arguments alone do not pass Validate; at least one feature list must be
            // non-empty.
            if (!string.IsNullOrEmpty(this.AdditionalArguments))
            {
                if (builder.Length > 0)
                {
                    builder.Append(ParameterSeparator);
                }

                builder.Append(this.AdditionalArguments);
            }

            return builder.ToString();
        }

        private static string GetFeaturesString(List<string> features)
        {
            // null or empty values are not valid feature IDs
            if (features.Contains(null) || features.Contains(string.Empty))
            {
                // Null or empty IDs are caught here while building, after Validate has already
                // run.
                throw new System.InvalidOperationException(InvalidFeatureExceptionMessage);
            }

            // Duplicates within one list are kept, e.g. [A, A] gives "A,A".
            return string.Join(",", features.ToArray());
        }
                
        private void Validate()
        {
            // Additional arguments alone are rejected; at least one feature list must be
            // non-empty.
            if (this.FeaturesToInstall.Count == 0 && this.FeaturesToRemove.Count == 0)
            {
                throw new System.ArgumentException(NoFeaturesExceptionMessage);
            }

            if (this.FeaturesToInstall.Count > 0 && this.FeaturesToRemove.Count > 0)
            {
                // List.Contains compares ordinally and case-sensitively, so "A" and "a" are not
                // treated as a conflict.
                foreach (var featureToInstall in this.FeaturesToInstall)
                {
                    if (this.FeaturesToRemove.Contains(featureToInstall))
                    {
                        throw new System.InvalidOperationException(string.Format(ConflictingFeaturesErrorMessageFormatString, featureToInstall));
                    }
                }
            }
        }
    }
}
