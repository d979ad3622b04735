/*
 * Runs the start-up and error handling shared by the installer's WPF applications. The constructor
 * sets up the version, configuration and settings services and attaches the communication,
 * dispatcher and message handlers; OnExit detaches them. On startup, InitializeMainWindow puts
 * either the real main window or a blocking dialog into MainWindow, and ShowMainWindow shows it
 * and ties application shutdown to its closing. Unhandled dispatcher exceptions and web failures
 * are turned into dialogs and metrics. Most error paths report in the background and then end the
 * session as Failed and shut down on the UI thread.
 */
namespace Telerik.CommonInstaller.InstallerUIBase
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.Threading;
  using System.Windows;
  using System.Windows.Threading;
  using Telerik.CommonInstaller.Application;
  using Telerik.CommonInstaller.Application.DataModel;
  using Telerik.CommonInstaller.Application.Exceptions;
  using Telerik.CommonInstaller.Application.Helpers;
  using Telerik.CommonInstaller.Application.Services;
  using Telerik.CommonInstaller.Application.UserSettings;
  using Telerik.CommonInstaller.DataAccess;
  using Telerik.CommonInstaller.DataAccess.Exceptions;
  using Telerik.CommonInstaller.DataAccess.Helpers;
  using Telerik.CommonInstaller.InstallerUIBase.Dialogs;
  using Telerik.CommonInstaller.DataAccess.RestClient;
  using AppSessionService = Telerik.CommonInstaller.Application.Services.SessionService;
  using ErrorEventArgs = Telerik.CommonInstaller.DataAccess.ErrorEventArgs;

  public abstract class ApplicationBase : System.Windows.Application
  {
    /// <summary>
    /// The Global\ prefix puts the named mutex in the machine-wide namespace, so installers started
    /// from different user sessions contend for the same mutex.
    /// </summary>
    private const string MutexName = "Global\\TelerikInstallerMutex";
    /// <summary>
    /// Title for every connectivity troubleshooting dialog opened by
    /// CommunicationExceptionHandler_WebExceptionOccurred.
    /// </summary>
    private const string DefaultConnectionProblemMessage = "Connection Problem (Error connecting to www.installer-vendor.example)";
    private const string UnhandledErrorType = "UnhandledError";

    /// <summary>
    /// Owned by this process only while ConcurrencyMutexGrabbed is true, and only then released and
    /// disposed in OnExit.
    /// </summary>
    private readonly Mutex concurrencyMutex;
    private readonly CommunicationExceptionHandler communicationExceptionHandler;
    private readonly SettingsRepository settingsRepository;

    /// <summary>
    /// The services are initialised first: SessionService reads the wrapper when it is first
    /// touched. The handlers attached here are detached in OnExit.
    /// </summary>
    protected ApplicationBase()
    {
      ProductVersionServiceWrapper.InitializeService(this.ApplicationName);
      // CreateConfigurationFileLocator reads ProductVersionServiceWrapper.Instance.ClientSettings,
      // so the wrapper must be initialized on the line before.
      ConfigurationInfoService.InitializeService(this.CreateConfigurationFileLocator(), ProductVersionServiceWrapper.Instance.ReportMetricsAsync);

      // initiallyOwned is false, so creating the mutex takes no ownership; ownership is only
      // requested in TryGrabConcurrencyMutex.
      this.concurrencyMutex = new Mutex(false, MutexName);
      this.settingsRepository = this.CreateSettingsRepository();
      this.communicationExceptionHandler = CommunicationExceptionHandler.CreateDefault();
      this.communicationExceptionHandler.WebExceptionOccurred += this.CommunicationExceptionHandler_WebExceptionOccurred;
      this.DispatcherUnhandledException += this.Application_DispatcherUnhandledException;
      MessageService.Instance.MessageRequested += this.OnMessageRequested;
    }

    /// <summary>
    /// Raised by ShowMainWindow just before the chosen window, which may be one of the blocking
    /// dialogs, is shown.
    /// </summary>
    public event EventHandler MainWindowReady;

    // Occurs when an error occurs during startup.
    public event EventHandler ErrorOccur;

    protected abstract string CollectionCode { get; }

    protected abstract string TelerikInstallerProductName { get; }

    protected virtual string ApplicationName
    {
      get
      {
        return "Installer";
      }
    }

    /// <summary>
    /// Stays false when startup stops before the mutex check, for example when there is no internet
    /// connection, so OnExit leaves the mutex alone.
    /// </summary>
    protected bool ConcurrencyMutexGrabbed { get; private set; }

    protected abstract Window CreateMainWindow();

    protected abstract DialogBase CreateInstallerDialog(string title, string message, IList<DialogOption> options);

    protected abstract DialogBase CreateConnectivityTroubleshootingDialog(string title);

    protected abstract DialogBase CreateConnectivityTroubleshootingDialog(string title, string message, string url);

    protected abstract Window CreateApplicationDeprecatedDialog();

    protected abstract Window CreateNoInternetConnectionDialog();

    protected abstract Window CreateApplicationErrorDialog(Exception e);

    protected virtual SettingsRepository CreateSettingsRepository()
    {
      return new SettingsRepository();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      try
      {
        this.InitializeMainWindow();

        if (this.IsMainWindowInitialized())
        {
          this.ShowMainWindow();
        }
      }
      catch
      {
        // Subscribers learn of the startup failure first; the bare throw then rethrows the
        // original exception with its stack trace intact.
        this.RaiseErrorOccur();
        throw;
      }
    }

    protected override void OnExit(ExitEventArgs e)
    {
      this.communicationExceptionHandler.WebExceptionOccurred -= this.CommunicationExceptionHandler_WebExceptionOccurred;
      this.DispatcherUnhandledException -= this.Application_DispatcherUnhandledException;

      MessageService.Instance.MessageRequested -= this.OnMessageRequested;

      // ReleaseMutex throws if the calling thread does not own the mutex, so it is only called
      // when the grab succeeded.
      if (this.ConcurrencyMutexGrabbed)
      {
        this.concurrencyMutex.ReleaseMutex();
        this.concurrencyMutex.Dispose();
      }

      // Every exit path that reaches OnExit ends the session as Success, including exits after
      // an error dialog whose SafeEndSession already ended it.
      AppSessionService.Instance.EndSession(SessionEndReasonType.Success, false);

      base.OnExit(e);
    }

    private ConfigurationFileLocator CreateConfigurationFileLocator()
    {
      var restClient = new RestClient(ProductVersionServiceWrapper.Instance.ClientSettings);
      var downloadsService = new DownloadsService(
                                  restClient,
                                  new Uri(ProductVersionServiceWrapper.Instance.ClientSettings.DownloadsServicesBaseUrl),
                                  new Uri(ProductVersionServiceWrapper.Instance.ClientSettings.TrackingServicesBaseUrl),
                                  ApplicationName);

      return new ConfigurationFileLocator(downloadsService);
    }

    private void InitializeMainWindow()
    {
      // Without a connection only the dialog is prepared: no session is started, no settings are
      // touched and the mutex is never requested.
      if (!InternetConnectionChecker.CheckIsConnectedToInternet())
      {
        this.MainWindow = this.CreateNoInternetConnectionDialog();
        return;
      }

      // The session is started before the settings, mutex and deprecation checks, and the
      // deprecation checker is handed this same session service.
      AppSessionService.Instance.StartSession(this.CollectionCode);
      this.settingsRepository.EnsureSettingsInitialized();

      this.ConcurrencyMutexGrabbed = this.TryGrabConcurrencyMutex();

      if (!this.ConcurrencyMutexGrabbed)
      {
        // If another instance holds the mutex and can be brought to the front, this one shuts down
        // with MainWindow left unset, so OnStartup shows nothing. Otherwise a dialog explains why
        // it cannot continue.
        if (ExistingApplicationInstanceHelper.TryActivateExistingInstance())
        {
          this.Shutdown();
          return;
        }
        else
        {
          this.MainWindow = this.CreateInstallerDialog("Another Instance Running", "Only one instance of the Telerik Installer can be used at a time.", new List<DialogOption>() { DialogOption.OK });
          return;
        }
      }

      if (!AdminPrivilegesChecker.CheckUserHasAdminPrivileges())
      {
        this.MainWindow = this.CreateInstallerDialog("Privileges Required", string.Format(@"Running the {0} requires the user to have administrative privileges.", this.TelerikInstallerProductName), new List<DialogOption>() { DialogOption.OK });
        return;
      }

      if (this.CheckIsDeprecated())
      {
        this.MainWindow = this.CreateApplicationDeprecatedDialog();
        return;
      }

      // Only reached when connected, holding the mutex, running with admin rights and not
      // deprecated.
      this.MainWindow = this.CreateMainWindow();
    }

    private void ShowMainWindow()
    {
      // Whichever window was chosen, the real main window or a blocking dialog, closing it ends
      // the application.
      this.MainWindow.Closed += (x, y) => this.Shutdown();
      this.RaiseMainWindowReady();
      this.MainWindow.Show();
      this.MainWindow.Activate();
    }

    private bool IsMainWindowInitialized()
    {
      return this.MainWindow != null;
    }

    private bool CheckIsDeprecated()
    {
      var deprecationChecker = new DeprecationChecker(AppSessionService.Instance, ApplicationVersionHelper.ApplicationVersion, new HandledErrorMetricsReporter());
      return deprecationChecker.IsDeprecated();
    }

    private void RaiseMainWindowReady()
    {
      if (this.MainWindowReady != null)
      {
        this.MainWindowReady(this, EventArgs.Empty);
      }
    }

    private void RaiseErrorOccur()
    {
      if (this.ErrorOccur != null)
      {
        this.ErrorOccur(this, EventArgs.Empty);
      }
    }

    private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // Marking the exception handled stops WPF from ending the process here. Each branch then
      // searches the inner exception chain by type, and the reporting it starts ends the session
      // as Failed and shuts the application down once it completes.
      e.Handled = true;

      var innerMostException = InnerExceptionSearcher.GetInnerMostExceptionOfType<ConnectivityException>(e.Exception);
      if (innerMostException != null)
      {
        // A connectivity failure shows no dialog in this branch; it is only reported, under the
        // ConnectivityError metrics type.
        this.ReportError(e.Exception, "ConnectivityError");
      }
      else
      {
        var dataAccessException = InnerExceptionSearcher.GetInnerMostExceptionOfType<DataAccessFaultException>(e.Exception);
        if (dataAccessException != null)
        {
          this.ShowInstallerDialog("Service Unavailable", "The service is temporary unavailable. Please try again later.", new List<DialogOption>() { DialogOption.Close });
          this.ReportError(e.Exception, UnhandledErrorType);
        }
        else
        {
          // Unlike the two checks above, this one takes the first ConfigurationErrorsException in
          // the chain rather than the innermost.
          var settingsException = InnerExceptionSearcher.GetFirstInnerExceptionOfType<ConfigurationErrorsException>(e.Exception) as ConfigurationErrorsException;
          if (settingsException != null)
          {
            this.ShowInstallerDialog("User Settings File Corrupted", "The user settings file is corrupted. Please restart the application to reload the default settings.", new List<DialogOption>() { DialogOption.Close });
            UserSettingsIntegrityValidator settingsValidator = new UserSettingsIntegrityValidator();
            this.ReportHandledError(e.Exception, "CorruptedUserSettingsFileError");
            // Runs after the dialog is closed, while the handled-error report started on the line
            // before is still going on in the background.
            settingsValidator.EnsureUserSettingsIntegrity();
          }
          else
          {
            var applicationErrorDialog = this.CreateApplicationErrorDialog(e.Exception);
            this.InitializeWindow(applicationErrorDialog);
            applicationErrorDialog.ShowDialog();
            this.ReportError(e.Exception, UnhandledErrorType);
          }
        }
      }
    }

    private void ShowInstallerDialog(string title, string message, IList<DialogOption> options)
    {
      var dialog = this.CreateInstallerDialog(title, message, options);
      this.InitializeWindow(dialog);
      dialog.ShowDialog();
    }

    /// <summary>
    /// The URL, innermost message and stack-trace payload are built on the calling thread. Only the
    /// two service calls run asynchronously through the delegate's BeginInvoke.
    /// </summary>
    private void ReportError(Exception e, string metricsType)
    {
      var errorMessageFacotry = new ErrorMessageFactory();
      var errorUrl = errorMessageFacotry.GetUrl(e);
      var exceptionMessage = MetricsHelper.GetInnerMostExceptionMessage(e);

      var metrics = new Dictionary<string, object>() { { "URL", errorUrl }, { "Exception", exceptionMessage } };
      var errorPayload = PayloadFactory.GetStackTracePayload(e);

      Action reporting = () =>
      {
        ProductVersionServiceWrapper.Instance.ReportMetrics(metricsType, metrics);
        ProductVersionServiceWrapper.Instance.ReportError(metricsType, errorPayload);
      };

      AsyncCallback callback = this.GetSafeEndSessionCallback(SessionEndReasonType.Failed);
      reporting.BeginInvoke(callback, null);
    }

    private void ReportHandledError(Exception e, string errorCategory)
    {
      var handledErrorReporter = new HandledErrorMetricsReporter();

      Action reporting = () => handledErrorReporter.Report(e, errorCategory);

      AsyncCallback callback = this.GetSafeEndSessionCallback(SessionEndReasonType.Failed);
      reporting.BeginInvoke(callback, null);
    }

    /// <summary>
    /// The callback fires on the worker thread whether the reporting delegate finished or threw,
    /// because EndInvoke is never called. Dispatcher.Invoke moves session ending and Shutdown onto
    /// the UI thread.
    /// </summary>
    private AsyncCallback GetSafeEndSessionCallback(SessionEndReasonType sessionEndReason)
    {
      AsyncCallback callback = result => this.Dispatcher.Invoke(() => this.SafeEndSession(sessionEndReason));
      return callback;
    }

    /// <summary>
    /// A failing EndSession is swallowed so that Shutdown still runs.
    /// </summary>
    private void SafeEndSession(SessionEndReasonType sessionEndReason)
    {
      try
      {
        AppSessionService.Instance.EndSession(sessionEndReason, false);
      }
      catch
      {
      }

      this.Shutdown();
    }

    private void CommunicationExceptionHandler_WebExceptionOccurred(object sender, ErrorEventArgs e)
    {
      // Invoke is synchronous, so the thread that raised the event waits until the user answers
      // the dialog and can then read ShouldRetry. If the args are already marked handled, no
      // dialog is shown.
      this.Dispatcher.Invoke(() =>
        {
          if (e.Handled)
          {
            return;
          }

          ErrorMessageFactory errorMessageFactory = new ErrorMessageFactory();
          // With an exception, ErrorMessageFactory supplies a short description and a URL for the
          // dialog; without one, the dialog gets only the title.
          var connectionProblemDialog = e.Exception != null
                                          ? this.CreateConnectivityTroubleshootingDialog(
                                              DefaultConnectionProblemMessage, 
                                              errorMessageFactory.GetShortDescription(e.Exception), 
                                              errorMessageFactory.GetUrl(e.Exception))
                                          : this.CreateConnectivityTroubleshootingDialog(DefaultConnectionProblemMessage);
          this.InitializeWindow(connectionProblemDialog);
          // ShouldRetry is true only when the dialog returns DialogOption.Retry; any other answer
          // leaves the failing request unretried.
          e.ShouldRetry = connectionProblemDialog.ShowDialog() == DialogOption.Retry;
          e.Handled = true;
        });
    }

    private void OnMessageRequested(object sender, MessageRequestedEventArgs e)
    {
      var dialog = this.CreateInstallerDialog(e.Title, e.Message, new List<DialogOption>() { DialogOption.OK });
      this.InitializeWindow(dialog);
      dialog.ShowDialog();
    }

    private void InitializeWindow(Window dialog)
    {
      // A dialog is owned by and centered on the main window only while that window is visible;
      // before it is shown, or after it is hidden, the dialog keeps its own placement.
      if (this.MainWindow != null && this.MainWindow.IsVisible)
      {
        dialog.Owner = this.MainWindow;
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
    }

    private bool TryGrabConcurrencyMutex()
    {
      try
      {
        // Waits at most three seconds. An AbandonedMutexException means the previous owner ended
        // without releasing the mutex, but the wait still hands ownership to this thread, so true
        // is consistent with ConcurrencyMutexGrabbed and OnExit's release.
        return this.concurrencyMutex.WaitOne(TimeSpan.FromSeconds(3));
      }
      catch (AbandonedMutexException)
      {
        // Abandoned is actually ok, we take this as success
        return true;
      }
    }
  }
}
