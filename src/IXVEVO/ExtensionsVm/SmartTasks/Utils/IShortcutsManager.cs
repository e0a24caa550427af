/*
 * Contract for managing scan shortcuts: loading, sorting, saving and deleting them, running a
 * smart task job for one, and turning syncing for a printer on or off through sessions. Most calls
 * take an ILogonService. It also supplies the UI choice lists, together with dictionaries that
 * turn a chosen string back into its enum.
 */
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.SmartTasks;
using IXVEVO.Jarvis.Storage;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
namespace IXVEVO.ExtensionsVm.SmartTasks.Utils
{
    public interface IShortcutsManager
    {
        ObservableCollection<ShortcutViewModel> Shortcuts { get; }

        T ConvertEnum<T, U>(U val, T defaultValue);

        /// <summary>
        /// ColorCollectionDict maps a string to a ColorOptions value, and the duplex, OCR file
        /// type, OCR language and default file type dictionaries do the same for their enums.
        /// </summary>
        List<string> ColorList { get; }
        List<string> DuplexList { get; }
        List<string> OcrFileTypeList { get; }
        List<string> OcrSupportedLanguageList { get; }
        List<string> DefaultFileTypeList { get; }
        Dictionary<string, OcrLanguages> OcrSupportedLanguageCollectionDict { get; }
        Dictionary<string, ColorOptions> ColorCollectionDict { get; }
        Dictionary<string, DuplexOptions> DuplexCollectionDict { get; }
        Dictionary<string, OcrDocumentTypes> OcrFileTypeCollectionDict { get; }
        Dictionary<string, DefaultDocumentTypes> DefaultFileTypeCollectionDict { get; }
        OcrLanguages DefaultLocale { get; }
        ISmartTaskHelper SmartTaskHelper { get; }

        void SetVersionString(string versionString);
        void SetAppStorageFile(string appStorageFile);

        Task<bool> ConnectCloudDestination(ILogonService logonService, string selectedRepoDestType);
        Task<bool> DeleteShortcut(ILogonService logonService, ShortcutViewModel selectedShortcut);
        /// <summary>
        /// saveSortOrder also appears on LoadShortcuts; GetCurrentSortOrder returns the order as a
        /// string rather than as SortOption and SortOrder.
        /// </summary>
        void SortShortcuts(SortOption sortOption, SortOrder sortOrder, bool saveSortOrder);
        Task<string> GetCurrentSortOrder();
        Task<bool> LoadShortcuts(ILogonService logonService, SmartTasksMainViewModel stmainvm, bool saveSortOrder);
        Task<bool> SaveShortcut(ILogonService logonService, SmartTask smartTask, ShortcutViewModel selectedShortcut);
        /// <summary>
        /// The SmartTaskJobViewModel returned here is what UploadJobPages, EndSmartTaskJob and
        /// CancelSmartTaskJob take; printed is given at creation.
        /// </summary>
        Task<SmartTaskJobViewModel> CreateSmartTaskJob(ILogonService logonService, ShortcutViewModel selectedShortcut, bool printed);
        Task<bool> UploadJobPages(ILogonService logonService,SmartTaskJobViewModel job, List<IHPFile> files);
        Task EndSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job);
        Task CancelSmartTaskJob(ILogonService logonService, SmartTaskJobViewModel job);
        SmartTask ConstructSmartTaskForSelectedShortcut(SmartTaskViewModel stvm);       
        /// <summary>
        /// EvaluateSessionSupportAsync and GetExistingSession return a Session, while EnableSyncing
        /// and DisableSyncing only report success.
        /// </summary>
        Task<Session> EvaluateSessionSupportAsync(ILogonService logonService,DeviceDataContract currentDevice, IDeviceManager deviceManager);
        Task<bool> EnableSyncing(ILogonService logonService, DeviceDataContract currentDevice, IDeviceManager deviceManager);
        Task<bool> DisableSyncing(ILogonService logonService, DeviceDataContract currentDevice, IDeviceManager deviceManager);
        Task<Session> GetExistingSession(ILogonService logonService, DeviceDataContract currentDevice);
    }
}
