namespace Telerik.CommonInstaller.Application.DataModel
{
    /// <summary>
    /// How one product version relates to another, worked out from their MSI installers.
    /// </summary>
    public enum ProductVersionRelation
    {
        None,
        PreviousVersion,
        ParallelPreviousVersion,
        Identical,
        NewerVersion,
        ConflictingVersion
    }
}
