/*
 * Entry point: shows a splash image, then creates and runs the WPF application on this thread.
 */
using System;
using System.Windows;

using Telerik.CommonInstaller.Application;

namespace Telerik.CommonInstaller.WebInstaller
{
    public class CommonInstaller
    {
        private const string SplashImageFile = @"Resources\Images\splash.jpg";

        [STAThread]
        public static void Main()
        {
            var splash = new SplashScreen(SplashImageFile);
            splash.Show(false);

            var application = new App();
            application.MainWindowReady += (s, a) => splash.Close(TimeSpan.FromSeconds(0));
            // The splash was shown without auto-close, so without this handler an error before the
            // main window appears would leave it open.
            application.ErrorOccur += (s, a) => splash.Close(TimeSpan.FromSeconds(0));

            application.InitializeComponent();
            application.Run();
        }
    }
}
