/*
 * Purchased and Commercial are aliases of Purchase, so all three compare equal.
 */
namespace Telerik.CommonInstaller.DataModels
{
    public enum LicenseType
    {
        Free,
        Trial,
        Purchase,
        Purchased = Purchase,
        Commercial = Purchase,
        EducationalEdition
    }
}
