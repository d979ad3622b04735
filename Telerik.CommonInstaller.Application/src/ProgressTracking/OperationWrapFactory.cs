/*
 * Chooses the wrap type from the cookie's trackable tag. Download operations get a
 * DownloadOperationWrap with byte tracking, and every other type gets the generic OperationWrap.
 */
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.Helpers.OperationMetadata;
using Telerik.OperationFramework.Interfaces;

namespace Telerik.CommonInstaller.Application.ProgressTracking
{
    public static class OperationWrapFactory
    {
        public static OperationWrap CreateOperationWrap(IOperationStateCookie cookie, IOperationSequenceCookie sequenceCookie, ProductVersion product)
        {
            // This cast runs before either constructor's tag check, so an unsuitable tag fails
            // here.
            var operationType = ((TrackableOperationTag)cookie.Tag).OperationType;

            if (operationType == TrackableOperationType.Download)
            {
                return new DownloadOperationWrap(cookie, sequenceCookie, product);
            }

            return new OperationWrap(cookie, sequenceCookie, product);
        }
    }
}
