using Telerik.CommonInstaller.SystemWrappers.Registry.Win32;

namespace Telerik.CommonInstaller.SystemWrappers.Registry
{
    /// <summary>
    /// The default registry operator: the Windows registry through the .NET registry API.
    /// </summary>
    public class RegistryOperator : Win32RegistryOperator
    {
    }
}
