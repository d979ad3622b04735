namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    /// <summary>
    /// Compresses a request body before it is sent.
    /// </summary>
    public interface IArchivator
    {
        byte[] Compress(byte[] data);
    }
}
