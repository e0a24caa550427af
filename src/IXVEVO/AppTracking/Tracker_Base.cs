/*
 * Wraps a Pdsmq Api, given through Initialize, that sends login and driver-install summary reports
 * and supplies the app-deployed id from a local settings XML file. The class also holds app state
 * flags and a context dictionary that is created on first use. Initialize must come first, because
 * PdsmqApi throws NotSupportedException until an Api is set. The two report methods catch every
 * exception and break into the debugger only when one is attached, so a failed report never
 * reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IXVEVO.AppTracking.Abstractions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using Pdsmq;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using System.Xml.Linq;
using System.IO;
using System.Diagnostics;

namespace IXVEVO.AppTracking
{
    public class Tracker_Base
    {
        private Api _api;
        private string _appFlow;
        private IDictionary<string, string> _localContext;
        private static readonly object _lockThis = new object();
        /// <summary>
        /// The flag and its lock are static, so IsOptin is shared by every Tracker_Base instance
        /// and does not belong to one tracker.
        /// </summary>
        private static bool _isOptin;

        public Api PdsmqApi
        {
            get
            {
                if (_api == null)
                {
                    throw new NotSupportedException("Please call Initialize to set the Pdsmq Interface before making any call.");
                }
                return _api;
            }
        }
        
        public string AppDeviceModelName { get; set; }
        
        /// <summary>
        /// The dictionary is created on the first read, so LocalContext never returns null.
        /// </summary>
        public IDictionary<string, string> LocalContext
        {
            get
            {
                if (_localContext == null)
                {
                    _localContext = new Dictionary<string, string>();
                }
                return _localContext;
            }
        }

        /// <summary>
        /// The setter keeps only the text after the last '/'. "a/b/login" stores "login", and a
        /// value with no '/' is stored whole, because LastIndexOf gives -1 and the start becomes 0.
        /// A trailing '/' stores an empty string, while null or empty input stores null.
        /// </summary>
        public string AppFlow
        {
            get
            {
                return _appFlow;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var schemaString = value;
                    _appFlow = schemaString.Substring(schemaString.LastIndexOf('/') + 1);
                }
                else
                {
                    _appFlow = null;
                }
            }
        }

        public bool IsOptin
        {
            get
            {
                lock (_lockThis)
                    return _isOptin;
            }

            set
            {
                lock (_lockThis)
                    _isOptin = value;
            }
        }

        // Set to true when a temporary pause is in progress
        public bool IsTempPauseSet { get; set; } = false;

        public bool IsHpcUserLogIn { get; set; } = false;

        // if any of the tiles is displayed in the user tile and track 
        // set this to true
        // app will set/reset this value if the tile reflecting usage data is turn ON or OFF by the user
        public bool ShouldTrackDisplayedTiles { get; set; } = false;

        /// <summary>
        /// On a null api this clears TrackerSingleton.Instance before it throws, so code that
        /// checks Instance stops tracking. The Api set earlier stays in place.
        /// </summary>
        public void Initialize(Api api)
        {
            if (api == null)
            {
                TrackerSingleton.Instance = null;
                throw new NotSupportedException("api cannot be null.");
            }

            _api = api;
        }

        /// <summary>
        /// A null appFlow falls back to the shared instance's AppFlow. Sub and tenant become the
        /// literal text "null" when no logon service is active. If TrackerSingleton.Instance is
        /// null, reading it throws, the catch swallows the error, and no report is sent.
        /// </summary>
        public async Task TrackHpcLogin(string loginResult, LoginAction loginAction, LoginMethod loginMethod, string appFlow = null)
        {
            try
            {
                if (appFlow == null)
                {
                    appFlow = TrackerSingleton.Instance.AppFlow;
                }

                var appDeployedUuid = await TrackerSingleton.Instance.GetAppDeployedUuid();
                var sub = LogonServiceActive.Instance != null ? LogonServiceActive.Instance.Sub : "null";
                var fqTenantId = LogonServiceActive.Instance != null ? LogonServiceActive.Instance.FqTenantId : "null";

                Dictionary<string, string> summaryDictionary = new Dictionary<string, string>()
                {
                    {"login_action",  loginAction.ToString()},
                    {"login_method", loginMethod.ToString() },
                    {"app_flow", appFlow },
                    {"result", loginResult },
                    {"app_deployed_uuid", appDeployedUuid},
                    {"hpid_sub", sub},
                    {"fq_tenant_id", fqTenantId }
                };

                await this.PdsmqApi.ReportGeneratedAsync("cscr", "gotham",
                                "hpclogin_summary", "1.0", summaryDictionary);

            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// The summary is a copy of installDetails, so the caller's dictionary is left untouched.
        /// Duration and result overwrite any keys of the same name, and a null result is stored as
        /// GenericTaskResult.unknown. A null installDetails makes the copy throw, and the catch
        /// below swallows it.
        /// </summary>
        public async Task TrackDriverInstall(string result, string duration, IDictionary<string, string> installDetails, bool driverUpdate = false)
        {
            try
            {
                var summaryDictionary = new Dictionary<string, string>(installDetails);

                summaryDictionary[InstallDetails.duration.ToString()] = duration;
                summaryDictionary[InstallDetails.result.ToString()] = result ?? GenericTaskResult.unknown.ToString();

                // driverUpdate only picks the schema name. Both reports carry the same dictionary
                // and version "1.0".
                if (driverUpdate)
                {
                    await this.PdsmqApi.ReportGeneratedAsync("cscr", "gotham", 
                        "driverupdate_summary", "1.0", summaryDictionary);
                }
                else
                {
                    await this.PdsmqApi.ReportGeneratedAsync("cscr", "gotham", 
                        "driverinstall_summary", "1.0", summaryDictionary);
                }
            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// This reads the AppDeployedUuid child of the root element in PdsmqLocalSettings.xml under
        /// LocalApplicationData\IXVEVO\PDSMQ. It returns null when that element is missing or when
        /// any step throws, such as unreadable XML or a file that is still absent.
        /// </summary>
        public async Task<string> GetAppDeployedUuid()
        {
            string appDeployedUuid = null;

            var myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var pdsmqLocalSettingsFilePath = Path.Combine(myDocPath, "IXVEVO", "PDSMQ", "PdsmqLocalSettings.xml");

            try
            {
                // When the file is missing, the Api is paused, started with the saved on-ramp
                // data, shut down with a 500 ms timeout and then resumed, all before the load
                // below. The load then expects the file to exist.
                if (!File.Exists(pdsmqLocalSettingsFilePath))
                {
                    await PdsmqApi.PauseAsync();
                    await PdsmqApi.StartupAsync(TrackerSingleton.OnRampData.AppName, TrackerSingleton.OnRampData.Why, TrackerSingleton.OnRampData.How, false, false);
                    await PdsmqApi.ShutdownAsync(500);
                    await PdsmqApi.ResumeAsync();
                }

                XDocument doc = XDocument.Load(pdsmqLocalSettingsFilePath);
                XElement rootElement = doc.Root;

                XElement localSettingsElement = rootElement.Element("AppDeployedUuid");

                if (localSettingsElement != null)
                {
                    appDeployedUuid = localSettingsElement.Value;
                }
            }
            catch (Exception)  { }

            return appDeployedUuid;
        }
    }
}
