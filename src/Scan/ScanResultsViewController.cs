using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Chimera.Scan;
using Chimera.Scan.DataModel;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;

namespace Scan
{
    /// <summary>
    /// The pages scanned and imported: the selected one (else the first) can be turned a quarter
    /// clockwise, cropped (left, top, width, height in pixels), printed on the print page, and all of them
    /// saved where the save panel says (the second page and on beside the first, numbered). A scan another
    /// page started (the fax page) hands the pages back to it.
    /// </summary>
    public class ScanResultsViewController : BaseViewController
    {
        private readonly ImageObjectManager _manager;
        private readonly IHPFileSystem _fileSystem;
        private readonly NSTableView _pages = new NSTableView { Identifier = "Pages" };
        private readonly NSTextField _saved = NSTextField.CreateLabel(string.Empty);
        private readonly Dictionary<string, NSTextField> _crop = new[] { "Left", "Top", "Width", "Height" }.ToDictionary(n => n, n => new NSTextField { Identifier = n, PlaceholderString = n });

        public ScanResultsViewController(ImageObjectManager manager, IHPFileSystem fileSystem)
        {
            _manager = manager;
            _fileSystem = fileSystem;
            Name = "Scans";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _saved.Identifier = "Saved";
            _pages.DataSource = new ListTableSource(() => _manager.Images.Select((p, i) => $"{i + 1}. {Path.GetFileName(p.Path)} {p.Width} x {p.Height}").ToList());
        }

        /// <summary>
        /// Where the pages go back to, for a scan another page started; null for the scan's own.
        /// </summary>
        public Func<List<IHPFile>, Task> HandBack { get; set; }

        private CapturedImage Selected => _manager.Images.ElementAtOrDefault((int)_pages.SelectedRow) ?? _manager.Images.FirstOrDefault();

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_pages);
            View.AddSubview(NSButton.CreateButton("Rotate", async () => await Change(Selected, 90, new Bounds())));
            foreach (var field in _crop.Values)
            {
                View.AddSubview(field);
            }
            View.AddSubview(NSButton.CreateButton("Crop", Crop));
            View.AddSubview(NSButton.CreateButton("Print", () => RaiseNavigationCommandEvent(PageId.FilePicker, Selected?.Path)));
            View.AddSubview(NSButton.CreateButton("Save", async () => await Save()));
            View.AddSubview(_saved);
            if (HandBack != null)
            {
                View.AddSubview(NSButton.CreateButton("Fax", async () => await HandBack(_manager.Images.Select(p => (IHPFile)new HPFile(p.Path)).ToList())));
            }
        }

        /// <summary>
        /// Saves the pages where the save panel says; the paths written, none where the user cancels.
        /// </summary>
        public async Task<List<string>> Save()
        {
            var file = await _fileSystem.CreateFilePicker("Save").PickSave("Scan.jpg", new List<string> { "jpg" }, FilePickerLocation.Documents);
            var written = new List<string>();
            for (var i = 0; file != null && i < _manager.Count; i++)
            {
                var path = i == 0 ? file.Path : Path.Combine(Path.GetDirectoryName(file.Path), $"{Path.GetFileNameWithoutExtension(file.Path)}-{i + 1}{Path.GetExtension(file.Path)}");
                File.Copy(_manager.Images[i].Path, path, true);
                written.Add(path);
            }
            _saved.StringValue = written.Count > 0 ? "Saved " + string.Join(", ", written) : string.Empty;
            return written;
        }

        private async void Crop()
        {
            var page = Selected;
            var values = _crop.Values.Select(f => int.TryParse(f.StringValue, out var v) && v >= 0 ? v : -1).ToList();
            if (page == null || values.Contains(-1) || values[2] == 0 || values[3] == 0)
            {
                var alert = new AlertArguments(AlertStyle.Warning, "Crop", "Type the left and top edges and the width and height of the part to keep, in whole pixels.");
                alert.AddButton(AlertButtonStyle.Primary, "OK", 1);
                await DisplayAlert(alert);
                return;
            }
            // The page's pixels are counted from its bottom left.
            await Change(page, 0, new Bounds { X = values[0], Y = page.Height - values[1] - values[3], Width = values[2], Height = values[3] });
        }

        private async Task Change(CapturedImage page, int angle, Bounds bounds)
        {
            if (page != null)
            {
                await _manager.CropOrRotate(page, angle, bounds);
                _pages.ReloadData();
            }
        }
    }
}
