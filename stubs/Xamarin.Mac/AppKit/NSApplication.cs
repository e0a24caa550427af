// Stand-in for macOS AppKit: the application. Main creates the class registered as "AppDelegate", calls
// its DidFinishLaunching and runs the main loop until Terminate or the end of standard input.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        private static NSApplication _sharedApplication;

        internal static MainThreadLoop MainLoop { get; } = new MainThreadLoop();

        public static NSApplication SharedApplication => _sharedApplication ?? (_sharedApplication = new NSApplication());

        public NSApplicationDelegate Delegate { get; set; }

        /// <summary>
        /// The window that has the main focus; null until the program sets one.
        /// </summary>
        public NSWindow MainWindow { get; set; }

        public static void Init()
        {
            _ = SharedApplication;
        }

        public static void Main(string[] args)
        {
            var app = SharedApplication;
            var delegateType = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<RegisterAttribute>()?.Name == "AppDelegate");
            MainLoop.Run(() =>
            {
                app.Delegate = (NSApplicationDelegate)Activator.CreateInstance(delegateType);
                app.Delegate.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
                var input = new Thread(() =>
                {
                    while (Console.In.Read() != -1)
                    {
                    }
                    app.Terminate(app);
                });
                input.IsBackground = true;
                input.Start();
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
    }
}
