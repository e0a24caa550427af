/*
 * Declares a tracking contract that is initialized with a Pdsmq.Api. It carries settable flow,
 * device-model, opt-in, pause and login state. It also offers async calls that record login and
 * driver-install events and fetch a deployment identifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.AppTracking.Abstractions
{
    public interface ITracker
    {
        Pdsmq.Api PdsmqApi { get; }

        string AppFlow { get; set; }

        string AppDeviceModelName { get; set; }

        /// <summary>
        /// Get-only, so callers change the dictionary's contents rather than replace it through
        /// this interface.
        /// </summary>
        IDictionary<string, string> LocalContext { get; }

        bool IsOptin { get; set; }

        bool IsTempPauseSet { get; set; }

        bool IsHpcUserLogIn { get; set; }

        bool ShouldTrackDisplayedTiles { get; set; }

        void Initialize(Pdsmq.Api api);

        Task TrackHpcLogin(string loginResult,
            LoginAction loginAction, LoginMethod loginMethod, string appFlow = null);

        /// <summary>
        /// installDetails is a string-to-string map, and driverUpdate defaults to false when
        /// omitted.
        /// </summary>
        Task TrackDriverInstall(string result, string duration,
            IDictionary<string, string> installDetails, bool driverUpdate = false);

        Task<string> GetAppDeployedUuid();
    }
}
