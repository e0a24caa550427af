// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's status and alerts as last read from it.
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Services;

namespace IXVEVO.Jarvis.DeviceSvcs
{
    public interface IDeviceStatus
    {
        /// <summary>
        /// The state the printer reports.
        /// </summary>
        StatusType CurrentStatus { get; }

        /// <summary>
        /// The status to show: the current error, else the first alert, else the state.
        /// </summary>
        StatusType SupportedCurrentStatus { get; }

        /// <summary>
        /// The status of the first error alert; UnknownError when there is none.
        /// </summary>
        StatusType CurrentError { get; set; }

        bool IsError { get; }

        /// <summary>
        /// The reference of the alert behind SupportedCurrentStatus, or null.
        /// </summary>
        string IoRef { get; set; }

        ProductAlertDetails AlertDetails { get; set; }

        /// <summary>
        /// Reads the status from the printer; false when it does not answer.
        /// </summary>
        Task<bool> GetDeviceStatus(DeviceDataContract device, ProtocolType protocol);

        /// <summary>
        /// The printer's alerts as last read; null while it does not answer.
        /// </summary>
        ProductAlertTable AlertTable { get; }

        /// <summary>
        /// The statuses the printer reports, its state first; null while it does not answer.
        /// </summary>
        List<ProductStatus> ProductStatusList { get; }

        /// <summary>
        /// The detailed reason of the printer's state, as SupportedCurrentStatus when read.
        /// </summary>
        StatusType StateReasons { get; set; }
    }
}
