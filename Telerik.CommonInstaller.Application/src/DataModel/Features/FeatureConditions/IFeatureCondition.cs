namespace Telerik.CommonInstaller.Application.DataModel.Features.FeatureConditions
{
    /// <summary>
    /// Works out a feature's selection again when the features around it change.
    /// </summary>
    public interface IFeatureCondition
    {
        bool ReevaluateSelection(Feature feature);
    }
}
