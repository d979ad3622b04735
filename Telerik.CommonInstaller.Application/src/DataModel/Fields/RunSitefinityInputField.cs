namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    using Telerik.CommonInstaller.Application.Services;
    using Telerik.CommonInstaller.DataModels.PostInstallerActions;

    /// <summary>
    /// Represents a input field used by Sitefinity Run Installer
    /// </summary>
    public class RunSitefinityInputField : Field, IPostInstallField
    {        
        /// <summary>
        /// The credential is read from this service on every access rather than being copied, so a
        /// later sign-in is reflected.
        /// </summary>
        private AuthenticationService authenticationService;

        /// <summary>
        /// Initializes a new instance of the RunSitefinityInputField class.
        /// </summary>
        /// <param name="fieldInfo">The field information</param>
        public RunSitefinityInputField(RunSitefinityInputFieldInfo fieldInfo) : this(fieldInfo, AuthenticationService.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Field class that is used for unit-testing.
        /// </summary>
        /// <param name="fieldInfo">The field information</param>
        /// <param name="authenticationService">Authentication service mocked service</param>
        public RunSitefinityInputField(RunSitefinityInputFieldInfo fieldInfo, AuthenticationService authenticationService)
            : base(fieldInfo)
        {            
            this.authenticationService = authenticationService;            
        }

        /// <summary>
        /// Gets the input id.
        /// </summary>
        public string Id
        {
            get
            {
                return this.FieldInfo.Id;
            }
        }

        /// <summary>
        /// Gets the indicator whether the credentials for Sitefinity are initialized or not
        /// </summary>
        public bool AreCredentialsInitialized
        {
            get
            {
                // All three parts must be non-null. GetArguments dereferences
                // CurrentUserCredential without checking it, so callers should test this property
                // first.
                return this.authenticationService.CurrentUserCredential != null &&
                    this.authenticationService.CurrentUserCredential.Name != null &&
                    this.authenticationService.CurrentUserCredential.HashedKey != null;
            }
        }

        /// <summary>
        /// Returns the arguments needed for Sitefinity Run Installer
        /// </summary>
        /// <returns>The arguments needed for Sitefinity Run Installer</returns>
        public override string GetArguments()
        {            
            var runSitefinityFieldInfo = (RunSitefinityInputFieldInfo)this.FieldInfo;
            // Placeholder {0} receives the user name and {1} the hashed key. The format string
            // comes from the field info.
            var result = string.Format(runSitefinityFieldInfo.SitefinityParametersFormatString, this.authenticationService.CurrentUserCredential.Name, this.authenticationService.CurrentUserCredential.HashedKey);

            return result;
        }
    }
}
