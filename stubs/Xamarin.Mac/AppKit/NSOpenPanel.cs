// Stand-in for macOS AppKit: the open panel. On the stand-in screen it asks for the files to open and
// takes the next input line: one path, or several separated by ';' where it allows more than one (an empty
// line cancels; a path of no file, or of a file whose extension is not among the allowed types, is refused and
// asked again).
using System;
using System.IO;
using System.Linq;
using Foundation;

namespace AppKit
{
    public class NSOpenPanel : NSSavePanel
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();

        public bool CanChooseDirectories { get; set; }

        public bool AllowsMultipleSelection { get; set; }

        public new NSUrl[] Urls => base.Urls;

        public override nint RunModal()
        {
            while (true)
            {
                var answer = Ask("open panel: type the path of " + (AllowsMultipleSelection ? "the files, separated by ';'," : "the file") + " to open");
                if (answer == null)
                {
                    base.Urls = new NSUrl[0];
                    return CancelButton;
                }
                var paths = answer.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                var missing = paths.FirstOrDefault(p => !File.Exists(p) && !(CanChooseDirectories && Directory.Exists(p)));
                var refused = paths.FirstOrDefault(p => File.Exists(p) && AllowedFileTypes?.Length > 0
                    && !AllowedFileTypes.Contains(Path.GetExtension(p).TrimStart('.'), StringComparer.OrdinalIgnoreCase));
                if (missing == null && refused == null && (AllowsMultipleSelection || paths.Length == 1))
                {
                    base.Urls = paths.Select(FileUrl).ToArray();
                    return OKButton;
                }
                Console.Out.WriteLine(missing != null ? "? no file at " + missing : refused != null ? "? not a file of the types this panel opens: " + refused : "? only one file can be opened here");
            }
        }
    }
}
