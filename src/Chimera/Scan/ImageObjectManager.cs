using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Chimera.Scan.DataModel;
using IXVEVO.ExtensionsVm.ScanCapture;
using IXVEVO.ExtensionsVm.ScanCapture.DataClasses;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace Chimera.Scan
{
    /// <summary>
    /// The pages scanned or imported, in order, each a JPEG file of its own in the ScanImages folder of
    /// the program's storage (so the scanner's cache may be cleared), and the page being worked on. Pages
    /// are turned and cropped in place.
    /// </summary>
    public class ImageObjectManager
    {
        private readonly List<CapturedImage> _images = new List<CapturedImage>();
        private readonly string _folder;
        private readonly ILogHelper _logger;

        public ImageObjectManager(IHPFileSystem fileSystem, ILogHelper logger)
        {
            _folder = Path.Combine(fileSystem.GetLocalStorageFolderPath(), "ScanImages");
            _logger = logger;
        }

        public IReadOnlyList<CapturedImage> Images => _images;

        public int Count => _images.Count;

        public CapturedImage CurrentObj { get; set; }

        /// <summary>
        /// Set once a page has been added; whoever waits for a page clears it first.
        /// </summary>
        public bool NewImageAvailable { get; set; }

        /// <summary>
        /// Keeps a copy of the page's file and adds it as the last page, the current one where asked.
        /// </summary>
        public Task Add(CapturedImage image, bool makeCurrent)
        {
            _logger?.LogEnter(image.Path);
            Directory.CreateDirectory(_folder);
            var copy = Path.Combine(_folder, Path.GetRandomFileName() + Path.GetExtension(image.Path));
            File.Copy(image.Path, copy);
            var page = new CapturedImage(copy, image.Width, image.Height, image.Resolution);
            _images.Add(page);
            if (makeCurrent)
            {
                CurrentObj = page;
            }
            NewImageAvailable = true;
            _logger?.LogExit();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Turns the page clockwise by the angle (degrees), then crops it to the bounds (pixels, from
        /// the bottom left of the turned page) unless they are empty.
        /// </summary>
        public async Task CropOrRotate(CapturedImage page, int angle, Bounds bounds)
        {
            Stream result;
            using (var source = new MemoryStream(File.ReadAllBytes(page.Path)))
            {
                result = await ImageObjectUtils.CropOrRotateImage(source, angle, bounds);
            }
            if (result == null)
            {
                throw new InvalidDataException("The page could not be turned or cropped: " + page.Path);
            }
            await Replace(page, result);
        }

        /// <summary>
        /// Puts the JPEG image in the stream in the page's file (a .jpg one) and takes its size.
        /// </summary>
        public async Task Replace(CapturedImage page, Stream image)
        {
            using (image)
            {
                var path = Path.ChangeExtension(page.Path, ".jpg");
                using (var file = File.Create(path))
                {
                    await image.CopyToAsync(file);
                }
                if (path != page.Path)
                {
                    File.Delete(page.Path);
                    page.Path = path;
                }
                image.Seek(0, SeekOrigin.Begin);
                await ImageObjectUtils.GetImageProperties(image, w => page.Width = w, h => page.Height = h, null);
            }
        }

        /// <summary>
        /// Forgets every page and deletes their files.
        /// </summary>
        public void Clear()
        {
            foreach (var image in _images)
            {
                File.Delete(image.Path);
            }
            _images.Clear();
            CurrentObj = null;
            NewImageAvailable = false;
        }
    }
}
