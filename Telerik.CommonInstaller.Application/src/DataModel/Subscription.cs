/*
 * Pairs a display text with an expiration date; both are set only by the constructor.
 */
using System;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class Subscription
    {
        public Subscription(string text, DateTime expirationDate)
        {
            this.Text = text;
            this.ExpirationDate = expirationDate;
        }

        public string Text { get; private set; }
        public DateTime ExpirationDate { get; private set; }
    }
}
