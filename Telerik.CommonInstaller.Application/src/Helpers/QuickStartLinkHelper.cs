/*
 * Finds the quick start shortcut for a product version. GetQuickStartLink walks the version's
 * install packages and picks the MSI installers whose additional parameters name both a link title
 * and a link path. For each of these, TryGetStartMenuShortcutFullPath joins the path to the
 * all-users Start Menu programs folder read from the registry and checks that the file exists. The
 * first package whose shortcut is found on disk wins. Registry and file access go through injected
 * operators, which the parameterless constructor fills with the system implementations.
 */
using System.IO;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.SystemWrappers.FileSystem;
using Telerik.CommonInstaller.SystemWrappers.Registry;
using Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public class QuickStartLinkHelper
    {
        private readonly IRegistryOperator registryOperator;
        private readonly IFileSystemOperator fileSystemOperator;

        public QuickStartLinkHelper()
            : this(new RegistryOperator(), new FileSystemOperator())
        {
        }

        public QuickStartLinkHelper(IRegistryOperator registryOperator, IFileSystemOperator fileSystemOperator)
        {
            this.registryOperator = registryOperator;
            this.fileSystemOperator = fileSystemOperator;
        }

        /// <summary>
        /// Returns null when no package qualifies. Packages that are not MSI, lack either key, or
        /// point at a missing file are skipped. The title is read only after the path is confirmed.
        /// </summary>
        public virtual QuickStartLink GetQuickStartLink(ProductVersion productVersion)
        {
            const string LinkTitleKey = "QuickStartLinkTitle";
            const string LinkPathKey = "QuickStartLinkPath";

            foreach (var installPackage in productVersion.InstallInfo.InstallPackages)
            {
                if (installPackage.Installer is IMsiInstallerInfo)
                {
                    var additionalParameters = ((IMsiInstallerInfo)installPackage.Installer).AdditionalParameters;

                    if (!additionalParameters.ContainsKey(LinkTitleKey) || !additionalParameters.ContainsKey(LinkPathKey))
                    {
                        continue;
                    }

                    var path = additionalParameters[LinkPathKey];
                    string fullPath;
                    if (this.TryGetStartMenuShortcutFullPath(path, out fullPath))
                    {
                        var title = additionalParameters[LinkTitleKey];
                        
                        return new QuickStartLink(title, fullPath);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Example: with Common Programs set to C:\ProgramData\Microsoft\Windows\Start
        /// Menu\Programs and subPath Product\Quick Start.lnk, the candidate is the two joined by
        /// Path.Combine. Any failure gives false with path null: a missing key, a missing or
        /// non-string value, or a missing file.
        /// </summary>
        private bool TryGetStartMenuShortcutFullPath(string subPath, out string path)
        {
            const string ShellFoldersRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
            const string CommonProgramsRegistryValue = "Common Programs";

            var shellFoldersRegistryKey = this.registryOperator.OpenRegistryKey(RegistryRoot.LOCAL_MACHINE, RegistryPlatform.Windows32Bit, ShellFoldersRegistryKey);

            if (shellFoldersRegistryKey == null)
            {
                path = null;
                return false;
            }

            var commonProgramsPath = shellFoldersRegistryKey.GetValue(CommonProgramsRegistryValue);

            if (commonProgramsPath == null)
            {
                path = null;
                return false;
            }

            var commonProgramsPathString = commonProgramsPath as string;

            if (commonProgramsPathString == null)
            {
                path = null;
                return false;
            }

            var fullPath = Path.Combine(commonProgramsPathString, subPath);

            if (this.fileSystemOperator.FileExists(fullPath))
            {
                path = fullPath;
                return true;
            }

            path = null;
            return false;
        }

        /// <summary>
        /// Nested result type holding the title and the full shortcut path, both set only by its
        /// constructor.
        /// </summary>
        public class QuickStartLink
        {
            public QuickStartLink(string linkTitle, string linkPath)
            {
                this.LinkTitle = linkTitle;
                this.LinkPath = linkPath;
            }

            public string LinkTitle { get; private set; }

            public string LinkPath { get; private set; }
        }
    }
}
