using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Chimera.Scan;
using Chimera.Scan.DataModel;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.ExtensionsVm.ScanCapture;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.ExtensionsVm.ScanCapture.ViewModels;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Pepper.OSX;
using IXVEVO.PageLiftProxy;

namespace Scan
{
    /// <summary>
    /// The document in the current page: classified and turned upright, with the corners of the page
    /// found in it; Done straightens the page to those corners and goes on to the results.
    /// </summary>
    public class DocExtractViewController : BaseViewController
    {
        private readonly ImageObjectManager _manager;
        private readonly IHPFileSystem _fileSystem;
        private readonly ScanCaptureNavParms _navParms;
        private readonly NSImageView _image = new NSImageView { Identifier = "Page" };
        private readonly NSTextField _document = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _corners = NSTextField.CreateLabel(string.Empty);
        private DocEnhanceProxy.Engine _engine;
        private DocEnhanceProxy.Quadrilateral _quadrilateral;

        public DocExtractViewController(ImageObjectManager manager, IHPFileSystem fileSystem, ScanCaptureNavParms navParms)
        {
            _manager = manager;
            _fileSystem = fileSystem;
            _navParms = navParms;
            Name = "Document";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _document.Identifier = "Document";
            _corners.Identifier = "Corners";
        }

        /// <summary>
        /// The page's corners as found: upper left, upper right, lower right, lower left (pixels from the
        /// top left).
        /// </summary>
        public List<Corner> Corners { get; } = new List<Corner>();

        /// <summary>
        /// Adds the image file the user chooses in the open panel (or the photo given, picked in the file
        /// picker) as the current page; false when the user chooses none.
        /// </summary>
        public static async Task<bool> Import(ImageObjectManager manager, IHPFileSystem fileSystem, string photo = null)
        {
            var files = photo != null ? new List<IHPFile> { await fileSystem.GetFileFromPathAsync(photo) }
                : await fileSystem.CreateFilePicker("Import").PickOpen(false, new List<string> { "jpg", "jpeg", "png" }, FilePickerLocation.Default);
            if (files.Count == 0)
            {
                return false;
            }
            int width = 0, height = 0, resolution = 0;
            using (var stream = await files[0].OpenAsync(JStorageFileAccess.Read))
            {
                await ImageObjectUtils.GetImageProperties(stream, w => width = w, h => height = h, r => resolution = r);
            }
            await manager.Add(new CapturedImage(files[0].Path, width, height, resolution), true);
            return true;
        }

        /// <summary>
        /// Classifies the current page and turns it by the orientation found, then finds the page's
        /// corners in it.
        /// </summary>
        public async Task Prepare()
        {
            var page = _manager.CurrentObj;
            _logHelper?.LogEnter(page.Path);
            if (await PepperTools.AutoEnhancement(await _fileSystem.GetFileFromPathAsync(page.Path), _logHelper) && PepperTools.DocOrientationAngle != 0)
            {
                await _manager.CropOrRotate(page, PepperTools.DocOrientationAngle, new Bounds());
            }
            var pixels = new DocEnhanceImage();
            using (var stream = File.OpenRead(page.Path))
            {
                await pixels.Init(stream);
            }
            _engine = DocEnhanceProxy.Engine.Create(pixels.PixelBytes, pixels.Width, pixels.Height);
            _quadrilateral = _engine?.Detect();
            if (_quadrilateral != null)
            {
                var q = _quadrilateral.QPtr;
                Corners.Add(new Corner { x = DocEnhanceProxy.GetUpperLeftCornerX(q), y = DocEnhanceProxy.GetUpperLeftCornerY(q) });
                Corners.Add(new Corner { x = DocEnhanceProxy.GetUpperRightCornerX(q), y = DocEnhanceProxy.GetUpperRightCornerY(q) });
                Corners.Add(new Corner { x = DocEnhanceProxy.GetLowerRightCornerX(q), y = DocEnhanceProxy.GetLowerRightCornerY(q) });
                Corners.Add(new Corner { x = DocEnhanceProxy.GetLowerLeftCornerX(q), y = DocEnhanceProxy.GetLowerLeftCornerY(q) });
            }
            _document.StringValue = $"{PepperTools.DocumentType}, turned {PepperTools.DocOrientationAngle}°";
            _corners.StringValue = "Corners: " + string.Join(", ", Corners.Select(c => $"({c.x}, {c.y})"));
            _image.Image = new NSImage(page.Path);
            _logHelper?.LogExit();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_image);
            View.AddSubview(_document);
            View.AddSubview(_corners);
            View.AddSubview(NSButton.CreateButton("Done", Done));
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            _quadrilateral?.Dispose();
            _engine?.Dispose();
        }

        /// <summary>
        /// Straightens the current page to the corners found.
        /// </summary>
        public async Task Straighten()
        {
            if (_engine == null)
            {
                return;
            }
            using (var rectified = _engine.Rectify(_quadrilateral))
            {
                var straight = rectified?.ToDocEnhanceImage();
                if (straight != null)
                {
                    await _manager.Replace(_manager.CurrentObj, await straight.ToJpeg());
                }
            }
        }

        private async void Done()
        {
            await Straighten();
            RaiseNavigationCommandEvent(PageId.ScanResults, _navParms);
        }
    }
}
