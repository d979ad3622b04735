/*
 * Describes one product version and answers installation questions about it, working them out on
 * first use and caching the answers. The constructors copy product details, install info and
 * package policy; nothing is probed until a property is read. Nullable backing fields cache each
 * state answer: installation state, blocking issues, newer or identical installed, parallel
 * installs and repair. EnsureInitialized builds the install fields, post-install fields and
 * visible feature set under a lock, using only the non-blocked packages. The product's
 * installation state comes from visible features when there are any, and otherwise from the state
 * of each installer. Relations to another version are merged from the relations between each pair
 * of their MSI installers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel.Features;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector;
using Telerik.CommonInstaller.DataModels;
using Telerik.CommonInstaller.DataModels.Detection;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.Detection;

namespace Telerik.CommonInstaller.Application.DataModel
{
	public class ProductVersion : IProductVersionInfo, IInstallable, IDeterminedProductVersion, IInstalledProductVersion
	{
		/// <summary>
		/// Answers installation state for installers and for features' required conditions; the
		/// shorter constructor supplies a new InstallationStateDetector.
		/// </summary>
		private readonly IInstallationStateDetector installationStateDetector;

		/// <summary>
		/// Held by EnsureInitialized so concurrent readers don't build the lazily created lists and
		/// feature set twice.
		/// </summary>
		private readonly object initailizeLock = new object();

		/// <summary>
		/// Null means not yet computed; once set, a value stays until RefreshState clears it, and
		/// only installationState is cleared there among these.
		/// </summary>
		private bool? isNewerInstalled;
		private bool? isIdenticalInstalled;
		private bool? canInstallParallelVersions;
		private bool? shouldOfferRepair;
		private ProductInstallationState? installationState;
		private IList<IField> installFields;
		private IList<IField> postInstallFields;
		private VisibleFeatureSet visibleFeatureSet;
		
		/// <summary>
		/// Created on first read from InstallInfo, PackagePolicy and a blocking-issues checker that
		/// shares installationStateDetector; this creation is not under initailizeLock.
		/// </summary>
		protected LaunchConditionOperator LaunchConditionOperator
		{
			get
			{
				if (launchConditionOperator == null)
				{
					var prerequitesHelper = new PrerequisitesHelper();
					var blockingIssuesChecker = new PackageBlockingIssuesChecker(prerequitesHelper, installationStateDetector);

                    this.launchConditionOperator = new LaunchConditionOperator(InstallInfo, this.PackagePolicy, blockingIssuesChecker);
				}

                return this.launchConditionOperator;
			}
		}
		private LaunchConditionOperator launchConditionOperator;
		private bool? hasBlockingIssues;
		/// <summary>
		/// Null or empty counts as not cached, so an empty description is fetched again on every
		/// read.
		/// </summary>
		private string blockingIssuesShortDescription;

        protected PackagePolicy PackagePolicy { get; private set; }

        /// <summary>
        /// Convenience constructor that delegates to the full one with a new
        /// InstallationStateDetector.
        /// </summary>
        public ProductVersion(
			int id, 
			ProductDetails details,
			bool checkedByDefault,
			ProductType selectionType,
			Guid releaseId,
			string version,
			DevelopmentStage developmentStage,
			DateTime launchDate,
			LicenseType licenseType,
			IInstallInfo installInfo,
			PackagePolicy packagePolicy)
			: this(
				id, 
				details, 
				checkedByDefault,
				selectionType,
				releaseId,
				version,
				developmentStage,
				launchDate,
				licenseType,
				installInfo, 
				packagePolicy, 
				new InstallationStateDetector())
		{
		}

		public ProductVersion(
			int id, 
			ProductDetails details,
			bool checkedByDefault,
			ProductType selectionType,
			Guid releaseId,
			string version,
			DevelopmentStage developmentStage,
			DateTime launchDate,
			LicenseType licenseType,
			IInstallInfo installInfo,
			PackagePolicy packagePolicy,
			IInstallationStateDetector installationStateDetector)
		{
			// Only copies values; details is dereferenced, so a null details throws
			// NullReferenceException.
			this.Id = id;
			this.Name = details.Name;
			this.Description = details.ShortDescription;
			this.Code = details.ProductCode;
			this.Group = details.ProductGroup;
			this.DisplayOrder = details.DisplayOrder;
			this.ImageFileName = details.ImageFileName;
			this.BannerFileNames = details.BannerFileNames;
			this.IsCheckedByDefault = checkedByDefault;
			this.SelectionType = selectionType;
			this.HomePageLink = details.HomePageLink;
			this.ReleaseId = releaseId;
			this.Version = version;
			this.DevelopmentStage = developmentStage;
			this.LaunchDate = launchDate;
			this.LicenseType = licenseType;
			this.InstallInfo = installInfo;
			this.PackagePolicy = packagePolicy;
			this.installationStateDetector = installationStateDetector;
		}

		public int Id { get; private set; }

		public virtual string Name { get; protected set; }

		public string Description { get; protected set; }

		public virtual string Code { get; protected set; }

		public virtual string Group { get; private set; }

		public virtual int DisplayOrder { get; private set; }

		public string ImageFileName { get; private set; }

		public virtual string BannerFileNames { get; private set; }

		public virtual bool IsCheckedByDefault { get; private set; }

		public virtual ProductType SelectionType { get; private set; }

		public string HomePageLink { get; private set; }
		
		public Guid ReleaseId { get; private set; }

		public virtual string Version { get; private set; }

		public virtual DevelopmentStage DevelopmentStage { get; private set; }

		public virtual DateTime LaunchDate { get; private set; }
		 
		public virtual LicenseType LicenseType { get; private set; }

		public virtual IInstallInfo InstallInfo { get; private set; }

		/// <summary>
		/// Computed once by GetInstallationState; RefreshState resets it so the next read
		/// recomputes it.
		/// </summary>
		public virtual ProductInstallationState ProductInstallationState
		{
			get
			{
				if (!this.installationState.HasValue)
				{
					this.installationState = GetInstallationState();
				}

				return this.installationState.Value;
			}
		}

		/// <summary>
		/// Cached result of the launch condition check; RefreshState resets it, but
		/// BlockingIssuesShortDescription keeps its own cache.
		/// </summary>
		public virtual bool HasInstallationBlockingIssues
		{
			get
			{
				if (!this.hasBlockingIssues.HasValue)
				{
					this.hasBlockingIssues = this.LaunchConditionOperator.CheckHasInstallationBlockingIssues();
				}

				return this.hasBlockingIssues.Value;
			}
		}

		public string BlockingIssuesShortDescription
		{
			get
			{
				if (string.IsNullOrEmpty(this.blockingIssuesShortDescription))
				{
					this.blockingIssuesShortDescription = this.LaunchConditionOperator.GetBlockingIssuesShortDescription();
				}

				return this.blockingIssuesShortDescription;
			}
		}

        /// <summary>
        /// Created on first read and reused by the newer-version and identical-version checks.
        /// </summary>
        public RelatedProductsInstallationsDetector RelatedInstallerDetector
        {
            get
            {
                if (relatedInstallerDetector == null)
                {
                    relatedInstallerDetector = new RelatedProductsInstallationsDetector();
                }
                return relatedInstallerDetector;
            }
        }

	    /// <summary>
	    /// Reading this calls EnsureInitialized, so the field list is built from the non-blocked
	    /// packages on first access.
	    /// </summary>
	    public IList<IField> InstallFields
		{
			get
			{
				this.EnsureInitialized();

				return this.installFields;
			}
		}

		public IList<IField> PostInstallFields
		{
			get
			{
				this.EnsureInitialized();

				return this.postInstallFields;
			}
		}

		/// <summary>
		/// True when any MSI installer has a related installation marked as a newer version;
		/// RefreshState does not reset it.
		/// </summary>
		public virtual bool IsNewerInstalled
		{
			get
			{
				if (!this.isNewerInstalled.HasValue)
				{
					this.isNewerInstalled = GetIsNewerInstalled();
				}

				return this.isNewerInstalled.Value;
			}
		}

		public virtual bool IsIdenticalInstalled
		{
			get
			{
				if (!this.isIdenticalInstalled.HasValue)
				{
					this.isIdenticalInstalled = GetIsIdenticalInstalled();
				}

				return this.isIdenticalInstalled.Value;
			}
		}

		/// <summary>
		/// If this property is set to true the license text is NOT visible in the UI.
		/// </summary>
		public bool ShouldHideLicense { get; set; }

		/// <summary>
		/// True when any MSI installer uses the parallel-install upgrade strategy; cached for the
		/// object's lifetime.
		/// </summary>
		public virtual bool CanInstallParallelVersions
		{
			get
			{
				if (!this.canInstallParallelVersions.HasValue)
				{
					this.canInstallParallelVersions = GetCanInstallParallelVersions();
				}

				return this.canInstallParallelVersions.Value;
			}
		}

		/// <summary>
		/// Built by EnsureInitialized; RefreshState sets it to null and immediately rebuilds it.
		/// </summary>
		public virtual VisibleFeatureSet VisibleFeatureSet
		{
			get
			{
				this.EnsureInitialized();

				return this.visibleFeatureSet;
			}
		}

		/// <summary>
		/// True when any installer is an MSI installer that reports HasRepair; cached for the
		/// object's lifetime.
		/// </summary>
		public virtual bool ShouldOfferRepair
		{
			get
			{
				if (!this.shouldOfferRepair.HasValue)
				{
					this.shouldOfferRepair = GetShouldOfferRepair();
				}

				return this.shouldOfferRepair.Value;
			}
		}
        private RelatedProductsInstallationsDetector relatedInstallerDetector;

        /// <summary>
        /// True when some related upgrade code listed by this version's MSI installers equals the
        /// upgrade code of one of the other version's MSI installers. MSI installers with null
        /// RelatedInstallersUpgradeCodes contribute nothing. Example: this version lists {A, B} and
        /// the other version has codes {B, C}; the intersection is {B}, so the result is true.
        /// </summary>
        public virtual bool CheckIsProductVersionBlocking(ProductVersion productVersion)
        {
            var installedMsiInstallersCurrentProduct = this.InstallInfo.InstallPackages.Where(p => p.Installer is MsiInstallerInfo)
                .Select(p => p.Installer);

            var relatedInstallersCodesCurrentProduct = installedMsiInstallersCurrentProduct.Where(ii => ((MsiInstallerInfo)ii).RelatedInstallersUpgradeCodes != null)
                .SelectMany(ii => ((MsiInstallerInfo)ii).RelatedInstallersUpgradeCodes);

            var installedMsiInstallersProductVersionToCheck = productVersion.InstallInfo.InstallPackages.Where(p => p.Installer is MsiInstallerInfo)
                .Select(p => p.Installer);

            var installedMsiInstallersProductVersionToCheckUpgradeCodes = installedMsiInstallersProductVersionToCheck.Select(ii => ((MsiInstallerInfo)ii).UpgradeCode);

            var intersect = relatedInstallersCodesCurrentProduct.Intersect(installedMsiInstallersProductVersionToCheckUpgradeCodes);

            var result = intersect.Count() != 0;
            return result;
        }

        /// <summary>
        /// Clears only the installation state, blocking flag and visible feature set.
        /// EnsureInitialized then rebuilds just the feature set, because the field lists are still
        /// non-null.
        /// </summary>
        public virtual void RefreshState()
		{
			this.installationState = null;
			this.hasBlockingIssues = null;
			this.visibleFeatureSet = null;

			this.EnsureInitialized();
		}

		/// <summary>
		/// The result is a lazy Select, so Prerequisite.Create runs again each time the sequence is
		/// enumerated.
		/// </summary>
		public IEnumerable<Prerequisite> GetMissingPrerequisites()
		{
			var detector = new PrerequisitesHelper();
			var missingPrerresuisites = detector.GetMissingNotBlockedPrerequisites(this.InstallInfo.GetNonBlockedPackages());

		    return missingPrerresuisites.Select(p => Prerequisite.Create(p));
		}

		public virtual IEnumerable<string> GetInstallationBlockingIssues()
		{
			return this.LaunchConditionOperator.GetInstallationBlockingIssues();
		}

		/// <summary>
		/// Asks the related-installations detector about one MSI installer and reports whether any
		/// installation found is a newer version.
		/// </summary>
		public bool GetIsNewerInstalled(IMsiInstallerInfo installerInfo)
		{
			var relatedInstallers = this.RelatedInstallerDetector.GetRelatedInstallations(installerInfo);

			return relatedInstallers.Any(x => x.Relation == InstallerRelation.NewerVersion);
		}

		/// <summary>
		/// Lazy initialization of the install fields, post install fields and visible feature set.
		/// </summary>
		internal void EnsureInitialized()
		{
			lock (this.initailizeLock)
			{
				// Each member is built only when it is null, so a partial reset rebuilds only what
				// was cleared.
				if (this.installFields == null)
				{
                    this.installFields = this.GetInstallFields();
				}

				if (this.postInstallFields == null)
				{
                    this.postInstallFields = this.GetPostInstallFields();
				}

				if (this.visibleFeatureSet == null)
				{
					this.visibleFeatureSet = this.GetVisibleFeatureSet();
				}
			}
		}


		/// <summary>
		/// Reading productVersion.VisibleFeatureSet triggers that instance's EnsureInitialized;
		/// returns false when the set is null or has no visible features.
		/// </summary>
		internal virtual bool CheckHasVisibleFeatures(ProductVersion productVersion)
		{
			if (productVersion.VisibleFeatureSet == null || productVersion.VisibleFeatureSet.VisibleFeatures.Count == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Compares every MSI installer here with every MSI installer of the other version. For
		/// example, 2 installers against 3 gives six relations. If either side has no MSI
		/// installers, the list is empty and the result is None.
		/// </summary>
		internal virtual ProductVersionRelation GetRelation(ProductVersion productVersion)
		{
			var relations = new List<InstallerRelation>();

            var installedMsiInstallersCurrentProduct = this.InstallInfo.InstallPackages.Select(p => p.Installer).OfType<IMsiInstallerInfo>().ToArray();
            var installedMsiInstallersProductVersionToCheck = productVersion.InstallInfo.InstallPackages.Select(p => p.Installer).OfType<IMsiInstallerInfo>().ToArray();
           
            foreach (var currentInstaller in installedMsiInstallersCurrentProduct)
            {
                foreach (var installerToCheck in installedMsiInstallersProductVersionToCheck)
                {
                    relations.Add(currentInstaller.GetRelation(installerToCheck));
                }
            }

			return GetRelation(relations);
		}

		/// <summary>
		/// Scans every feature flattened from all sets and keeps those with the given id. Direct
		/// children of a match are added too when they have no global id or the same id. Distinct
		/// removes children that were also matched from the flat list.
		/// </summary>
		private static IList<Feature> GetFeaturesByGlobalFeatureId(IEnumerable<FeatureSet> featureSets, string globalFeatureId)
		{
			var features = new List<Feature>();

			foreach (var currentFeature in featureSets.SelectMany(f => f.FeaturesAsFlatList))
			{
				if (currentFeature.GlobalFeatureId == globalFeatureId)
				{
					features.Add(currentFeature);

					if (currentFeature.Features != null && currentFeature.Features.Count() > 0)
					{
						var featureChildren = currentFeature.Features.Where(f => string.IsNullOrEmpty(f.GlobalFeatureId) || f.GlobalFeatureId == globalFeatureId).ToList();

						features.AddRange(featureChildren);
					}
				}
			}

			return features.Distinct().ToList();
		}

		/// <summary>
		/// Conflicting beats Previous, and either wins outright. Otherwise, after dropping None,
		/// all remaining relations must agree. Example: [None, NewerVersion, NewerVersion] gives
		/// NewerVersion, while [NewerVersion, Identical] or an all-None list gives None.
		/// </summary>
		private ProductVersionRelation GetRelation(List<InstallerRelation> relations)
		{
			if (relations.Contains(InstallerRelation.ConflictingVersion))
			{
				return ProductVersionRelation.ConflictingVersion;
			}
			if (relations.Contains(InstallerRelation.PreviousVersion))
			{
				return ProductVersionRelation.PreviousVersion;
			}

			var filteredRelations = relations.Where(r => r != InstallerRelation.None).ToArray();

			if (filteredRelations.Count() == 0)
			{
				return ProductVersionRelation.None;
			}
			if (!filteredRelations.All(r => r == filteredRelations[0]))
			{
				return ProductVersionRelation.None;
			}

			return filteredRelations.First().ToProductVersionRelation();
		}

		/// <summary>
		/// A feature blocks when it has a required condition that the detector reports as
		/// NotInstalled.
		/// </summary>
		private bool GetHasInstallationBlockingIssues(IList<Feature> features)
		{
			return features.Any(x => x.RequiredCondition != null && this.installationStateDetector.GetInstallationState(x.RequiredCondition) == InstallationState.NotInstalled);
		}

		/// <summary>
		/// Builds one VisibleFeature per global feature that matches at least one feature in the
		/// install fields' feature sets, in the retriever's order.
		/// </summary>
		private VisibleFeatureSet GetVisibleFeatureSet()
		{
			var features = new List<VisibleFeature>();
			var hasPartiallyInstalledFeatures = false;
			var fields = this.InstallInfo.GetNonBlockedPackages().SelectMany(ip => FieldRepository.Instance.GetInstallFields(ip.Installer));
			var featureSets = fields.OfType<FeatureSetField>().Select(f => f.FeatureSet).ToArray();
			// Checks all packages, including blocked ones, and is true if any installer is fully
			// installed; this switches isChecked to mirror the installed state.
			var hasPartCompleteItemsVisible = this.InstallInfo.InstallPackages.Select(ip => ip.Installer).Any(i => this.installationStateDetector.GetInstallationState(i) == InstallationState.FullyInstalled);
			var globalFeaturesRetriever = new GlobalFeaturesRetriever();

			foreach (var globalFeature in globalFeaturesRetriever.GlobalFeatures)
			{
				var currentGlobalFeatureId = globalFeature.Id;
				var matchingFeatures = GetFeaturesByGlobalFeatureId(featureSets, currentGlobalFeatureId);

				if (matchingFeatures.Count == 0)
				{
					continue;
				}

				// Optional features are ignored here; a group made only of optional features
				// counts as installed because All over an empty sequence is true.
				var visibleFeatureIsInstalled = matchingFeatures.Where(f => !f.IsOptional).All(f => f.IsInstalled);
				var hasInstallationBlockingIssues = GetHasInstallationBlockingIssues(matchingFeatures);
				var visibleFeatureShouldPreselect = matchingFeatures.All(x => x.CheckShouldPreselect());
				// When something is already installed, the checkbox reflects whether this feature
				// is installed; otherwise it is preselected only when every matching feature asks
				// for it and nothing blocks.
				var isChecked = hasPartCompleteItemsVisible 
					? visibleFeatureIsInstalled 
					: !hasInstallationBlockingIssues && visibleFeatureShouldPreselect;
				// True only when nothing is fully installed, preselection fails and no blocking
				// issue exists; one such feature sets the flag for the whole set.
				var visibleFeatureIsPartiallyInstalled = !hasPartCompleteItemsVisible && !visibleFeatureShouldPreselect
				                                         && !hasInstallationBlockingIssues;

				hasPartiallyInstalledFeatures = hasPartiallyInstalledFeatures || visibleFeatureIsPartiallyInstalled;
				features.Add(
					new VisibleFeature(
						matchingFeatures, 
						globalFeature.Id, 
						globalFeature.DisplayName, 
						globalFeature.Order, 
						hasInstallationBlockingIssues,
						GetInstallationBlockingIssuesInfo(matchingFeatures),
						isChecked, 
						visibleFeatureIsInstalled));
			}

			return new VisibleFeatureSet(features, hasPartiallyInstalledFeatures);
		}

		/// <summary>
		/// Joins one "Requires X." sentence per unmet condition with spaces, dropping duplicates.
		/// Example: two features needing X and one needing Y give "Requires X. Requires Y."; with
		/// no unmet conditions it returns an empty string.
		/// </summary>
		private string GetInstallationBlockingIssuesInfo(IList<Feature> features)
		{
			IEnumerable<string> issues =
				features.Where(x => x.RequiredCondition != null && this.installationStateDetector.GetInstallationState(x.RequiredCondition) == InstallationState.NotInstalled)
						.Select(x => string.Format("Requires {0}.", x.RequiredCondition.Name)).Distinct();

			return issues.Any() ? issues.Aggregate((a, b) => a + " " + b) : string.Empty;
		}
				
		/// <summary>
		/// With no packages at all, All is true, so the result is NotInstalled.
		/// </summary>
		private ProductInstallationState GetInstallationState()
		{
			if (this.InstallInfo.InstallPackages.Select(ip => ip.Installer).All(i => this.installationStateDetector.GetInstallationState(i) == InstallationState.NotInstalled))
			{
				return ProductInstallationState.NotInstalled;
			}

			// This reads VisibleFeatureSet and so may run EnsureInitialized. Without visible
			// features, only non-blocked installers decide between fully and partially installed.
			if (!this.CheckHasVisibleFeatures(this))
			{
                var packages = this.InstallInfo.GetNonBlockedPackages().Select(ip => ip.Installer);
				if (packages.All(i => this.installationStateDetector.GetInstallationState(i) == InstallationState.FullyInstalled))
				{
					return ProductInstallationState.FullyInstalled;
				}

				return ProductInstallationState.PartiallyInstalled;
			}
			else
			{
				// Features with blocking issues are left out, so an uninstallable feature does not
				// keep the product partially installed.
				if (this.VisibleFeatureSet.VisibleFeatures.Where(vf => !vf.HasInstallationBlockingIssues).All(vf => vf.IsInstalled))
				{
					return ProductInstallationState.FullyInstalled;
				}

				return ProductInstallationState.PartiallyInstalled;
			}
		}

		/// <summary>
		/// Concatenates the fields of each non-blocked package in package order;
		/// GetPostInstallFields does the same with post-install fields.
		/// </summary>
		private IList<IField> GetInstallFields()
		{
            return this.InstallInfo.GetNonBlockedPackages().SelectMany(ip => FieldRepository.Instance.GetInstallFields(ip.Installer)).ToList();
        }

		private IList<IField> GetPostInstallFields()
		{
            return this.InstallInfo.GetNonBlockedPackages().SelectMany(ip => FieldRepository.Instance.GetPostInstallFields(ip.Installer)).ToList();
        }

		/// <summary>
		/// Checks only MSI installers; other installer types never make this true.
		/// </summary>
		private bool GetIsNewerInstalled()
		{
            return this.InstallInfo.InstallPackages.Select(x => x.Installer).OfType<IMsiInstallerInfo>().Any(x => this.GetIsNewerInstalled(x));
		}

		private bool GetIsIdenticalInstalled()
		{
            return this.InstallInfo.InstallPackages.Select(x => x.Installer).OfType<IMsiInstallerInfo>().Any(x => this.GetIsIdenticalInstalled(x));
		}

		/// <summary>
		/// Same lookup as GetIsNewerInstalled, but matches installations whose relation is
		/// Identical.
		/// </summary>
		private bool GetIsIdenticalInstalled(IMsiInstallerInfo installerInfo)
		{
			var relatedInstallers = this.RelatedInstallerDetector.GetRelatedInstallations(installerInfo);

	        return relatedInstallers.Any(x => x.Relation == InstallerRelation.Identical);
		}

		private bool GetCanInstallParallelVersions()
		{
            return this.InstallInfo.InstallPackages.Select(x => x.Installer).OfType<IMsiInstallerInfo>().Any(x => x.UpgradeStrategy == UpgradeStrategy.ParallelInstall);
		}
	  
		private bool GetShouldOfferRepair()
		{
            return this.InstallInfo.InstallPackages.Select(p => p.Installer).Any(i => i is IMsiInstallerInfo && ((IMsiInstallerInfo)i).HasRepair);
		}
	}
}
