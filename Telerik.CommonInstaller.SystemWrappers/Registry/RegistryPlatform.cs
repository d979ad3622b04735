namespace Telerik.CommonInstaller.SystemWrappers.Registry
{
    /// <summary>
    /// Registry view to open: the 32-bit or the 64-bit one. The other names are
    /// the spellings callers use for the same views.
    /// </summary>
    public enum RegistryPlatform
    {
        x86,
        x64,
        x32 = x86,
        Registry32 = x86,
        Registry32Bit = x86,
        Windows32Bit = x86,
        x64_32Bit = x86
    }
}
