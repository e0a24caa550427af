// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): the user's session with the vendor's
// account service.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Auth
{
    public interface ILogonService
    {
        string AccessCode { get; }

        string IdToken { get; }

        string GivenName { get; }

        string FamilyName { get; }

        string EmailAddress { get; }

        /// <summary>The signed-in user's account id.</summary>
        string Sub { get; }

        string FqTenantId { get; }

        bool LoginCancelled { get; }

        bool TimeCheckError { get; }

        Task<bool> IsUserLoggedIn();

        /// <summary>
        /// Asks the user to sign in (or create an account); statusCode gets the HTTP status of the
        /// token request.
        /// </summary>
        Task<bool> SignInUser(bool createAccount, Action<int> statusCode);

        Task<bool> RefreshToken(bool forceRefresh = false, bool silent = false, Action<int> statusCode = null);

        Task<bool> TryRefreshCredential();

        string GetToken();

        Task Logout();

        AuthService AuthService { get; }

        /// <summary>
        /// The parameters of the last authorization callback (state, error, error_description),
        /// or null before any sign-in.
        /// </summary>
        Dictionary<string, string> LastAuthorizationCallback { get; }

        /// <summary>
        /// Signs the user in anew even when one is signed in; prompt and hideCreate shape the
        /// sign-in page.
        /// </summary>
        Task<bool> ForceSignInUser(bool createAccount, string prompt, string hideCreate, Action<int> statusCode);

        /// <summary>
        /// The authorization header for the vendor's services: the scheme and the user's access code;
        /// empty when nobody is signed in.
        /// </summary>
        KeyValuePair<string, string> GetCurrentAuthorization();

        /// <summary>
        /// SignInUser with the status callback first.
        /// </summary>
        Task<bool> SignInUser(Action<int> statusCode, bool createAccount);
    }
}
