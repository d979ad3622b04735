/*
 * Names a 32-bit or 64-bit registry view. The lowercase members are aliases with the same values
 * and are marked XmlIgnore.
 */
namespace Telerik.CommonInstaller.DataModels.Detection
{
    public enum RegistryPlatform
    {
        X86,
        X64,
        [System.Xml.Serialization.XmlIgnore]
        x86 = X86,
        [System.Xml.Serialization.XmlIgnore]
        x64 = X64
    }
}
