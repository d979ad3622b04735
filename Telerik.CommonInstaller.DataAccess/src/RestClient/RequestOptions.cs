/*
 * Carries one request's URL, method, body bytes and gzip flag from ExecuteRequest to
 * PrepareRequest.
 */
namespace Telerik.CommonInstaller.DataAccess.RestClient
{
    internal class RequestOptions
    {
        public string Url { get; set; }

        public string Method { get; set; }

        public byte[] RequestBody { get; set; }

        public bool ShouldArchiveRequestBody { get; set; }
    }
}
