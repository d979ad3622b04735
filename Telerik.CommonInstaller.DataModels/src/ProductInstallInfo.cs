/*
 * Exposes the given package list through a read-only wrapper.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.DataModels
{
    public class ProductInstallInfo: IInstallInfo
    {
        public ProductInstallInfo(IList<IInstallPackage> installPackages)
        {
            // ReadOnlyCollection wraps the list rather than copying it, so later changes to the
            // caller's list show through. Adding items through this property throws
            // NotSupportedException, and a null list throws ArgumentNullException.
            this.InstallPackages = new ReadOnlyCollection<IInstallPackage>(installPackages);
        }

        public IList<IInstallPackage> InstallPackages
        {
            get;
            private set;
        }
    }
}
