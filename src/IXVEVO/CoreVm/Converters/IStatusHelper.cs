/*
 * Declares a contract that turns a device status, with optional alert and supply details, into
 * display text.
 */
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.CoreVm.Converters
{
    public interface IStatusHelper
    {
        string GetString(StatusType statusType, string ioRef = null, ProductAlertDetails alertDetails = null, string supplyType = null);
    }
}
