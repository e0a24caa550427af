// Stand-in for the SimpleAuth OAuth library (not served): sign-in to Instagram.
using System.Net.Http;

namespace SimpleAuth.Providers
{
    public class InstagramApi : OAuthApi
    {
        public InstagramApi(string identifier, string clientId, string clientSecret, string redirectUrl, HttpMessageHandler handler = null)
            : base(identifier, clientId, clientSecret, "Instagram", handler)
        {
        }
    }
}
