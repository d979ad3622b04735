/*
 * Maps a condition reference from the installation data model to its runtime condition, as an
 * extension method: a child-selected reference yields a ChildSelectedCondition and a
 * parent-selected reference yields a ParentSelectedCondition.
 */
using System;
using Telerik.CommonInstaller.DataModels.Installation.Features;

namespace Telerik.CommonInstaller.Application.DataModel.Features.FeatureConditions
{
    public static class FeatureConditionsRepository
    {
        public static IFeatureCondition ConvertToFeatureCondition(this IFeatureConditionInfoRef conditionRef)
        {
            var childSelectedFeatureCondition = conditionRef as ChildSelectedFeatureConditionRef;
            if (childSelectedFeatureCondition != null)
            {
                return new ChildSelectedCondition();
            }

            var parentSelectedFeatureCondition = conditionRef as ParentSelectedFeatureConditionRef;
            if (parentSelectedFeatureCondition != null)
            {
                return new ParentSelectedCondition();
            }

            // Any other reference type, including a null reference, reaches this exception, so
            // each new reference kind needs its own branch above.
            throw new InvalidOperationException("Unexpected condition reference");
        }
    }
}
