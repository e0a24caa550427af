/*
 * Decides which kind of online support link applies and builds a virtual agent URL from device,
 * system and settings data.
 */
using System.Threading.Tasks;

using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;


using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.CoreVm;

namespace IXVEVO.ExtensionsVm.Abstractions
{
    /// <summary>
    /// None is 0, the value an unset field of this enum holds.
    /// </summary>
    public enum OnlineSupportLinkType
    {
        None = 0,
        StatusBased,   //status based support case
        ChatBot,       //chatbot enabled case
        SFS,           //Solution Finder based support case
        SupportPage    //Support Page based support case
    }

    public interface IVirtualAgentVm
    {
        bool IsChatbotSupported(ISystemInfo systemInfo);
        /// <summary>
        /// ioRef defaults to 0 and logHelper to null, so callers may pass only the device and
        /// system info.
        /// </summary>
        OnlineSupportLinkType GetSupportURLType(SmartAppDeviceDataContract deviceInfo, ISystemInfo systemInfo, uint ioRef=0, ILogHelper logHelper=null);
        /// <summary>
        /// launchPoint defaults to "alert", ioRef to 0, both flags to false and the logger to null,
        /// so only the first three arguments are required.
        /// </summary>
        Task<string> GetVirtualAgentURL(SmartAppDeviceDataContract deviceInfo, ISystemInfo systemInfo, IAppSettings appSettings, string launchPoint="alert", uint ioRef = 0, bool bPsdrRan = false, bool bTestMode = false, ILogHelper logHelper = null);
    }
}
