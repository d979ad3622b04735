using System.Collections.Generic;

namespace Telerik.CommonInstaller.DataModels
{
    /// <summary>
    /// A collection's configuration from the downloads service: its products, the activation email
    /// templates for registration and collection-wide settings in AdditionalInfo.
    /// </summary>
    public class DownloadsInstallerInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public Product[] Items { get; set; }

        public string[] ActivationEmailTemplates { get; set; }

        public Dictionary<string, string> AdditionalInfo { get; set; }
    }
}
