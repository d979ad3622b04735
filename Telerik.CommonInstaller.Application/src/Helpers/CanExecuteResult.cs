/*
 * Result of a check on whether an operation may run: the verdict, a title and message for the
 * user, and the list of issues found. Only Title can change after construction.
 */
namespace Telerik.CommonInstaller.Application.Helpers
{
    using System.Collections.Generic;

    public class CanExecuteResult
    {
        public CanExecuteResult(bool canExecute, string title, string message, IEnumerable<string> issuesList)
        {
            this.CanExecute = canExecute;
            this.Title = title;
            this.Message = message;
            this.IssuesList = issuesList;
        }

        public bool CanExecute { get; private set; }

        public string Message { get; private set; }

        public IEnumerable<string> IssuesList { get; private set; }

        public string Title { get; set; }
    }
}
