/*
 * Fetches subscription reminder records for the current user's credentials and turns each into a
 * Subscription carrying its text and expiration date. GetSubscriptions calls the private fetch
 * helper. A DataAccessException during the fetch becomes null, which GetSubscriptions maps to an
 * empty array, so callers get an empty collection instead of an exception.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Exceptions;

namespace Telerik.CommonInstaller.Application.Notifications
{
    public class SubscriptionNotificationsChecker
    {
        #region Constants

        private const int FuturePeriodInDays = 60;
        private const int PastPeriodInDays = 60;

        #endregion Constants

        #region Private static fields

        /// <summary>
        /// Both spans are 60 whole days; they go to the service as the past and future offsets for
        /// the reminder query.
        /// </summary>
        private static readonly TimeSpan PastOffset = new TimeSpan(PastPeriodInDays, 0, 0, 0);
        private static readonly TimeSpan FutureOffset = new TimeSpan(FuturePeriodInDays, 0, 0, 0);

        #endregion

        #region Methods

        public IList<Subscription> GetSubscriptions()
        {
            var remainders = this.GetSubscriptionRemainders();
            if (remainders == null)
            {
                // Reached after a data access failure, so callers never have to check for null.
                return new Subscription[0];
            }

            var subscriptions = new List<Subscription>();
            foreach (var remainder in remainders)
            {
                subscriptions.Add(new Subscription(remainder.Text, remainder.ExpirationDate));
            }

            return subscriptions;
        }

        private WebSite.DataContracts.Subscription.SubscriptionRemainder[] GetSubscriptionRemainders()
        {
            try
            {
                var userCredentials = AuthenticationService.Instance.CurrentUserCredential;
                var remainders = ProductVersionServiceWrapper.Instance.GetSubscriptionRemaindersFromInstaller(userCredentials, SubscriptionNotificationsChecker.PastOffset, SubscriptionNotificationsChecker.FutureOffset);
                return remainders;
            }
            catch (DataAccessException)
            {
                // Only DataAccessException is caught here; any other exception still reaches the
                // caller of GetSubscriptions.
                return null;
            }
        }

        #endregion
    }
}
