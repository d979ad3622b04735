namespace Telerik.CommonInstaller.SystemWrappers.Registry.Interfaces
{
    /// <summary>
    /// One open registry key; a null name stands for the key's default value.
    /// </summary>
    public interface IRegistryKey
    {
        /// <summary>
        /// Returns null when the value does not exist.
        /// </summary>
        object GetValue(string valueName);

        void SetValue(string valueName, object value);
    }
}
