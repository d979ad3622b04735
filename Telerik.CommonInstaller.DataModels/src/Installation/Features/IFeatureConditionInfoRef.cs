namespace Telerik.CommonInstaller.DataModels.Installation.Features
{
    /// <summary>
    /// A rule that reevaluates a feature's selection when another feature's selection changes.
    /// </summary>
    public interface IFeatureConditionInfoRef
    {
    }

    /// <summary>
    /// The feature is selected while any of its children is.
    /// </summary>
    public class ChildSelectedFeatureConditionRef : IFeatureConditionInfoRef
    {
    }

    /// <summary>
    /// The feature follows its parent's selection.
    /// </summary>
    public class ParentSelectedFeatureConditionRef : IFeatureConditionInfoRef
    {
    }
}
