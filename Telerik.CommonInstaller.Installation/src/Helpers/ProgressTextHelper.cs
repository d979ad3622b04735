namespace Telerik.CommonInstaller.Installation.Helpers
{
    /// <summary>
    /// Used to parse raw MSI log progress lines and extract relevant data from them.
    /// </summary>
    internal class ProgressTextHelper
    {
        public static bool TryParseProgressText(string message, out string progressText)
        {
            // Keeps the text after the last colon, then after the first ". ", e.g. "Action
            // 12:00:01: Foo. Copying files" gives "Copying files". With no ". " it returns false.
            int indexOfColumn = message.LastIndexOf(':');
            progressText = message.Substring(indexOfColumn + 1);

            int indexOfDot = progressText.IndexOf(". ");
            if (indexOfDot != -1)
            {
                progressText = progressText.Substring(indexOfDot + 2);
                return true;
            }

            return false;
        }
    }
}
