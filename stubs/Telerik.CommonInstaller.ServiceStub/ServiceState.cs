// Stand-in for the vendor's web services: what the server keeps while it runs (users, tokens,
// download tickets) and the records file it appends every call to (format in Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.CommonInstaller.ServiceStub
{
    /// <summary>
    /// The state that the SOAP service and the REST routes share. Every member locks it.
    /// </summary>
    public class ServiceState
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, CatalogueUser> users = new Dictionary<string, CatalogueUser>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, CatalogueUser> accessTokens = new Dictionary<string, CatalogueUser>();
        private readonly Dictionary<string, CatalogueUser> refreshTokens = new Dictionary<string, CatalogueUser>();
        private readonly Dictionary<string, CatalogueFile> tickets = new Dictionary<string, CatalogueFile>();
        private readonly string recordsFile;
        private int lastClientId;
        private int lastLogId;

        public ServiceState(Catalogue catalogue, string recordsFolder, Uri baseAddress)
        {
            this.Catalogue = catalogue;
            this.BaseAddress = baseAddress;
            Directory.CreateDirectory(recordsFolder);
            this.recordsFile = Path.Combine(recordsFolder, "records.jsonl");
            foreach (var user in catalogue.Users)
            {
                this.users[user.Email] = user;
            }

            this.lastClientId = catalogue.Users.Select(u => u.ClientId).DefaultIfEmpty(0).Max();
        }

        public Catalogue Catalogue { get; private set; }

        /// <summary>
        /// http://127.0.0.1:{port}/, the start of every address the server hands out.
        /// </summary>
        public Uri BaseAddress { get; private set; }

        /// <summary>
        /// Appends one line {"Time", "Kind", "Data"} to records.jsonl.
        /// </summary>
        public void Record(string kind, object data)
        {
            var line = new JObject
            {
                { "Time", DateTime.UtcNow },
                { "Kind", kind },
                { "Data", data == null ? JValue.CreateNull() : JToken.FromObject(data) }
            };
            lock (this.syncRoot)
            {
                File.AppendAllText(this.recordsFile, line.ToString(Formatting.None) + Environment.NewLine);
            }
        }

        public CatalogueUser FindUser(string email)
        {
            lock (this.syncRoot)
            {
                CatalogueUser user;
                return email != null && this.users.TryGetValue(email, out user) ? user : null;
            }
        }

        /// <summary>
        /// The user whose password, or else the key the service handed out, matches; null when
        /// none does or the account is deactivated.
        /// </summary>
        public CatalogueUser SignIn(string email, string password, string hashedKey)
        {
            var user = this.FindUser(email);
            if (user == null || user.Status == "Deactivated")
            {
                return null;
            }

            bool passwordMatches = !string.IsNullOrEmpty(password) && password == user.Password;
            bool keyMatches = !string.IsNullOrEmpty(hashedKey) && hashedKey == user.HashedKey;
            return passwordMatches || keyMatches ? user : null;
        }

        /// <summary>
        /// Adds a pending account, or returns null when the e-mail is taken. The activation e-mail
        /// is recorded.
        /// </summary>
        public CatalogueUser AddPendingUser(CatalogueUser user, string activationEmailTemplate)
        {
            lock (this.syncRoot)
            {
                if (this.users.ContainsKey(user.Email))
                {
                    return null;
                }

                user.Status = "Pending";
                user.ClientId = ++this.lastClientId;
                this.users[user.Email] = user;
            }

            this.Record("ActivationEmail", new { user.Email, Template = activationEmailTemplate, Resent = false });
            return user;
        }

        public void RemoveUser(CatalogueUser user)
        {
            lock (this.syncRoot)
            {
                this.users.Remove(user.Email);
            }
        }

        /// <summary>
        /// A new access token; the user is null for a client token.
        /// </summary>
        public string IssueAccessToken(CatalogueUser user)
        {
            lock (this.syncRoot)
            {
                string accessToken = Guid.NewGuid().ToString("N");
                this.accessTokens[accessToken] = user;
                return accessToken;
            }
        }

        public string IssueRefreshToken(CatalogueUser user)
        {
            lock (this.syncRoot)
            {
                string refreshToken = Guid.NewGuid().ToString("N");
                this.refreshTokens[refreshToken] = user;
                return refreshToken;
            }
        }

        public bool TryGetRefreshTokenUser(string refreshToken, out CatalogueUser user)
        {
            lock (this.syncRoot)
            {
                user = null;
                return refreshToken != null && this.refreshTokens.TryGetValue(refreshToken, out user);
            }
        }

        public bool TryGetAccessTokenUser(string accessToken, out CatalogueUser user)
        {
            lock (this.syncRoot)
            {
                user = null;
                return accessToken != null && this.accessTokens.TryGetValue(accessToken, out user);
            }
        }

        /// <summary>
        /// The next id of a logged download or installation.
        /// </summary>
        public int NextLogId()
        {
            lock (this.syncRoot)
            {
                return ++this.lastLogId;
            }
        }

        /// <summary>
        /// The address of the file with a new ticket that lets it be downloaded; callers check
        /// first that the user may have the file's release.
        /// </summary>
        public string IssueDownloadAddress(CatalogueFile file, out string ticket)
        {
            lock (this.syncRoot)
            {
                ticket = Guid.NewGuid().ToString("N");
                this.tickets[ticket] = file;
            }

            return new Uri(this.BaseAddress, "files/" + file.Hash + "/" + Uri.EscapeDataString(file.Name) + "?ticket=" + ticket).AbsoluteUri;
        }

        public CatalogueFile FindTicketFile(string ticket)
        {
            lock (this.syncRoot)
            {
                CatalogueFile file;
                return ticket != null && this.tickets.TryGetValue(ticket, out file) ? file : null;
            }
        }
    }
}
