// Stand-in for the SimpleAuth OAuth library (not served): sign-in to Dropbox.
using System.Net.Http;

namespace SimpleAuth.Providers
{
    public class DropBoxApi : OAuthApi
    {
        public DropBoxApi(string identifier, string clientId, string clientSecret, HttpMessageHandler handler = null)
            : base(identifier, clientId, clientSecret, "Dropbox", handler)
        {
        }
    }
}
