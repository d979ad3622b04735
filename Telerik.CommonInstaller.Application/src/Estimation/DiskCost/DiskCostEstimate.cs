/*
 * Checks a set of disk costs against the current free space of each one's source.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
    public class DiskCostEstimate
    {
        public DiskCostEstimate(List<DiskCost> costInfo)
        {
            CostInfos = costInfo.AsReadOnly();
        }

        public ReadOnlyCollection<DiskCost> CostInfos { get; private set; }

        public bool CheckCost()
        {
            // Returns false at the first entry whose Cost exceeds the free MB, e.g. 500 needed
            // with 400 free. Equal values pass, and an empty list returns true.
            foreach (var costInfo in CostInfos)
            {
                if (costInfo.Cost > costInfo.DiskSpaceRetriever.GetAvailableFreeSpaceMB())
                    return false;
            }
            return true;
        }
    }
}
