/*
 * Attached behavior that lets the Space key toggle a CheckBox inside an element. Setting
 * ToggleChildCheckBox to true hooks the element's PreviewKeyDown routed event, and the handler
 * finds a CheckBox within it through FindChildByType and flips it.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public static class ToggleChildCheckBoxBehavior
    {
        public static readonly DependencyProperty ToggleChildCheckBoxProperty = 
            DependencyProperty.RegisterAttached("ToggleChildCheckBox", typeof(bool), typeof(ToggleChildCheckBoxBehavior),
                                                new PropertyMetadata(PreviewKeyDownCallback));

        public static bool GetToggleChildCheckBox(DependencyObject obj)
        {
            return (bool)obj.GetValue(ToggleChildCheckBoxProperty);
        }

        public static void SetToggleChildCheckBox(DependencyObject obj, bool value)
        {
            obj.SetValue(ToggleChildCheckBoxProperty, value);
        }

        /// <summary>
        /// Runs on every change of the attached value. The old handler is removed first and a new
        /// one is added only when the new value is true, so going from true to false detaches it
        /// and the handler is never attached twice.
        /// </summary>
        private static void PreviewKeyDownCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as UIElement;

            if (element != null)
            {
                if (args.OldValue != null)
                {
                    //remove the event handler  
                    element.RemoveHandler(UIElement.PreviewKeyDownEvent, new RoutedEventHandler(PreviewKeyDownEventHandler));
                }

                if (args.NewValue != null)
                {
                    if ((bool)args.NewValue)
                    {
                        //add the event handling since it is no null  
                        element.AddHandler(UIElement.PreviewKeyDownEvent, new RoutedEventHandler(PreviewKeyDownEventHandler));
                    }
                }
            }
        }

        private static void PreviewKeyDownEventHandler(object sender, RoutedEventArgs e)
        {
            var key = ((KeyEventArgs)e).Key;
            if (key != Key.Space)
            {
                return;
            }

            // Space is marked handled before the enabled check, so the key press is consumed even
            // when the CheckBox is disabled.
            e.Handled = true;

            var treeViewItem = sender as UIElement;

            var checkBox = treeViewItem.FindChildByType<CheckBox>();

            if (checkBox.IsEnabled)
            {
                // An indeterminate (null) state stays null. Otherwise true becomes false and false
                // becomes true.
                checkBox.IsChecked = checkBox.IsChecked == null ? (bool?)null : !checkBox.IsChecked;
            }
        }
    }
}
