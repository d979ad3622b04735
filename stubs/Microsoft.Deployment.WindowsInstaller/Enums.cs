// Stand-in for the Windows Installer managed API (Microsoft.Deployment.WindowsInstaller): the
// enums and the message handler delegate of that API that the installation code uses.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Kinds of message that an install sends to the external UI handler.
    /// </summary>
    public enum InstallMessage
    {
        FatalExit = 0,
        Error = 1,
        Warning = 2,
        User = 3,
        FilesInUse = 5,
        ResolveSource = 6,
        OutOfDiskSpace = 7,
        ActionStart = 8,
        ActionData = 9,
        Progress = 10,
        ShowDialog = 14
    }

    /// <summary>
    /// Message kinds as flags, for the external UI filter and the log; each flag is 1 shifted by
    /// the InstallMessage value.
    /// </summary>
    [Flags]
    public enum InstallLogModes
    {
        None = 0,
        FatalExit = 1 << 0,
        Error = 1 << 1,
        Warning = 1 << 2,
        User = 1 << 3,
        ActionStart = 1 << 8,
        ActionData = 1 << 9,
        Progress = 1 << 10,
        CommonData = 1 << 11,
        Verbose = 1 << 12,
        ShowDialog = 1 << 14
    }

    /// <summary>
    /// The installer's own UI level.
    /// </summary>
    public enum InstallUIOptions
    {
        Silent = 2
    }

    /// <summary>
    /// Whether a product or feature is installed (Local) or not (Absent).
    /// </summary>
    public enum InstallState
    {
        Absent = 2,
        Local = 3
    }

    /// <summary>
    /// The answer to an install message.
    /// </summary>
    public enum MessageResult
    {
        Error = -1,
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// The buttons an install message asks for.
    /// </summary>
    public enum MessageButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }

    /// <summary>
    /// The icon of an install message.
    /// </summary>
    public enum MessageIcon
    {
        None
    }

    /// <summary>
    /// The default button of an install message.
    /// </summary>
    public enum MessageDefaultButton
    {
        Button1
    }

    /// <summary>
    /// Receives the messages of an install; answering Cancel to any of them cancels the install.
    /// </summary>
    public delegate MessageResult ExternalUIHandler(InstallMessage messageType, string message, MessageButtons buttons, MessageIcon icon, MessageDefaultButton defaultButton);
}
