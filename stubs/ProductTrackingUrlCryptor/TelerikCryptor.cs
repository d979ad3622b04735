// Stand-in for the vendor's tracking-URL cryptor, whose output only the vendor's thank-you page
// reads. It does no encryption: it hands the parameter back, escaped for a URL when asked.
using System;

namespace ProductTrackingUrlCryptor
{
    /// <summary>
    /// Turns the thank-you page's query parameter into the value put in the URL.
    /// </summary>
    public class TelerikCryptor
    {
        public string Encrypt(string value, bool urlEncode)
        {
            return urlEncode ? Uri.EscapeDataString(value) : value;
        }
    }
}
