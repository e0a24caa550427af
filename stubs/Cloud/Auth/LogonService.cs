// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): there is no account server here, so no
// user is signed in until SignInUser's prompt on the stand-in screen takes the user's e-mail address (an
// empty line cancels, an address without @ is refused), or a test's own call to SignInTestUser signs one
// in. Then it gives that user's names, e-mail and an access code, which stays valid until a forced refresh
// replaces it, and logs out as asked.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppKit;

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
            if (AccessCode == null)
            {
                var email = new NSTextField { PlaceholderString = "e-mail address" };
                var prompt = new NSAlert { AlertStyle = NSAlertStyle.Informational, MessageText = "Sign in", InformativeText = "Sign in with your account's e-mail address.", AccessoryView = email };
                prompt.AddButton("Sign in");
                prompt.AddButton("Cancel");
                if (prompt.RunModal() == NSAlert.FirstButtonReturn && email.StringValue.Length > 0)
                {
                    var at = email.StringValue.IndexOf('@');
                    if (at > 0)
                    {
                        var names = email.StringValue.Substring(0, at).Split('.', 2);
                        SignInTestUser(Capitalized(names[0]), names.Length > 1 ? Capitalized(names[1]) : string.Empty, email.StringValue);
                    }
                    statusCode?.Invoke(at > 0 ? 200 : 400);
                }
            }
            LoginCancelled = AccessCode == null;
            return IsUserLoggedIn();
        }

        private static string Capitalized(string name)
        {
            return name.Length == 0 ? name : char.ToUpperInvariant(name[0]) + name.Substring(1);
        }

        public Task<bool> RefreshToken(bool forceRefresh = false, bool silent = false, Action<int> statusCode = null)
        {
            if (AccessCode == null)
            {
                statusCode?.Invoke(401);
                return Task.FromResult(false);
            }
            if (forceRefresh)
            {
                AccessCode = Guid.NewGuid().ToString("N");
            }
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

        public AuthService AuthService { get; } = new AuthService();

        /// <summary>
        /// A sign-in gives the user's account id as its state; a cancelled or refused one the error.
        /// </summary>
        public Dictionary<string, string> LastAuthorizationCallback
        {
            get
            {
                return AccessCode != null ? new Dictionary<string, string> { { "state", Sub } }
                    : LoginCancelled ? new Dictionary<string, string> { { "error", "access_denied" }, { "error_description", "The sign-in was cancelled or refused." } }
                    : null;
            }
        }

        /// <summary>
        /// Signs the user out, then asks for the e-mail address again.
        /// </summary>
        public async Task<bool> ForceSignInUser(bool createAccount, string prompt, string hideCreate, Action<int> statusCode)
        {
            await Logout();
            return await SignInUser(createAccount, statusCode);
        }

        public KeyValuePair<string, string> GetCurrentAuthorization()
        {
            return AccessCode == null ? default(KeyValuePair<string, string>) : new KeyValuePair<string, string>("Bearer", AccessCode);
        }

        public Task<bool> SignInUser(Action<int> statusCode, bool createAccount)
        {
            return SignInUser(createAccount, statusCode);
        }
    }
}
