/*
 * Turns dialog requests into MessageRequested events, so code without a user-interface reference
 * can ask whatever subscribed to show a message. The static constructor builds the single
 * instance. ShowDialog only raises the event with the title and message, and a request made while
 * nobody is subscribed is dropped silently.
 */
using System;

namespace Telerik.CommonInstaller.Application.Services
{
    public class MessageService
    {
        private static readonly MessageService MessageServiceInstance;

        private EventHandler<MessageRequestedEventArgs> messageRequested;

        private MessageService()
        {
        }

        static MessageService()
        {
            MessageServiceInstance = new MessageService();
        }

        public static MessageService Instance
        {
            get
            {
                return MessageServiceInstance;
            }
        }

        /// <summary>
        /// Explicit accessors over the private delegate field. Subscribing the same handler twice
        /// makes it run twice per request.
        /// </summary>
        public event EventHandler<MessageRequestedEventArgs> MessageRequested
        {
            add
            {
                this.messageRequested += value;
            }

            remove
            {
                this.messageRequested -= value;
            }
        }

        public virtual void ShowDialog(string title, string message)
        {
            this.RaiseMessageRequested(title, message);
        }

        private void RaiseMessageRequested(string title, string message)
        {
            if (this.messageRequested != null)
            {
                this.messageRequested(this, new MessageRequestedEventArgs(title, message));
            }
        }
    }
}
