/*
 * Holds the fields of a form and keeps a combined error text and an emptiness flag in step with
 * the fields' values. The constructor creates the email field and subscribes to it, and derived
 * forms add more fields to AllFields. Each change of a visible field's Value property runs
 * UpdateError and then RefreshIsEmpty, and both look only at AvailableFields, the visible subset.
 * Field errors reach Error only while ShouldPushValidationToUI is true. ForceValidation validates
 * every visible field and then has each one re-raise its value change.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Telerik.CommonInstaller.InstallerUIBase.WebInstallerBase.Controls.ViewModels;

    public class AuthenticationFormViewModel : ViewModelBase
    {
        public const string EmailFieldPropertyName = "Email";

        public const string AggregatedRequiredFieldsError = "Highlighted fields are required";
        /// <summary>
        /// Field errors that end in this text count as missing required values; when aggregation is
        /// on, they are merged into AggregatedRequiredFieldsError.
        /// </summary>
        private const string RequiredFieldErrorPattern = "is required";

        /// <summary>
        /// Fixed at construction; when true, UpdateError collapses all missing-required messages
        /// into a single line.
        /// </summary>
        private readonly bool shouldAggregateMissingRequiredFieldsErrors;

        private bool busy;
        private bool isEmpty;
        private bool shouldPushValidationToUI;
        private string error;

        /// <summary>
        /// Backing delegate for IsEmptyChanged, which the IsEmpty setter raises in place of a
        /// property change notification.
        /// </summary>
        private EventHandler isEmptyChangedHandler;

        private IList<FormFieldViewModel> availableFields;

        public AuthenticationFormViewModel(bool shouldAggregateMissingRequiredFieldsErrors)
        {
            this.shouldAggregateMissingRequiredFieldsErrors = shouldAggregateMissingRequiredFieldsErrors;
            this.AllFields = new List<FormFieldViewModel>();
            InitializeEmailField();
        }

        public event EventHandler IsEmptyChanged
        {
            add
            {
                this.isEmptyChangedHandler += value;
            }
            remove
            {
                this.isEmptyChangedHandler -= value;
            }
        }

        public string Error
        {
            get
            {
                return this.error;
            }
            set
            {
                this.error = value;
                this.RaisePropertyChanged("Error");
            }
        }

        public FormFieldViewModel EmailField { get; private set; }

        public bool Busy
        {
            get
            {
                return this.busy;
            }
            set
            {
                if (this.busy == value)
                {
                    return;
                }

                this.busy = value;
                this.RaisePropertyChanged("Busy");
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.isEmpty;
            }

            // Raises IsEmptyChanged only when the value actually changes; RefreshIsEmpty is the
            // writer in this class.
            protected set
            {
                if (this.isEmpty == value)
                {
                    return;
                }

                this.isEmpty = value;
                this.RaiseIsEmptyChanged();
            }
        }

        public bool ShouldPushValidationToUI
        {
            get
            {
                return this.shouldPushValidationToUI;
            }
            // A real change calls RaiseAllFieldsChanged for every visible field; setting the same
            // value does nothing.
            set
            {
                if (this.shouldPushValidationToUI == value)
                {
                    return;
                }

                this.shouldPushValidationToUI = value;
                this.RaiseAllFieldsChanged();
            }
        }

        public override bool ContainsErrors
        {
            get
            {
                // False when there are no visible fields, since Any over an empty list is false.
                var containsErrors = this.AvailableFields.Any(f => f.ContainsErrors);
                return containsErrors;
            }
        }
        
        protected IList<FormFieldViewModel> AllFields { get; private set; }

        /// <summary>
        /// Built from AllFields on first access and then kept. Fields added to AllFields
        /// afterwards, or fields whose Visible changes afterwards, are not seen by validation,
        /// errors or IsEmpty.
        /// </summary>
        protected IList<FormFieldViewModel> AvailableFields
        {
            get
            {
                if (this.availableFields == null)
                {
                    this.availableFields = this.AllFields.Where(f => f.Visible).ToList();
                }

                return this.availableFields;
            }
        }

        public virtual void ForceValidation()
        {
            // Validation runs before the change notifications, so their handlers see fresh
            // results.
            this.ValidateFields();
            this.RaiseAllFieldsChanged();
        }

        protected virtual void ValidateFields()
        {
            foreach (var field in this.AvailableFields)
            {
                field.Validate();
            }
        }

        protected virtual void UpdateError()
        {
            // While validation is not pushed to the UI, Error is cleared rather than left holding
            // older text.
            if (!this.ShouldPushValidationToUI)
            {
                this.Error = string.Empty;
                return;
            }

            var error = GetError();

            if (this.shouldAggregateMissingRequiredFieldsErrors)
            {
                error = AggregateMissingRequiredFieldsErrors(error);
            }

            this.Error = error;
        }

        protected virtual void RaiseAllFieldsChanged()
        {
            foreach (var field in this.AvailableFields)
            {
                field.RaiseValueChanged();
            }
        }

        protected virtual void RefreshIsEmpty()
        {
            // All over an empty list is true, so a form with no visible fields counts as empty.
            this.IsEmpty = this.AvailableFields.All(f => f.IsEmpty);
        }

        protected void RaiseIsEmptyChanged()
        {
            if (this.isEmptyChangedHandler != null)
            {
                this.isEmptyChangedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes every line ending in "is required" and, if any was removed, adds one
        /// AggregatedRequiredFieldsError line at the end. Example: "Email is required" + NewLine +
        /// "Password is too short" + NewLine splits into two lines; the first is dropped, and the
        /// result is "Password is too short" + NewLine + "Highlighted fields are required".
        /// </summary>
        protected string AggregateMissingRequiredFieldsErrors(string errorsSummary)
        {
            // RemoveEmptyEntries drops the empty piece that the trailing newline from GetError
            // would otherwise leave.
            var summaryElements = errorsSummary.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();

            var missingRequiredFeildsRemoved = summaryElements.RemoveAll(x => x.EndsWith(RequiredFieldErrorPattern)) > 0;

            var stringBuilder = new StringBuilder();
            foreach (var element in summaryElements)
            {
                stringBuilder.AppendLine(element);
            }
            if (missingRequiredFeildsRemoved)
            {
                stringBuilder.AppendLine(AggregatedRequiredFieldsError);
            }

            // Trims the newline that AppendLine leaves after the last line; input with no lines
            // yields an empty string.
            return stringBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }

        /// <summary>
        /// Hidden fields are never subscribed, so their value changes never update Error or
        /// IsEmpty.
        /// </summary>
        protected void SubscribeForFieldValueChanged(FormFieldViewModel field)
        {
            if (field.Visible)
            {
                field.PropertyChanged += this.OnFieldValueChanged;
            }
        }

        private void InitializeEmailField()
        {
            // The email field is the first entry in AllFields, because it is added before any
            // derived constructor runs.
            this.EmailField = new EmailFieldViewModel(true, EmailFieldPropertyName);

            this.AllFields.Add(this.EmailField);

            SubscribeForFieldValueChanged(this.EmailField);
        }

        private string GetError()
        {
            // Collects one line for each visible field that has errors, in field order. The result
            // ends with a newline when any line was added and is empty otherwise.
            var error = new StringBuilder();
            foreach (var field in this.AvailableFields)
            {
                if (field.ContainsErrors)
                {
                    // Trims trailing carriage return and line feed characters, so a field's own
                    // trailing newline does not produce a blank line.
                    var trimmedFieldError = field.Error.TrimEnd(Environment.NewLine.ToCharArray());
                    error.AppendLine(trimmedFieldError);
                }
            }

            return error.ToString();
        }

        private void OnFieldValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only Value changes matter; every other property notification from a field is
            // ignored.
            if (args.PropertyName != "Value")
            {
                return;
            }

            // Error is updated before IsEmpty, so IsEmptyChanged handlers already see the new
            // Error.
            this.UpdateError();
            this.RefreshIsEmpty();
        }
    }
}
