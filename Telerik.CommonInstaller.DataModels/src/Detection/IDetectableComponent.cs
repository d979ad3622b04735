/*
 * Lets any component hand out the DetectionInfoBase that describes how it is detected.
 */
namespace Telerik.CommonInstaller.DataModels.Detection
{
    public interface IDetectableComponent
    {
        DetectionInfoBase DetectionInfo { get; }
    }
}
