/*
 * Keeps at most one validation message per field name for WPF's IDataErrorInfo binding validation.
 * The indexer answers for a single field and Error joins all messages, while derived classes fill
 * and clear the store through SetError, ClearError and ClearAllErrors.
 */
namespace Telerik.CommonInstaller.InstallerUIBase.ViewModels
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Text;

  /// <summary>
  /// Adds an implementation of <see cref="IDataErrorInfo"/> to <see cref="ViewModelBase"/>.
  /// </summary>
  public abstract class DataErrorInfoBase : IDataErrorInfo
  {
    private readonly Dictionary<string, string> errors = new Dictionary<string, string>();

    public virtual bool ContainsErrors
    {
      get
      {
        return this.errors.Count > 0;
      }
    }

    public string Error
    {
      get
      {
        return this.GetErrorSummary();
      }
    }

    public string this[string fieldName]
    {
      get
      {
        return this.GetError(fieldName);
      }
    }

    protected string GetErrorSummary()
    {
      var sb = new StringBuilder(string.Empty);
      foreach (string error in this.errors.Values)
      {
        // Each message is followed by a line break, so errors "a" and "b" give "a", a break, "b"
        // and a break; with no errors the summary is an empty string.
        sb.AppendLine(error);
      }

      return sb.ToString();
    }

    protected void ClearAllErrors()
    {
      this.errors.Clear();
    }

    protected void ClearError(string fieldName)
    {
      if (this.errors.ContainsKey(fieldName))
      {
        this.errors.Remove(fieldName);
      }
    }

    protected void SetError(string fieldName, string error)
    {
      // Setting a field again replaces its previous message rather than adding a second one.
      this.errors[fieldName] = error;
    }

    private string GetError(string fieldName)
    {
      if (this.errors.ContainsKey(fieldName))
      {
        return this.errors[fieldName];
      }
      else
      {
        // An empty string is what the indexer returns for a field with no message, which WPF
        // binding treats as valid.
        return string.Empty;
      }
    }
  }
}
