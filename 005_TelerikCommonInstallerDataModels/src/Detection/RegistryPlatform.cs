namespace Telerik.CommonInstaller.DataModels.Detection
{
    /// <summary>
    /// Registry view to read, 32-bit or 64-bit.
    /// </summary>
    public enum RegistryPlatform
    {
        X86,
        X64
    }
}
