/*
 * Makes a feature follow its parent's selection; a top-level feature, whose Parent is null, always
 * evaluates to false.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telerik.CommonInstaller.Application.DataModel.Features.FeatureConditions
{
    public class ParentSelectedCondition : IFeatureCondition
    {
        public bool ReevaluateSelection(Feature feature)
        {
            if (feature.Parent == null)
            {
                return false;
            }

            return feature.Parent.IsSelected;
        }
    }
}
