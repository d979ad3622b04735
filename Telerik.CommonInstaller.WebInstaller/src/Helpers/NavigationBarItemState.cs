/*
 * Defines an enumeration of three states: passed, current and not passed.
 */
namespace Telerik.CommonInstaller.WebInstaller.Helpers
{

	public enum NavigationBarItemState
	{
		Passed,
		Current,
		NotPassed
	}
}
