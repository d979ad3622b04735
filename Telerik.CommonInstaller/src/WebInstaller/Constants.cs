/*
 * Keys of the stored settings that hold the current collection code and its color.
 */
namespace Telerik.CommonInstaller.WebInstaller
{
    public static class Constants
    {
        public const string CollectionCodeSettingKey = "CurrentCollection";
        public const string CollectionColorSettingKey = "CollectionColor";
    }
}
