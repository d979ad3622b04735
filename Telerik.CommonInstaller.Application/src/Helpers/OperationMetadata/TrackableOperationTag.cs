/*
 * Immutable tag recording an operation's TrackableOperationType, whether it concerns a Telerik
 * product, and the installer's name; all three are set only through the constructor.
 */
namespace Telerik.CommonInstaller.Application.Helpers.OperationMetadata
{
    public class TrackableOperationTag
    {
        public TrackableOperationTag(TrackableOperationType operationType, bool isTelerikProduct, string installerName)
        {
            this.OperationType = operationType;
            this.IsTelerikProduct = isTelerikProduct;
            InstallerName = installerName;
        }

        public bool IsTelerikProduct { get; private set; }

        public TrackableOperationType OperationType { get; private set; }

        public string InstallerName { get; private set; }
    }
}
