/*
 * Builds the insufficient-disk-space message from a DiskCostEstimate, with one line per drive
 * giving its required and available megabytes.
 */
using System.Text;

namespace Telerik.CommonInstaller.Application.Helpers
{
    public static class DiskCostEstimateFormatter
    {
        public static string GetString(Estimation.DiskCost.DiskCostEstimate estimate)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("The space on the disk drive(s) below is not sufficient to install the selected products:");
            stringBuilder.AppendLine();

            foreach (Estimation.DiskCost.DiskCost cost in estimate.CostInfos)
            {
                // F0 rounds to whole megabytes, so 1536.6 prints as 1537. Free space is queried
                // while formatting, so it reflects the drive's state at that moment.
                stringBuilder.AppendLine(string.Format("{0}\t Required Space: {1:F0} MB\t Available Space: {2:F0} MB", cost.DiskSpaceRetriever.Path, cost.Cost, cost.DiskSpaceRetriever.GetAvailableFreeSpaceMB()));
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine("Please, select a different disk drive, and/or free up additional disk space on the listed disk drive(s).");

            return stringBuilder.ToString();
        }
    }
}
