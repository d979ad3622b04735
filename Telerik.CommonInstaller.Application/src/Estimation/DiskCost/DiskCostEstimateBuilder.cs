/*
 * Sums disk costs per drive root and turns the totals into a DiskCostEstimate with one entry per
 * root, each paired with a DiskSpaceRetriever for that root.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.CommonInstaller.Application.Helpers;

namespace Telerik.CommonInstaller.Application.Estimation.DiskCost
{
	class DiskCostEstimateBuilder
	{
		readonly Dictionary<string, double> cost = new Dictionary<string, double>();

		public void AddCost(string path, double diskCost)
		{
			// Paths on the same drive share a root, so a cost of 10 for C:\a and 5 for C:\b become
			// one entry of 15 for C:\.
			string root = Path.GetPathRoot(path);
			if (this.cost.ContainsKey(root))
			{
				this.cost[root] += diskCost;
				return;
			}

			this.cost[root] = diskCost;
		}

		public DiskCostEstimate GetDiskCostEstimate()
		{
			List<DiskCost> infos = new List<DiskCost>();
			foreach (var spaceCost in this.cost)
			{
				infos.Add(new DiskCost(new DiskSpaceRetriever(spaceCost.Key), spaceCost.Value));
			}

			return new DiskCostEstimate(infos);
		}
	}
}
