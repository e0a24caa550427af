// Stand-in for the vendor's Smart Tasks cloud (the vault, the Smart Tasks service and the session
// service): what each user keeps there (vault objects, repository authorizations, printer sessions, jobs),
// in SmartTasksCloud.json in the program's data folder, and the services' catalogue of repositories and
// printer features from CloudServices.json beside the program. A call is the signed-in user's when its
// token is the sign-in stand-in's access code (a vault call, which carries its token in a header, is the
// signed-in user's); else it is refused with 401.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Storage;
using IXVEVO.OMP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.SmartTasks
{
    public static class StandInSmartTasksCloud
    {
        public const string CatalogueFileName = "CloudServices.json";

        private static readonly object _lock = new object();
        private static Dictionary<string, UserData> _users;

        static StandInSmartTasksCloud()
        {
            // A repository's sign-in page, once the user has signed in there, authorizes it.
            AuthService.SignedIn += (sender, url) => Update(null, user =>
            {
                foreach (var authorization in user.Authorizations.Where(a => a.SigninURL == url))
                {
                    authorization.IsAuthorized = true;
                }
            }, false);
        }

        public static string DataFile => Path.Combine(new HPFileSystem().GetLocalStorageFolderPath(), "SmartTasksCloud.json");

        public static JObject Catalogue => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, CatalogueFileName)));

        /// <summary>
        /// Reads the data of the user the token (null: the signed-in user) stands for.
        /// </summary>
        public static T Read<T>(string authorization, Func<UserData, T> read)
        {
            lock (_lock)
            {
                return read(UserOf(authorization, true));
            }
        }

        /// <summary>
        /// Changes the data of the user the token stands for, and keeps it; with signedIn false, the
        /// user is the signed-in one, or nobody.
        /// </summary>
        public static void Update(string authorization, Action<UserData> change, bool signedIn = true)
        {
            lock (_lock)
            {
                var user = UserOf(authorization, signedIn);
                if (user != null)
                {
                    change(user);
                    File.WriteAllText(DataFile, JsonConvert.SerializeObject(_users, Formatting.Indented));
                }
            }
        }

        private static UserData UserOf(string authorization, bool signedIn)
        {
            var logon = LogonServiceActive.Instance;
            if (logon?.AccessCode == null || (authorization != null && authorization != "Bearer " + logon.AccessCode))
            {
                if (signedIn)
                {
                    throw new ApiException("Unauthorized", 401);
                }
                return null;
            }
            if (_users == null)
            {
                _users = File.Exists(DataFile)
                    ? JsonConvert.DeserializeObject<Dictionary<string, UserData>>(File.ReadAllText(DataFile))
                    : new Dictionary<string, UserData>();
            }
            if (!_users.TryGetValue(logon.EmailAddress, out var user))
            {
                user = _users[logon.EmailAddress] = new UserData();
            }
            return user;
        }

        public class UserData
        {
            public List<VaultData> Vault { get; set; } = new List<VaultData>();

            public List<AuthorizationResponse> Authorizations { get; set; } = new List<AuthorizationResponse>();

            public List<Session> Sessions { get; set; } = new List<Session>();

            public List<SmartTaskJob> Jobs { get; set; } = new List<SmartTaskJob>();
        }
    }
}
