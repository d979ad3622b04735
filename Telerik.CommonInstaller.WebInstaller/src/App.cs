/*
 * Starts and stops the web installer application. On startup it turns off cookie persistence for
 * WinINet in this process, then records app start and the configured collection through a metrics
 * service; on exit it records app stop. The collection code comes from the app settings, and the
 * metrics service is built lazily from it. That single service instance is also handed to the main
 * window. Dialog and window creation that the base class asks for is forwarded to a shared dialog
 * factory.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Collections.Generic;
using System.Configuration;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.Services;
using Telerik.CommonInstaller.Application.Metrics;
using Telerik.CommonInstaller.InstallerUIBase;
using Telerik.CommonInstaller.InstallerUIBase.Dialogs;
using Telerik.CommonInstaller.WebInstaller.Metrics;

namespace Telerik.CommonInstaller.WebInstaller
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ApplicationBase
    {
        /// <summary>
        /// These two values are passed together to InternetSetOption by SuppressCookiePersistence,
        /// and are named after the WinINet option and value they select.
        /// </summary>
        private const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
        private const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;

        private IMetricsService metricsService;
        private string collectionCode;

        /// <summary>
        /// A zero handle passed as hInternet applies the option to the whole process's WinINet
        /// session rather than to one connection.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetOption(
           int hInternet,
           int dwOption,
           System.IntPtr lpBuffer,
           int dwBufferLength
        );

        protected override string TelerikInstallerProductName
        {
            get
            {
                return "Telerik Trial Installer";
            }
        }

        protected override string CollectionCode
        {
            get
            {
                // An empty or missing setting is not cached, so the settings are read again on
                // each access until a non-empty value is found.
                if (string.IsNullOrEmpty(this.collectionCode))
                {
                    this.collectionCode = ConfigurationManager.AppSettings[Constants.CollectionCodeSettingKey];
                }

                return this.collectionCode;
            }
        }

        protected IMetricsService MetricsService
        {
            get
            {
                // Created on first use and then reused, so start, collection, stop and main-window
                // tracking all go through one instance.
                if (this.metricsService == null)
                {
                    this.metricsService = new MetricsService(new MetricsSettings(this.CollectionCode), new TrackingConstants(), new MetricsServiceActiveChecker());
                }

                return this.metricsService;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Runs before the first metrics call, so the option is already set when start and
            // collection tracking run.
            SuppressCookiePersistence();

            this.MetricsService.TrackAppStart();
            this.MetricsService.TrackCollection(this.CollectionCode);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            this.MetricsService.TrackAppStop();

            base.OnExit(e);
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow(this.MetricsService);
        }

        protected override DialogBase CreateInstallerDialog(string title, string message, IList<DialogOption> options)
        {
            return Helpers.DialogFactory.Instance.CreateInstallerDialog(title, message, options);
        }

        protected override DialogBase CreateConnectivityTroubleshootingDialog(string title)
        {
            return Helpers.DialogFactory.Instance.CreateConnectivityTroubleshootingDialog(title);
        }

        protected override DialogBase CreateConnectivityTroubleshootingDialog(string title, string message, string url)
        {
            return Helpers.DialogFactory.Instance.CreateConnectivityTroubleshootingDialog(title, message, url);
        }

        protected override Window CreateApplicationDeprecatedDialog()
        {
            return Helpers.DialogFactory.Instance.CreateApplicationDeprecatedDialog();
        }

        protected override Window CreateApplicationErrorDialog(Exception e)
        {
            return Helpers.DialogFactory.Instance.CreateApplicationErrorReporter(e);
        }

        protected override Window CreateNoInternetConnectionDialog()
        {
            return Helpers.DialogFactory.Instance.CreateNoInternetConnectionDialog(this.TelerikInstallerProductName);
        }

        private static void SuppressCookiePersistence()
        {
            // Four bytes of unmanaged memory hold the option value, because the native call takes
            // a pointer plus its length rather than the integer itself. The finally block frees
            // the memory whether or not the call succeeds.
            var optionPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
            try
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(optionPtr, INTERNET_SUPPRESS_COOKIE_PERSIST);
                // The returned bool is not checked, and any exception is swallowed (for example
                // when the native entry point cannot be loaded), so startup continues either way.
                InternetSetOption(0, INTERNET_OPTION_SUPPRESS_BEHAVIOR, optionPtr, sizeof(int));
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(optionPtr);
            }
        }
    }
}
