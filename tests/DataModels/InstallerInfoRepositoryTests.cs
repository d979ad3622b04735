/*
 * Reads installer catalogues from XML files and checks what Initialize and GetInstallerInfo build
 * from them. After Initialize, each reference by Id in the catalogue must point to the object
 * declared for it. GetInstallerInfo must then build an installer description from product metadata
 * against that linked catalogue. A theory checks that Initialize throws InvalidOperationException
 * when a list or Not refers to a detection declared after it, which is why the main catalogue
 * declares each detection before any composite that uses it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Installation;
using Telerik.CommonInstaller.DataModels.Installation.Features;
using Xunit;

namespace Telerik.CommonInstaller.Tests.DataModels
{
    public class InstallerInfoRepositoryTests
    {
        /// <summary>
        /// The runtime code is shared by the netfx detection, the runtime MSI and the
        /// forward-reference theory.
        /// </summary>
        private const string RuntimeCode = "{11111111-1111-1111-1111-111111111111}";
        private const string ProductCode = "{22222222-2222-2222-2222-222222222222}";

        /// <summary>
        /// Single-quoted attributes keep the verbatim string free of doubled quotes. Because only
        /// constants are concatenated, the whole string is still a compile-time constant.
        /// </summary>
        private const string Catalogue = @"<InstallerInfoRepository>
  <Detections>
    <ProductCode Id='netfx' Name='.NET Framework' ProductCode='" + RuntimeCode + @"' />
    <Registry Id='vs' Name='Visual Studio' RegistryType='LocalMachine' RegistryPlatform='X86' RegistryKey='SOFTWARE\VisualStudio' RegistryValueName='InstallDir' />
    <AndList Id='both'><DetectionRef Id='netfx' /><DetectionRef Id='vs' /></AndList>
    <OrList Id='either'><DetectionRef Id='netfx' /><DetectionRef Id='vs' /></OrList>
    <Not Id='noVs'><DetectionRef Id='vs' /></Not>
    <OSVersion Id='os'><MinimumVersion>6.1</MinimumVersion><Is64Bit>true</Is64Bit></OSVersion>
  </Detections>
  <Installers>
    <Msi Id='runtime' Name='Runtime' ProductCode='" + RuntimeCode + @"'>
      <Version>4.8</Version>
      <BlockingCondition Id='noVs' />
      <PostInstallActions><StartProcess Title='Start' InputFieldId='run' Directory='bin' ProcessFileName='app.exe' ProcessWindowStyle='Hidden' /></PostInstallActions>
    </Msi>
  </Installers>
  <Packages>
    <Package Id='runtimePackage' InstallerRef='runtime'>
      <DownloadInfo TargetFileName='runtime.msi' RequiredSpaceInBytes='2048'><Uri Uri='http://127.0.0.1/runtime.msi' /></DownloadInfo>
    </Package>
  </Packages>
  <Prerequisites>
    <Prerequisite Id='runtimePrerequisite' Installer='runtimePackage' PrerequisiteCondition='os' />
  </Prerequisites>
  <PrerequisiteGroups>
    <PrerequisiteGroup Id='frameworks'><Prerequisite>runtimePrerequisite</Prerequisite></PrerequisiteGroup>
  </PrerequisiteGroups>
  <AdditionalSoftwareList>
    <SqlServerAdditionalSoftware Id='sql' PackageId='runtimePackage' ConditionId='netfx' />
  </AdditionalSoftwareList>
  <InputFields>
    <InstallLocationInput Id='location' TargetProperty='INSTALLDIR' />
    <RunSitefinityInput Id='run' SitefinityParametersFormatString='-user {0} -key {1}' />
    <FeatureSetInput Id='features'>
      <FeatureSet>
        <Feature Id='VsExtensions' GlobalFeatureId='vsIntegration'>
          <Feature Id='Templates'><ParentSelectedCondition /></Feature>
        </Feature>
      </FeatureSet>
    </FeatureSetInput>
  </InputFields>
  <GlobalFeatures>
    <GlobalFeature Id='vsIntegration' DisplayName='Visual Studio integration' Order='1'><RequiredCondition Id='either' /></GlobalFeature>
  </GlobalFeatures>
  <InstallerTimeEstimates><InstallerTimeEstimate Id='quick' /></InstallerTimeEstimates>
</InstallerInfoRepository>";

        /// <summary>
        /// 10485760 is 10 × 1048576, and the test expects 10 back, so the estimate is reported in
        /// units of 1048576. SupportsParallelMajorVersions set to true is expected to become
        /// UpgradeStrategy.ParallelInstall.
        /// </summary>
        private const string ProductMetadata = @"<Msi Name='Product' ProductCode='" + ProductCode + @"' UpgradeCode='{44444444-4444-4444-4444-444444444444}'
     VersionString='2024.1.0' RequiredSpaceEstimate='10485760' TimeEstimateId='quick' SupportsParallelMajorVersions='true'>
  <RequiredConditionRef>both</RequiredConditionRef>
  <Prerequisites><Id>frameworks</Id></Prerequisites>
  <InputFields><Id>location</Id><Id>features</Id></InputFields>
</Msi>";

        [Fact]
        public void LoadedCatalogueResolvesItsReferencesAndDescribesAnInstaller()
        {
            var repository = ReadCatalogue(Catalogue);
            // Initialize runs before any reference is read. The Assert.Same checks below require
            // the resolved references to be the very objects declared in the catalogue, not equal
            // copies.
            repository.Initialize();

            var netfx = repository.Detections.Single(d => d.Id == "netfx");
            var vs = repository.Detections.Single(d => d.Id == "vs");
            // The resolved list keeps the order of its DetectionRef elements.
            Assert.Equal(new[] { netfx, vs }, ((OrListDetectionInfo)repository.Detections.Single(d => d.Id == "either")).DetectionList);
            Assert.Same(vs, ((NotDetectionInfo)repository.Detections.Single(d => d.Id == "noVs")).Detection);
            // Follows runtimePrerequisite to the runtimePackage package, and from that package to
            // the runtime MSI.
            Assert.Same(repository.Installers.Single(), repository.Prerequisites.Single().InstallPackage.Installer);
            Assert.Same(repository.InstallPackages.Single(), repository.AdditionalSoftwareList.Single().Package);
            Assert.Equal("run", repository.Installers.Single().PostInstallActions.Single().InputFieldId);
            var feature = ((FeatureSetFieldInfo)repository.InputFields.Single(f => f.Id == "features")).FeatureSetInfo.FeatureInfos.Single();
            // The Feature element has no condition of its own. Its RequiredCondition is expected
            // to come through GlobalFeatureId from vsIntegration, which requires "either".
            Assert.Same(repository.Detections.Single(d => d.Id == "either"), feature.RequiredCondition);
            Assert.IsType<ParentSelectedFeatureConditionRef>(feature.FeatureInfos.Single().Condition);

            var installer = repository.GetInstallerInfo(ProductMetadata);

            Assert.Equal(new[] { netfx, vs }, ((AndListDetectionInfo)installer.RequiredCondition).DetectionList);
            // The metadata names the group "frameworks", and the installer is expected to list
            // that group's one member, runtimePrerequisite, in its place.
            Assert.Equal("runtimePrerequisite", ((PrerequisiteInfo)installer.Prerequisites.Single()).Id);
            // Input fields keep the order in which the metadata lists them.
            Assert.Equal(new[] { "location", "features" }, installer.InputFields.Select(f => f.Id));
            Assert.Equal(10, installer.RequiredSpaceEstimate);
            Assert.Equal(UpgradeStrategy.ParallelInstall, installer.UpgradeStrategy);
        }

        [Theory]
        [InlineData("<AndList Id='list'><DetectionRef Id='later' /></AndList>")]
        [InlineData("<OrList Id='list'><DetectionRef Id='later' /></OrList>")]
        [InlineData("<Not Id='list'><DetectionRef Id='later' /></Not>")]
        public void InitializeRefusesAReferenceToALaterDetection(string composite)
        {
            // The composite comes first and the detection it names comes after it, which is the
            // order Initialize must reject.
            var catalogue = "<InstallerInfoRepository><Detections>" + composite +
                "<ProductCode Id='later' ProductCode='" + RuntimeCode + "' /></Detections></InstallerInfoRepository>";

            var repository = ReadCatalogue(catalogue);

            Assert.Throws<InvalidOperationException>(() => repository.Initialize());
        }

        /// <summary>
        /// Reads the catalogue from a file the way the configuration service reads its local copy.
        /// </summary>
        private static InstallerInfoRepository ReadCatalogue(string content)
        {
            // Each read uses a temp file with a unique name, and the finally block deletes it even
            // when deserialization throws.
            var path = Path.Combine(Path.GetTempPath(), "InstallerInfoRepository-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(path, content);
            try
            {
                using (var stream = File.OpenRead(path))
                using (var reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
                {
                    return (InstallerInfoRepository)new XmlSerializer(typeof(InstallerInfoRepository)).Deserialize(reader);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
