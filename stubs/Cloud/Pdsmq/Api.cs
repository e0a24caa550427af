// Stand-in for the vendor's telemetry SDK (Pdsmq): instead of queueing events for upload, it keeps each
// event it is sent, with its fields, in Events, while it is started and not paused. StartupAsync writes the
// SDK's local settings file (with the app's deployed UUID) under IXVEVO/PDSMQ in the local data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Pdsmq
{
    public partial class Api
    {
        public enum WhyType
        {
            LOGIN,
            Reconfigure
        }

        public enum HowType
        {
        }

        /// <summary>
        /// One event as it was sent: its kind, its name (schema, queue) and its fields.
        /// </summary>
        public class TrackedEvent
        {
            public string Kind { get; set; }

            public string Name { get; set; }

            public IDictionary<string, string> Fields { get; set; }
        }

        private readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        public bool IsStarted { get; private set; }

        public bool IsPaused { get; private set; }

        public string AppName { get; private set; }

        public IReadOnlyList<TrackedEvent> Events
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        public static string LocalSettingsFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IXVEVO", "PDSMQ", "PdsmqLocalSettings.xml");

        /// <summary>
        /// The anonymous id of a device: a hash of its UUID.
        /// </summary>
        public static string ToBiid(Guid deviceUuid)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToHexString(sha.ComputeHash(deviceUuid.ToByteArray())).ToLowerInvariant();
            }
        }

        public Task StartupAsync(string appName, WhyType why, HowType how, bool trackSystemInfo = false, bool trackPrintQueueInfo = false)
        {
            AppName = appName;
            IsStarted = true;
            if (!File.Exists(LocalSettingsFilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LocalSettingsFilePath));
                new XDocument(new XElement("PdsmqLocalSettings", new XElement("AppDeployedUuid", Guid.NewGuid().ToString()))).Save(LocalSettingsFilePath);
            }
            Record("Startup", appName, new Dictionary<string, string> { { "why", why.ToString() }, { "how", how.ToString() } });
            return Task.CompletedTask;
        }

        public Task ShutdownAsync(int timeoutMsec)
        {
            IsStarted = false;
            return Task.CompletedTask;
        }

        public Task PauseAsync()
        {
            IsPaused = true;
            return Task.CompletedTask;
        }

        public Task ResumeAsync()
        {
            IsPaused = false;
            return Task.CompletedTask;
        }

        public Task FlushAsync(int timeoutMsec)
        {
            return Task.CompletedTask;
        }

        public Task ReportGeneratedAsync(string category, string appId, string schemaName, string schemaVersion, IDictionary<string, string> fields)
        {
            var all = new Dictionary<string, string>(fields) { { "category", category }, { "app_id", appId }, { "schema_version", schemaVersion } };
            Record("ReportGenerated", schemaName, all);
            return Task.CompletedTask;
        }

        public Task TrackLedmDetailsAsync(IDictionary<string, string> fields, string queueName)
        {
            Record("LedmDetails", queueName, new Dictionary<string, string>(fields));
            return Task.CompletedTask;
        }

        private void Record(string kind, string name, IDictionary<string, string> fields)
        {
            if (IsStarted && !IsPaused)
            {
                lock (_events)
                {
                    _events.Add(new TrackedEvent { Kind = kind, Name = name, Fields = fields });
                }
            }
        }

        /// <summary>
        /// As the five-argument form; moreFields, when given, are sent with the fields.
        /// </summary>
        public Task ReportGeneratedAsync(string category, string appId, string schemaName, string schemaVersion, IDictionary<string, string> fields, IDictionary<string, string> moreFields)
        {
            var all = new Dictionary<string, string>(fields);
            foreach (var field in moreFields ?? new Dictionary<string, string>())
            {
                all[field.Key] = field.Value;
            }
            return ReportGeneratedAsync(category, appId, schemaName, schemaVersion, all);
        }

        public Task ScreenDisplayedAsync(string appFlow, string subFlow, string screenName, string screenMode, IDictionary<string, string> context = null)
        {
            var fields = new Dictionary<string, string>(context ?? new Dictionary<string, string>()) { ["app_flow"] = appFlow, ["sub_flow"] = subFlow, ["screen_mode"] = screenMode };
            Record("ScreenDisplayed", screenName, fields);
            return Task.CompletedTask;
        }

        public Task TrackPrintQueueInfoAsync()
        {
            Record("PrintQueueInfo", AppName, new Dictionary<string, string>());
            return Task.CompletedTask;
        }

        public Task TrackSystemInformationAsync()
        {
            Record("SystemInformation", AppName, new Dictionary<string, string> { { "os", Environment.OSVersion.VersionString }, { "processors", Environment.ProcessorCount.ToString() } });
            return Task.CompletedTask;
        }
    }
}
