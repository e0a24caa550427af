using AppKit;
using CloudQueueResources.OSX;
using FilePickerResources.OSX;
using Foundation;
using HPResourceInstance.Abstractions;
using IppPrintResources.OSX;
using IXVEVO.Jarvis.DevSettings;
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

        public override void DidFinishLaunching(NSNotification notification)
        {
            Logger = MainClass._logger;
            DeveloperSettings = MainClass._devSettings;
            Logger.LogEnter();
            AsyncUiContext.Default.Init(Logger);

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

            Logger.LogInfo(LogLevel.Info, "Gotham_Mac started");
            Logger.LogExit();
        }

        public override void WillTerminate(NSNotification notification)
        {
            Logger.LogInfo(LogLevel.Info, "Gotham_Mac ends");
        }
    }
}
