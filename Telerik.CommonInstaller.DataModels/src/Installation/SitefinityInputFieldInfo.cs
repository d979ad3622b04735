namespace Telerik.CommonInstaller.DataModels.Installation
{
    /// <summary>
    /// Marks a Sitefinity installer whose trial, edition and credential options the application
    /// sets.
    /// </summary>
    public class SitefinityInputFieldInfo : InputFieldInfo
    {
    }
}
