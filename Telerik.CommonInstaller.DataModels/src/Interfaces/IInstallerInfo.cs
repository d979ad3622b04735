/*
 * Contract shared by installer descriptions. It covers names, the hidden flag, space and time
 * estimates, blocking and required conditions, prerequisites, input fields, additional software
 * and post-install actions, plus detection through IDetectableComponent. TimeEstimate,
 * InputFieldInfoRefs and both additional-software lists can be set through it; everything else is
 * read-only.
 */
using Telerik.CommonInstaller.DataModels.Detection;
using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels.Interfaces
{
    public interface IInstallerInfo : IDetectableComponent
    {
        string Name { get; }
        bool Hidden { get; }
        double RequiredSpaceEstimate { get; }
        InstallerTimeEstimate TimeEstimate { get; set; }

        DetectionInfoBase BlockingCondition { get; }
        DetectionInfoBase RequiredCondition { get; }

        IList<IPrerequisiteInfo> Prerequisites { get; }

        string ShortName { get; }

        IList<Installation.InputFieldInfo> InputFields { get; }
        List<Installation.InputFieldInfoRef> InputFieldInfoRefs { get; set; }

        IList<IAdditionalSoftwareInfo> AdditionalSoftwareInfos { get; set; }
        List<AdditionalSoftwareRef> AdditionalSoftwareRefs { get; set; }

        List<PostInstallerActions.StartProcessActionInfo> PostInstallActions { get; }
    }
}
