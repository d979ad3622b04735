/*
 * Builds event-side product selection records holding a product's id, code, release, type and an
 * install choice as text, and converts them back into the older product-code/selection pair. Both
 * factory methods turn a ProductStatusAction into one of the string constants below. The legacy
 * conversion reads those same strings back into an enum value. It accepts just three of them and
 * throws for the rest.
 */
using System;
using C = Telerik.CommonInstaller.DataAccess.Events;
using W = Telerik.WebSite.Data;
using WD = Telerik.WebSite.Data.CustomDataObjects;

namespace Telerik.CommonInstaller.Application.Services
{
    /// <summary>
    /// Contains for factory methods for the <see cref="C.ProductSelection"/> object depending on the scenario
    /// </summary>
    public static class ProductSelectionFactory
    {
        /// <summary>
        /// The factories write these values into Selection, and ConvertToLegacySelection matches
        /// them back. Editing a value changes both sides, and the switch cases need them to remain
        /// compile-time constants.
        /// </summary>
        public const string SelectionInstallValue = "Install";
        public const string SelectionModifyValue = "Modify";
        public const string SelectionRepairValue = "Repair";
        public const string SelectionUninstallValue = "Uninstall";
        public const string SelectionNotInstallValue = "NotInstall";
        public const string SelectionAlreadyInstalledValue = "AlreadyInstalled";
        public const string SelectionUnableToInstallValue = "UnableToInstall";

        public static C.ProductSelection CreateForControlPanel(int productId, string productCode, Guid releaseId, ProductStatusAction status)
        {
            // Control-panel selections always start unselected and are typed as Control; the
            // caller's status still decides the Selection text.
            return CreateForWebInstaller(productId, productCode, releaseId, false, DataModels.ProductType.Control, status);
        }

        public static C.ProductSelection CreateForWebInstaller(
            int productId, string productCode, Guid releaseId, bool isInitiallySelected, DataModels.ProductType type, ProductStatusAction statusAction)
        {
            // Done before the object is built, so an unmapped status throws and no selection is
            // returned.
            var stringSelection = ConvertStatusActionToSelection(statusAction);

            // Type holds the enum member name, so ProductType.Control becomes "Control" rather
            // than its numeric value.
            var productSelection = new C.ProductSelection()
            {
                 ProductId = productId,
                 ProductCode = productCode,
                 ReleaseId = releaseId,
                 InitiallySelected = isInitiallySelected,
                 Type = type.ToString(),
                 Selection = stringSelection
            };

            return productSelection;
        }

        public static WD.PairOfProductCodeWithClientCollectionProductSelectionType ConvertToLegacyProductSelection(C.ProductSelection productSelection)
        {
            // Throws InvalidOperationException for a selection made from Modify, Repair, Uninstall
            // or NotInstall, because only three strings are mapped.
            var selection = ConvertToLegacySelection(productSelection.Selection);

            var result = new WD.PairOfProductCodeWithClientCollectionProductSelectionType()
            {
                 ProductCode = productSelection.ProductCode,
                 ClientCollectionProductSelectionType = selection
            };

            return result;
        }

        private static W.ClientCollectionProductSelectionType ConvertToLegacySelection(string selection)
        {
            switch (selection)
            {
                case SelectionInstallValue:
                    return W.ClientCollectionProductSelectionType.Install;

                case SelectionAlreadyInstalledValue:
                    return W.ClientCollectionProductSelectionType.AlreadyInstalled;

                case SelectionUnableToInstallValue:
                    return W.ClientCollectionProductSelectionType.UnableToInstall;
            }

            // Reached for any other text, including null and the Modify, Repair, Uninstall and
            // NotInstall values. The match is case-sensitive, so "install" also lands here.
            throw new InvalidOperationException();
        }

        private static string ConvertStatusActionToSelection(ProductStatusAction statusAction)
        {
            switch (statusAction)
            {
                case ProductStatusAction.Install:
                    return SelectionInstallValue;

                case ProductStatusAction.Modify:
                    return SelectionModifyValue;

                case ProductStatusAction.Repair:
                    return SelectionRepairValue;

                case ProductStatusAction.Uninstall:
                    return SelectionUninstallValue;

                case ProductStatusAction.NotInstall:
                    return SelectionNotInstallValue;

                case ProductStatusAction.AlreadyInstalled:
                    return SelectionAlreadyInstalledValue;

                case ProductStatusAction.UnableToInstall:
                    return SelectionUnableToInstallValue;
            }

            // Only reached for a value outside the seven named members, such as an integer cast to
            // ProductStatusAction.
            throw new InvalidOperationException();
        }
    }
}
