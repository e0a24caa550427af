/*
 * Shows the macOS open and save panels modally and wraps the chosen paths as HPFile objects. Both
 * methods block until the panel closes and return an already completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Lets the user choose files through the Mac's open and save panels; no file when the user
    /// cancels.
    /// </summary>
    public class HPPicker : IHPPicker
    {
        public Task<List<IHPFile>> PickOpen(bool multiple, List<string> fileTypes, FilePickerLocation location)
        {
            var panel = NSOpenPanel.OpenPanel;
            panel.AllowsMultipleSelection = multiple;
            // A null list of types leaves AllowedFileTypes null.
            panel.AllowedFileTypes = fileTypes?.ToArray();
            // Only the OK button yields files. Cancelling gives an empty list, not null.
            var files = panel.RunModal() == NSSavePanel.OKButton
                ? panel.Urls.Select(u => (IHPFile)new HPFile(u.Path)).ToList()
                : new List<IHPFile>();
            return Task.FromResult(files);
        }

        public Task<IHPFile> PickSave(string suggestedName, List<string> fileTypes, FilePickerLocation location)
        {
            var panel = NSSavePanel.SavePanel;
            panel.NameFieldStringValue = suggestedName;
            panel.AllowedFileTypes = fileTypes?.ToArray();
            // Unlike PickOpen, cancelling here returns null.
            return Task.FromResult<IHPFile>(panel.RunModal() == NSSavePanel.OKButton ? new HPFile(panel.Url.Path) : null);
        }
    }
}
