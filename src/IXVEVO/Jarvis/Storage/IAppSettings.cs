using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// Named settings kept in settings files in the program's storage, so that they survive a
    /// restart.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// The setting, or null where the file has none of that name.
        /// </summary>
        Task<Setting> GetAppSetting(string fileName, string settingName);

        Task<bool> SaveAppSetting(string fileName, string version, string settingName, string settingValue);

        Task<bool> DeleteAppSetting(string fileName, string settingName);

        Task<List<Setting>> GetAppSettingsList(string fileName);

        Task<bool> DeleteSettingsFile(string fileName);

        Task<bool> SetPageVisited(string pageName, string scope = "AppLevel", string action = "Visit");

        Task<bool> HasVisitedPage(string pageName, string scope = "AppLevel", string action = "Visit");
    }
}
