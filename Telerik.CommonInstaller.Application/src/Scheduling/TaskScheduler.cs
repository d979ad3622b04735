/*
 * Wraps the Task Scheduler managed library. Each method opens its own TaskService, does one step
 * on a task in the root folder by name, and disposes the service. Tasks created here run a single
 * executable on one trigger, daily, weekly or monthly, starting at the given time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32.TaskScheduler;

namespace Telerik.CommonInstaller.Application.Scheduling
{
    /// <summary>
    /// Creates, disables, reads and deletes tasks in the root folder of the Windows Task
    /// Scheduler. A task that does not exist reads as disabled and without triggers.
    /// </summary>
    public static class TaskScheduler
    {
        public static void CreateTaskInRootFolder(string taskName, string description, string execName, string workingDirectory, TriggerType triggerType, DateTime startBoundary)
        {
            using (var service = new TaskService())
            {
                var definition = service.NewTask();
                definition.RegistrationInfo.Description = description;

                var trigger = CreateTrigger(triggerType);
                trigger.StartBoundary = startBoundary;
                definition.Triggers.Add(trigger);
                // The program path is the working directory joined with execName, started with no
                // arguments in that directory; for example, C:\App and run.exe give
                // C:\App\run.exe.
                definition.Actions.Add(new ExecAction(Path.Combine(workingDirectory, execName), null, workingDirectory));

                service.RootFolder.RegisterTaskDefinition(taskName, definition);
            }
        }

        public static void DisableTask(string taskName)
        {
            using (var service = new TaskService())
            {
                var task = service.GetTask(taskName);
                if (task != null)
                {
                    task.Enabled = false;
                }
            }
        }

        public static bool CheckIfTaskIsEnabled(string taskName)
        {
            using (var service = new TaskService())
            {
                var task = service.GetTask(taskName);
                return task != null && task.Enabled;
            }
        }

        public static void DeleteTaskFromRootFolder(string taskName)
        {
            using (var service = new TaskService())
            {
                // Passing false means a task that does not exist raises no error, so deleting
                // twice does nothing the second time.
                service.RootFolder.DeleteTask(taskName, false);
            }
        }

        public static IList<Trigger> GetTaskTriggers(string taskName)
        {
            using (var service = new TaskService())
            {
                var task = service.GetTask(taskName);
                // ToList copies the triggers before the service is disposed; a missing task gives
                // null, not an empty list.
                return task == null ? null : task.Definition.Triggers.ToList();
            }
        }

        private static Trigger CreateTrigger(TriggerType triggerType)
        {
            switch (triggerType)
            {
                case TriggerType.Daily:
                    return new DailyTrigger();
                case TriggerType.Monthly:
                    return new MonthlyTrigger();
                // Weekly, and any other trigger type such as Time or Boot, falls back to a weekly
                // trigger.
                default:
                    return new WeeklyTrigger();
            }
        }
    }
}
