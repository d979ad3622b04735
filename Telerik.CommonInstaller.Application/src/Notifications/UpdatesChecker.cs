/*
 * Builds the list of product updates to offer, once, in the constructor. It loads the control
 * panel product collection, has a factory turn it into item models, and adds an Update for each
 * model that qualifies. A DataAccessException while loading leaves Updates empty instead of
 * failing construction. Each model yields at most one entry: a plain update when its own check
 * passes and the trial-to-purchase case does not hold, or an update flagged true when that case
 * holds.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.DataModel.ProductVersionDetection;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess.Exceptions;

namespace Telerik.CommonInstaller.Application.Notifications
{
    public class UpdatesChecker
    {
        public UpdatesChecker()
        {
            this.InitializeUpdates();
        }

        public IList<Update> Updates { get; private set; }

        #region Private methods

        #region Initialization

        private void InitializeUpdates()
        {
            this.Updates = new List<Update>();
            IList<ControlPanelItemModel> controlPanelModels = this.GetControlPanelProductVersions();
            if (controlPanelModels == null)
            {
                return;
            }

            foreach (var controlPanelModel in controlPanelModels)
            {
                // Excluding the trial case here keeps a model that passes both checks from being
                // added twice.
                if (controlPanelModel.CheckShouldOfferUpdate() &&
                        !this.CheckShouldOfferTrialToDevUpdate(controlPanelModel))
                {
                    this.Updates.Add(new Update(controlPanelModel.LatestVersion.Name, controlPanelModel.LatestVersion.Version, controlPanelModel.LatestVersion.LaunchDate, false));
                }

                // Evaluated even when CheckShouldOfferUpdate is false, so this case can add an
                // update on its own.
                if (this.CheckShouldOfferTrialToDevUpdate(controlPanelModel))
                {
                    this.Updates.Add(new Update(controlPanelModel.LatestVersion.Name, controlPanelModel.LatestVersion.Version, controlPanelModel.LatestVersion.LaunchDate, true));
                }
            }
        }

        private IList<ControlPanelItemModel> GetControlPanelProductVersions()
        {
            IList<ControlPanelItemModel> controlPanelItemModels = null;
            try
            {
                var productCollection = ProductService.Instance.GetControlPanelProductCollection();
                var controlPanelItemModelFactory = new ControlPanelItemModelFactory();
                controlPanelItemModels = controlPanelItemModelFactory.GetControlPanelItemModels(productCollection);
            }
            catch (DataAccessException)
            {
                return null;
            }

            return controlPanelItemModels;
        }

        #endregion Initialization

        private bool CheckShouldOfferTrialToDevUpdate(ControlPanelItemModel controlPanelItemModel)
        {
            // A version that is not an IDeterminedProductVersion has no license type or launch
            // date to compare, so it never takes this path.
            var detectedTrial = controlPanelItemModel.LatestInstalledProductVersion as IDeterminedProductVersion;
            if (detectedTrial == null || controlPanelItemModel.LicenseType != LicenseType.Purchase)
            {
                return false;
            }

            // For example, a trial launched on the same day as the latest version still returns
            // true, because the comparison uses <=.
            return (detectedTrial.LicenseType == LicenseType.Trial && detectedTrial.LaunchDate <= controlPanelItemModel.LatestVersion.LaunchDate);
        }

        #endregion Private methods
    }
}
