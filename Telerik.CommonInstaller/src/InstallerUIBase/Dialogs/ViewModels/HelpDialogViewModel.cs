/*
 * Wraps each office contact in an OfficeContactViewModel and exposes them sorted by Order. The
 * LINQ query is deferred, so it is rerun against the source each time OfficeContacts is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels
{
    public class HelpDialogViewModel
    {
        public HelpDialogViewModel(IEnumerable<OfficeContact> officeContacts)
        {
            this.OfficeContacts = officeContacts
                                    .Select(oc => new OfficeContactViewModel(oc))
                                    .OrderBy(ocvm => ocvm.Order);
        }

        public IEnumerable<OfficeContactViewModel> OfficeContacts { get; private set; }

    }
}
