/*
 * Turns a boolean binding value into one of two strings set on the converter, which makes the
 * binding one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    public class BoolToTextConverter : IValueConverter
    {
        public string TrueValue { get; set; }

        public string FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for null or non-boolean input, so the binding source must be a bool.
            if ((bool)value)
            {
                return this.TrueValue;
            }

            return this.FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
