/*
 * Attached properties that let XAML drive a WebBrowser: BrowserSource sets its address from a
 * string, and Navigating runs a command each time it starts to navigate. Both change callbacks act
 * only when the target is a WebBrowser and ignore any other element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Telerik.CommonInstaller.WebInstaller
{
    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Defaults to null; every change goes through BrowserSourcePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty BrowserSourceProperty = DependencyProperty.RegisterAttached(
            "BrowserSource",
            typeof(string),
            typeof(WebBrowserExtensions),
            new UIPropertyMetadata(null, BrowserSourcePropertyChanged));

        public static readonly DependencyProperty NavigatingProperty = DependencyProperty.RegisterAttached(
            "Navigating",
            typeof(ICommand),
            typeof(WebBrowserExtensions),
            new UIPropertyMetadata(NavigatingChanged));

        public static string GetBrowserSource(DependencyObject obj)
        {
            return (string)obj.GetValue(BrowserSourceProperty);
        }

        public static void SetBrowserSource(DependencyObject obj, string value)
        {
            obj.SetValue(BrowserSourceProperty, value);
        }

        public static ICommand GetNavigating(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(NavigatingProperty);
        }

        public static void SetNavigating(DependencyObject obj, ICommand value)
        {
            obj.SetValue(NavigatingProperty, value);
        }

        private static void BrowserSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = obj as WebBrowser;

            if (webBrowser != null)
            {
                var newValue = e.NewValue as string;
                // The Uri string constructor needs an absolute address and throws
                // UriFormatException for a relative or empty string; null clears the source.
                webBrowser.Source = newValue != null ? new Uri(newValue) : null;
            }
        }

        /// <summary>
        /// Subscribes when a command is set and unsubscribes when it is cleared. Changing from one
        /// non-null command to another keeps a single subscription, so the command runs once per
        /// navigation.
        /// </summary>
        private static void NavigatingChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = target as WebBrowser;

            if (webBrowser != null)
            {
                if (e.NewValue != null)
                {
                    webBrowser.Navigating -= Navigating;
                    webBrowser.Navigating += Navigating;
                }
                else
                {
                    webBrowser.Navigating -= Navigating;
                }
            }
        }

        private static void Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // The command is read at each navigation, so the latest value is used without
            // resubscribing.
            ICommand command = GetNavigating(sender as WebBrowser);

            // CanExecute is asked with null while Execute gets the event args, which lets the
            // command cancel the navigation through them.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(e);
            }
        }
    }
}
