/*
 * Bindable checkable item with a name, a description, a read-only flag and a checked state. Each
 * setter does nothing when the value is unchanged; otherwise it stores the value and raises a
 * property change notification. A change to IsChecked also raises IsCheckedChanged, so listeners
 * can react to the checked state without filtering property names.
 */
namespace Telerik.CommonInstaller.WebInstaller.Controls.ViewModels
{
    using System;
    using Telerik.CommonInstaller.InstallerUIBase.ViewModels;
    using Telerik.CommonInstaller.WebInstaller.Controls.Interfaces;

    public class CheckableItemViewModel : ViewModelBase, ICheckableItem
    {
        private string name;

        private bool isChecked;

        private bool isReadOnly;

        private string description;

        /// <summary>
        /// Raised only on a real change of IsChecked, after the IsChecked property notification.
        /// </summary>
        public event EventHandler IsCheckedChanged;

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name == value)
                {
                    return;
                }

                this.name = value;

                RaisePropertyChanged("Name");
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.description != value)
                {
                    this.description = value;

                    RaisePropertyChanged("Description");
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;

                    RaisePropertyChanged("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// The setter does not look at IsReadOnly, so code can still change the checked state of a
        /// read-only item.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked == value)
                {
                    return;
                }

                this.isChecked = value;

                RaisePropertyChanged("IsChecked");

                RaiseIsCheckedChanged();
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void RaiseIsCheckedChanged()
        {
            if (this.IsCheckedChanged != null)
            {
                this.IsCheckedChanged(this, EventArgs.Empty);
            }
        }
    }
}
