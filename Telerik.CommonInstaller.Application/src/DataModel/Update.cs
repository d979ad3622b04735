/*
 * Describes one available product update: product name, new version text, launch date and the
 * IsTrialToDev flag. All of these are set once by the constructor. LaunchDate is virtual, so a
 * subclass can supply a different date.
 */
using System;

namespace Telerik.CommonInstaller.Application.DataModel
{
    public class Update
    {
        public Update(string productName, string newVersion, DateTime launchDate, bool isTrialToDev)
        {
            this.ProductName = productName;
            this.NewVersion = newVersion;
            this.IsTrialToDev = isTrialToDev;
            this.LaunchDate = launchDate;
        }

        public string ProductName { get; private set; }
        public string NewVersion { get; private set; }
        public virtual DateTime LaunchDate { get; private set; }
        public bool IsTrialToDev { get; private set; }
    }
}
