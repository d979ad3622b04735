/*
 * Builds a StartProcessAction for a post-install step. It looks up, in the field repository, the
 * installer's install-location field and the post-install field whose Id matches the step's
 * InputFieldId.
 */
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.DataModels.PostInstallerActions;

namespace Telerik.CommonInstaller.Application.Actions.PostInstallActions
{
    public class PostInstallActionFactory
    {
        public static IPostInstallAction CreatePostInstallAction(StartProcessActionInfo postInstallerActionInfo,
            IInstallerInfo installer)
        {
            var installFields = FieldRepository.Instance.GetInstallFields(installer);
            var installLocationField = installFields.FirstOrDefault(x => x is IInstallLocationField) as IInstallLocationField;

            var postInstallFields = FieldRepository.Instance.GetPostInstallFields(installer);
            // Either lookup yields null when no field matches. In that case the resulting
            // StartProcessAction starts nothing when executed.
            var processArguments =
                postInstallFields.FirstOrDefault(
                    x => x is IPostInstallField && ((IPostInstallField) x).Id == postInstallerActionInfo.InputFieldId);

            return new StartProcessAction(postInstallerActionInfo, processArguments, installLocationField);
        }
    }
}
