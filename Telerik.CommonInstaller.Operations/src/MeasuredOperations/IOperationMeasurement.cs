namespace Telerik.CommonInstaller.Operations.MeasuredOperations
{
    /// <summary>
    /// Marks the start and the end of a measured installation; the application layer implements it
    /// to report the installation to the vendor's services.
    /// </summary>
    public interface IOperationMeasurement
    {
        void MarkStart();

        void MarkEnd();
    }
}
