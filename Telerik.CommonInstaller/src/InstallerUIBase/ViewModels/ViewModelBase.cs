namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Implements basic MVVM functionality used by viewmodels.
  /// </summary>
  public class ViewModelBase : DataErrorInfoBase, INotifyPropertyChanged
  {
    /// <summary>
    /// Raised when a property value has changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected void RaisePropertyChanged(string propertyName)
    {
      // An empty name is rejected too, although to PropertyChangedEventArgs an empty name would
      // mean that all properties changed.
      if (string.IsNullOrEmpty(propertyName))
      {
        throw new ArgumentNullException("propertyName");
      }

      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
