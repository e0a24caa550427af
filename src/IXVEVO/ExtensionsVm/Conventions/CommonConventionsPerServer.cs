using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace IXVEVO.ExtensionsVm.Conventions
{
    /// <summary>
    /// The addresses, client ids and names of the services the program talks to, for the server
    /// stack it is set up for. They are read from CommonConventionsPerServer.xml in the program's
    /// folder.
    /// </summary>
    public class CommonConventionsPerServer
    {
        public const string FileName = "CommonConventionsPerServer.xml";

        private static CommonConventionsPerServer _singleton;
        private readonly Dictionary<string, string> _values;

        private CommonConventionsPerServer(string path)
        {
            _values = XDocument.Load(path).Root.Elements("Setting").ToDictionary(e => (string)e.Attribute("Name"), e => (string)e.Attribute("Value"));
        }

        /// <summary>
        /// Loaded from the settings file on first use.
        /// </summary>
        public static CommonConventionsPerServer Singleton => _singleton ?? (_singleton = new CommonConventionsPerServer(Path.Combine(AppContext.BaseDirectory, FileName)));

        public string ALPACA_URL => Get();

        public string ARS_API_KEY => Get();

        /// <summary>
        /// The automatic supply replenishment service, without a closing slash.
        /// </summary>
        public string ARS_BASE_URL => Get();

        public string AVATAR_SESSIONSVC_URL => Get();

        public string CHATBOT_BASE_URL => Get();

        public string DROPBOX_API_URL => Get();

        public string DROPBOX_CLIENT_ID => Get();

        public string DROPBOX_CONTENT_URL => Get();

        public string GOOGLE_CLIENT_ID => Get();

        public string GOOGLE_DRIVE_URL => Get();

        public string GOOGLE_PHOTOS_URL => Get();

        public string GOOGLE_USERINFO_URL => Get();

        public string HELPCENTER_CLIENT_ID => Get();

        public string HELPCENTER_CLIENT_SECRET => Get();

        public string HELPCENTER_REDIRECT_URL => Get();

        public string HELP_CENTER_INTEGRATE_URL => Get();

        public string HPC3_BASE_URI => Get();

        public string HPC_CLIENT_ID => Get();

        public string HP_ACCOUNT_DASHBOARD_URL => Get();

        public string HP_HELP_CENTER_BASE_URI => Get();

        public string HP_HELP_CENTER_SCAN_HP_SMART_URI => Get();

        public string HP_SMART_NOTIFICATIONS_ACCOUNT_URL => Get();

        public string HP_SMART_NOTIFICATIONS_SUPPLIES_URL => Get();

        public string INSTANT_INK_BASE_URL => Get();

        public string JEES_BASE_URL => Get();

        public string MOSAIC_CLIENT_ID => Get();

        public string MOSAIC_SERVICE_URL => Get();

        public string NOTIFICATION_SETTINGS_URL => Get();

        public string OWS_BASE_URL => Get();
        public string OAUTH_TOKEN_URL => Get();

        public string POTG_AWARENESS_URL => Get();

        public string PRIVACY_SETTINGS_URL => Get();

        public string ROAM_API_OPITIMIZED_CON_URL => Get();

        public string SECURITY_SETTINGS_URL => Get();

        public string SFS_BASE_URL => Get();

        public string SMART_SECURITY_URL => Get();

        public string SOFTFAX_REDIRECT_URL => Get();

        public string SOFTFAX_SESSION_URL => Get();

        public string VAULT_BASE_URL => Get();

        public string PRODUCT_IDENTIFICATION_URL => Get();

        public string SOLUTION_FINDER_URL => Get();

        /// <summary>
        /// The program's service discovery: the addresses are the settings file's, read again when
        /// refresh is set. True once they are read.
        /// </summary>
        public static Task<bool> InitFromServiceDiscovery(bool refresh)
        {
            if (refresh)
            {
                _singleton = null;
            }
            return Task.FromResult(Singleton != null);
        }

        /// <exception cref="KeyNotFoundException">The settings file lacks the name.</exception>
        private string Get([CallerMemberName] string name = null)
        {
            return _values[name];
        }
    }
}
