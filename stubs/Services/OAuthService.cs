// Stand-in for the cloud services' sign-in (OAuth): the token endpoint issues an access token for the
// e-mail address the user signed in with (a password grant; refused without a client or an address),
// and the userinfo endpoint tells whose a token is. The cloud file services take the tokens issued here.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Web;

namespace StandInServices
{
    public class OAuthService : StandInService
    {
        private static readonly ConcurrentDictionary<string, string> _users = new ConcurrentDictionary<string, string>();

        public override string Prefix => "/oauth/";

        /// <summary>
        /// The e-mail address of the user whose token the request carries, or null.
        /// </summary>
        public static string UserOf(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.Ordinal))
            {
                return null;
            }
            return _users.TryGetValue(authorization.Substring("Bearer ".Length), out var user) ? user : null;
        }

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            if (path == "token" && request.HttpMethod == "POST")
            {
                var form = HttpUtility.ParseQueryString(ReadBody(request));
                if (string.IsNullOrEmpty(form["client_id"]))
                {
                    WriteJson(response, 401, new { error = "invalid_client" });
                }
                else if (form["grant_type"] != "password" || form["username"]?.IndexOf('@') > 0 != true)
                {
                    WriteJson(response, 400, new { error = "invalid_grant" });
                }
                else
                {
                    var token = Guid.NewGuid().ToString("N");
                    _users[token] = form["username"];
                    WriteJson(response, 200, new { access_token = token, token_type = "Bearer", expires_in = 3600 });
                }
            }
            else if (path == "userinfo")
            {
                var user = UserOf(request);
                if (user == null)
                {
                    WriteJson(response, 401, new { error = "invalid_token" });
                }
                else
                {
                    WriteJson(response, 200, new { email = user });
                }
            }
            else
            {
                Write(response, 404, "text/plain", "No such OAuth endpoint: " + path);
            }
        }
    }
}
