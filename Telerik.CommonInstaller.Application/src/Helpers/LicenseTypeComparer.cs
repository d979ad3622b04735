/*
 * Orders license types as Trial < Free < Purchase and rejects any value outside those three with
 * ArgumentException before comparing.
 */
using System;
using System.Collections.Generic;
using Telerik.CommonInstaller.Application.DataModel;

namespace Telerik.CommonInstaller.Application.Helpers
{
    /// <summary>
    /// Compares the LicenseType
    /// </summary>
    public class LicenseTypeComparer : IComparer<LicenseType>
    {
        /// <summary>
        /// Compares LicenseType
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public int Compare(LicenseType x, LicenseType y)
        {
            // compare invalid values
            bool xValid = x == LicenseType.Free || x == LicenseType.Purchase || x == LicenseType.Trial;
            bool yValid = y == LicenseType.Free || y == LicenseType.Purchase || y == LicenseType.Trial;

            // Both operands are checked, so an undefined value on either side throws even when it
            // equals the other operand.
            if (!xValid || !yValid)
            {
                throw new ArgumentException("Unexpected license type.");
            }
            
            if (x == y)
            {
                return 0;
            }

            // From here on x and y differ: Trial is lowest and Purchase highest, so either one
            // decides the result at once.
            if (x == LicenseType.Trial)
            {
                return -1;
            }
            
            if (x == LicenseType.Purchase)
            {
                return 1;
            }

            // Only x == Free remains; it sits above Trial and below Purchase, e.g. Compare(Free,
            // Purchase) returns -1.
            if (y == LicenseType.Trial)
            {
                return 1;
            }

            return -1;
        }
    }
}
