/*
 * Maps the web-site AccountStatus contract enum to the application's ClientStatus, one to one by
 * member name; ClientStatusExtensions does the reverse.
 */
using System;
using Telerik.CommonInstaller.Application.Services;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class AcccountStatusExtensions
    {
        public static ClientStatus ToClientStatus(this AccountStatus accountStatus)
        {
            switch (accountStatus)
            {
                case AccountStatus.Activated:
                    return ClientStatus.Activated;
                case AccountStatus.Deactivated:
                    return ClientStatus.Deactivated;
                case AccountStatus.Pending:
                    return ClientStatus.Pending;
                case AccountStatus.NotExisting:
                    return ClientStatus.NotExisting;
                // Any value outside the four handled members, such as an integer cast to the enum,
                // throws NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
