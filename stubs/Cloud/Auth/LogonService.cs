// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): there is no account server here, so no
// user is signed in and SignInUser fails as if the user cancelled, until a test's own call to
// SignInTestUser signs one in. Then it gives that user's names, e-mail and an access code, refreshes the
// code and logs out as asked.
using System;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Auth
{
    public class LogonService : ILogonService
    {
        public string AccessCode { get; private set; }

        public string IdToken { get; private set; }

        public string GivenName { get; private set; }

        public string FamilyName { get; private set; }

        public string EmailAddress { get; private set; }

        public string Sub { get; private set; }

        public string FqTenantId { get; private set; }

        public bool LoginCancelled { get; private set; }

        public bool TimeCheckError { get; private set; }

        /// <summary>
        /// For tests only: signs the user in as if the account service had accepted them.
        /// </summary>
        public void SignInTestUser(string givenName, string familyName, string emailAddress)
        {
            GivenName = givenName;
            FamilyName = familyName;
            EmailAddress = emailAddress;
            Sub = Guid.NewGuid().ToString("N");
            FqTenantId = "tenant/" + Sub;
            IdToken = Guid.NewGuid().ToString("N");
            AccessCode = Guid.NewGuid().ToString("N");
            LoginCancelled = false;
        }

        public Task<bool> IsUserLoggedIn()
        {
            return Task.FromResult(AccessCode != null);
        }

        public Task<bool> SignInUser(bool createAccount, Action<int> statusCode)
        {
            LoginCancelled = AccessCode == null;
            return IsUserLoggedIn();
        }

        public Task<bool> RefreshToken(bool forceRefresh = false, bool silent = false, Action<int> statusCode = null)
        {
            if (AccessCode == null)
            {
                statusCode?.Invoke(401);
                return Task.FromResult(false);
            }
            AccessCode = Guid.NewGuid().ToString("N");
            statusCode?.Invoke(200);
            return Task.FromResult(true);
        }

        public Task<bool> TryRefreshCredential()
        {
            return RefreshToken();
        }

        public string GetToken()
        {
            return AccessCode;
        }

        public Task Logout()
        {
            AccessCode = IdToken = GivenName = FamilyName = EmailAddress = Sub = FqTenantId = null;
            return Task.CompletedTask;
        }
    }
}
