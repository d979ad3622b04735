/*
 * Gives the user a persistent GUID. GetUserGuid first looks for User.data in the user settings
 * directory that DirectoryLocator returns, and creates and writes back a new GUID only when that
 * file is absent or holds empty text. The file holds a one-element XML document,
 * <UserGuid>value</UserGuid>, passed through FileEncoder.Encode on save and FileEncoder.Decode on
 * load. Existence checks and directory creation go through the injected IFileSystemOperator, while
 * path lookup and encoding use DirectoryLocator and FileEncoder directly.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Telerik.CommonInstaller.SystemWrappers.FileSystem;
using Telerik.CommonInstaller.SystemWrappers.Helpers;

namespace Telerik.CommonInstaller.DataAccess.Helpers
{
    public class MachineGuidDataHelper
    {
        private const string UserGuidDataFile = "User.data";

        private const string UserGuidNode = "UserGuid";

        private readonly IFileSystemOperator fileOperator;

        public MachineGuidDataHelper()
            : this(new FileSystemOperator())
        {
        }

        public MachineGuidDataHelper(IFileSystemOperator fileOperator)
        {
            this.fileOperator = fileOperator;
        }

        public Guid GetUserGuid()
        {
            Guid? guid = this.TryLoadUserGuid();
            if (guid.HasValue)
            {
                return guid.Value;
            }
            // This is reached when no file exists or its UserGuid text is empty. The new value is
            // saved before it is returned, so later calls read the same GUID instead of generating
            // another.
            Guid result = Guid.NewGuid();
            this.SaveUserGuid(result);
            return result;
        }

        private void SaveUserGuid(Guid userGuid)
        {
            string userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();
            if (!this.fileOperator.DirectoryExists(userSettingsDirectory))
            {
                this.fileOperator.CreateDirectory(userSettingsDirectory);
            }
            string path = Path.Combine(userSettingsDirectory, UserGuidDataFile);

            XmlDocument guidDocument = new XmlDocument();
            XmlElement rootNode = guidDocument.CreateElement(UserGuidNode);
            rootNode.InnerText = userGuid.ToString();
            guidDocument.AppendChild(rootNode);

            FileEncoder.Encode(guidDocument.OuterXml, path);
        }

        private Guid? TryLoadUserGuid()
        {
            string userSettingsDirectory = new DirectoryLocator().GetUserSettingsDirectory();
            string userGuidDataFilePath = Path.Combine(userSettingsDirectory, UserGuidDataFile);
            if (!this.fileOperator.FileExists(userGuidDataFilePath))
            {
                return null;
            }
            var userGuidDocument = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities that the
            // decoded text refers to.
            userGuidDocument.XmlResolver = null;
            var guidDataXml = FileEncoder.Decode(userGuidDataFilePath);
            userGuidDocument.LoadXml(guidDataXml);
            // The root element must be named UserGuid. Otherwise SelectSingleNode returns null and
            // reading InnerText throws.
            string userGuidString = userGuidDocument.SelectSingleNode(UserGuidNode).InnerText;
            if (string.IsNullOrEmpty(userGuidString))
            {
                return null;
            }
            // A non-empty but malformed string makes the Guid constructor throw FormatException
            // rather than fall back to a new GUID.
            return new Guid(userGuidString);
        }

        private static byte[] FromBase64String(string encodedString)
        {
            try
            {
                return Convert.FromBase64String(encodedString);
            }
            catch (Exception innerException)
            {
                throw new InvalidOperationException(string.Format("Failed to get string from Base64: {0}", encodedString), innerException);
            }
        }
    }
}
