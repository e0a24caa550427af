using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// Syncs the user's Smart Tasks to a printer, so they can be started from its control panel: a
    /// printer that scans and is on the network can have a session.
    /// </summary>
    public class SmartTaskSessionManager
    {
        private readonly SessionsSwaggerClient _client;
        private readonly ILogHelper _logger;

        public SmartTaskSessionManager(IHttpProvider httpProvider, SessionsSwaggerClient client, ILogHelper logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <summary>
        /// The printer's session, a new one not yet kept where it has none; null for a printer that
        /// cannot have one.
        /// </summary>
        public async Task<Session> EvaluateSessionSupport(ILogonService logonService, DeviceDataContract device, IDeviceManager deviceManager)
        {
            if (device == null || !await deviceManager.GetProductCharacteristics(device, device.ModelName) || !device.IsScanSupported || !device.IsNetworkConnected)
            {
                _logger?.LogInfo(LogLevel.Info, $"no sessions for {device}");
                return null;
            }
            return await GetSession(logonService, device) ?? new Session { DeviceId = device.Uuid, ModelName = device.ModelName };
        }

        /// <summary>
        /// The printer's kept session; null for a printer that cannot have one.
        /// </summary>
        public async Task<Session> EnableSyncing(ILogonService logonService, DeviceDataContract device, IDeviceManager deviceManager)
        {
            var session = await EvaluateSessionSupport(logonService, device, deviceManager);
            return session == null ? null : (await _client.CreateSessionAsync(Bearer(logonService), session)).Result;
        }

        public async Task<bool> DisableSyncing(ILogonService logonService, DeviceDataContract device)
        {
            var session = await GetSession(logonService, device);
            return session == null || (await _client.DeleteSessionAsync(Bearer(logonService), session.Id)).StatusCode == 200;
        }

        public async Task<Session> GetSession(ILogonService logonService, DeviceDataContract device)
        {
            return (await _client.SessionsAsync(Bearer(logonService))).Result.FirstOrDefault(s => s.DeviceId == device?.Uuid);
        }

        private static string Bearer(ILogonService logonService)
        {
            return "Bearer " + logonService?.AccessCode;
        }
    }
}
