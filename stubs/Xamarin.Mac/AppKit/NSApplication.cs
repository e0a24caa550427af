// Stand-in for macOS AppKit: the application. Main creates the class registered as "AppDelegate", calls
// its DidFinishLaunching and runs the main loop, where the stand-in screen carries out the user's actions
// read from standard input, until Terminate or the end of that input. It keeps the shown windows in
// order (the last is in front) and the sheets over them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSResponder
    {
        private static NSApplication _sharedApplication;

        private readonly List<NSWindow> _windows = new List<NSWindow>();
        private readonly List<NSViewController> _sheets = new List<NSViewController>();

        internal static MainThreadLoop MainLoop { get; } = new MainThreadLoop();

        /// <summary>
        /// The arguments the program was started with, as the process info gives them.
        /// </summary>
        internal static string[] Arguments { get; private set; } = new string[0];

        public static NSApplication SharedApplication => _sharedApplication ?? (_sharedApplication = new NSApplication());

        public NSApplicationDelegate Delegate { get; set; }

        /// <summary>
        /// The window that has the main focus; null until the program sets one.
        /// </summary>
        public NSWindow MainWindow { get; set; }

        public NSMenu MainMenu { get; set; }

        public NSApplicationLayoutDirection UserInterfaceLayoutDirection => NSApplicationLayoutDirection.LeftToRight;

        public NSWindow[] Windows => _windows.ToArray();

        /// <summary>
        /// The frontmost sheet, or else the frontmost window's content controller.
        /// </summary>
        internal NSViewController FrontSheet => _sheets.LastOrDefault();

        public static void Init()
        {
            _ = SharedApplication;
        }

        public static void Main(string[] args)
        {
            var app = SharedApplication;
            Arguments = args ?? new string[0];
            app._windows.Clear();
            app._sheets.Clear();
            app.MainMenu = null;
            var input = Console.In;
            var delegateType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == "AppDelegate");
            MainLoop.Run(() =>
            {
                app.Delegate = (NSApplicationDelegate)Activator.CreateInstance(delegateType);
                app.Delegate.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
                StandInScreen.Start(app, input);
            });
        }

        public void Terminate(NSObject sender)
        {
            MainLoop.Post(() =>
            {
                if (MainLoop.IsRunning)
                {
                    Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", this));
                    MainLoop.Stop();
                }
            });
        }

        internal void AddWindow(NSWindow window)
        {
            _windows.Remove(window);
            _windows.Add(window);
        }

        internal void RemoveWindow(NSWindow window)
        {
            _windows.Remove(window);
        }

        internal void PresentSheet(NSViewController sheet)
        {
            _ = sheet.View;
            _sheets.Add(sheet);
            sheet.SendWillAppear();
            sheet.SendDidAppear();
        }

        internal bool DismissSheet(NSViewController sheet)
        {
            if (!_sheets.Remove(sheet))
            {
                return false;
            }
            sheet.SendWillDisappear();
            sheet.SendDidDisappear();
            return true;
        }
    }
}
