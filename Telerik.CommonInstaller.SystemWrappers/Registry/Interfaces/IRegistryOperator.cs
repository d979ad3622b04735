namespace Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces
{
    /// <summary>
    /// Opens and creates registry keys in a given hive and view.
    /// </summary>
    public interface IRegistryOperator
    {
        /// <summary>
        /// Opens the key for reading; null when it does not exist.
        /// </summary>
        IRegistryKey OpenRegistryKey(RegistryRoot registryRoot, RegistryPlatform registryPlatform, string subKeyName);

        /// <summary>
        /// Opens the key for writing, creating it when missing.
        /// </summary>
        IRegistryKey CreateRegistryKey(RegistryRoot registryRoot, RegistryPlatform registryPlatform, string subKeyName);
    }
}
