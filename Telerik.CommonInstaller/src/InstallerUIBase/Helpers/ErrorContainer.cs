using System.Collections.Generic;
using System.Text;

namespace Telerik.CommonInstaller.InstallerUIBase.Helpers
{
    /// <summary>
    /// Validation messages of a form, one per field name.
    /// </summary>
    public class ErrorContainer
    {
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        public bool ContainsErrors
        {
            get
            {
                return this.errors.Count > 0;
            }
        }

        public void SetError(string fieldName, string error)
        {
            this.errors[fieldName] = error;
        }

        public void ClearError(string fieldName)
        {
            this.errors.Remove(fieldName);
        }

        /// <summary>
        /// An empty string for a field without an error, which bindings read as valid.
        /// </summary>
        public string GetError(string fieldName)
        {
            string error;
            return this.errors.TryGetValue(fieldName, out error) ? error : string.Empty;
        }

        public string GetErrorSummary()
        {
            var sb = new StringBuilder();
            foreach (string error in this.errors.Values)
            {
                sb.AppendLine(error);
            }

            return sb.ToString();
        }
    }
}
