/*
 * Tracks a single reporting session for the process through a shared instance. StartSession
 * creates a new session id, registers the session with the product version service, loads the
 * installer collection and logs the start; EndSession reports how the session ended through two
 * separate calls. A static lock serializes both, so it is shared even by instances built with the
 * public constructor. A second StartSession is ignored until EndSession runs; after EndSession,
 * IsSessionStarted is false again, so a later StartSession opens a new session with a fresh id.
 */
using System;
using Telerik.CommonInstaller.DataAccess;
using Telerik.CommonInstaller.DataAccess.Helpers;
using Telerik.CommonInstaller.DataModels;
using Telerik.Licensing;
using Telerik.WebSite.Data;

namespace Telerik.CommonInstaller.Application.Services
{
    public class SessionService
    {
        private static readonly SessionService SessionServiceInstance = new SessionService(ProductVersionServiceWrapper.Instance);
        /// <summary>
        /// Static, so it is shared by every SessionService instance.
        /// </summary>
        private static readonly object SyncObject = new object();
        
        private readonly ProductVersionServiceWrapper productVersionServiceWrapper;

        public SessionService(ProductVersionServiceWrapper productVersionServiceWrapper)
        {
            this.productVersionServiceWrapper = productVersionServiceWrapper;

            this.IsSessionStarted = false;
            this.IsSessionEnded = false;
            this.SessionId = Guid.Empty;
        }

        public static SessionService Instance
        {
            get
            {
                return SessionServiceInstance;
            }
        }

        public bool IsSessionStarted { get; private set; }

        public bool IsSessionEnded { get; private set; }

        public Guid SessionId { get; private set; }

        /// <summary>
        /// Filled by StartSession and left unchanged when the session ends.
        /// </summary>
        public virtual DownloadsInstallerInfo SessionInstallerCollection { get; private set; }

        public void StartSession(string collectionCode)
        {
            lock (SyncObject)
            {
                // Repeated starts are no-ops, so the first collection code wins until the session
                // ends.
                if (this.IsSessionStarted)
                {
                    return;
                }

                // The id is assigned before the service calls; if one of them throws, the new id
                // stays but IsSessionStarted remains false, so the next call starts over.
                this.SessionId = Guid.NewGuid();
                MachineGuidDataHelper machineGuidDataHelper = new MachineGuidDataHelper();
                Guid machineGuid = machineGuidDataHelper.GetUserGuid();

                this.productVersionServiceWrapper.StartApplicationSession(this.SessionId, collectionCode, machineGuid);
                this.SessionInstallerCollection = this.productVersionServiceWrapper.GetInstallerCollectionNew(collectionCode);

                UniqueMachineId uniqueMachineId = new UniqueMachineId(HashService.GetInstance());
                this.productVersionServiceWrapper.LogSessionStartAsync(this.SessionId, this.SessionInstallerCollection, machineGuid, uniqueMachineId.Id);

                this.IsSessionStarted = true;
                this.IsSessionEnded = false;
            }
        }

        public void EndSession(SessionEndReasonType sessionState, bool endSessionAsync = true)
        {
            lock (SyncObject)
            {
                // Ending a session that never started, or ending it twice, does nothing.
                if (!this.IsSessionStarted || this.IsSessionEnded)
                {
                    return;
                }

                // Both reporting paths run, first the enum-based end and then the string-based
                // log.
                this.EndSessionPrivate(sessionState);
                this.EndSessionPrivateNew(sessionState, endSessionAsync);
                this.IsSessionStarted = false;
                this.IsSessionEnded = true;
            }
        }

        private void EndSessionPrivate(SessionEndReasonType sessionState)
        {
            // Any reason not listed below is reported as Success.
            InstallerEndReasonType endReasonType = InstallerEndReasonType.Success;
            switch (sessionState)
            {
                case SessionEndReasonType.Success:
                    endReasonType = InstallerEndReasonType.Success;
                    break;
                case SessionEndReasonType.Canceled:
                    endReasonType = InstallerEndReasonType.Canceled;
                    break;
                case SessionEndReasonType.Failed:
                    endReasonType = InstallerEndReasonType.Failed;
                    break;
            }

            this.productVersionServiceWrapper.EndApplicationSession(endReasonType);
        }

        private void EndSessionPrivateNew(SessionEndReasonType sessionState, bool endSessionAsync = true)
        {
            // As with the enum mapping, any reason other than Canceled or Failed is reported as
            // "Success".
            string installerState = "Success";
            switch (sessionState)
            {
                case SessionEndReasonType.Canceled:
                    installerState = "Canceled";
                    break;
                case SessionEndReasonType.Failed:
                    installerState = "Failed";
                    break;
            }

            // Callers can pass false to wait for the end log, which suits work done while the
            // process shuts down.
            if (endSessionAsync)
            {
                this.productVersionServiceWrapper.LogSessionEndAsync(installerState);
            }
            else
            {
                this.productVersionServiceWrapper.LogSessionEnd(installerState);
            }            
        }
    }
}
