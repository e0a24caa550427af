// Stand-in for the vendor's telemetry SDK (Pdsmq): instead of queueing events for upload, it keeps each
// event it is sent, with its fields, in Events, while it is started, not paused and the user not opted out.
// StartupAsync writes the SDK's local settings file (with the app's deployed UUID) under IXVEVO/PDSMQ in the
// local data folder.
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

        public enum ScanShortcutType
        {
            ScanMedia,
            ScanToPdf
        }

        public enum ScanShortcutVarianceType
        {
            None
        }

        public enum ScanItemType
        {
            OneSideDocument,
            OneSidePhoto
        }

        public enum ScanResolutionType
        {
            Resolution75X75,
            Resolution300X300,
            Resolution600X600
        }

        public enum ScanColorModeType
        {
            Color,
            Grayscale
        }

        public enum ScanPageSizeType
        {
            OriginalSize,
            Letter,
            A4,
            Legal,
            Photo4X6,
            Photo5X7
        }

        public enum ScanSourceType
        {
            Adf,
            Platen
        }

        public enum ScanMimeType
        {
            Pdf
        }

        /// <summary>
        /// Names one scan task from its start to its end.
        /// </summary>
        public class ScanAcquireTaskHandle
        {
            public ScanAcquireTaskHandle(string id)
            {
                Id = id;
            }

            public string Id { get; }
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

        /// <summary>
        /// True where this call started the SDK, false where it was started already.
        /// </summary>
        public Task<bool> StartupAsync(string appName, WhyType why, HowType how, bool trackSystemInfo = false, bool trackPrintQueueInfo = false)
        {
            var starts = !IsStarted;
            AppName = appName;
            IsStarted = true;
            if (!File.Exists(LocalSettingsFilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LocalSettingsFilePath));
                new XDocument(new XElement("PdsmqLocalSettings", new XElement("AppDeployedUuid", Guid.NewGuid().ToString()))).Save(LocalSettingsFilePath);
            }
            Record("Startup", appName, new Dictionary<string, string> { { "why", why.ToString() }, { "how", how.ToString() } });
            return Task.FromResult(starts);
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

        /// <summary>
        /// As above; the last argument names the queue the report is sent through (null: the usual one),
        /// which the stand-in does not keep apart.
        /// </summary>
        public Task ReportGeneratedAsync(string category, string appId, string schemaName, string schemaVersion, IDictionary<string, string> fields, string queueName)
        {
            return ReportGeneratedAsync(category, appId, schemaName, schemaVersion, fields);
        }

        public Task TrackLedmDetailsAsync(IDictionary<string, string> fields, string queueName)
        {
            Record("LedmDetails", queueName, new Dictionary<string, string>(fields));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Starts a scan task's record; its handle names it when the scan completes.
        /// </summary>
        public Task<ScanAcquireTaskHandle> ScanAcquireInitiatedAsync(string appFlow, string subFlow)
        {
            var task = new ScanAcquireTaskHandle(Guid.NewGuid().ToString("N"));
            Record("ScanAcquireInitiated", task.Id, new Dictionary<string, string> { { "app_flow", appFlow }, { "sub_flow", subFlow } });
            return Task.FromResult(task);
        }

        public Task ScanAcquireCompletedAsync(ScanAcquireTaskHandle task, string result, ScanShortcutType shortcut, ScanShortcutVarianceType variance, ScanItemType item, ScanResolutionType resolution, ScanColorModeType colorMode, ScanPageSizeType pageSize, ScanSourceType source, ScanMimeType mimeType, IDictionary<string, bool> options, int pageCount)
        {
            var fields = new Dictionary<string, string>
            {
                { "result", result }, { "shortcut", shortcut.ToString() }, { "variance", variance.ToString() }, { "item", item.ToString() },
                { "resolution", resolution.ToString() }, { "color_mode", colorMode.ToString() }, { "page_size", pageSize.ToString() },
                { "source", source.ToString() }, { "mime_type", mimeType.ToString() }, { "page_count", pageCount.ToString() }
            };
            foreach (var option in options)
            {
                fields[option.Key] = option.Value.ToString();
            }
            Record("ScanAcquireCompleted", task?.Id, fields);
            return Task.CompletedTask;
        }

        private void Record(string kind, string name, IDictionary<string, string> fields)
        {
            if (IsStarted && !IsPaused && IsUserOptedIn)
            {
                lock (_events)
                {
                    _events.Add(new TrackedEvent { Kind = kind, Name = name, Fields = fields });
                }
            }
        }

        public Task TrackPrintQueueInfoAsync()
        {
            Record("PrintQueueInfo", AppName, new Dictionary<string, string>());
            return Task.CompletedTask;
        }

        /// <summary>
        /// The user's answer the SDK keeps; while opted out it keeps no events.
        /// </summary>
        public bool IsUserOptedIn { get; private set; } = true;

        public Task SetUserOptInAsync(bool optIn)
        {
            IsUserOptedIn = optIn;
            return Task.CompletedTask;
        }
    }
}
