namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A new account to sign up; Country is the country's id.
    /// </summary>
    public class UserInfo
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public int Country { get; set; }

        public string Phone { get; set; }

        public string ActivationEmailTemplateName { get; set; }
    }

    /// <summary>
    /// Outcome of a sign-up; Conflict (the email is taken) is also named EmailInUse.
    /// </summary>
    public enum SignupStatus
    {
        Success,
        Conflict,
        Failure,
        EmailInUse = Conflict
    }
}
