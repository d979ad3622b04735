/*
 * Reports a feature as selected when at least one of its child features is selected; a feature
 * with no children always evaluates to false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Telerik.CommonInstaller.Application.DataModel.Features.FeatureConditions
{
    public class ChildSelectedCondition : IFeatureCondition
    {
        public bool ReevaluateSelection(Feature feature)
        {
            if (feature.Features == null || feature.Features.Count() == 0)
            {
                return false;
            }

            return feature.Features.Any(f => f.IsSelected);
        }
    }
}
