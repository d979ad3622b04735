/*
 * Which way completed progress ticks move; the numbers match a master reset's direction field.
 */
namespace Telerik.CommonInstaller.Installation.Helpers
{
    public enum ProgressDirection
    {
        Forward = 0,
        Backward = 1
    }
}
