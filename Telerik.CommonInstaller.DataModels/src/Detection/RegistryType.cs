/*
 * Enumerates the CurrentUser and LocalMachine registry hives, plus MSI as a third kind.
 */
namespace Telerik.CommonInstaller.DataModels.Detection
{
	public enum RegistryType
	{
		CurrentUser,
		LocalMachine,
		MSI,
	}
}
