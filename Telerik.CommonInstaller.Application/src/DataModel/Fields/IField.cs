namespace Telerik.CommonInstaller.Application.DataModel.Fields
{
    /// <summary>
    /// An installer input whose value is passed to the installer as command-line properties.
    /// </summary>
    public interface IField
    {
        string GetArguments();
    }
}
