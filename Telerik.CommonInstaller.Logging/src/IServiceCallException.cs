namespace Telerik.CommonInstaller.Logging
{
    /// <summary>
    /// An exception from a call to a remote service, carrying the address that was called.
    /// </summary>
    public interface IServiceCallException
    {
        string Url { get; }
    }
}
