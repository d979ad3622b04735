/*
 * Holds an installer catalogue read from XML, made of prerequisites, prerequisite groups,
 * additional software, packages, installers, input fields, detections, global features and time
 * estimates, which refer to each other by string id. Initialize must run after deserialization to
 * turn those ids into object links, and its steps depend on each other: installers are linked
 * before packages take them, and packages exist before prerequisites and additional software point
 * at them. GetInstallerInfo separately builds an MsiInstallerInfo from a serialized metadata
 * string by looking up its ids in the same lists. Lookups through Single throw when an id matches
 * no entry or more than one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Immutable;

namespace Telerik.CommonInstaller.DataModels
{
    public class InstallerInfoRepository
    {
        /// <summary>
        /// Bytes in one mebibyte (1,048,576), used to turn the metadata's byte count into whole
        /// megabytes.
        /// </summary>
        private const long MByteSize = 1024 * 1024;

        [XmlArray("Prerequisites")]
        [XmlArrayItem("Prerequisite", typeof (PrerequisiteInfo))]
        public List<PrerequisiteInfo> Prerequisites { get; set; }

        [XmlArrayItem("PrerequisiteGroup", typeof(PrerequisiteGroupInfo))]
        [XmlArray("PrerequisiteGroups")]
        public List<PrerequisiteGroupInfo> PrerequisiteGroups { get; set; }

        [XmlArrayItem("SqlServerAdditionalSoftware", typeof (SqlServerAdditionalSoftware))]
        [XmlArray("AdditionalSoftwareList")]
        public List<AdditionalSoftware> AdditionalSoftwareList { get; set; }

        [XmlArrayItem("Package", typeof (InstallPackage))]
        [XmlArray("Packages")]
        public List<InstallPackage> InstallPackages { get; set; }

        /// <summary>
        /// Exe and Msi elements share one list; the element name picks which concrete installer
        /// type is created.
        /// </summary>
        [XmlArrayItem("Exe", typeof (ExeInstallerInfo))]
        [XmlArrayItem("Msi", typeof (MsiInstallerInfo))]
        [XmlArray]
        public List<InstallerInfo> Installers { get; set; }

        /// <summary>
        /// Each element name maps to its own input field type, so one list can mix all of them.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("FeatureSetInput", typeof(Installation.Features.FeatureSetFieldInfo))]
        [XmlArrayItem("SqlServerInput", typeof(Installation.SqlServerInputFieldInfo))]
        [XmlArrayItem("SqlServerInstallationInput", typeof(Installation.SqlServerInstallationInputFieldInfo))]
        [XmlArrayItem("InstallLocationInput", typeof(Installation.InstallLocationFieldInfo))]
        [XmlArrayItem("CredentialInput", typeof(Installation.CredentialFieldInfo))]
        [XmlArrayItem("LoadTestInput", typeof(Installation.LoadTestFieldInfo))]
        [XmlArrayItem("SitefinityInput", typeof(Installation.SitefinityInputFieldInfo))]
        [XmlArrayItem("RunSitefinityInput", typeof(PostInstallerActions.RunSitefinityInputFieldInfo))]
        [XmlArrayItem("TeamPulseInput", typeof(Installation.TeamPulseInputFieldInfo))]
        public List<Installation.InputFieldInfo> InputFields { get; set; }

        /// <summary>
        /// AndList, OrList and Not entries hold only id references to other detections; Initialize
        /// links them, and only to entries listed before them.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("MinimalVersion", typeof(MinimalVersionDetectionInfo))]
        [XmlArrayItem("OSVersion", typeof(OSVersionDetectionInfo))]
        [XmlArrayItem("FileSystem", typeof(FileSystemDetectionInfo))]
        [XmlArrayItem("ProductCode", typeof(ProductCodeDetectionInfo))]
        [XmlArrayItem("AndList", typeof(AndListDetectionInfo))]
        [XmlArrayItem("OrList", typeof(OrListDetectionInfo))]
        [XmlArrayItem("Gac", typeof(GacDetectionInfo))]
        [XmlArrayItem("Not", typeof(NotDetectionInfo))]
        [XmlArrayItem("Registry", typeof(RegistryDetectionInfo))]
        public List<DetectionInfoBase> Detections { get; set; }

        [XmlArray]
        [XmlArrayItem("GlobalFeature")]
        public List<Installation.Features.GlobalFeatureInfo> GlobalFeatures { get; set; }

        [XmlArrayItem("InstallerTimeEstimate")]
        [XmlArray]
        public List<InstallerTimeEstimate> InstallerTimeEstimates { get; set; }
        

        /// <summary>
        /// Resolves every id in the metadata against the repository lists without calling
        /// Initialize; unknown prerequisite ids are dropped, and a missing time estimate or
        /// condition leaves null. RequiredSpaceEstimate uses integer division, so 5,242,880 bytes
        /// gives 5 and 1,572,864 gives 1. InputFields keeps repository order, not the order of the
        /// refs. InputFieldInfoRefs is read without a null check, while a null
        /// AdditionalSoftwareInfoRefs yields an empty array.
        /// </summary>
        public MsiInstallerInfo GetInstallerInfo(string metadataString)
        {
            var metadata = MsiInstallerMetadata.Deserialize(metadataString);
            // Group ids are replaced by their member ids before the prerequisite lookup below.
            var prerequisiteRefs = GetExpandedPrerequisiteRefs(metadata);
            var installerInfo = new MsiInstallerInfo
            {
                Name = metadata.Name,
                UpgradeStrategyString =
                    metadata.SupportsParallelMajorVersions
                        ? UpgradeStrategy.ParallelMajorVersions.ToString()
                        : UpgradeStrategy.SingleVersionInstalled.ToString(),
                ProductCode = metadata.ProductCode,
                UpgradeCode = metadata.UpgradeCode,
                VersionString = metadata.VersionString,
                RequiredSpaceEstimate = metadata.RequiredSpaceEstimate / MByteSize,
                TimeEstimate = InstallerTimeEstimates.SingleOrDefault(x => x.Id == metadata.TimeEstimateId),
                HasRepair = metadata.HasRepair,
                RelatedInstallersUpgradeCodes = metadata.RelatedInstallersUpgradeCodes?.ToList(),
                Prerequisites = (from prereqRef in prerequisiteRefs select Prerequisites.SingleOrDefault(x => x.Id == prereqRef) into p where p != null select p).ToArray(),
                RequiredCondition = Detections.Where(x => x.Id == metadata.RequiredConditionRef).FirstOrDefault(),
                BlockingCondition = Detections.Where(x => x.Id == metadata.BlockingConditionRef).FirstOrDefault(),
                AdditionalParametersString = metadata.AdditionalParameters,
                InputFields = InputFields.Where(x => metadata.InputFieldInfoRefs.Contains(x.Id)).ToArray(),
                AdditionalSoftwareInfos =
                    AdditionalSoftwareList.Where(x => metadata.AdditionalSoftwareInfoRefs!= null && metadata.AdditionalSoftwareInfoRefs.Contains(x.Id)).ToArray()
            };

            return installerInfo;
        }

        /// <summary>
        /// Reads no repository state; it only packs the file size, target name and product download
        /// details into a new DownloadSourceInfo.
        /// </summary>
        public DownloadSourceInfo GetTelerikWebsiteDownloadInfo(string productCode, string productVersion, int productFileId, DownloadOptionFile downloadOption, LicenseType licenseType, long fileSize, string downloadName)
        {
            return new DownloadSourceInfo()
            {
                RequiredSpaceInBytes = fileSize,
                TargetFileName = downloadName,
                Kind = new TelerikWebsiteDownloadSourceKind(productCode, productVersion, productFileId, downloadOption, licenseType)
            };
        }

        /// <summary>
        /// Must be called once after deserialization and before the linked properties are read.
        /// Every list is iterated, so none may be null.
        /// </summary>
        public void Initialize()
        {
            // Take(i) limits each lookup to earlier entries. With [A, B, AndList(A, B)], index 2
            // searches only [A, B]; a reference to itself or to a later entry makes Single throw.
            for (var i = 0; i < Detections.Count; i++)
            {
                if (Detections[i] is AndListDetectionInfo)
                {
                    var andList = (AndListDetectionInfo) Detections[i];
                    andList.DetectionList = andList.DetectionRefList.Select(detectionRef => Detections.Take(i).Single(x => x.Id == detectionRef.Id)).ToArray();
                }
                else if (Detections[i] is OrListDetectionInfo)
                {
                    var orList = (OrListDetectionInfo) Detections[i];
                    orList.DetectionList = orList.DetectionRefList.Select(detectionRef => Detections.Take(i).Single(x => x.Id == detectionRef.Id)).ToArray();
                }
                else if (Detections[i] is NotDetectionInfo)
                {
                    var detection = (NotDetectionInfo)Detections[i];
                    // A Not entry wraps exactly one earlier detection, found the same way as the
                    // list members.
                    detection.Detection = Detections.Take(i).Single(x => x.Id == detection.DetectionRef.Id);
                }
            }

            // Assign GlobalFeatures to Features.
            foreach (var inputField in InputFields)
            {
                if (inputField is Installation.Features.FeatureSetFieldInfo)
                {
                    var featureSetField = (Installation.Features.FeatureSetFieldInfo) inputField;
                    if (featureSetField.FeatureSetInfo != null)
                    {
                        // The flattened list reaches features at every nesting depth, not only the
                        // top level.
                        foreach (var feature in GetFeatureFlatList(featureSetField.FeatureSetInfo.FeatureInfos))
                        {
                            if (feature.GlobalFeatureId != null)
                            {
                                // A feature's own settings win: a global feature fills in its
                                // required condition, preselect condition and preselect string
                                // only where the feature left them null.
                                var globalFeature = GlobalFeatures.Single(x => x.Id == feature.GlobalFeatureId);
                                if (globalFeature.RequiredConditionRef != null && feature.RequiredConditionId == null)
                                {
                                    feature.RequiredConditionId = globalFeature.RequiredConditionRef.Id;
                                }
                                if (globalFeature.PreselectConditionRef != null && feature.PreselectConditionId == null)
                                {
                                    feature.PreselectConditionId = globalFeature.PreselectConditionRef.Id;
                                }
                                if (globalFeature.ShouldPreselectString != null && feature.ShouldPreselectString == null)
                                {
                                    feature.ShouldPreselectString = globalFeature.ShouldPreselectString;
                                }
                            }
                            // These ids are resolved against the whole Detections list, whether
                            // they came from the feature or from its global feature.
                            if (feature.PreselectConditionId != null)
                            {
                                feature.PreselectCondition = Detections.Single(x => x.Id == feature.PreselectConditionId);
                            }
                            if (feature.RequiredConditionId != null)
                            {
                                feature.RequiredCondition = Detections.Single(x => x.Id == feature.RequiredConditionId);
                            }
                        }
                    }
                }
            }

            // Installers get their conditions, input fields in reference order, prerequisites and,
            // for Exe entries, a detection, which must all exist already.
            foreach (var installer in Installers)
            {
                if (installer.BlockingConditionRef != null)
                {
                    installer.BlockingCondition = Detections.Single(x => x.Id == installer.BlockingConditionRef.Id);
                }
                if (installer.RequiredConditionRef != null)
                {
                    installer.RequiredCondition = Detections.Single(x => x.Id == installer.RequiredConditionRef.Id);
                }    
                if (installer.InputFieldInfoRefs != null)
                {
                    installer.InputFields = installer.InputFieldInfoRefs.Select(fieldRef => InputFields.Single(field => field.Id == fieldRef.Id)).ToArray();
                }
                if (installer is ExeInstallerInfo)
                {
                    var exe = installer as ExeInstallerInfo;
                    if (exe.DetectionRef != null)
                    {
                        exe.SetDetectionInfo(Detections.Single(x => x.Id == exe.DetectionRef.Id));
                    }
                }
                if ( installer.PrerequisiteRefs != null )
                {
                    // Prerequisite objects are shared with the Prerequisites list, so the links
                    // set for them in the later loop show up here too.
                    installer.Prerequisites = installer.PrerequisiteRefs.Select(prerequisiteRef => Prerequisites.Single(prerequisite=>prerequisite.Id == prerequisiteRef.Id)).ToArray();
                }
            }

            // Runs after the installer loop so each package points at an installer whose links are
            // already in place; InstallerRef must match exactly one installer.
            foreach (var installPackage in InstallPackages)
            {
                installPackage.Installer = Installers.Single(x => x.Id == installPackage.InstallerRef);
            }

            foreach (var prerequisite in Prerequisites)
            {
                // Every prerequisite must name an existing package through InstallerId, which is
                // compared with package ids.
                prerequisite.InstallPackage = InstallPackages.Single(x => x.Id == prerequisite.InstallerId);

                // A null or empty condition id means the prerequisite has no condition and
                // PrerequisiteCondition stays unset.
                if (!string.IsNullOrEmpty(prerequisite.PrerequisiteConditionId))
                {
                    prerequisite.PrerequisiteCondition =
                        Detections.Single(x => x.Id == prerequisite.PrerequisiteConditionId);
                }
            }

            // Assign AdditionalSoftware installer packages.
            foreach ( var additionalSoftware in AdditionalSoftwareList )
            {
                // Every entry needs a matching package id, or Single throws.
                additionalSoftware.Package = InstallPackages.Single(x => x.Id == additionalSoftware.PackageId);

                // As with prerequisites, an empty condition id leaves Condition unset.
                if (!string.IsNullOrEmpty(additionalSoftware.ConditionId))
                {
                    additionalSoftware.Condition =
                        Detections.Single(x => x.Id == additionalSoftware.ConditionId);
                }
            }
        }

        /// <summary>
        /// Expand groups into real prerequisites
        /// </summary>
        /// <param name="metadata">Installer metadata that contains prerequisite refs</param>
        /// <returns>Expanded prerequisite refs with groups replaced by real prerequisites</returns>
        private string[] GetExpandedPrerequisiteRefs(MsiInstallerMetadata metadata)
        {
            // Group members are inserted where the group id stood, keeping order: refs [P1, G1,
            // P2] with G1 = [P3, P4] give [P1, P3, P4, P2]. Member ids are not expanded again, and
            // duplicates are kept.
            var expandedRefsList = new List<string>();
            // optimization
            var groupPrerequisites = PrerequisiteGroups.Where(x => metadata.PrerequisiteRefs.Contains(x.Id)).ToArray();

            foreach (var prerequisiteRef in metadata.PrerequisiteRefs)
            {
                // An id shared by two matching groups makes SingleOrDefault throw.
                var prerequisiteGroup = groupPrerequisites.SingleOrDefault(x => x.Id == prerequisiteRef);
                if (prerequisiteGroup != null)
                {
                    expandedRefsList.AddRange(prerequisiteGroup.Prerequisites);
                }
                else
                {
                    expandedRefsList.Add(prerequisiteRef);
                }
            }

            return expandedRefsList.ToArray();
        }

        /// <summary>
        /// Flattens a feature tree depth first, each parent before its children: A with children B
        /// (holding C) and D gives A, B, C, D.
        /// </summary>
        private static IList<Installation.Features.FeatureInfo> GetFeatureFlatList(IList<Installation.Features.FeatureInfo> featureInfos)
        {
            var result = new List<Installation.Features.FeatureInfo>();

            foreach (var feature in featureInfos)
            {
                result.Add(feature);

                // A null child list marks a leaf.
                if (feature.FeatureInfos != null)
                {
                    result.AddRange(GetFeatureFlatList(feature.FeatureInfos));
                }
            }

            return result;
        }
    }
}
