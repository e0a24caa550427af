/*
 * Reports facts about the machine and the app: OS version, display size, app version and name,
 * language, region, processor, connectivity and platform.
 */
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Facts about this computer and the program.
    /// </summary>
    public interface ISystemInfo
    {
        Task<string> GetOsVersion();

        DisplaySize GetDisplaySize();

        /// <summary>
        /// isFourPart chooses the version format and defaults to true.
        /// </summary>
        string GetAppVersion(bool isFourPart = true);

        string GetAppName();

        string GetCurrentLanguage();

        string GetCurrentRegion();

        Processor GetProcessorArchitecture();

        ConnectivityType GetNetworkConnectivityType();

        HP_Platform GetPlatform();
    }
}
