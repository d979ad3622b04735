using System.Collections.Generic;
using Telerik.CommonInstaller.DataModels.Interfaces;

namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// The fields of each installer, split into install fields and post-install fields.
    /// </summary>
    public interface IFieldRepository
    {
        IEnumerable<IField> GetInstallFields(IInstallerInfo installerInfo);

        IEnumerable<IField> GetPostInstallFields(IInstallerInfo installerInfo);
    }
}
