// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): the user's session with the vendor's
// account service.
using System;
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

        /// <summary>
        /// The sign-in pages of other services.
        /// </summary>
        AuthService AuthService { get; }
    }
}
