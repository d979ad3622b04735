namespace Telerik.CommonInstaller.Application.DataModel.Features
{
    using Telerik.CommonInstaller.DataModels.Installation.Features;
    
    /// <summary>
    /// Represents an input field anchored to global features
    /// </summary>
    public class GlobalFeature
    {
        /// <summary>
        /// Initializes a new instance of the GlobalFeature class.
        /// </summary>
        /// <param name="globalFeature">The global feature.</param>
        public GlobalFeature(GlobalFeatureInfo globalFeature)
        {
            // Every value is copied from the info once. The properties have private setters, so
            // later changes to the info do not show up here.
            this.DisplayName = globalFeature.DisplayName;
            this.AggregatedDisplayName = globalFeature.AggregatedDisplayName;
            this.Id = globalFeature.Id;
            this.Order = globalFeature.Order;
            // This holds the detection reference from RequiredConditionRef, which lists the
            // installed products and versions to check.
            this.RequiredCondition = globalFeature.RequiredConditionRef;
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the display name of the feature plus name of parent feature if such exists
        /// </summary>
        public string AggregatedDisplayName { get; private set; }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the display order.
        /// </summary>
        public int Order { get; private set; }

        /// <summary>
        /// Gets the required installed products acceptance criteria with versions to check.
        /// </summary>
        public Telerik.CommonInstaller.DataModels.Detection.DetectionRef RequiredCondition { get; private set; }
    }
}
