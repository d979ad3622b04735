/*
 * Manages a per-user Windows scheduled task that runs a notifier executable. The constructor
 * builds the task name from the current Windows account and reads the notifier's folder from the
 * local-machine registry. ApplyChanges is the main entry point: enabling deletes any existing task
 * and recreates it with a fresh random start time today between 11:00:00 and 18:59:59. Disabling
 * only disables the task and leaves it in place. The other public methods pass the same task name
 * to the TaskScheduler helper to create, delete, disable or query it.
 */
using System;
using Microsoft.Win32.TaskScheduler;
using Telerik.CommonInstaller.Application.Scheduling;

namespace Telerik.CommonInstaller.Application.Notifications.Scheduling
{
    public class NotificationsRepository
    {
        private const string InstalledAppRegistry = "HKEY_LOCAL_MACHINE\\Software\\Telerik\\ControlPanel";
        private const string InstalledAppRegistryValue = "NotifierExecutablePath";
        private const string CurrentUserTaskNamePattern = "Telerik Control Panel Notifier {0}";
        private const string ControlPanelTaskDescription = "This task triggers the Telerik Control Panel notifications.";
        private const string ControlPanelNotificationToolName = "TelerikControlPanelNotifier.exe";
        /// <summary>
        /// Both hour bounds are inclusive; the +1 at the call is needed because Random.Next
        /// excludes its upper bound, giving hours 11 to 18.
        /// </summary>
        private const int RandomHourMinBoundary = 11;
        private const int RandomHourMaxBoundary = 18;

        private readonly string currentUserTaskName;
        private readonly string controlPanelNotifierPath;

        public NotificationsRepository()
        {
            // Both values are computed once, so a user or registry change after construction is
            // not seen by this instance.
            this.currentUserTaskName = GetCurrentUserTaskName();
            this.controlPanelNotifierPath = GetControlPanelInstallPath();
        }

        public string ControlPanelNotifierPath
        {
            get { return controlPanelNotifierPath; }
        }

        public void ApplyChanges(bool enabled, TriggerType triggerType)
        {
            if (enabled)
            {
                // The task is deleted before being created under the same name, so the new trigger
                // type and start time replace the old ones.
                DeleteNotificationTask();

                var startBoundary = GetRandomStartBoundary();
                CreateControlPanelNotificationTask(ControlPanelNotificationToolName, controlPanelNotifierPath, triggerType, startBoundary);
            }
            else
            {
                DisableNotification();
            }
        }

        public void CreateControlPanelNotificationTask(string execName, string workingDirectory, TriggerType triggerType, DateTime startBoundary)
        {
            TaskScheduler.CreateTaskInRootFolder(currentUserTaskName, ControlPanelTaskDescription, execName, workingDirectory, triggerType, startBoundary);
        }

        public void DisableNotification()
        {
            TaskScheduler.DisableTask(currentUserTaskName);
        }

        public bool CheckIfNotificationIsEnabled()
        {
            return TaskScheduler.CheckIfTaskIsEnabled(currentUserTaskName);
        }

        public void DeleteNotificationTask()
        {
            TaskScheduler.DeleteTaskFromRootFolder(currentUserTaskName);
        }

        public TriggerType GetNotificationTriggerType()
        {
            var triggers = TaskScheduler.GetTaskTriggers(currentUserTaskName);

            // A missing task or a task with no triggers is reported as Weekly. Only the first
            // trigger is examined, and any kind other than daily, weekly or monthly also maps to
            // Weekly.
            if (triggers == null || triggers.Count == 0)
            {
                return TriggerType.Weekly;
            }

            switch (triggers[0].TriggerType)
            {
                case TaskTriggerType.Daily:
                    return TriggerType.Daily;

                case TaskTriggerType.Weekly:
                    return TriggerType.Weekly;

                case TaskTriggerType.Monthly:
                    return TriggerType.Monthly;

                default:
                    return TriggerType.Weekly;
            }
        }

        private string GetCurrentUserTaskName()
        {
            var user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            var taskName = string.Format(CurrentUserTaskNamePattern, user);

            return ReplaceBackSlash(taskName);
        }

        private string ReplaceBackSlash(string str)
        {
            //Remove backslash
            return str.Replace(@"\", "_");
        }

        private string GetControlPanelInstallPath()
        {
            // Registry.GetValue returns null when the key is missing and the empty-string default
            // when the value is missing. The cast yields null for a non-string value.
            var path = Microsoft.Win32.Registry.GetValue(InstalledAppRegistry, InstalledAppRegistryValue, string.Empty) as string;
            return path;
        }

        private DateTime GetRandomStartBoundary()
        {
            var random = new Random();
            var randomHour = random.Next(RandomHourMinBoundary, RandomHourMaxBoundary + 1);
            var randomMinute = random.Next(60);
            var randomSecond = random.Next(60);

            // Only the time of day is random; the date is today's local date, so hour 14, minute 5
            // and second 40 give today at 14:05:40.
            var randomStartBoundary = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, randomHour, randomMinute, randomSecond);
            return randomStartBoundary;
        }
    }
}
