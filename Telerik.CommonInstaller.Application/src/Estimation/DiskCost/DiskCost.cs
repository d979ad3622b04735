/*
 * Pairs a disk-space source with the amount of space an installation needs on it; DiskCostEstimate
 * compares Cost against that source's free megabytes.
 */
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
    public class DiskCost
    {
        public DiskCost(DiskSpaceRetriever diskSpaceRetriever, double diskCost)
        {
            DiskSpaceRetriever = diskSpaceRetriever;
            Cost = diskCost;
        }

        public DiskSpaceRetriever DiskSpaceRetriever { get; private set; }
        public double Cost { get; private set; }
    }
}
