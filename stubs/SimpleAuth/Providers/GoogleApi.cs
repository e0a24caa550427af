// Stand-in for the SimpleAuth OAuth library (not served): sign-in to Google.
using System.Net.Http;

namespace SimpleAuth.Providers
{
    public class GoogleApi : OAuthApi
    {
        public GoogleApi(string identifier, string clientId, string clientSecret = "native", HttpMessageHandler handler = null)
            : base(identifier, clientId, clientSecret, "Google", handler)
        {
        }
    }
}
