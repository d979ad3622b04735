namespace Telerik.CommonInstaller.Installation.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Used to hold command line arguments that need to be passed to an executable installation file.
    /// Encapsulates the correct structure and syntax of the given arguments.
    /// </summary>
    public class ArgumentsContainer : Dictionary<string, string>
    {
        /// <summary>
        /// Indexer that enforces checks and business rules when an argument is added.
        /// </summary>
        /// <param name="propertyName">Name of an argument.</param>
        /// <returns>The value of the argument.</returns>
        public new string this[string propertyName]
        {
            get
            {
                return base[propertyName];
            }

            set
            {
                // ToString separates name=value pairs with spaces, so a space in a name would
                // split one pair into two tokens. Values are not checked.
                if (string.IsNullOrEmpty(propertyName) || propertyName.Contains(" "))
                {
                    throw new ArgumentException("Property name must not be Null or Empty or contain spaces.");
                }

                base[propertyName] = value;
            }
        }

        /// <summary>
        /// Returns a string of all the arguments that are held in the collection in a format ready to be passed 
        /// to an executable installation file.
        /// </summary>
        /// <returns>A string of all the arguments.</returns>
        public override string ToString()
        {
            StringBuilder allArguments = new StringBuilder();
            foreach (KeyValuePair<string, string> element in this)
            {
                // Every pair is followed by a space, so the result ends with one, e.g. A=1 and B=x
                // give "A=1 B=x ". Order follows the dictionary's enumeration.
                allArguments.Append(string.Format("{0}={1} ", element.Key, element.Value));
            }

            return allArguments.ToString();
        }
    }
}
