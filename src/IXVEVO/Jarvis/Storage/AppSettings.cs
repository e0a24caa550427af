using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace IXVEVO.Jarvis.Storage
{
    /// <summary>
    /// App settings in XML files in the program's storage folder:
    /// &lt;Settings&gt;&lt;Setting Name="" Version="" Value="" /&gt;...&lt;/Settings&gt;.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        public const string VisitedPagesFile = "VisitedPages.xml";

        private static readonly object FileLock = new object();
        private readonly IHPFileSystem _fileSystem;

        public AppSettings(IHPFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public Task<Setting> GetAppSetting(string fileName, string settingName)
        {
            return Task.FromResult(Read(fileName).FirstOrDefault(s => s.SettingName == settingName));
        }

        public Task<bool> SaveAppSetting(string fileName, string version, string settingName, string settingValue)
        {
            lock (FileLock)
            {
                var settings = Read(fileName).Where(s => s.SettingName != settingName).ToList();
                settings.Add(new Setting { SettingName = settingName, SettingVersion = version, SettingValue = settingValue });
                Write(fileName, settings);
            }
            return Task.FromResult(true);
        }

        public Task<bool> DeleteAppSetting(string fileName, string settingName)
        {
            lock (FileLock)
            {
                var settings = Read(fileName);
                var removed = settings.RemoveAll(s => s.SettingName == settingName) > 0;
                if (removed)
                {
                    Write(fileName, settings);
                }
                return Task.FromResult(removed);
            }
        }

        public Task<List<Setting>> GetAppSettingsList(string fileName)
        {
            return Task.FromResult(Read(fileName));
        }

        public Task<bool> DeleteSettingsFile(string fileName)
        {
            lock (FileLock)
            {
                var path = PathOf(fileName);
                var existed = File.Exists(path);
                File.Delete(path);
                return Task.FromResult(existed);
            }
        }

        public Task<bool> SetPageVisited(string pageName, string scope = "AppLevel", string action = "Visit")
        {
            return SaveAppSetting(VisitedPagesFile, null, VisitKey(pageName, scope, action), bool.TrueString);
        }

        public async Task<bool> HasVisitedPage(string pageName, string scope = "AppLevel", string action = "Visit")
        {
            return await GetAppSetting(VisitedPagesFile, VisitKey(pageName, scope, action)) != null;
        }

        private static string VisitKey(string pageName, string scope, string action)
        {
            return scope + "/" + pageName + "/" + action;
        }

        private string PathOf(string fileName)
        {
            return Path.Combine(_fileSystem.GetLocalStorageFolderPath(), fileName);
        }

        private List<Setting> Read(string fileName)
        {
            lock (FileLock)
            {
                var path = PathOf(fileName);
                if (!File.Exists(path))
                {
                    return new List<Setting>();
                }
                return XDocument.Load(path).Root.Elements("Setting").Select(e => new Setting
                {
                    SettingName = (string)e.Attribute("Name"),
                    SettingVersion = (string)e.Attribute("Version"),
                    SettingValue = (string)e.Attribute("Value")
                }).ToList();
            }
        }

        private void Write(string fileName, List<Setting> settings)
        {
            new XDocument(new XElement("Settings", settings.Select(s => new XElement("Setting",
                new XAttribute("Name", s.SettingName),
                new XAttribute("Version", s.SettingVersion ?? string.Empty),
                new XAttribute("Value", s.SettingValue ?? string.Empty))))).Save(PathOf(fileName));
        }
    }
}
