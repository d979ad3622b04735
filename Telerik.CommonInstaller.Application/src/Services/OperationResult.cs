/*
 * Carries a message to show the user and whether the operation succeeded; only this assembly can
 * change the values afterwards.
 */
namespace Telerik.CommonInstaller.Application.Services
{
    public class OperationResult
    {
        public OperationResult(string displayMessage, bool operationSuccessful)
        {
            this.DisplayMessage = displayMessage;
            this.OperationSuccessful = operationSuccessful;
        }

        public string DisplayMessage { get; internal set; }

        public bool OperationSuccessful { get; internal set; }        
    }
}
