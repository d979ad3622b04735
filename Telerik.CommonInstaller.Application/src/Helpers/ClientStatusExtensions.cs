/*
 * Internal inverse of AcccountStatusExtensions; maps ClientStatus back to the AccountStatus
 * contract member of the same name.
 */
using System;
using Telerik.CommonInstaller.Application.Services;
using Telerik.WebSite.DataContracts;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal static class ClientStatusExtensions
    {
        public static AccountStatus ToAccountStatus(this ClientStatus clientStatus)
        {
            switch (clientStatus)
            {
                case ClientStatus.Activated:
                    return AccountStatus.Activated;
                case ClientStatus.Deactivated:
                    return AccountStatus.Deactivated;
                case ClientStatus.Pending:
                    return AccountStatus.Pending;
                case ClientStatus.NotExisting:
                    return AccountStatus.NotExisting;
                default:
                    // A ClientStatus value without a case here, e.g. an out-of-range cast, throws
                    // NotSupportedException rather than falling back to a default.
                    throw new NotSupportedException();
            }
        }
    }
}
