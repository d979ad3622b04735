/*
 * Caps how many tokens are out at once at a quota and queues further requests in arrival order.
 * Each release grants the next queued request. Callbacks run asynchronously, so they do not
 * execute under the pool's lock.
 */
using System;
using System.Collections.Generic;

namespace Telerik.OperationFramework.ResourceOperation
{
    public class ResourcePool : IResourcePool
    {
        private int quota;

        private Queue<ResourceAcquisitionCallback> acquisitionQueue = new Queue<ResourceAcquisitionCallback>();
        private List<object> acquiredResources = new List<object>();

        private object syncObject = new object();

        public ResourcePool(int quota)
        {
            this.quota = quota;
        }

        public void RequestResource(ResourceAcquisitionCallback callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                // A free slot is granted directly only when nobody is queued, so a new request
                // cannot overtake waiting ones. With a quota of 2, a third request waits until a
                // token is released; with a quota of zero or less, every request is queued.
                if (acquiredResources.Count < quota && acquisitionQueue.Count == 0)
                {
                    this.HandleResourceAvailable(callback);
                }
                else
                {
                    acquisitionQueue.Enqueue(callback);
                }
            }
        }

        public void ReleaseResource(object resourceToken)
        {
            if (resourceToken == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                // A token that did not come from this pool is not found, so nothing is removed.
                acquiredResources.Remove(resourceToken);
                if (acquiredResources.Count < quota && acquisitionQueue.Count > 0)
                {
                    HandleResourceAvailable(acquisitionQueue.Dequeue());
                }
            }
        }

        private void HandleResourceAvailable(ResourceAcquisitionCallback callback)
        {
            var resourceToken = new object();
            acquiredResources.Add(resourceToken);
            callback.BeginInvoke(resourceToken, null, null);
        }
    }
}
