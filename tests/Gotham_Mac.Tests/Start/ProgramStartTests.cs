/*
 * Runs the program's real entry point by reflection and checks a normal start, a missing logging
 * settings file, and a crash caused by malformed developer settings. StartAndEnd is the shared
 * launcher: it clears the application delegate, runs Main on a worker thread, waits until
 * AppDelegate's startup finishes, then terminates. Tests that change files in the program folder
 * restore them in finally, so the program can start again for later tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using HPResourceInstance.Abstractions;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;
using Xunit;

namespace Gotham_Mac.Tests.Start
{
    /// <summary>
    /// The program's start, and what it reads from its folder. These tests change files there, so
    /// they run one at a time.
    /// </summary>
    [Collection("Program")]
    public class ProgramStartTests
    {
        /// <summary>
        /// The test host's base directory, where the program's settings files sit.
        /// </summary>
        private static readonly string ProgramFolder = AppContext.BaseDirectory;

        private static void RunMain()
        {
            // Invokes Main with an empty argument array; an exception from Main arrives wrapped in
            // TargetInvocationException, which the crash test expects.
            typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        }

        /// <summary>
        /// Starts the program and ends it once it has launched.
        /// </summary>
        internal static void StartAndEnd()
        {
            // Clearing the delegate first means the wait below can only end once this launch has
            // installed a new AppDelegate, or Main has returned.
            NSApplication.SharedApplication.Delegate = null;
            var main = Task.Run(RunMain);
            // Waits up to 60 seconds for the AppDelegate and a completed Startup, or for Main to
            // end early.
            SpinWait.SpinUntil(() => (NSApplication.SharedApplication.Delegate is AppDelegate && AppDelegate.Startup?.IsCompleted == true) || main.IsCompleted, TimeSpan.FromSeconds(60));
            NSApplication.SharedApplication.Terminate(null);
            // Main must return within 30 seconds of Terminate.
            Assert.True(main.Wait(TimeSpan.FromSeconds(30)));
            // Waiting on Startup rethrows any exception it ended with.
            AppDelegate.Startup.Wait();
        }

        [Fact]
        public void ProgramStartsFromMain()
        {
            StartAndEnd();

            // A string from the Smart Tasks resources shows that resource modules were registered
            // during start.
            Assert.Equal("Cancel", ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks).GetString("Cancel.Content"));
            var log = File.ReadAllText(((LogHelper)AppDelegate.Logger).LogFilePath);
            Assert.Contains("Gotham_Mac started", log);
            Assert.Contains("Gotham_Mac ends", log);
        }

        [Fact]
        public void MissingLoggingDataShowsTheAlertAndDoesNotStart()
        {
            var settings = Path.Combine(ProgramFolder, LogHelper.SettingsFileName);
            var error = new StringWriter();
            var standardError = Console.Error;
            // Moving the file aside instead of deleting it lets finally put the same file back.
            File.Move(settings, settings + ".away");
            try
            {
                Assert.Throws<FileLoadException>(() => new LogHelper(new DeveloperSettings()));

                // Standard error is captured because the alert text is written there; the delegate
                // stays null because Main stops before setting one.
                Console.SetError(error);
                NSApplication.SharedApplication.Delegate = null;
                RunMain();
            }
            finally
            {
                Console.SetError(standardError);
                File.Move(settings + ".away", settings);
            }
            Assert.Contains("LoggingData.xml", error.ToString());
            Assert.Null(NSApplication.SharedApplication.Delegate);
        }

        [Fact]
        public void CrashAtTheStartIsReportedAndRethrown()
        {
            var devSettings = Path.Combine(ProgramFolder, DeveloperSettings.FileName);
            var shipped = File.ReadAllText(devSettings);
            var crashFolder = Path.Combine(TestEnvironment.DataHome, "Gotham_Mac", "Crashes");
            var before = Directory.Exists(crashFolder) ? Directory.GetFiles(crashFolder).Length : 0;
            // An unclosed root element makes the developer settings unreadable XML.
            File.WriteAllText(devSettings, "<DeveloperSettings>");
            try
            {
                var thrown = Assert.Throws<TargetInvocationException>(RunMain);
                Assert.IsType<System.Xml.XmlException>(thrown.InnerException);
            }
            finally
            {
                File.WriteAllText(devSettings, shipped);
            }
            // Exactly one report mentions XmlException and the file count grew by one, so the
            // crash was reported once, with its stack.
            var report = Directory.GetFiles(crashFolder).Select(File.ReadAllText).Single(r => r.Contains("XmlException"));
            Assert.Equal(before + 1, Directory.GetFiles(crashFolder).Length);
            Assert.Contains("Stack:", report);
        }
    }
}
