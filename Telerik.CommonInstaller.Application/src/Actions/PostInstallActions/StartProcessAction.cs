/*
 * Post-install step that runs an executable from the product's install folder. The file path joins
 * the install location with the action info's Directory and ProcessFileName, and the command line
 * comes from the linked post-install field. The process is started through an IProcessOperator,
 * which the second constructor lets callers supply. Equality and hashing depend only on the title
 * and the action info, so two instances built from equal info count as the same step.
 */
using System.Diagnostics;
using System.IO;
using Telerik.CommonInstaller.Application.DataModel.Fields;
using Telerik.CommonInstaller.DataModels.PostInstallerActions;
using Telerik.CommonInstaller.SystemWrappers.OperatingSystem;

namespace Telerik.CommonInstaller.Application.Actions.PostInstallActions
{
    public class StartProcessAction : IPostInstallAction
    {
        private readonly StartProcessActionInfo actionInfo;
        private readonly IField processArguments;
        private readonly IInstallLocationField installLocationField;
        private readonly IProcessOperator processOperator;

        /// <summary>
        /// Starts processes with a default ProcessOperator.
        /// </summary>
        public StartProcessAction(StartProcessActionInfo actionInfo, IField processArguments, IInstallLocationField processPath)
            : this(actionInfo, processArguments, processPath, new ProcessOperator())
        { }

        public StartProcessAction(StartProcessActionInfo actionInfo, IField processArguments, IInstallLocationField installLocationField,
            IProcessOperator processOperator)
        {
            this.actionInfo = actionInfo;
            this.processArguments = processArguments;
            this.installLocationField = installLocationField;
            this.processOperator = processOperator;
        }

        public string Title
        {
            get { return this.actionInfo.Title; }
        }

        public void Execute()
        {
            this.StartProcess();
        }

        public override int GetHashCode()
        {
            // Starts from 1 and folds in each part as hash*83 + part, using the same two values
            // that Equals compares.
            const int HashingBase = 83;
            int hash = 1;

            hash = hash*HashingBase + this.Title.GetHashCode();
            hash = hash*HashingBase + this.actionInfo.GetHashCode();

            return hash;
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var typedObject = obj as StartProcessAction;
            if (typedObject == null)
            {
                return false;
            }

            if (this.Title != typedObject.Title || !this.actionInfo.Equals(typedObject.actionInfo))
            {
                return false;
            }

            return true;
        }

        private void StartProcess()
        {
            // Without arguments, action info or an install location there is nothing to run, so
            // the step returns without doing anything.
            if (this.processArguments == null || this.actionInfo == null || this.installLocationField == null)
                return;

            var processFilePath = this.GetProcessFileLocation();
            // A missing executable skips the start without raising an error.
            if (File.Exists(processFilePath))
            {
                var arguments = this.processArguments.GetArguments();
                var createNoWindow = this.actionInfo.CreateNoWindow;
                var useShellExecute = this.actionInfo.UseShellExecute;
                var processWindowStyle = this.actionInfo.ProcessWindowStyle;

                this.processOperator.Start(arguments, createNoWindow, processFilePath, useShellExecute, processWindowStyle);
            }
        }

        private string GetProcessFileLocation()
        {
            var installLocation = this.GetInstallLocation();
            // Path.Combine returns Directory unchanged when it is a rooted path, and returns it
            // alone when the install location is empty.
            var actionDirectoryPath = Path.Combine(installLocation, this.actionInfo.Directory);
            var actionFileName = this.actionInfo.ProcessFileName;

            var filePath = Path.Combine(actionDirectoryPath, actionFileName);

            return filePath;
        }

        private string GetInstallLocation()
        {
            if (this.installLocationField == null)
                return string.Empty;

            var installLocationArgument = this.installLocationField.GetArguments();
            // Everything from the first quote onward is taken, and quotes are trimmed from both
            // ends only. For example, X="C:\Prod" gives C:\Prod. With no quote the location is
            // empty, which leaves a path that File.Exists resolves against the working directory.
            var indexOfQuote = installLocationArgument.IndexOf("\"");

            if (indexOfQuote < 0)
                return string.Empty;

            var installLocation = installLocationArgument.Substring(indexOfQuote).Trim(new[] {'"'});

            return installLocation;
        }
    }
}
