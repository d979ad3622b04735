namespace Telerik.CommonInstaller.Application.Helpers.RelatedInstallerDetector
{
    /// <summary>
    /// How an installed package relates to an installer with the same upgrade code.
    /// </summary>
    public enum InstallerRelation
    {
        None,
        PreviousVersion,
        ParallelPreviousVersion,
        Identical,
        NewerVersion,
        ConflictingVersion
    }
}
