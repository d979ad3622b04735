/*
 * Pairs drives with estimated space needs and tests whether every drive has room.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.DiskCostEstimation
{
    public class DiskCost
    {
        public DiskCost(DriveInfo driveInfo, double diskCost)
        {
            this.DriveInfo = driveInfo;
            Cost = diskCost;
        }

        public DriveInfo DriveInfo { get; private set; }

        public double Cost { get; private set; }
    }

    public class DiskCostEstimate
    {
        public DiskCostEstimate(List<DiskCost> costInfo)
        {
            // AsReadOnly wraps the given list, so later changes to that list show through
            // CostInfos.
            CostInfos = costInfo.AsReadOnly();
        }

        public ReadOnlyCollection<DiskCost> CostInfos { get; private set; }

        /// <summary>
        /// Returns false at the first entry whose cost exceeds the drive's free megabytes; an empty
        /// list passes. Entries for the same drive are checked one by one, not summed: two entries
        /// of 300 on a drive with 500 free both pass.
        /// </summary>
        public bool CheckCost()
        {
            foreach (var diskCost in CostInfos)
            {
                if (diskCost.Cost > diskCost.DriveInfo.GetAvailableFreeSpaceMB())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
