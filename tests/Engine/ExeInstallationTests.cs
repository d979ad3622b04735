using System;
using System.Diagnostics;
using System.IO;
using Telerik.CommonInstaller.Operations.Installation.Exe;
using Telerik.OperationFramework;
using Telerik.OperationFramework.Interfaces;
using Xunit;

namespace Telerik.CommonInstaller.Tests.Engine
{
    /// <summary>
    /// EXE installers run through ExeInstallationOperation; the exit code decides the outcome. (The
    /// restart code 3010 cannot come from a process here: Linux keeps 8 bits of an exit status.)
    /// </summary>
    [Collection("Install engine")]
    public class ExeInstallationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "engine-exe-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Theory]
        [InlineData(0, OperationState.Completed)]
        [InlineData(1, OperationState.Failed)]
        public void ExitCodeDecidesTheOutcome(int exitCode, OperationState expectedState)
        {
            Directory.CreateDirectory(this.folder);
            var setup = Path.Combine(this.folder, "setup.sh");
            File.WriteAllText(setup, "#!/bin/sh\necho \"setup $1\" > \"$0.log\"\nexit $1\n");
            Process.Start("chmod", "+x " + setup).WaitForExit();
            var info = new ExeInstallationOperationStartInfo("Installing Tool", setup, exitCode.ToString(), new[] { setup + ".log" }, true, Sequences.AnswerOk);

            var cookie = Sequences.Run(new OperationManager(), info).OperationCookies[0];

            Assert.Equal(expectedState, cookie.OperationState);
            if (expectedState == OperationState.Failed)
            {
                Assert.Contains("Exit code: 1", cookie.ErrorDetails.Details);
                Assert.Contains("setup 1", File.ReadAllText(cookie.ErrorDetails.LogFilePath));
                File.Delete(cookie.ErrorDetails.LogFilePath);
            }
        }
    }
}
