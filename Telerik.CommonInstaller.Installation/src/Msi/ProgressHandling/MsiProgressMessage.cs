/*
 * Parses a Windows Installer progress message string into one of four message classes, chosen by
 * the number in field 1. The text must contain "1: n 2: n ", with optional "3: n " and "4: n "
 * groups; field 2 and the optional field 3 are passed to the chosen class. Empty input throws
 * ArgumentNullException. A failed match, an empty field 1 or 2, or an unknown type number throws
 * FormatException.
 */
namespace Telerik.CommonInstaller.Installation.Msi.ProgressHandling
{
    using System;
    using System.Text.RegularExpressions;
    using Telerik.CommonInstaller.Installation.Msi.ProgressHandling.MsiProgressMessages;

    internal class MsiProgressMessage
    {
        private const string ProgressMessageRegexPattern = @"(1: (?'field1'[0-9]{0,15}) )(2: (?'field2'[0-9]{0,15}) )(3: (?'field3'[0-9]{0,15}) ){0,1}(4: (?'field4'[0-9]{0,15}) ){0,1}";
        
        private static readonly Regex ProgressMessageRegex = new Regex(ProgressMessageRegexPattern);
        
        public static MsiProgressMessage Parse(string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                throw new ArgumentNullException("MsiProgressMessage.Parse() requires a not empty string.");
            }

            // The pattern is not anchored, so it may match anywhere in the text; e.g. "1: 2 2:
            // 1024 3: 0 " gives type 2 and a report of 1024 ticks.
            Match progressMessageMatch = ProgressMessageRegex.Match(message);
                            
            if (!progressMessageMatch.Success)
            {
                throw new FormatException("MsiProgressMessage invalid format.");
            }

            int messageType = Int32.Parse(progressMessageMatch.Groups["field1"].Value);
            int field2 = Int32.Parse(progressMessageMatch.Groups["field2"].Value);
            // A missing third group yields null rather than 0, so callers can tell an absent field
            // apart from a zero.
            int? field3 = String.IsNullOrEmpty(progressMessageMatch.Groups["field3"].Value)
                                ? (int?)null
                                : Int32.Parse(progressMessageMatch.Groups["field3"].Value);

            switch ((MsiProgressMessageType)messageType)
            {
                case MsiProgressMessageType.MasterReset:
                    return new MasterResetMessage(field2, field3);

                case MsiProgressMessageType.ActionInfo:
                    return new ActionInfoMessage(field2, field3);

                case MsiProgressMessageType.ProgressReport:
                    return new ProgressReportMessage(field2);

                case MsiProgressMessageType.ProgressAddition:
                    return new ProgressAdditionMessage(field2);

                default:
                    throw new FormatException(String.Format("Invalid MsiProgressMessageType: Field1={0}.", messageType));
            }
        }
    }
}
