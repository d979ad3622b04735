using System.Windows;
using System.Windows.Media;

namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// Searches an element's visual tree.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of type T, depth first, or null when there is none.
        /// </summary>
        public static T FindChildByType<T>(this UIElement element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T ?? (child is UIElement ? ((UIElement)child).FindChildByType<T>() : null);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
