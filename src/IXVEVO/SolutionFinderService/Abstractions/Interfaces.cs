using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.SolutionFinderService.Abstractions
{
    /// <summary>
    /// Defines the Solution aspects of the solution finder object model.
    /// </summary>
    public interface ISfsSolution
    {
        /// <summary>
        /// All members are settable strings. Uri and UriType are kept as separate text values.
        /// </summary>
        string Title { get; set; }
        string Description { get; set; }
        string Uri { get; set; }
        string UriType { get; set; }
        string SolutionType { get; set; }
        string LanguageCode { get; set; }

        // Methods

        /// <summary>
        /// Launch the solution.
        /// </summary>
        /// <param name="launcher"> The object used to perform the launch.</param>
        /// <param name="log">Reference to the LogManager or null if the solution server logging will be used.</param>
        /// <returns>True if the solution was launched.</returns>
        bool LaunchSolution(IHPLauncher launcher, ILogHelper log = null);
    }

    /// <summary>
    /// Defines the status-related aspects of the solution finder object model.
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// State is a plain int, while StateReasons is a StatusType.
        /// </summary>
        int State { get; set; }
        StatusType StateReasons { get; set; }
    }

    /// <summary>
    /// Status information used by the solution finder service to drive the status-to-solution query
    /// selection map.
    /// </summary>
    public interface IDeviceStatusInfo
    {
        string DisplayName { get; set; }
        string ModelName { get; set; }
        string SerialNumber { get; set; }
        string ServiceId { get; set; }

        string ProductNumber { get; set; }
        StatusType Status { get; set; }
        string FirmwareVersion { get; set; }
        bool IsNetworkConnected { get; set; }
    }

    /// <summary>
    /// None = 0 is the default. The others are 1 and 2 in declared order.
    /// </summary>
    public enum SfsRequest
    {
        None = 0,
        PrintJobStuckInQueue,
        SpoolerServiceNotRunning
    }

    /// <summary>
    /// Driver for the solution finder service object model.
    /// </summary>
    public interface ISolutionFinderService
    {
        //------------------------------------------------
        //  Properties

        string SfsRequestUri { get; }
        /// <summary>
        /// Read-only. LangCode and CountryCode below are the settable parts.
        /// </summary>
        string SfsLaunchUri { get; }

        string LangCode { get; set; }

        string CountryCode { get; set; }

        /// <summary>
        /// Maps a status to its query text. Looking up a key that is absent throws
        /// KeyNotFoundException unless TryGetValue is used.
        /// </summary>
        Dictionary<StatusType, string> StatusMap { get; }
        Dictionary<SfsRequest, string> RequestMap { get; }

        //------------------------------------------------
        //  Methods

        bool IsSolutionAvailable(StatusType status);

        // synchronous method, uses URI and tries to launch it.
        bool LaunchSolution(ISfsSolution sfsSolution);

        // Launch helper
        Task<bool> LaunchSolution(
            IDeviceStatusInfo device, bool solutionsOnly, bool localizedOnly);

        /// <summary>
        /// Adds an explicit SfsRequest to the status-based overload.
        /// </summary>
        Task<bool> LaunchSolution(
            IDeviceStatusInfo device, SfsRequest request, bool solutionsOnly, bool localizedOnly);

        /// <summary>
        /// launchIfOnlyOne lets a single result be launched as well as returned.
        /// </summary>
        Task<List<ISfsSolution>> GetSolutions(IDeviceStatusInfo device, bool solutionsOnly, bool localizedOnly, bool launchIfOnlyOne);

        Task<List<ISfsSolution>> GetSolutions(
            IDeviceStatusInfo device, SfsRequest request, bool solutionsOnly, bool localizedOnly, bool launchIfOnlyOne);
    }
}
