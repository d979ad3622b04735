/*
 * Telemetry event that records an authentication type. The two constants give the expected values,
 * but the constructor accepts any string.
 */
namespace Telerik.CommonInstaller.DataAccess.Events
{
    public class UserAuthentication : ILogEvent
    {
        public const string LoginType = "Login";
        public const string RegistrationType = "Registration";

        public UserAuthentication(string authenticationType)
        {
            AuthenticationType = authenticationType;
        }

        public string AuthenticationType { get; private set; }

        public string GetLogType()
        {
            return "UserAuthentication";
        }
    }
}
