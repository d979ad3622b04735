namespace Telerik.CommonInstaller.WebInstaller.Navigation
{
    /// <summary>
    /// Requests passed with navigation events to say which page or step comes next.
    /// </summary>
    public enum NavigationAction
    {
        /// <summary>
        /// Causes the product selection page to be show.
        /// </summary>
        Back,

        /// <summary>
        /// Causes the install preview page to be show.
        /// </summary>
        Preview,

        /// <summary>
        /// Causes the email login page to be shown.
        /// </summary>
        Authenticate,
        
        /// <summary>
        /// Causes the installation to start.
        /// </summary>
        Install,

        /// <summary>
        /// Raised once installation has ended.
        /// </summary>
        InstallationFinished,

        /// <summary>
        /// Raised to show details of an error.
        /// </summary>
        ErrorDetails
    }
}
