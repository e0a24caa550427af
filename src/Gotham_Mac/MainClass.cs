/*
 * Starts the Mac app: creates developer settings and a logger held in static fields, then
 * initializes and runs the Cocoa event loop. A FileLoadException during startup is shown as a
 * warning alert headed LoggingData.xml and ends Main; any other exception is reported to the crash
 * tracker and then rethrown.
 */
using AppKit;
using Foundation;

using System;
using SysUtils = IXVEVO.Jarvis.SysUtils;
using Logger = IXVEVO.Jarvis.Logger;
using DevSettings = IXVEVO.Jarvis.DevSettings;
using System.Threading.Tasks;
using IXVEVO.CrashTracker;
using System.IO;

namespace Gotham_Mac
{
    static class MainClass
    {
        /// <summary>
        /// Internal static so other classes in the assembly share the logger built in Main.
        /// </summary>
        internal static Logger.LogHelper _logger;
        internal static DevSettings.IDeveloperSettings _devSettings;

        static AzureCrashSender _crashSender;
        static CosmosDbService _cosmos;
        private static EventHubDataService _evhubService;
        private static EventHubAPIService _evAPIService;
        private static SysUtils.HPSystemUtilities systemUtilities;
        public static ICollectCrash _crashCollector;

        static void Main(string[] args)
        {
            try
            {
               
                _devSettings = new DevSettings.DeveloperSettings();
                _logger = new Logger.LogHelper(_devSettings);

                // Settings and logger are created before this because NSApplication.Main blocks
                // until the app exits.
                NSApplication.Init();
                NSApplication.Main(args);
            }
            catch (FileLoadException ex)
            {
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Warning,
                    MessageText = "LoggingData.xml",
                    InformativeText = ex.Message
                };
                alert.AddButton("Ok");
                alert.RunModal();
                return;
            }
            catch (Exception ex)
            {

                // Wait blocks until the crash report task finishes, so the exception is not
                // rethrown before the report is sent.
                Task.Run(async () => await SmartCrashTracker.Instance.SendCrashAsync(ex)).Wait();
                throw ex;
            }
        }
        
    }
}
