// Stand-in for the SimpleAuth OAuth library (not served): sign-in to Facebook.
using System.Net.Http;

namespace SimpleAuth.Providers
{
    public class FacebookApi : OAuthApi
    {
        public FacebookApi(string identifier, string clientId, string clientSecret, HttpMessageHandler handler = null)
            : base(identifier, clientId, clientSecret, "Facebook", handler)
        {
        }
    }
}
