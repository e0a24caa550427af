// Stand-in for the SimpleAuth OAuth library (not served): an account signed in through OAuth, with the
// access token that its requests carry.
namespace SimpleAuth
{
    public class OAuthAccount : Account
    {
        public string Token { get; set; }
    }
}
