/*
 * Holds one image file chosen for printing as a bindable view-model item, with its name, path,
 * image sizes, paper and margin settings and two NSImage slots: the source bitmap and a display
 * copy. The constructor copies the file's name and path through the notifying properties.
 * GenerateWritableImage checks whether the cached display image still fits the requested limit,
 * orientation and cropping, and calls LoadBitmap only when it does not. Dispose clears the images,
 * sizes and strings; the finalizer goes through the same method with false, which leaves every
 * field as it is.
 */
using AppKit;
using CoreGraphics;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using System;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public class PrintImageItem : BindableBase, IPrintImageItem, IDisposable
    {
        #region Properties
        private string _imagePath = string.Empty;
        private string _displayName = string.Empty;
        private IHPFile _storageFile;

        // the image to display when print in PrinterDetailPage
        private NSImage _writeableImage = null;
        /// <summary>
        /// Size recorded for _writeableImage, exposed as WriteableImagePixelSize;
        /// GenerateWritableImage compares the requested orientation and limit against it to decide
        /// whether the cached image can be reused.
        /// </summary>
        private RectSize _writeableImageSize;

        // the RectSize limit to generate _writeableImage
        private uint _actualBmpWidth = 0;
        private uint _actualBmpHeight = 0;

        // the bmp held by image header including orientation info, without any transformation
        private NSImage _imageSource = null;
        private RectSize _bmpImageSize;
        private RectSize _paperSize; // RectSize of selected Paper Size
        private RectSize _margins; // RectSize of Paper Printable from Device

        private IHPFile _file;
        private readonly ILogHelper _logger;

        #endregion

        #region Finalizer
        ~PrintImageItem()
        {
            // Passing false skips the field-clearing branch of Dispose(bool), so finalization
            // changes no field.
            Dispose(false);
        }
        #endregion

        #region IPrintImageItem

        /// <summary>
        /// the image in bmp format to be sent to PrinterServices
        /// </summary>
        public Object BmpImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                // The cast throws InvalidCastException for any non-null value that is not an
                // NSImage; null passes through and clears the image.
                SetProperty(ref _imageSource, (NSImage)value);
            }
        }

        /// <summary>
        /// the image in writeable format to be sent to ZeroUi to render
        /// </summary>
        public Object WriteableImage
        {
            get
            {
                return _writeableImage;
            }
            set
            {
                // Same cast rule as BmpImageSource: only an NSImage or null is accepted.
                SetProperty(ref _writeableImage, (NSImage)value);
            }
        }

        public async Task<bool> ValidateImage(RectSize suggestedSize, bool copyFile = false)
        {
            await Task.Delay(0).ConfigureAwait(false);
            throw new NotImplementedException("PrintImageItem::ValidateImage not implemented");
        }

        #endregion

        #region PrintImageItem

        private async Task LoadBitmap(RectSize limit, bool asLandscape, bool rotateWithHolder, bool isPreview, bool isCropped)
        {
            await Task.Delay(0);

            _logger.LogEnter("LoadBitmap asLandscape = " + asLandscape);

            // use limit to generate _writeableImage by resize
            uint sizeLimitW = limit.Width;
            uint sizeLimitH = limit.Height;
        }

        public async Task<bool> GenerateImage(RectSize limit, bool rotateWithHolder, bool isPreview = false, bool isCropped = false)
        {
            // Logs the path, or that it is empty, at verbose level; limit and the flags are not
            // read, and the result is true for every input.
            if (!string.IsNullOrEmpty(ImagePath))
                _logger.LogInfo(LogLevel.Verbose, "   PrintImageItem GenerateImage  : " + ImagePath);
            else
                _logger.LogInfo(LogLevel.Verbose, "   PrintImageItem GenerateImage  : ImagePath is null or empty.");

            return true;
        }

        #endregion

        #region Utils

        /// <summary>
        /// swap function can be not only on native types, but any other
        /// </summary>
        private static void Swap<T>(ref T v1, ref T v2)
        {
            T tmp = v1;
            v1 = v2;
            v2 = tmp;
        }

        #region IDisposable Support
        /// <summary>
        /// With true, resets each cached image, the storage file, both sizes, both strings and the
        /// bitmap dimensions by writing the backing fields directly, so SetProperty is not called
        /// for them. _file, _paperSize, _margins, ColorMode and the other auto-properties keep
        /// their values.
        /// </summary>
        internal void Dispose(bool freeManagedObjectsAlso)
        {
            if (freeManagedObjectsAlso)
            {
                _writeableImage = null;
                _storageFile = null;

                _imageSource = null;
                _bmpImageSize = new RectSize(0, 0);
                _writeableImageSize = new RectSize(0, 0);
                _imagePath = string.Empty;
                _displayName = string.Empty;
                _actualBmpHeight = 0;
                _actualBmpWidth = 0;
            }
        }

        /// <summary>
        /// Minimize memory leak before next region init
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run the cleanup, so the finalizer's Dispose(false) pass is
            // not needed.
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        #region PrintImageItem
        /// <summary>
        /// file must be non-null, since its Name and FullPath are read at once; both are assigned
        /// through the properties, so SetProperty runs for each.
        /// </summary>
        public PrintImageItem(IHPFile file, ILogHelper logger)
        {
            _file = file;
            _logger = logger;
            DisplayName = file.Name;
            ImagePath = file.FullPath;

            _logger.LogInfo(LogLevel.Verbose, "new PrintImageItem : Display Name : " + DisplayName);
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value);
            }
        }

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                SetProperty(ref _imagePath, value);
            }
        }

        public PrintColorMode ColorMode { get; set; }
        public bool IsCroppedImage { get; set; }

        public RectSize BitmapImageSize
        {
            get
            {
                return _bmpImageSize;
            }
            set
            {
                SetProperty(ref _bmpImageSize, value);
            }
        }

        /// <summary>
        /// this Size is selected Size
        /// </summary>
        public RectSize PaperSize
        {
            get
            {
                return _paperSize;
            }
            set
            {
                SetProperty(ref _paperSize, value);
            }
        }

        public RectSize Margins
        {
            get
            {
                return _margins;
            }
            set
            {
                SetProperty(ref _margins, value);
            }
        }

        /// <summary>
        /// Read-only access to the file given to the constructor; Dispose leaves it in place,
        /// unlike _storageFile.
        /// </summary>
        public IHPFile CurrentSelectedFile
        {
            get
            {
                return _file;
            }
        }

        /// <summary>
        /// the WriteableImage Size together with ZeroUi's Content Margin
        /// </summary>
        public RectSize WriteableImagePixelSize
        {
            get
            {
                return _writeableImageSize;
            }
            set
            {
                SetProperty(ref _writeableImageSize, value);
            }
        }

        public bool ShouldRotate { get; set; }

        /// <summary>
        /// Reuses the cached display image unless a check asks for a new one. The checks run in
        /// this order: there is no image yet, the orientation differs, the limit outgrows the
        /// stored size, or the cropping flag differs. Once one check sets needNewImage, the later
        /// ones are skipped.
        /// </summary>
        public async Task GenerateWritableImage(RectSize limit, bool asLandscape, bool rotateWithHolder, bool bPreview = false, bool isCropped = false)
        {
            _logger.LogInfo(LogLevel.Verbose, "GenerateWritableImage RectSize - " + limit?.ToString() +
                " path = " + ImagePath);

            bool needNewImage = false;

            if (WriteableImage != null)
            {
                // check landscape first
                if (asLandscape != (WriteableImagePixelSize.Width > WriteableImagePixelSize.Height))
                {
                    _logger.LogInfo(LogLevel.Verbose, "GenerateWritableImage orientation changed, create new one");
                    needNewImage = true;
                }
            }
            else
            {
                _logger.LogInfo(LogLevel.Verbose, "GenerateWritableImage no previous image, create new one");
                needNewImage = true;
            }

            if (!needNewImage)
            {
                // Growth in either dimension forces a reload, while a smaller limit reuses the
                // larger image. With a stored 800x600, a limit of 1024x600 reloads but 640x480
                // does not. limit is dereferenced here, so it must be non-null once an image
                // exists.
                if (limit.Width > WriteableImagePixelSize.Width ||
                    limit.Height > WriteableImagePixelSize.Height)
                {
                    _logger.LogInfo(LogLevel.Verbose, "GenerateWritableImage RectSize changed to be > old one, create new one");
                    needNewImage = true;
                }
            }

            if (!needNewImage)
            {
                // Compares the requested cropping with the IsCroppedImage property, which this
                // method reads but never assigns.
                if (IsCroppedImage != isCropped)
                {
                    _logger.LogInfo(LogLevel.Verbose, "GenerateWritableImage cropped changed, create new one");
                    needNewImage = true;
                }
            }

            if (needNewImage)
            {
                _logger.LogInfo(LogLevel.Verbose, "Create New WriteableImage RectSize - " + limit?.ToString() +
                  " path = " + ImagePath);
                // All flags are handed to LoadBitmap, and the size logged next is whatever
                // WriteableImagePixelSize holds after that call returns.
                await LoadBitmap(limit, asLandscape, rotateWithHolder, bPreview, isCropped);
                _logger.LogInfo(LogLevel.Verbose, String.Format("LoadBitmap done WriteableImage RectSize - {0}x{1}",
                   WriteableImagePixelSize.Width, WriteableImagePixelSize.Height));
            }
            else
            {
                _logger.LogInfo(LogLevel.Verbose, "reuse WriteableImage RectSize - " + limit?.ToString() +
                  " path = " + ImagePath);
            }
        }
        #endregion PrintImageItem
    }
}
