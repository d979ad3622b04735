namespace Telerik.CommonInstaller.Application.Estimation
{
    /// <summary>
    /// Whether an estimated package belongs to a product or is a prerequisite of one.
    /// </summary>
    public enum PackageType
    {
        Product,
        Prerequisite
    }
}
