namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// Turns the website's type and stage names into the enums, ignoring case.
    /// </summary>
    public static class DataConverters
    {
        /// <summary>
        /// A missing or unknown type gives Other.
        /// </summary>
        public static ProductType ToProductType(string productType)
        {
            ProductType result;
            return System.Enum.TryParse(productType, true, out result) ? result : ProductType.Other;
        }

        /// <summary>
        /// A missing or unknown stage gives Stable.
        /// </summary>
        public static DevelopmentStage ToDevelopmentStage(string developmentStage)
        {
            DevelopmentStage result;
            return System.Enum.TryParse(developmentStage, true, out result) ? result : DevelopmentStage.Stable;
        }
    }
}
