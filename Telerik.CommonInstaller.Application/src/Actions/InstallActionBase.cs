/*
 * Runs one product step as an operation sequence that a subclass supplies, and keeps an
 * ActionState worked out from the states of that sequence's operations. Initialize gets the
 * sequence cookie, and Start or the first read of TrackableOperaions calls it if needed. Start
 * subscribes to each operation's state changes and starts the sequence; every change then
 * recomputes the state through GetActionState, and the setter raises StateChanged only when the
 * value differs. When a finished sequence contains a failed operation, the first failed one is
 * turned into ErrorInfo, which carries the product data, the installer name and a classification
 * taken from the operation's tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telerik.CommonInstaller.Application.DataModel;
using Telerik.CommonInstaller.Application.ErrorReports.ProductInstallation;
using Telerik.CommonInstaller.Application.Exceptions;
using Telerik.CommonInstaller.Application.Helpers;
using Telerik.CommonInstaller.Application.ProgressTracking;
using Telerik.CommonInstaller.DataAccess.Exceptions;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Application.Actions
{
    /// <summary>
    /// Runs a product step as an operation sequence and derives its ActionState from the states of
    /// the sequence's operations.
    /// </summary>
    public abstract class InstallActionBase
    {
        /// <summary>
        /// Cache of wraps for operations carrying a TrackableOperationTag; filled on first read of
        /// TrackableOperaions and not rebuilt afterwards.
        /// </summary>
        private List<OperationWrap> trackableOperations;
        /// <summary>
        /// Backing delegate behind the explicit StateChanged accessors; OnStateChanged invokes it
        /// directly.
        /// </summary>
        private EventHandler stateChanged;
        /// <summary>
        /// Changed only through the ActionState setter, so each real change goes through
        /// OnStateChanged.
        /// </summary>
        private ActionState actionState;

        #region Constructors and destructors

        /// <summary>
        /// Product is stored before ActionState is assigned, because the setter calls
        /// OnStateChanged, which reads Product when the state is Completed.
        /// </summary>
        public InstallActionBase(ProductVersion product)
        {
            this.Product = product;
            this.ActionState = ActionState.NotStarted;
        }

        #endregion

        #region Events
        /// <summary>
        /// Explicit accessors forward to the private delegate so the class can raise the event
        /// itself; being virtual, a subclass may replace how handlers are stored.
        /// </summary>
        public virtual event EventHandler StateChanged
        {
            add
            {
                this.stateChanged += value;
            }
            remove
            {
                this.stateChanged -= value;
            }
        } 
        #endregion

        #region Properties
        public virtual ProductVersion Product { get; private set; } 

        /// <summary>
        /// Built lazily on first read, which may initialise the action and so may throw like
        /// Initialize.
        /// </summary>
        public List<OperationWrap> TrackableOperaions
        {
            get
            {
                // If initialization throws here, the field stays null and the next read tries
                // again.
                if (this.trackableOperations == null)
                    this.trackableOperations = this.GetTrackableOperations();

                return this.trackableOperations;
            }
        }
        public virtual ActionState ActionState
        {
            get
            {
                return this.actionState;
            }
            protected set
            {
                // Setting the same state again raises no StateChanged.
                if (this.actionState == value)
                    return;

                this.actionState = value;
                this.OnStateChanged();
            }
        } 

        /// <summary>
        /// Set only by GetActionState when a finished sequence has a failed operation; it stays
        /// null otherwise, and a later recompute does not clear it.
        /// </summary>
        public IProductInstallationErrorInfo ErrorInfo { get; private set; }

        /// <summary>
        /// Null after initialization when GetSequenceCookie returned null; HasNoOperations records
        /// that case.
        /// </summary>
        protected IOperationSequenceCookie SequenceCookie { get; private set; }
        /// <summary>
        /// Becomes true only after GetSequenceCookie returns without throwing, so a failed
        /// Initialize leaves it false and EnsureInitialized will retry.
        /// </summary>
        protected bool Initialized { get; private set; }
        private bool HasNoOperations { get; set; }
        #endregion

        #region Methods.Public

        public virtual void Start()
        {
            // Initializes on demand, so Start can throw what Initialize throws: a
            // ConnectivityException or a wrapping InvalidOperationException.
            EnsureInitialized();

            // A null sequence cookie means nothing to do, so the action completes at once without
            // starting anything.
            if (this.HasNoOperations)
            {
                this.ActionState = ActionState.Completed;
                return;
            }

            foreach (var operationCookie in this.SequenceCookie.OperationCookies)
            {
                // Handlers are attached before the sequence starts so no early operation state
                // change is missed.
                operationCookie.OperationStateChanged += this.OperationCookie_OperationStateChanged;
            }

            this.SequenceCookie.StartSequence();
            // Reads the state immediately, since operations may already have finished or failed
            // during StartSequence.
            this.ActionState = this.GetActionState();
        }
        public virtual void Cancel()
        {
            // Only cancels a sequence that exists and has not yet reached a finished state.
            if (this.Initialized && !this.HasNoOperations && (this.ActionState == ActionState.NotStarted || this.ActionState == ActionState.InProgress))
                this.SequenceCookie.CancelSequence();
        }

        /// <summary>
        /// A ConnectivityException passes through unchanged; any other failure becomes an
        /// InvalidOperationException whose message adds product details and keeps the original
        /// exception as the inner one.
        /// </summary>
        public void Initialize()
        {
            try
            {
                this.SequenceCookie = this.GetSequenceCookie();

                if (this.SequenceCookie == null)
                    this.HasNoOperations = true;

                this.Initialized = true;
            }
            catch (ConnectivityException)
            {
                // Plain throw keeps the original stack trace and exception type, so callers can
                // handle connectivity problems apart from other initialization errors.
                throw;
            }
            catch (Exception ex)
            {
                var message = this.GetActionInitializeExceptionMessage(ex.Message);
                throw new InvalidOperationException(message, ex);
            }
        }

        #endregion

        #region Methods.Protected
        /// <summary>
        /// Subclasses build the sequence here; returning null marks the action as having no
        /// operations, and Start then completes it at once.
        /// </summary>
        protected abstract IOperationSequenceCookie GetSequenceCookie();

        protected virtual void OnStateChanged()
        {
            // The product's installed state is refreshed before listeners run, so they see the
            // updated product.
            if (this.ActionState == ActionState.Completed)
            {
                InstallationStateDetector.RefreshCache();
                this.Product.RefreshState();
            }

            if (stateChanged != null)
            {
                stateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Once every operation is finished, operations that are Failed and Stopped give Failed,
        /// Stopped with none Failed gives Cancelled, and anything else gives Completed. If not all
        /// are finished and not all are Idle, the result is InProgress.
        /// </summary>
        protected ActionState GetActionState()
        {
            // NotStarted while every operation is still Idle, even after Start has been called.
            if (!Initialized || SequenceCookie.OperationCookies.All(oc => oc.OperationState == OperationState.Idle))
                return ActionState.NotStarted;

            if (this.SequenceCookie.AllOperationsFinished())
            {
                // Failure takes precedence over cancellation; only the first failed operation is
                // reported, and ErrorInfo is set as a side effect.
                if (SequenceCookie.OperationCookies.Any(oc => oc.OperationState == OperationState.Failed))
                {
                    // Re-queries the cookies for the first Failed one; with several failures, only
                    // the earliest in sequence order is described in ErrorInfo.
                    var failedOperationCookie = this.SequenceCookie.OperationCookies.First(oc => oc.OperationState == OperationState.Failed);
                    
                    var errorDetails = failedOperationCookie.ErrorDetails;
                    var errorClassifier = GetErrorClassifier(failedOperationCookie);
                    var installerName = GetInstallerName(failedOperationCookie);
                    // License type is passed as its ToString text.
                    var productInfo = new ProductInfo(this.Product.Name, this.Product.Version, this.Product.LicenseType.ToString());
                    this.ErrorInfo = CreateErrorInfo(errorDetails, productInfo, installerName, errorClassifier);
                    
                    return ActionState.Failed;
                }
                else if (this.SequenceCookie.OperationCookies.Any(oc => oc.OperationState == OperationState.Stopped))
                    return ActionState.Cancelled;

                return ActionState.Completed;
            }

            return ActionState.InProgress;
        }
        
        /// <summary>
        /// Classification comes only from a TrackableOperationTag; untagged operations or other tag
        /// types give NotClassified.
        /// </summary>
        internal static ErrorClassifier GetErrorClassifier(IOperationStateCookie operationCookie)
        {
            if (operationCookie.Tag != null && operationCookie.Tag is Helpers.OperationMetadata.TrackableOperationTag)
            {
                var tag = (Helpers.OperationMetadata.TrackableOperationTag)operationCookie.Tag;

                // Download maps to a download class and both Installation and Uninstallation map
                // to an installation class, split by IsTelerikProduct; any other operation type
                // falls through to NotClassified.
                if (tag.OperationType == Helpers.OperationMetadata.TrackableOperationType.Download)
                {
                    return tag.IsTelerikProduct ? ErrorClassifier.TelerikProductDownload : ErrorClassifier.NonTelerikProductDownload;
                }
                else if (tag.OperationType == Helpers.OperationMetadata.TrackableOperationType.Installation ||
                         tag.OperationType == Helpers.OperationMetadata.TrackableOperationType.Uninstallation)
                {
                    return tag.IsTelerikProduct ? ErrorClassifier.TelerikProductInstallation : ErrorClassifier.NonTelerikProductInstallation;
                }
            }

            return ErrorClassifier.NotClassified;
        }
        /// <summary>
        /// The installer name is read only from a trackable tag; otherwise null, which is passed on
        /// into the error info.
        /// </summary>
        internal static string GetInstallerName(IOperationStateCookie operationCookie)
        {
            if (operationCookie.Tag != null && operationCookie.Tag is Helpers.OperationMetadata.TrackableOperationTag)
                return ((Helpers.OperationMetadata.TrackableOperationTag)operationCookie.Tag).InstallerName;

            return null;
        }

        #endregion

        #region Methods.Private
        private static IProductInstallationErrorInfo CreateErrorInfo(ErrorDetails errorDetails, ProductInfo productInfo, string installerName, ErrorClassifier errorClassifier)
        {
            // Preference order: exception, then short description with log file, then short
            // description alone, then the generic "Action failed" text.
            if (errorDetails.Exception != null)
            {
                // With an exception present, both texts come from ErrorMessageFactory, and the
                // operation's Details are folded into the detailed description.
                var errorMessageFactory = new ErrorMessageFactory();
                string shortDescription = errorMessageFactory.GetShortDescription(errorDetails.Exception);
                string details = errorMessageFactory.GetDetailedDescription(errorDetails.Exception, errorDetails.Details);
                
                return new ProductInstallationExceptionErrorInfo(shortDescription, details, productInfo, installerName, errorClassifier);
            }
            else if(!string.IsNullOrEmpty(errorDetails.ShortDescription) && !string.IsNullOrEmpty(errorDetails.LogFilePath))
                return new ProductInstallationLogErrorInfo(errorDetails.ShortDescription, errorDetails.Details, errorDetails.LogFilePath, productInfo, installerName, errorClassifier);
            else if(!string.IsNullOrEmpty(errorDetails.ShortDescription))
                return new ProductInstallationCommonErrorInfo(errorDetails.ShortDescription, productInfo, installerName, errorDetails.Details, errorClassifier);

            // The fallback still carries Details, so any extra text from the operation is kept
            // even without a short description.
            return new ProductInstallationCommonErrorInfo("Action failed", productInfo, installerName, errorDetails.Details, errorClassifier);
        }
        /// <summary>
        /// Each wrap gets the operation, the whole sequence and the product; with no operations an
        /// empty list is returned, and the property caches that too.
        /// </summary>
        private List<OperationWrap> GetTrackableOperations()
        {
            this.EnsureInitialized();

            if (this.HasNoOperations)
                return new List<OperationWrap>();

            List<OperationWrap> trackableOperations = new List<OperationWrap>();

            // Cookies are visited in sequence order, so the wraps keep the order of the
            // operations.
            foreach (var op in this.SequenceCookie.OperationCookies)
            {
                // Only operations tagged as trackable are exposed for progress tracking.
                if (op.Tag != null && op.Tag is Helpers.OperationMetadata.TrackableOperationTag)
                    trackableOperations.Add(OperationWrapFactory.CreateOperationWrap(op, this.SequenceCookie, this.Product));
            }

            return trackableOperations;
        }

        /// <summary>
        /// Does not catch anything; exceptions from Initialize reach the caller of Start or
        /// TrackableOperaions.
        /// </summary>
        private void EnsureInitialized()
        {
            if (!this.Initialized)
                this.Initialize();
        }
   
        /// <summary>
        /// Runs on whatever thread raises the operation event, and recomputes from all cookies
        /// instead of only the sender, so operations that change together give one consistent
        /// result.
        /// </summary>
        private void OperationCookie_OperationStateChanged(object sender, EventArgs e)
        {
            this.ActionState = this.GetActionState();
        }

        /// <summary>
        /// Builds text such as "Name, Version, State, newer installed" followed by the original
        /// message on a new line.
        /// </summary>
        private string GetActionInitializeExceptionMessage(string originalMessage)
        {
            StringBuilder productInfo = new StringBuilder();

            // Product state is written with the default formatting of ProductInstallationState.
            string productInstallationStatus = string.Format("{0}, {1}, {2}", this.Product.Name, this.Product.Version, this.Product.ProductInstallationState);
            productInfo.Append(productInstallationStatus);

            if (this.Product.IsIdenticalInstalled)
                productInfo.Append(", identical installed");

            if (this.Product.IsNewerInstalled)
                productInfo.Append(", newer installed");

            // The blocking-issues description comes last, after the identical and newer flags,
            // each prefixed by a comma.
            if (this.Product.HasInstallationBlockingIssues)
                productInfo.AppendFormat(", {0}", this.Product.BlockingIssuesShortDescription);

            string messageFormat = "Product: {0}{1}OriginalMessage: {2}";

            // Environment.NewLine splits the product line from the original exception message.
            string message = string.Format(messageFormat, productInfo.ToString(), Environment.NewLine, originalMessage);

            return message;
        } 
        #endregion
    }
}
