/*
 * One-way WPF converter that inverts visibility: Visible maps to Collapsed, and both Hidden and
 * Collapsed map to Visible. The value must be a boxed Visibility, and ConvertBack throws
 * NotImplementedException.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class VisibilityToOpositeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility temp = (Visibility)value;
            return (temp == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
