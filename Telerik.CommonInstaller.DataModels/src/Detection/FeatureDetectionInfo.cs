using System;

namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Installed when the feature of the Windows Installer product is installed locally. Built in
    /// code on every read, so two infos for the same product and feature are equal and share one
    /// cache entry.
    /// </summary>
    public class FeatureDetectionInfo : DetectionInfoBase
    {
        public FeatureDetectionInfo(Guid productCode, string featureId)
        {
            this.ProductCode = productCode;
            this.FeatureId = featureId;
        }

        public Guid ProductCode { get; private set; }

        public string FeatureId { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as FeatureDetectionInfo;
            return other != null && other.ProductCode == this.ProductCode && other.FeatureId == this.FeatureId;
        }

        public override int GetHashCode()
        {
            return this.ProductCode.GetHashCode() ^ (this.FeatureId ?? string.Empty).GetHashCode();
        }
    }
}
