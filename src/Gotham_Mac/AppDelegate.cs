/*
 * Starts the program in two stages. DidFinishLaunching runs synchronously: it takes the logger and
 * developer settings from MainClass, registers the resource modules, and creates the shared
 * services. It places those services both in BaseViewController's static fields and in the static
 * properties here, so every view controller uses the same instances. It then starts StartAsync and
 * keeps the task in Startup without awaiting it. StartAsync sets up tracking according to the
 * saved opt-in, initialises the application capabilities, loads, discovers and selects printers,
 * and starts usage tracking. Only after all that does it open the main window and the welcome or
 * agreements page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CloudQueueResources.OSX;
using FilePickerResources.OSX;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IppPrintResources.OSX;
using IXVEVO.AppTracking;
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.CoreVm;
using IXVEVO.Diagnostics;
using IXVEVO.Diagnostics.Abstractions;
using IXVEVO.ExtensionsVm.Conventions;
using IXVEVO.ExtensionsVm.PrinterControlContentVm;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using PrintPhotosResources.OSX;
using PsDrSoftwareResources.OSX;
using ResetRegionResources.OSX;
using ScanCaptureResources;
using SmartTasksACResources.OSX;
using SmartTasksResources.OSX;
using SoftFaxResources.OSX;
using SolutionFinderResources.OSX;
using IXVEVO.UsageTracking;
using UserNotifications;

namespace Gotham_Mac
{
    /// <summary>
    /// The program's start: creates the program's objects and sets them going. The view controllers
    /// read them from here.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : NSApplicationDelegate
    {
        public static ILogHelper Logger { get; private set; }

        public static IDeveloperSettings DeveloperSettings { get; private set; }

        public static IHPSystemUtilities SystemUtilities { get; private set; }

        public static IHPFileSystem FileSystem { get; private set; }

        public static IAppStorage AppStorage { get; private set; }

        public static IAppSettings AppSettings { get; private set; }

        public static IDeviceManager DeviceManager { get; private set; }

        public static IConnectionHelper ConnectionHelper { get; private set; }

        public static MacApplicationCapabilities ApplicationCapabilities { get; private set; }

        public static MainWindowController MainWindow { get; private set; }

        /// <summary>
        /// The version the program's settings are saved with: the bundle's short version, such as 1.0.
        /// </summary>
        public static string SettingsVersion => NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();

        /// <summary>
        /// The diagnostics kit: the computer's print queues and the printers' drivers.
        /// </summary>
        public static IHPDiagnostics Diagnostics { get; private set; }

        /// <summary>
        /// The part of the start that waits on the printers and services; done once it completes.
        /// </summary>
        public static Task Startup { get; private set; }

        public override void DidFinishLaunching(NSNotification notification)
        {
            Logger = MainClass._logger;
            DeveloperSettings = MainClass._devSettings;
            Logger.LogEnter();
            AsyncUiContext.Default.Init(Logger);

            // These modules are created only for what their construction does; nothing here keeps
            // a reference to them.
            new ResourceModule(ResourceModuleId.Default);
            new ResetRegionResourcesModule();
            new FilePickerResourceModule();
            new SoftFaxResourceModule();
            new ScanCaptureResourceModule();
            new SolutionFinderResourceModule();
            new IppPrintResourceModule();
            new SmartTasksACResourceModule();
            new PsDrSoftwareResourceModule();
            new SmartTasksResourceModule();
            new PrintPhotosResourceModule();
            new CloudQueueResourceModule();

            SystemUtilities = new HPSystemUtilities();
            FileSystem = new HPFileSystem();
            AppStorage = new AppStorage(FileSystem);
            AppSettings = new AppSettings(FileSystem);
            // Held in its own local so that both its ConnectionHelper and the Diagnostics object
            // can use this same instance.
            var deviceManager = new StandInDeviceManager(Logger);
            DeviceManager = deviceManager;
            ConnectionHelper = deviceManager.ConnectionHelper;
            Diagnostics = new StandInDiagnostics((StandInDeviceManager)DeviceManager);
            LogonServiceActive.Instance = new LogonService();
            // These fields must be set before any view controller exists, because the controllers
            // read them directly. The main window is only created later, in StartAsync.
            BaseViewController._logHelper = Logger;
            BaseViewController._devSettings = DeveloperSettings;
            BaseViewController._sysUtils = SystemUtilities;
            BaseViewController._appSettings = AppSettings;
            BaseViewController._deviceManager = DeviceManager;
            BaseViewController._connectionHelper = ConnectionHelper;
            UNUserNotificationCenter.Current.Delegate = new UserNotificationCenterDelegate(Logger);
            Logger.LogInfo(LogLevel.Info, "Services at " + CommonConventionsPerServer.Singleton.HPC3_BASE_URI);
            ApplicationCapabilities = new MacApplicationCapabilities(FileSystem, AppStorage, Logger);

            // Not awaited, so launching returns while discovery runs. A failure surfaces only
            // through the Startup task, after StartAsync has logged it.
            Startup = StartAsync();
            Logger.LogInfo(LogLevel.Info, "Gotham_Mac started");
            Logger.LogExit();
        }

        private async Task StartAsync()
        {
            try
            {
                var version = SystemInfoStatic.GetAppVersion();
                var pdsmq = new Pdsmq.Api();
                Tracker.Instance.Initialize(pdsmq);
                var optIn = await Utilities.ReadPeptoOptInSetting(AppSettings, Logger);
                // The user counts as opted in only when a setting exists and its value parses as
                // true. A missing setting, or text such as yes, counts as opted out.
                var isOptedIn = optIn != null && bool.TryParse(optIn.SettingValue, out var value) && value;
                var onRamp = new TrackerSingleton.OnRampInfo { AppName = SystemInfoStatic.GetAppName(), Why = Pdsmq.Api.WhyType.LOGIN };
                // The tracker is registered with the choice either way, but it is started only
                // when the user is opted in.
                TrackerSingleton.Register(Tracker.Instance, onRamp, isOptedIn);
                if (isOptedIn)
                {
                    await TrackerSingleton.StartupAsync(onRamp.AppName, onRamp.Why, onRamp.How);
                }

                await ApplicationCapabilities.InitializeAsync(DeviceManager, Logger, AppStorage, DeveloperSettings);
                await ApplicationCapabilities.GetSupportedAppItems();

                // Saved printers are loaded first, so discovery merges into them and a printer
                // named at launch can be matched against the whole list.
                await DeviceManager.LoadApplicationDevicesAsync();
                var found = await DiscoverPrinters();
                // A launch argument overrides the selection DiscoverPrinters made; when the
                // argument fits no printer, that selection stays.
                DeviceManager.SelectedItem = ChosenPrinter() ?? DeviceManager.SelectedItem;
                // Saved after the choice is made, so the selection persists.
                await DeviceManager.SaveApplicationDevicesAsync();

                UsageTracker.Instance.Initialize(pdsmq, new UtBackgroundTaskBuilder(Logger, AppSettings, version, pdsmq));
                await UsageTracker.Instance.Start(DeviceManager, ConnectionHelper, AppSettings, version, true);
                Logger.LogInfo(LogLevel.Info, $"{found.Count} printers found, selected {DeviceManager.SelectedItem}");

                // The window opens only once the printer list and selection are settled, so the
                // home page reads the final list.
                MainWindow = new MainWindowController(new ApplicationCapabilitiesVm(ApplicationCapabilities));
                MainWindow.ShowWindow(null);
                await ShowAgreements();
            }
            catch (Exception ex)
            {
                Logger.LogException("The start failed", ex);
                // Rethrown so that the Startup task faults as well as the failure being logged.
                throw;
            }
        }

        /// <summary>
        /// Runs discovery and adds the printers it finds to the user's printers; a printer reached through
        /// the cloud that it no longer finds (its owner signed out) leaves them, and the selection falls to
        /// the first printer where it left.
        /// </summary>
        internal static async Task<List<SmartAppDeviceDataContract>> DiscoverPrinters()
        {
            var found = await new IXVEVO.SetupUtils.SetupUtils(DeviceManager, ConnectionHelper, Logger).DiscoverPrinters();
            // Only remote printers leave the list when discovery misses them; local ones stay.
            // ToList copies the matches because the loop changes AppUserDevices.
            foreach (var gone in DeviceManager.AppUserDevices.Where(d => d.IsRemotePrinter && !found.Any(f => f.Equals(d))).ToList())
            {
                DeviceManager.AppUserDevices.Remove(gone);
                // Clearing a removed selection lets the fallback below pick the first remaining
                // printer.
                DeviceManager.SelectedItem = gone.Equals(DeviceManager.SelectedItem) ? null : DeviceManager.SelectedItem;
            }
            // Contains uses the devices' equality, so a printer already listed is never added
            // twice.
            foreach (var printer in found.Where(p => !DeviceManager.AppUserDevices.Contains(p)))
            {
                DeviceManager.AppUserDevices.Add(printer);
            }
            // Example: the user list is [A (remote, selected), B] and discovery finds B and C. A
            // is removed and the selection is cleared, C is added, and the selection falls to B,
            // the first of [B, C].
            DeviceManager.SelectedItem = DeviceManager.SelectedItem ?? DeviceManager.AppUserDevices.FirstOrDefault();
            return found;
        }

        /// <summary>
        /// The welcome or agreements page over home where the first launch, an upgrade or a newer consent
        /// statement asks for one: the welcome page only until a first launch completes at this version.
        /// </summary>
        private static async Task ShowAgreements()
        {
            var agreements = new AgreementsPageViewModel(SystemUtilities.SystemInfo, new HttpProvider(Logger), AppSettings, Logger);
            MainWindow.TitleBar.AddViewModel(agreements.ThisPageId, agreements);
            await agreements.InitializeSettings(SettingsVersion, AppSettings, MainWindowController.AgreementsSettingsFile, ContentType.WelcomeContent, UserType.Unknown, MainWindow.TitleBar, ConnectionHelper);
            await agreements.CheckAlpacaBackupSetting();
            // Example: a flag saved at 1.0 and read under 1.1 means an upgrade. No flag yet (a
            // first launch) or the same version means no upgrade.
            var settingVersion = (await AppSettings.GetAppSetting(MainWindowController.AgreementsSettingsFile, "FirstAppLaunchComplete"))?.SettingVersion;
            var isUpgrading = !string.IsNullOrEmpty(settingVersion) && settingVersion != SettingsVersion;
            var firstLaunchComplete = await agreements.IsFirstLaunchComplete(isUpgrading, settingVersion);
            await agreements.ShowWelcomeContent(isUpgrading, settingVersion, firstLaunchComplete);
        }

        /// <summary>
        /// The printer an hpprintercontrol:// argument names, by its address or else its name or model;
        /// null without such an argument or when no printer of the list fits.
        /// </summary>
        private static DeviceDataContract ChosenPrinter()
        {
            var chosen = AppArgs.GetAppArgFor_hpprintercontrol();
            if (chosen == null)
            {
                return null;
            }
            Logger.LogInfo(LogLevel.Info, "Launched for " + chosen.Description());
            // Only an absolute URL yields a host; anything else falls through to matching by name
            // or model.
            var host = chosen.URL != null && Uri.TryCreate(chosen.URL, UriKind.Absolute, out var url) ? url.Host : null;
            // The address match is tried across all printers before the name or model match. It
            // compares IP address or host name ignoring case, while name and model must match
            // exactly.
            return DeviceManager.AppUserDevices.FirstOrDefault(d => host != null && (string.Equals(d.IpAddress, host, StringComparison.OrdinalIgnoreCase) || string.Equals(d.HostName, host, StringComparison.OrdinalIgnoreCase)))
                ?? DeviceManager.AppUserDevices.FirstOrDefault(d => (chosen.Name != null && chosen.Name == d.DisplayName) || (chosen.MakeAndModel != null && chosen.MakeAndModel == d.ModelName));
        }

        public override void WillTerminate(NSNotification notification)
        {
            // MainWindow is null if the program ends before StartAsync has opened it.
            MainWindow?.Close();
            Logger.LogInfo(LogLevel.Info, "Gotham_Mac ends");
        }
    }
}
