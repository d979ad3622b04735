// Stand-in for the vendor's web services: the catalogue the server answers from (format in
// Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.CommonInstaller.ServiceStub
{
    /// <summary>
    /// The contents of a catalogue folder: catalogue.json, files/ and config/.
    /// </summary>
    public class Catalogue
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public List<CatalogueCollection> Collections { get; set; } = new List<CatalogueCollection>();

        public List<CatalogueProduct> Products { get; set; } = new List<CatalogueProduct>();

        public List<CatalogueRelease> Releases { get; set; } = new List<CatalogueRelease>();

        public List<CatalogueUser> Users { get; set; } = new List<CatalogueUser>();

        [JsonIgnore]
        public string Folder { get; private set; }

        public static Catalogue Load(string folder)
        {
            var catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(folder, "catalogue.json")));
            catalogue.Folder = Path.GetFullPath(folder);
            foreach (var release in catalogue.Releases)
            {
                foreach (var file in release.Files)
                {
                    file.Release = release;
                    file.Path = Path.Combine(catalogue.Folder, "files", file.Name);
                    byte[] content = File.ReadAllBytes(file.Path);
                    file.Size = content.LongLength;
                    using (var sha1 = SHA1.Create())
                    {
                        file.Hash = string.Concat(sha1.ComputeHash(content).Select(b => b.ToString("x2")));
                    }
                }
            }

            return catalogue;
        }

        public CatalogueCollection FindCollection(string code)
        {
            return this.Collections.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        public CatalogueProduct FindProduct(string code)
        {
            return this.Products.FirstOrDefault(p => string.Equals(p.ProductCode, code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The product's releases, newest first.
        /// </summary>
        public IEnumerable<CatalogueRelease> ReleasesOf(string productCode)
        {
            return this.Releases.Where(r => string.Equals(r.ProductCode, productCode, StringComparison.OrdinalIgnoreCase)).OrderByDescending(r => r.ReleaseDate);
        }

        public IEnumerable<CatalogueFile> Files
        {
            get { return this.Releases.SelectMany(r => r.Files); }
        }

        /// <summary>
        /// The path of config/{name}, or null when there is no such file.
        /// </summary>
        public string FindConfigurationFile(string name)
        {
            string path = Path.Combine(this.Folder, "config", Path.GetFileName(name));
            return File.Exists(path) ? path : null;
        }
    }

    /// <summary>
    /// An installer collection: the products it offers and its activation e-mail templates.
    /// </summary>
    public class CatalogueCollection
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public List<string> ActivationEmailTemplates { get; set; } = new List<string>();

        public JObject AdditionalInfo { get; set; } = new JObject();

        public List<string> Products { get; set; } = new List<string>();
    }

    /// <summary>
    /// A product of the catalogue, as the collection lists it.
    /// </summary>
    public class CatalogueProduct
    {
        public int ProductId { get; set; }

        public string ProductCode { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public bool Selected { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        public List<string> SuggestedProductCodes { get; set; } = new List<string>();

        public JObject AdditionalInfo { get; set; } = new JObject();
    }

    /// <summary>
    /// A published release of a product, with its files.
    /// </summary>
    public class CatalogueRelease
    {
        public Guid ReleaseId { get; set; }

        public string ProductCode { get; set; }

        public string Version { get; set; }

        public string DevelopmentStage { get; set; } = "Stable";

        public DateTime ReleaseDate { get; set; }

        /// <summary>
        /// Free, Trial or Purchased; a Purchased release goes only to a user licensed for it.
        /// </summary>
        public string DownloadType { get; set; }

        public Guid DownloadOptionId { get; set; }

        public List<CatalogueFile> Files { get; set; } = new List<CatalogueFile>();

        [JsonIgnore]
        public bool IsPurchased
        {
            get { return string.Equals(this.DownloadType, "Purchased", StringComparison.OrdinalIgnoreCase); }
        }
    }

    /// <summary>
    /// A release file, served from the catalogue's files/ folder.
    /// </summary>
    public class CatalogueFile
    {
        public Guid Id { get; set; }

        public int ProductFileId { get; set; }

        /// <summary>
        /// The file's name in the catalogue's files/ folder.
        /// </summary>
        public string Name { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        public string UserData { get; set; }

        [JsonIgnore]
        public CatalogueRelease Release { get; set; }

        [JsonIgnore]
        public string Path { get; set; }

        [JsonIgnore]
        public long Size { get; set; }

        /// <summary>
        /// The SHA-1 of the file's bytes, in lower-case hex.
        /// </summary>
        [JsonIgnore]
        public string Hash { get; set; }
    }

    /// <summary>
    /// An account of the catalogue, with its licences.
    /// </summary>
    public class CatalogueUser
    {
        private string hashedKey;

        public string Email { get; set; }

        public string Password { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public int ClientId { get; set; }

        /// <summary>
        /// Activated, Pending or Deactivated.
        /// </summary>
        public string Status { get; set; } = "Activated";

        public List<CatalogueLicense> Licenses { get; set; } = new List<CatalogueLicense>();

        /// <summary>
        /// The key the service hands out for signing in again without the password: the SHA-256
        /// of "email:password" in hex (so it outlives a restart), or a random one without a password.
        /// </summary>
        [JsonIgnore]
        public string HashedKey
        {
            get
            {
                if (this.hashedKey == null)
                {
                    using (var sha256 = SHA256.Create())
                    {
                        this.hashedKey = this.Password == null
                            ? Guid.NewGuid().ToString("N")
                            : string.Concat(sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(this.Email + ":" + this.Password)).Select(b => b.ToString("x2")));
                    }
                }

                return this.hashedKey;
            }
        }

        /// <summary>
        /// True when the user may have the release: a public one always; a purchased one when a
        /// licence of the user names its product and has a subscription that had not ended by its date.
        /// </summary>
        public static bool MayHave(CatalogueUser user, CatalogueRelease release)
        {
            if (!release.IsPurchased)
            {
                return true;
            }

            return user != null && user.Status != "Deactivated" && user.Licenses.Any(l =>
                string.Equals(l.ProductCode, release.ProductCode, StringComparison.OrdinalIgnoreCase)
                && l.SubscriptionExpires.HasValue && release.ReleaseDate <= l.SubscriptionExpires.Value);
        }
    }

    /// <summary>
    /// A licence of a user for a product, up to its subscription's end.
    /// </summary>
    public class CatalogueLicense
    {
        public string ProductCode { get; set; }

        public DateTime? SubscriptionExpires { get; set; }
    }
}
