// Stand-in for macOS AppKit: the save panel. On the stand-in screen it asks for the path to save to and
// takes the next input line (an empty line cancels; a relative path is from the current folder; a path in no
// folder is refused and asked again); with no screen running it is cancelled.
using System;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
    public class NSSavePanel : NSObject
    {
        public const int OKButton = 1;
        public const int CancelButton = 0;

        public static NSSavePanel SavePanel => new NSSavePanel();

        public string Title { get; set; }

        public string Message { get; set; }

        public string NameFieldStringValue { get; set; }

        public string[] AllowedFileTypes { get; set; }

        public NSUrl Url => Urls.FirstOrDefault();

        protected NSUrl[] Urls { get; set; } = new NSUrl[0];

        public virtual nint RunModal()
        {
            var answer = Ask("save panel: type the path to save " + (NameFieldStringValue ?? "the file") + " to");
            while (answer != null && !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(answer))))
            {
                Console.Out.WriteLine("? no folder " + Path.GetDirectoryName(Path.GetFullPath(answer)));
                answer = Ask("save panel: type the path to save " + (NameFieldStringValue ?? "the file") + " to");
            }
            Urls = answer == null ? new NSUrl[0] : new[] { FileUrl(answer) };
            return Urls.Length > 0 ? OKButton : CancelButton;
        }

        /// <summary>
        /// The line the user types for the panel, with its prompt; null when cancelled.
        /// </summary>
        protected string Ask(string prompt)
        {
            if (!StandInScreen.IsRunning)
            {
                return null;
            }
            var types = AllowedFileTypes?.Length > 0 ? " (" + string.Join(", ", AllowedFileTypes) + ")" : string.Empty;
            Console.Out.WriteLine(prompt + types + ", or an empty line to cancel");
            Console.Out.Flush();
            var line = StandInScreen.ReadLine()?.Trim();
            return string.IsNullOrEmpty(line) ? null : line;
        }

        protected static NSUrl FileUrl(string path)
        {
            return new NSUrl(new Uri(Path.GetFullPath(path)).AbsoluteUri);
        }
    }
}
