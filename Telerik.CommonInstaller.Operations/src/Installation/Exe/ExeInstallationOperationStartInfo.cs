/*
 * Holds the settings for one executable installation and creates an ExeInstallationOperation for
 * them. The copy constructor passes the source's original delegate through the main constructor,
 * so each copy gets its own DialogHandler wrapper around the same delegate. EqualTo and
 * GenerateHashCode look only at FilePath and Arguments. Two start infos with the same file and
 * arguments are therefore equal even when their titles, log locations, parallel flags or handlers
 * differ.
 */
using System;
using Telerik.CommonInstaller.Installation.DialogHandler;
using Telerik.CommonInstaller.Operations.Helpers;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Operation;

namespace Telerik.CommonInstaller.Operations.Installation.Exe
{
    public class ExeInstallationOperationStartInfo : OperationStartInfoBase
    {
        /// <summary>
        /// {0} is the newline, {1} the title, {2} the file path and {3} the arguments. For example,
        /// "OperationTitle: Setup", "Process: a.exe" and "Arguments: /q" appear on separate lines.
        /// </summary>
        private static readonly string tostringFormat = "OperationTitle: {1}{0}Process: {2}{0}Arguments: {3}";
        /// <summary>
        /// The raw delegate is kept so the copy constructor and derived start infos can rebuild the
        /// wrapper from it.
        /// </summary>
        protected readonly HandleInstallerDialogDelegate DialogHandlerDelegate;

        public ExeInstallationOperationStartInfo(ExeInstallationOperationStartInfo startInfo)
            : this(startInfo.OperationTitle, startInfo.FilePath, startInfo.Arguments, startInfo.LogFileLocations, startInfo.SupportsParallelInstallation, startInfo.DialogHandlerDelegate)
        {
        }

        public ExeInstallationOperationStartInfo(string title, string filePath, string arguments, string[] logFileLocations, bool supportsParallelInstallation, HandleInstallerDialogDelegate handler)
            : base(title)
        {
            FilePath = filePath;
            Arguments = arguments;
            DialogHandlerDelegate = handler;
            // The operation passes this wrapper to ExeInstaller. It also uses the wrapper directly
            // to show the restart-required dialog.
            DialogHandler = new DialogHandler(handler);
            SupportsParallelInstallation = supportsParallelInstallation;
            LogFileLocations = logFileLocations;
        }

        public string FilePath { get; private set; }

        public string Arguments { get; private set; }

        public bool SupportsParallelInstallation { get; private set; }

        public DialogHandlerBase DialogHandler { get; private set; }

        public string[] LogFileLocations { get; private set; }

        public override string ToString()
        {
            return string.Format(tostringFormat, Environment.NewLine, OperationTitle, FilePath, Arguments);
        }

        protected override OperationBase CreateOperation()
        {
            return new ExeInstallationOperation(this);
        }

        protected override bool EqualTo(object obj)
        {
            var startInfo = obj as ExeInstallationOperationStartInfo;
            if (startInfo == null)
            {
                return false;
            }

            return (startInfo.FilePath == FilePath) && (startInfo.Arguments == Arguments);
        }

        protected override int GenerateHashCode()
        {
            // XOR of the same two fields that EqualTo compares, which keeps equal start infos at
            // equal hash codes.
            return FilePath.GetHashCode() ^ Arguments.GetHashCode();
        }
    }
}
