// Stand-in for the vendor's account service client (IXVEVO.Roam): in-process, it keeps each signed-in user's account
// (by the bearer token's user) and answers from it: the user, the account, a change to the account.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Http;

namespace IXVEVO.Roam
{
    public class RoamSwaggerClient
    {
        private static readonly ConcurrentDictionary<string, AccountDetail> Accounts = new ConcurrentDictionary<string, AccountDetail>(StringComparer.OrdinalIgnoreCase);

        public RoamSwaggerClient(IHttpProvider http)
        {
            Client = http;
        }

        public IHttpProvider Client { get; }

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// The signed-in user, whose account id is the e-mail; 401 for a token that is not the
        /// signed-in user's.
        /// </summary>
        public Task<SwaggerResponse<User>> GetUserSelfAsync()
        {
            var user = SignedIn(Client.AuthorizationHeader.Value);
            return Task.FromResult(new SwaggerResponse<User>(user == null ? 401 : 200, user == null ? null : new User { AccountId = user }));
        }

        public Task<SwaggerResponse<AccountDetail>> GetAccountAsync(string authorization, string accountId)
        {
            var own = string.Equals(SignedIn(authorization), accountId, StringComparison.OrdinalIgnoreCase);
            return Task.FromResult(new SwaggerResponse<AccountDetail>(own ? 200 : 403, own ? Accounts.GetOrAdd(accountId, id => new AccountDetail()) : null));
        }

        /// <summary>
        /// Sets what the body sets of the account.
        /// </summary>
        public Task<SwaggerResponse<AccountDetail>> PatchAccountAsync(AccountDetail body, string authorization, string accountId)
        {
            if (!string.Equals(SignedIn(authorization), accountId, StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(new SwaggerResponse<AccountDetail>(403, null));
            }
            var account = Accounts.GetOrAdd(accountId, id => new AccountDetail());
            account.AllowPersistentConnectionProfile = body.AllowPersistentConnectionProfile ?? account.AllowPersistentConnectionProfile;
            account.LastUpdatedTime = DateTimeOffset.UtcNow;
            return Task.FromResult(new SwaggerResponse<AccountDetail>(200, account));
        }

        private static string SignedIn(string accessCode)
        {
            var logon = LogonServiceActive.Instance;
            return !string.IsNullOrEmpty(accessCode) && accessCode == logon?.AccessCode ? logon.EmailAddress : null;
        }
    }
}
