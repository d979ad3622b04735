/*
 * Describes a pool that hands out tokens through a callback and takes them back when they are
 * released.
 */
namespace Telerik.OperationFramework.ResourceOperation
{
    public delegate void ResourceAcquisitionCallback(object resourceToken);

    public interface IResourcePool
    {
        void RequestResource(ResourceAcquisitionCallback callback);

        void ReleaseResource(object resourceToken);
    }
}
