using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Xunit;

namespace Gotham_Mac.Tests
{
    /// <summary>
    /// Runs the program from Main on the stand-in screen: the lines are the user's actions, and what
    /// the program shows on standard output comes back.
    /// </summary>
    internal static class Screen
    {
        public static string Run(params string[] lines)
        {
            return Run(null, lines);
        }

        /// <summary>
        /// afterStart runs on the main thread once the main window shows, before the first line.
        /// </summary>
        public static string Run(Action afterStart, params string[] lines)
        {
            return RunWaiting(afterStart, lines);
        }

        /// <summary>
        /// As Run; each step is a line, or a condition that holds the lines after it back until the
        /// program gets there.
        /// </summary>
        public static string RunWaiting(Action afterStart, params object[] steps)
        {
            var input = new LineFeed();
            var output = new StringWriter();
            var standardInput = Console.In;
            var standardOutput = Console.Out;
            var window = AppDelegate.MainWindow;
            Console.SetIn(input);
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                NSApplication.SharedApplication.Delegate = null;
                var main = Task.Run(() => typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
                Assert.True(SpinWait.SpinUntil(() => AppDelegate.MainWindow != window || main.IsCompleted, TimeSpan.FromSeconds(60)));
                if (afterStart != null)
                {
                    NSApplication.SharedApplication.InvokeOnMainThread(afterStart);
                }
                var feed = Task.Run(() =>
                {
                    foreach (var step in steps)
                    {
                        if (step is Func<bool> reached)
                        {
                            // Looked at on the main thread, as the pages are built there.
                            var waited = Stopwatch.StartNew();
                            var seen = false;
                            while (!main.IsCompleted && waited.Elapsed < TimeSpan.FromSeconds(120))
                            {
                                NSApplication.SharedApplication.InvokeOnMainThread(() => seen = reached());
                                if (seen)
                                {
                                    break;
                                }
                                Thread.Sleep(200);
                            }
                        }
                        else
                        {
                            input.Lines.Add((string)step);
                        }
                    }
                    input.Lines.CompleteAdding();
                });
                Assert.True(main.Wait(TimeSpan.FromSeconds(240)));
                feed.Wait();
            }
            finally
            {
                Console.SetIn(standardInput);
                Console.SetOut(standardOutput);
            }
            return output.ToString();
        }

        private class LineFeed : TextReader
        {
            public BlockingCollection<string> Lines { get; } = new BlockingCollection<string>();

            public override string ReadLine()
            {
                return Lines.TryTake(out var line, Timeout.Infinite) ? line : null;
            }
        }
    }
}
