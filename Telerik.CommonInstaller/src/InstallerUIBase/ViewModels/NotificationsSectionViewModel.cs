/*
 * Holds the notification settings shown in the installer UI, loaded from a repository that is
 * created in the constructor and written back only by TryApplyChanges. Both properties raise
 * PropertyChanged only on a real change. Reset restores the defaults without saving them, so edits
 * stay in memory until they are applied.
 */
using System;
using Telerik.CommonInstaller.Application.Notifications.Scheduling;
using Telerik.CommonInstaller.Application.Scheduling;
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
  public class NotificationsSectionViewModel : ViewModelBase
  {
    private const bool DefaultNotificationsEnabledValue = true;
    private const TriggerType DefaultNotificationsTriggerType = TriggerType.Once;

    private readonly NotificationsRepository notificationsRepository;
    /// <summary>
    /// The fixed choices offered for the trigger type. Triggers returns this same array instance on
    /// every read.
    /// </summary>
    private readonly TriggerType[] triggers = new[] { TriggerType.Weekly, TriggerType.Once, TriggerType.Logon };

    private bool notificationsEnabled;
    private TriggerType notificationsTriggerType;

    public NotificationsSectionViewModel()
    {
      this.notificationsRepository = new NotificationsRepository();

      // Assigned through the properties, so a loaded value that differs from the field's default
      // raises PropertyChanged during construction.
      this.NotificationsEnabled = this.notificationsRepository.CheckIfNotificationIsEnabled();
      this.NotificationsTriggerType = this.notificationsRepository.GetNotificationTriggerType();
    }

    public bool NotificationsEnabled
    {
      get
      {
        return this.notificationsEnabled;
      }

      set
      {
        if (this.notificationsEnabled == value)
        {
          return;
        }

        this.notificationsEnabled = value;
        this.RaisePropertyChanged("NotificationsEnabled");
      }
    }

    public TriggerType NotificationsTriggerType
    {
      get
      {
        return this.notificationsTriggerType;
      }

      set
      {
        if (this.notificationsTriggerType == value)
        {
          return;
        }

        this.notificationsTriggerType = value;
        this.RaisePropertyChanged("NotificationsTriggerType");
      }
    }

    public bool NotificationsSectionVisibility
    {
      get
      {
        // Recomputed on every read. The section is visible only when the repository reports a
        // non-empty notifier path.
        bool isNotifierPresent = !string.IsNullOrEmpty(this.notificationsRepository.ControlPanelNotifierPath);
        return isNotifierPresent;
      }
    }

    public TriggerType[] Triggers
    {
      get
      {
        return this.triggers;
      }
    }

    public void Reset()
    {
      this.NotificationsTriggerType = DefaultNotificationsTriggerType;
      this.NotificationsEnabled = DefaultNotificationsEnabledValue;
    }

    public void TryApplyChanges()
    {
      // Any exception thrown while saving is caught and discarded, so this call returns normally
      // whether or not the settings were stored.
      try
      {
        this.notificationsRepository.ApplyChanges(this.NotificationsEnabled, this.NotificationsTriggerType);
      }
      catch (Exception)
      {
      }
    }
  }
}
