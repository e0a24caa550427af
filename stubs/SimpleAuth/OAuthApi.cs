// Stand-in for the SimpleAuth OAuth library (not served): signs the user in to a service. The sign-in
// page is the stand-in screen's prompt for the account's e-mail address (an empty line cancels); the
// address is exchanged for an access token at the token endpoint that CommonConventionsPerServer.xml
// names (OAUTH_TOKEN_URL), which refuses an address it does not take.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.ExtensionsVm.Conventions;
using Newtonsoft.Json.Linq;

namespace SimpleAuth
{
    public class OAuthApi
    {
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _serviceName;
        private readonly HttpClient _httpClient;

        protected OAuthApi(string identifier, string clientId, string clientSecret, string serviceName, HttpMessageHandler handler)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _serviceName = serviceName;
            _httpClient = handler == null ? new HttpClient() : new HttpClient(handler);
        }

        public string[] Scopes { get; set; }

        /// <summary>
        /// The account signed in, null until then and after Logout.
        /// </summary>
        public OAuthAccount CurrentOAuthAccount { get; private set; }

        /// <summary>
        /// The account signed in, asking the user to sign in where nobody is.
        /// </summary>
        /// <exception cref="TaskCanceledException">The user cancelled.</exception>
        /// <exception cref="HttpRequestException">The service refused the sign-in.</exception>
        public async Task<Account> Authenticate()
        {
            if (CurrentOAuthAccount == null)
            {
                var email = new NSTextField { PlaceholderString = "e-mail address" };
                var prompt = new NSAlert { AlertStyle = NSAlertStyle.Informational, MessageText = "Sign in to " + _serviceName, InformativeText = $"Sign in with your {_serviceName} account's e-mail address.", AccessoryView = email };
                prompt.AddButton("Sign in");
                prompt.AddButton("Cancel");
                if (prompt.RunModal() != NSAlert.FirstButtonReturn || email.StringValue.Length == 0)
                {
                    throw new TaskCanceledException("The sign-in was cancelled.");
                }
                var form = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", email.StringValue },
                    { "client_id", _clientId },
                    { "client_secret", _clientSecret ?? string.Empty },
                    { "scope", string.Join(" ", Scopes ?? new string[0]) }
                };
                var response = await _httpClient.PostAsync(CommonConventionsPerServer.Singleton.OAUTH_TOKEN_URL, new FormUrlEncodedContent(form));
                var body = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();
                var token = JObject.Parse(body);
                CurrentOAuthAccount = new OAuthAccount { Token = (string)token["access_token"] };
            }
            return CurrentOAuthAccount;
        }

        public void Logout()
        {
            CurrentOAuthAccount = null;
        }
    }
}
