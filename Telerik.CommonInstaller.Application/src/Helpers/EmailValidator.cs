using System.Text.RegularExpressions;

namespace Telerik.CommonInstaller.Application.Helpers
{
	public static class EmailValidator
	{
		//Check that the email has:
		// 1 or more of letters, numbers or special characters before @, followed by 1 or more of letters, numbers or hyphen,
		// followed by . followed by 1 or more letters numbers or hyphen to check before 'dot'
		// followed by . followed by 1 or more letters numbers or hyphen to check after 'dot'
		private const string Pattern = @"^\w+([-+'.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

		public static bool CheckValidEmail(string email)
		{
			// With ECMAScript, \w matches only ASCII letters, digits and underscore, so non-ASCII
			// addresses are rejected. A null email throws.
			bool isValid = Regex.IsMatch(email, Pattern, RegexOptions.ECMAScript);
			return isValid;
		}
	}
}
