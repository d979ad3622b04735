/*
 * Declares a WPF attached property, StateIndicator, that any DependencyObject can carry, with
 * StateIndicator.None as its default. The static Get/Set pair is the accessor form that XAML uses
 * for attached properties.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System.Windows;

    public class StateIndicatorContainer
    {
        public static readonly DependencyProperty StateIndicatorProperty = 
                DependencyProperty.RegisterAttached("StateIndicator", typeof(StateIndicator), typeof(StateIndicatorContainer), new PropertyMetadata(StateIndicator.None));

        public static StateIndicator GetStateIndicator(DependencyObject obj)
        {
            return (StateIndicator)obj.GetValue(StateIndicatorProperty);
        }

        public static void SetStateIndicator(DependencyObject obj, StateIndicator value)
        {
            obj.SetValue(StateIndicatorProperty, value);
        }
    }
}
