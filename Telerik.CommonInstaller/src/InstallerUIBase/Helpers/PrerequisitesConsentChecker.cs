/*
 * Asks the user, through a Yes/No dialog, whether missing prerequisites that need explicit consent
 * may be downloaded and installed, and reports the answer as a bool. CheckPrerequisitesConsent
 * collects product/prerequisite pairs from each product's missing prerequisites, and GetString
 * turns those pairs into the dialog text.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Telerik.CommonInstaller.Application.DataModel;
    using Telerik.CommonInstaller.Application.Helpers;
    using Telerik.CommonInstaller.InstallerUIBase.Dialogs.Interfaces;

    public class PrerequisitesConsentChecker
    {
        public static bool CheckPrerequisitesConsent(IEnumerable<ProductVersion> allProducts, IInstallerDialogService dialogService)
        {
            // Builds one entry per product/prerequisite pair and keeps it only when the
            // prerequisite requires explicit consent, so prerequisites without that flag never
            // trigger the dialog. The query is deferred, so Count and each loop in GetString run
            // GetMissingPrerequisites again.
            var missingPrerequisites =
                allProducts.SelectMany(p => p.GetMissingPrerequisites(), (p, prereq) => new { p, prereq }).
                            Where(a => a.prereq.RequiresExplicitConsent).
                            Select(a => new { a.p, a.prereq });

            var products = missingPrerequisites.Select(p => p.p);
            var prerequisites = missingPrerequisites.Select(p => p.prereq);

            // With no consent-requiring prerequisites the method returns true without showing
            // anything. Any answer other than Yes returns false.
            if (prerequisites.Count() > 0)
            {
                var result = dialogService.ShowDialog("Missing Prerequisites", GetString(products, prerequisites), new[] { DialogOption.Yes, DialogOption.No });

                if (result != DialogOption.Yes)
                {
                    return false;
                }
            }
            return true;
        }

        private static string GetString(IEnumerable<ProductVersion> products, IEnumerable<Prerequisite> prerequisites)
        {
            var sb = new StringBuilder();

            sb.AppendLine("We cannot seem to find some of the prerequisites needed by:");

            foreach (var prod in products)
            {
                sb.AppendLine(string.Format("\t{0}", prod.Name));
            }

            sb.AppendLine();
            sb.AppendLine("Required Prerequisite(s):");

            foreach (var pre in prerequisites)
            {
                sb.AppendLine(string.Format("\t{0}", pre.Name));
            }
            sb.AppendLine();
            sb.AppendLine("Would you like us to download and install these (will take some extra time)?");
            sb.AppendLine("(Click No to get back and de-select the listed Telerik product(s))");

            return sb.ToString();
        }
    }
}
