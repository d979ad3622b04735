/*
 * One-way WPF binding converter that shows a string in upper case. ConvertBack throws
 * NotSupportedException.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ToUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through before the type checks, so a null binding value never throws.
            if (value == null)
            {
                return null;
            }

            // Only string or object targets are accepted. Any other target type, or a value that
            // is not a string, throws InvalidOperationException.
            if (targetType != typeof(string) && targetType != typeof(object))
            {
                throw new InvalidOperationException("The target must be a string");
            }

            if (!(value is string))
            {
                throw new InvalidOperationException("The value must be a string");
            }

            // ToUpper without arguments uses the current culture's casing rules.
            return ((string)value).ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
