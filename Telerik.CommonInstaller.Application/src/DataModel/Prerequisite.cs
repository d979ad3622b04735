namespace Telerik.CommonInstaller.Application.DataModel
{
    using Telerik.CommonInstaller.DataModels.Interfaces;

    /// <summary>
    /// Holds prerequisite info
    /// </summary>
    public class Prerequisite
    {
        private readonly IInstallPackage installPackage;

        /// <summary>
        /// Initializes a new instance of the Prerequisite class.
        /// </summary>
        /// <param name="installPackage">The install package.</param>
        private Prerequisite(IInstallPackage installPackage)
        {
            // The constructor is private, so instances are created only through Create.
            this.installPackage = installPackage;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.installPackage.Installer.Name; }
        }

        /// <summary>
        /// Gets the download size.
        /// </summary>
        /// <value>The download size.</value>
        public double DownloadSize
        {
            // Read from the package's source info on each access and reported in bytes.
            get { return this.installPackage.SourceInfo.RequiredSpaceInBytes; }
        }

        /// <summary>
        /// Gets a value indicating whether an explicit user consent is required in order to install this prerequisite.
        /// </summary>
        public virtual bool RequiresExplicitConsent
        {
            get
            {
                // A hidden installer needs no user consent. Any visible installer does.
                return !this.installPackage.Installer.Hidden;
            }
        }

        /// <summary>
        /// Creates a new instance of the Prerequisite class
        /// </summary>
        /// <param name="installPackage">The install package.</param>
        /// <returns>The new prerequisite instance</returns>
        public static Prerequisite Create(IInstallPackage installPackage)
        {
            return new Prerequisite(installPackage);
        }
    }
}
