/*
 * Builds every installer dialog window from a single borderless-sized base created by
 * CreateDialog(string). Message dialogs pair a view with an InstallerDialogViewModel set as
 * DataContext, while the error reporter sets a view model as Content directly. One shared instance
 * serves the dialog services. The windows are only built here, and callers set the owner and show
 * them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Telerik.CommonInstaller.Application.ErrorReports.Application;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs.ViewModels;
using Telerik.CommonInstaller.WebInstaller.Dialogs;
using Telerik.CommonInstaller.WebInstaller.Dialogs.Views;

namespace Telerik.CommonInstaller.WebInstaller.Helpers
{
    /// <summary>
    /// Creates the installer's dialog windows. A dialog window shows its view, or its view model
    /// through App.xaml's templates.
    /// </summary>
    public class DialogFactory
    {
        private const string NoInternetConnectionTitle = "No Internet Connection";
        /// <summary>
        /// {0} takes the product name. For example, "installer" gives "The installer needs an
        /// internet connection...".
        /// </summary>
        private const string NoInternetConnectionMessageFormat = "The {0} needs an internet connection. Please connect to the internet and start it again.";
        private const string ConnectivityProblemMessage = "The installer could not reach the server.";
        private const string ApplicationErrorTitle = "Application Error";

        /// <summary>
        /// Created when the type is first used and shared by every dialog service.
        /// </summary>
        private static readonly DialogFactory instance = new DialogFactory();

        public static DialogFactory Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The basic view shows the message with one button per option.
        /// </summary>
        public DialogBase CreateInstallerDialog(string title, string message, IList<DialogOption> options)
        {
            return this.CreateDialog(title, new BasicDialogView(), message, options);
        }

        public DialogBase CreateConnectivityTroubleshootingDialog(string title)
        {
            // No url is given, so only the message is shown.
            return this.CreateConnectivityTroubleshootingDialog(title, ConnectivityProblemMessage, null);
        }

        /// <summary>
        /// The dialog answers Retry or Close; the url is the address that failed.
        /// </summary>
        public DialogBase CreateConnectivityTroubleshootingDialog(string title, string message, string url)
        {
            // A url is added on its own line under the message. An empty url adds nothing.
            var text = string.IsNullOrEmpty(url) ? message : message + Environment.NewLine + url;
            return this.CreateDialog(title, new ConnectivityTroubleshootingView(), text, new[] { DialogOption.Retry, DialogOption.Close });
        }

        public Window CreateApplicationDeprecatedDialog()
        {
            return new ApplicationDeprecatedDialog();
        }

        public Window CreateApplicationErrorReporter(Exception exception)
        {
            // The entry assembly's name tells the error report which application crashed.
            var dialog = this.CreateDialog(ApplicationErrorTitle);
            var errorInfo = new ApplicationCrashErrorInfo(exception, Assembly.GetEntryAssembly().GetName().Name);
            // The view model is the content itself and is shown through its data template. It also
            // receives the window it lives in.
            dialog.Content = new ApplicationErrorReporterViewModel(errorInfo, dialog);
            return dialog;
        }

        public Window CreateNoInternetConnectionDialog(string productName)
        {
            // Close is the only answer offered.
            return this.CreateInstallerDialog(NoInternetConnectionTitle, string.Format(NoInternetConnectionMessageFormat, productName), new[] { DialogOption.Close });
        }

        /// <summary>
        /// An empty dialog window, sized to what it shows.
        /// </summary>
        public DialogBase CreateDialog(string title)
        {
            // The window fits its content, cannot be resized, and starts at the screen centre
            // until a caller moves it.
            return new DialogBase
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
        }

        private DialogBase CreateDialog(string title, FrameworkElement view, string message, IList<DialogOption> options)
        {
            var dialog = this.CreateDialog(title);
            // The view gets its bindings from the view model below through the window's inherited
            // DataContext.
            dialog.Content = view;
            dialog.DataContext = new InstallerDialogViewModel(title, message, options, dialog);
            return dialog;
        }
    }
}
