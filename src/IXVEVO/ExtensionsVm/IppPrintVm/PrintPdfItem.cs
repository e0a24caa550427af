using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Foundation;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using MobileCoreServices;
using ImageIO;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// A document to print: its pages, each drawn on request as a picture file in the print page's
    /// temporary folder (PrintImageItem is the last one drawn). A file that is no PDF has no pages
    /// until the PDF rendered of it is set.
    /// </summary>
    public class PrintPdfItem : BindableBase, IPrintPdfItem
    {
        private readonly IHPFileSystem _fileSystem;
        private readonly ILogHelper _logger;
        private readonly PrintIppViewModel _ippVm;
        private readonly HashSet<uint> _emptyPages = new HashSet<uint>();
        private PdfKit.PdfDocument _document;
        private object _bmpImageSource;
        private object _writeableImage;

        public PrintPdfItem(HPFile file, IHPFileSystem fileSystem, ILogHelper logger, PrintIppViewModel ippVm, bool isNonPdfFile = false)
        {
            _fileSystem = fileSystem;
            _logger = logger;
            _ippVm = ippVm;
            IsNonPdfFile = isNonPdfFile;
            if (!isNonPdfFile)
            {
                Load(file);
            }
        }

        public string ImagePath { get; private set; }

        public uint PageCount { get; set; }

        public IPrintImageItem PrintImageItem { get; set; }

        public bool RequiresPassword { get; set; }

        public bool IsNonPdfFile { get; set; }

        public object BmpImageSource
        {
            get { return _bmpImageSource; }
            set { SetProperty(ref _bmpImageSource, value); }
        }

        public object WriteableImage
        {
            get { return _writeableImage; }
            set { SetProperty(ref _writeableImage, value); }
        }

        /// <summary>
        /// Takes the PDF rendered of a file that is no PDF.
        /// </summary>
        public Task SetPdfFile(IHPFile file)
        {
            IsNonPdfFile = false;
            Load(file);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Draws the page (from 0) within the limit into a picture file that PrintImageItem then
        /// holds; false when there is no such page.
        /// </summary>
        public async Task<bool> RenderPdfPage(uint pageNumber, RectSize limit, bool rotateWithHolder, bool isPreview = false)
        {
            var page = _document?.GetPage((nint)pageNumber);
            if (page == null)
            {
                _logger?.LogError($"RenderPdfPage no page {pageNumber} in {ImagePath}");
                return false;
            }
            var image = page.GetThumbnail(new CGSize(limit.Width, limit.Height), PdfKit.PdfDisplayBox.Media);
            var path = Path.Combine(_ippVm.GetTempFolderPath(), $"{Path.GetFileNameWithoutExtension(ImagePath)}_page{pageNumber + 1}.png");
            var destination = CGImageDestination.Create(NSUrl.FromFilename(path), UTType.PNG, 1);
            destination.AddImage(image.CGImage, null);
            destination.Close();
            if (IsBlank(image.CGImage))
            {
                _emptyPages.Add(pageNumber);
            }
            else
            {
                _emptyPages.Remove(pageNumber);
            }
            PrintImageItem = new PrintImageItem(await _fileSystem.GetFileFromPathAsync(path), _logger);
            return true;
        }

        /// <summary>
        /// The pages drawn so far that came out white.
        /// </summary>
        public int GetNumberOfEmptyRenderedPages()
        {
            return _emptyPages.Count;
        }

        private void Load(IHPFile file)
        {
            ImagePath = file.Path;
            _document = new PdfKit.PdfDocument(NSUrl.FromFilename(file.Path));
            RequiresPassword = _document.IsLocked;
            PageCount = (uint)_document.PageCount;
            _emptyPages.Clear();
            _logger?.LogInfo(LogLevel.Info, $"PrintPdfItem {ImagePath} pages:{PageCount} locked:{RequiresPassword}");
        }

        private static bool IsBlank(CGImage image)
        {
            var pixels = new byte[image.Width * image.Height * 4];
            using (var context = new CGBitmapContext(pixels, image.Width, image.Height, 8, image.Width * 4, CGColorSpace.CreateGenericRgb(), CGBitmapFlags.PremultipliedLast))
            {
                context.DrawImage(new CGRect(0, 0, image.Width, image.Height), image);
            }
            return pixels.All(b => b == 255);
        }
    }
}
