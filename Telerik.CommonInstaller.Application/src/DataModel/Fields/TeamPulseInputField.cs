namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using System;
    using System.Collections.Generic;
    using Telerik.CommonInstaller.DataModels.Installation;
    using Telerik.CommonInstaller.Installation.Helpers;

    /// <summary>
    /// Represents a TeamPulse Server input field, model in sense MVP pattern
    /// </summary>    
    public class TeamPulseInputField : Field
    {
        /// <summary>
        /// Initializes a new instance of the TeamPulseInputField class.
        /// </summary>
        /// <param name="fieldInfo">The team pulse input field Info</param>
        /// <param name="additionalParameters">Additional parameters for currently in format - IDictionary of string to string</param>
        public TeamPulseInputField(TeamPulseInputFieldInfo fieldInfo, IDictionary<string, string> additionalParameters) : base(fieldInfo)
        {
            // The product version has to be available at construction time. A missing
            // "ProductVersion" entry fails here, not later when arguments are requested.
            this.Configuration = new TeamPulseConfigurationInfo(GetProductVersion(additionalParameters));
        }

        /// <summary>
        /// Gets or sets the configuration object which holds SQl Server and application server configurations
        /// </summary>
        public TeamPulseConfigurationInfo Configuration { get; set; }

        /// <summary>
        /// Retrieves the installation arguments based on the selected installation configuration
        /// </summary>
        /// <returns>The installation arguemtns</returns>
        public override string GetArguments()
        {
            TeamPulseInputFieldInfo installInputFieldInfo = (TeamPulseInputFieldInfo)this.FieldInfo;
            var container = new ArgumentsContainer();

            // The SQL instance is always sent, provided the info defines a property name for it.
            TrySetValue(installInputFieldInfo.SqlInstanceProperty, this.Configuration.SqlConnectionInfo.SqlServer, container);

            // The application account and password are sent only in Other mode. In other modes
            // they are omitted even if they are set.
            if (this.Configuration.ApplicationAuthenticationMode == TeamPulseApplicationAuthenticationMode.Other)
            {
                TrySetValue(installInputFieldInfo.ApplicationAccountProperty, this.Configuration.WindowsAuthenticationAccount, container);
                TrySetValue(installInputFieldInfo.ApplicationAccountPasswordProperty, this.Configuration.WindowsAuthenticationPassword, container);
            }

            // SQL login credentials are sent only with SQL Server authentication. With Windows
            // authentication they are left out.
            if (this.Configuration.SqlConnectionInfo.AuthenticationMode == SqlServerAuthenticationMode.SqlServer)
            {
                TrySetValue(installInputFieldInfo.SqlUsernameProperty, this.Configuration.SqlConnectionInfo.SqlServerAuthenticationLoginId, container);
                TrySetValue(installInputFieldInfo.SqlPasswordProperty, this.Configuration.SqlConnectionInfo.SqlServerAuthenticationPassword, container);
            }

            return container.ToString();
        }

        private static void TrySetValue(string propertyName, string value, ArgumentsContainer container)
        {
            // A property with no name in the field info is silently skipped, so a package can opt
            // out of any argument.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Uses the indexer, so setting the same property twice keeps the last value.
            container[propertyName] = value;
        }

        private string GetProductVersion(IDictionary<string, string> additionalParameters)
        {
            if (additionalParameters == null || !(additionalParameters.ContainsKey("ProductVersion")))
            {
                // Thrown for both a null dictionary and a missing key, even though
                // ArgumentNullException names only the null case.
                throw new ArgumentNullException("additionalParameters", "Missing additional parameters information for TeamPulse installation configuration");
            }

            return additionalParameters["ProductVersion"];
        }
    }
}
