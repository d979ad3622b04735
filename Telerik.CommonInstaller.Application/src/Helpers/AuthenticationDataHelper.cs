/*
 * Stores and reads the user's login and registration data. Login data goes entirely through the
 * injected single sign-on helper. Registration data is an XML document, with Username and Cookie
 * elements under a LoginDetails root, passed through FileEncoder into a file in the user settings
 * directory. Reads prefer the RegistrationData2 file; only ReadLastRegistrationEmail falls back to
 * the older RegistrationData file, whose decoded content is the email itself rather than XML.
 * ClearRegistrationData deletes both files.
 */
using System;
using System.IO;
using Telerik.CommonInstaller.DataModels.Interfaces;
using Telerik.CommonInstaller.SystemWrappers.Helpers;
using Telerik.StandaloneUtils;
using Telerik.WebSite.DataContracts;
using System.Xml;

namespace Telerik.CommonInstaller.Application.Helpers
{
    internal class AuthenticationDataHelper : IAuthenticationDataHelper
    {
        private const string RegistrationDataFile = "RegistrationData";
        private const string RegistrationData2File = "RegistrationData2";

        private const string LoginDetailsNodeName = "LoginDetails";
        private const string UsernameNodeName = "Username";
        private const string CookieNodeName = "Cookie";

        private const string XPathSeparatorChar = "/";

        /// <summary>
        /// These resolve to /LoginDetails/Username and /LoginDetails/Cookie, absolute paths
        /// matching the element layout SaveUserCredential writes.
        /// </summary>
        private const string UsernameXPath = XPathSeparatorChar + LoginDetailsNodeName + XPathSeparatorChar + UsernameNodeName;
        private const string CookieXPath = XPathSeparatorChar + LoginDetailsNodeName + XPathSeparatorChar + CookieNodeName;

        private readonly ISingleSignOnHelper singleSignOnHelper;

        public AuthenticationDataHelper(ISingleSignOnHelper singleSignOnHelper)
        {
            this.singleSignOnHelper = singleSignOnHelper;
        }

        public void SaveLoginData(string username, string cookie)
        {
            this.singleSignOnHelper.SaveInfo(username, cookie);
        }

        public UserCredential ReadLoginData()
        {
            // Login data comes only from the single sign-on helper, never from the registration
            // files; the result is null when nothing is stored or the stored name is empty.
            var credentials = ReadUserCredentialFromRegistry();

            return credentials;
        }

        public void ClearLoginData()
        {
            this.singleSignOnHelper.ClearSavedInfo();
        }

        public void SaveRegistrationData(string username, string cookie)
        {
            // Saves always use the newer XML file. The older RegistrationData file is only read by
            // ReadLastRegistrationEmail and deleted by ClearRegistrationData.
            SaveUserCredential(RegistrationData2File, username, cookie);
        }

        public UserCredential ReadRegistrationData()
        {
            return ReadUserCredential(RegistrationData2File);
        }

        public void ClearRegistrationData()
        {
            DeleteFile(RegistrationDataFile);
            DeleteFile(RegistrationData2File);
        }

        /// <summary>
        /// Tries the newer XML file first and returns its Username text. Only when that file is
        /// absent is the older file decoded and returned whole, and null comes back when neither
        /// file exists.
        /// </summary>
        public string ReadLastRegistrationEmail()
        {
            string userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();
            string lastRegistrationEmailFileName;

            lastRegistrationEmailFileName = Path.Combine(userSettingsDirectory, RegistrationData2File);
            if (File.Exists(lastRegistrationEmailFileName))
            {
                return ReadEmailFromRegistrationData2(lastRegistrationEmailFileName);
            }

            lastRegistrationEmailFileName = Path.Combine(userSettingsDirectory, RegistrationDataFile);

            if (!File.Exists(lastRegistrationEmailFileName))
            {
                return null;
            }

            return ReadEmailFromRegistrationData(lastRegistrationEmailFileName);
        }

        private static void DeleteFile(string fileName)
        {
            // Missing files are skipped, so clearing before anything was saved, or clearing twice,
            // does not throw.
            string userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();

            string filePath = Path.Combine(userSettingsDirectory, fileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        private static void SaveUserCredential(string fileName, string username, string cookie)
        {
            var userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();

            // The settings directory is created on demand, so a first save works before any other
            // settings exist.
            if (!Directory.Exists(userSettingsDirectory))
            {
                Directory.CreateDirectory(userSettingsDirectory);
            }

            var filePath = Path.Combine(userSettingsDirectory, fileName);

            var xmlDocument = new XmlDocument();

            var loginDetailsNode = xmlDocument.CreateElement(LoginDetailsNodeName);
            xmlDocument.AppendChild(loginDetailsNode);

            var usernameNode = xmlDocument.CreateElement(UsernameNodeName);
            // Setting InnerText stores the value as a text node that is escaped on serialization,
            // so characters such as < or & in a username or cookie survive the round trip.
            usernameNode.InnerText = username;
            loginDetailsNode.AppendChild(usernameNode);

            var cookieNode = xmlDocument.CreateElement(CookieNodeName);
            cookieNode.InnerText = cookie;
            loginDetailsNode.AppendChild(cookieNode);

            FileEncoder.Encode(xmlDocument.OuterXml, filePath);
        }

        private static string ReadEmailFromRegistrationData(string lastRegistrationEmailFileName)
        {
            return FileEncoder.Decode(lastRegistrationEmailFileName);
        }

        private static string ReadEmailFromRegistrationData2(string lastRegistrationEmailFileName)
        {
            var document = FileEncoder.DecodeToXmlDocument(lastRegistrationEmailFileName);
            // SelectSingleNode returns null when no Username element exists, and reading InnerText
            // then throws NullReferenceException.
            return document.SelectSingleNode(UsernameXPath).InnerText;
        }

        private static UserCredential ReadUserCredential(string fileName)
        {
            var userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();

            var filePath = Path.Combine(userSettingsDirectory, fileName);

            if (!File.Exists(filePath))
            {
                return null;
            }

            // A missing Username or Cookie element makes the matching SelectSingleNode call return
            // null, and its InnerText access then throws.
            var document = FileEncoder.DecodeToXmlDocument(filePath);

            var userCredential = new UserCredential();
            userCredential.Name = document.SelectSingleNode(UsernameXPath).InnerText;
            userCredential.HashedKey = document.SelectSingleNode(CookieXPath).InnerText;
            // An empty cookie marks the credential as not remembered, but the name is still
            // returned.
            userCredential.IsRemembered = !String.IsNullOrEmpty(userCredential.HashedKey);

            return userCredential;
        }

        private UserCredential ReadUserCredentialFromRegistry()
        {
            var userCredential = this.singleSignOnHelper.LoadInfo();

            // A credential without a name is treated the same as no credential, so callers see
            // either null or a named user.
            if (userCredential == null || string.IsNullOrEmpty(userCredential.Name))
            {
                return null;
            }

            return userCredential;
        }
    }
}
