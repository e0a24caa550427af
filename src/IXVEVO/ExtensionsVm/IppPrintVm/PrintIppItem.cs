/*
 * Prepares one image file for IPP printing, both as an on-screen preview and as a PNG written for
 * the print job. GenerateWritableImage is the entry point. It settles a target size, decides
 * whether a rebuild is needed, and hands off to LoadBitmapOnRoll for photo jobs on roll media and
 * to LoadBitmap for everything else. Both loaders read the file, measure it, then scale, crop,
 * rotate and centre it through shared helpers. They publish the result on the view model's
 * BmpImageSource, or save it to the view model's temp folder and record the path in
 * SavedImageName. LastSavedSettings, MediaColReady and IppCopiedFilePath are read during that
 * work, and _imageSize carries the current pixel size from one helper to the next.
 */
using System;
using AppKit;
using CoreGraphics;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using System.Collections.Generic;
using IXVEVO.Jarvis.Logger;
using Foundation;
using ImageIO;
using MobileCoreServices;
using System.IO;
using IXVEVO.Jarvis.Storage;
using Drawing = System.Drawing;
using System.Linq;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
	/// <summary>
	/// Bindable wrapper around one file that turns it into a print-ready bitmap sized to the
	/// selected media, photo size and margins.
	/// </summary>
	public class PrintIppItem : BindableBase, IPrintImageItem, IPrintIppItem, IDisposable
	{
		IHPFile _storageFile;
		NSImage _image;
		NSImage _writeableImage;
		NSImage _imageSource;
		string _imagePath = string.Empty;
		string _displayName = string.Empty;

		/// <summary>
		/// Pixel size of the image currently being worked on. LoadBitmap and LoadBitmapOnRoll set
		/// it from the file. ResizeImage overwrites it with the new size. CreateImageInPageSize
		/// reads it, so it must describe the image passed to that helper.
		/// </summary>
		RectSize _imageSize;

		/// <summary>
		/// Scale factor used to turn media and margin values into the pixel units used for layout.
		/// </summary>
		const int MAX_PRINTDPI = 96;
		RectSize _writeableImageSize;
		readonly ILogHelper _logger;
		uint _actualBmpWidth = 0;
		uint _actualBmpHeight = 0;
		RectSize _paperSize;
		RectSize _margins;
		readonly PrintIppViewModel _ippPrintViewModel;
		RectSize _bmpImageSize;

		/// <summary>
		/// copied file name for the picture to avoid the characters in the name which cause problem for converting to byte array
		/// </summary>
		const string INPUTCOPIEDFILE = "inputFilePath.jpg";
		PrintingJobType _jobType;

		/// <summary>
		/// Both sf and ippVm must be non-null or ArgumentNullException is thrown. The logger is
		/// stored and handed to the view model before any image work, so later view model calls log
		/// through the same logger.
		/// </summary>
		public PrintIppItem(IHPFile sf, ILogHelper logger,PrintingJobType jobType, PrintIppViewModel ippVm)
		{
			this.PrintImageItem = null;
			_logger = logger;
			if (null == sf)
			{
				throw new ArgumentNullException("sf");
			}
			_storageFile = sf;

			_ippPrintViewModel = ippVm;
			if (_ippPrintViewModel == null)
			{
				throw new ArgumentNullException("ippVm");
			}
			_ippPrintViewModel.Logger = logger;
			DisplayName = sf.Name;
			ImagePath = sf.Path;
			_logger.LogInfo(LogLevel.DEBUG,"new PrintIppItem : Display Name : " + DisplayName);
			JobType = jobType;
			_imageSize = new RectSize(0, 0);
			PrintImageItem = new PrintImageItem(_storageFile,_logger);
		}

        public override string ToString()
        {
			// Reads _storageFile.Path, so calling this after Dispose(true) has cleared the field
			// throws.
			return "PrintIppItem sf:" + this._storageFile.Path + " copy:" + IppCopiedFilePath + " pagecount:" + PageCount;
        }

        /// <summary>
        /// Finalizer path: Dispose(false) releases nothing, because every field is managed.
        /// </summary>
        ~PrintIppItem()
        {
            Dispose(false);
        }

		public object BmpImageSource
		{
			get { return _imageSource; }
			// The setter casts to NSImage. Null is accepted, but any other type throws
			// InvalidCastException.
			set { SetProperty(ref _imageSource, (NSImage)value); }
		}

		public object WriteableImage
		{
			get { return _writeableImage; }
			set { SetProperty(ref _writeableImage, (NSImage)value); }
		}

		/// <summary>
		/// Completes at once and reports false. Image generation goes through
		/// GenerateWritableImage.
		/// </summary>
		public async Task<bool> GenerateImage(CGSize limit, bool rotateWithHolder, bool isPreview = false, bool isCropped = false)
		{
			await Task.Delay(0);
			return false;
		}

		/// <summary>
		/// Only logs the path and always reports true. suggestedSize and copyFile are not examined.
		/// </summary>
		public async Task<bool> ValidateImage(RectSize suggestedSize, bool copyFile = false)
		{
			bool isFileOk = true;
			await Task.Delay(0);
			if (!string.IsNullOrEmpty(ImagePath))
			{
				_logger.LogInfo(LogLevel.DEBUG, "   PrintIppItem ValidateImage  : " + ImagePath);
			}
			else
			{
				_logger.LogInfo(LogLevel.DEBUG, "   PrintIppItem ValidateImage  : ImagePath is null or empty.");
			}
			return isFileOk;
		}

		/// <summary>
		/// Takes the suggested size as the actual bitmap size when its width is positive and
		/// returns true. A zero width leaves the stored size unchanged and returns false.
		/// </summary>
		async Task<bool> GetActualSizeOfJpg(RectSize suggestedSize)
		{
			bool isFileOk = false;
			await Task.Delay(0);
			if (suggestedSize.Width > 0)
			{
				_actualBmpWidth = suggestedSize.Width;
				_actualBmpHeight = suggestedSize.Height;
				return true;
			}
			return isFileOk;
		}
		/// <summary>
		/// Logs the requested size and reads its width and height, with no further effect.
		/// </summary>
		async Task LoadBitmap2(RectSize limit, bool asLandscape, bool rotateWithHolder, bool isPreview, bool isBorderless = false)
		{
			await Task.Delay(0);
			_logger.LogEnter("LoadBitmap asLandscape = " + asLandscape.ToString() + " paper size is "+ limit.ToString());

			uint limitWidth = limit.Width;
			uint limitHeight = limit.Height;


		}

		/// <summary>
		/// Scales each side by MAX_PRINTDPI / 1000 and rounds half up. For example, a width of 4000
		/// gives (4000 * 96 + 500) / 1000 = 384.5, which floors to 384.
		/// </summary>
		RectSizeF GetPhotoSize(RectSizeF mediasize)
		{
			int width = (int)Math.Floor((float)(mediasize.Width * MAX_PRINTDPI + 500) / 1000);
			int height = (int)Math.Floor((float)(mediasize.Height * MAX_PRINTDPI + 500) / 1000);
			return new RectSizeF(width, height);
		}

		/// <summary>
		/// Layout for sheet media. It loads the file, adds margin-based borders for bordered photo
		/// jobs, then fits, crops or keeps the image within the bordered page. Photo-size and
		/// full-page handling follow, then the result is published for preview or saved as a PNG
		/// for printing. Monochrome conversion comes last.
		/// </summary>
		async Task LoadBitmap(RectSize limit, bool asLandscape, bool rotateWithHolder,bool isPreview, bool isBorderless, bool isCropped = false, bool IsRoll = false)
		{
			_logger.LogEnter("LoadBitmap asLandscape = " + asLandscape.ToString() + " paper size is " + limit.ToString());
			await Task.Delay(0);
			int cropX = 0, cropY = 0;
			uint cropW = 0, cropH = 0;
			//home made border support
			int horzBorder = 0;
			int vertBorder = 0;
			NSUrl url = NSUrl.FromString(_storageFile.Path);
			// The image is loaded from _storageFile.Path, not from IppCopiedFilePath.
			NSImage image = new NSImage(_storageFile.Path);
			// Pixel dimensions come from a TIFF bitmap representation, not from the NSImage point
			// size. If that step throws, the message goes to the console and _imageSize keeps its
			// previous value, which is 0x0 on a first call.
			using (NSData tiffData = image.AsTiff())
			{
                try
                {
                    var bitmap = NSBitmapImageRep.ImageRepFromData(tiffData) as NSBitmapImageRep;
                    _imageSize.Width = (uint)bitmap.PixelsWide;
                    _imageSize.Height = (uint)bitmap.PixelsHigh;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
			}
			
			if ( ! isBorderless)
			{
				var imageHeight = (uint)_imageSize.Height;
				var imageWidth = (uint)_imageSize.Width;

				// ShouldRotate decides whether limit width or height is treated as the logged
				// media height. These values are only written to the log.
				int lw = (int)(ShouldRotate ? limit.Width : limit.Height);
				int lh = (int)(ShouldRotate ? limit.Height : limit.Width);

				_logger?.LogInfo(Jarvis.Logger.LogLevel.INFO, "LoadBitmap resizing pic size = " + imageWidth.ToString() + "x" + imageHeight.ToString() + " on media size " + lh + "x" + lw);

				//Calc the homemade border + media margins
				// get media margin and add the max of all margin to the border to print in the inside area
				if( ! LastSavedSettings.LastPrintSettings.BorderLessEnabled &&
				   LastSavedSettings.LastPrintJobType == PrintingJobType.Photo)
				{
					if(MediaColReady != null)
					{
						IMediaCollection selectedMediaCol = MediaColReady.Find(item => item.MediaSource == LastSavedSettings.LastPrintSettings.MediaSourceId);
						if(selectedMediaCol != null)
						{
							// Margin to pixels: value / 2540 * 96, plus 500, divided by 100,
							// floored. A margin of 300 gives 5 whether the division is integer or
							// floating point, and a margin of 0 also gives 5. Only the left and
							// top results are used, as the horizontal and vertical borders.
							int rightMargin = (int)(Math.Floor((selectedMediaCol.MediaRightMargin / 2540 * (MAX_PRINTDPI) + 500) / 100d));
							int leftMargin = (int)(Math.Floor((selectedMediaCol.MediaLeftMargin / 2540 * (MAX_PRINTDPI) + 500) / 100d));
							int topMargin = (int)(Math.Floor((selectedMediaCol.MediaTopMargin / 2540 * (MAX_PRINTDPI) + 500) / 100d));
							int bottomMargin = (int)(Math.Floor((selectedMediaCol.MediaBottomMargin / 2540 * (MAX_PRINTDPI) + 500) / 100d));

							horzBorder = leftMargin;
							vertBorder = topMargin;

							int destX = (int)(horzBorder + imageWidth);
							int destY = (int)(vertBorder + imageHeight);
						}
					}
				}
			}

			// The box is the limit grown by the border on both sides. When the image already fits
			// it in both directions, no resizing happens in this step.
			double imgw = (limit.Width + 2 * horzBorder);
			double imgh = (limit.Height + 2 * vertBorder);
			if ((imgw >= _imageSize.Width) && (imgh >= _imageSize.Height))
			{
				isCropped = false;
			}
			else if (isCropped)
			{
				if (imgw >= _imageSize.Width)
				{
					imgw = _imageSize.Width;
					cropW = Convert.ToUInt32(imgw);
				}
				else
				{
					int offsetX = Convert.ToInt32(_imageSize.Width / 2 - imgw / 2);
					cropW = Convert.ToUInt32(imgw);
				}

				if (imgh >= _imageSize.Height)
				{
					imgh = _imageSize.Height;
					cropH = Convert.ToUInt32(imgh);
				}
				else
				{
					int offsetY = Convert.ToInt32(_imageSize.Height / 2 - imgh / 2);
					cropH = Convert.ToUInt32(imgh);
				}
				image = ResizeImage(image, cropW, cropH);
			}
			else
			{
				// Fit mode keeps the aspect ratio. The longer image side is set to the matching
				// box side, then the result is shrunk again if it exceeds the limit minus the
				// borders. For example, a 4000x3000 image in an 800x1000 box with no border
				// becomes 800x600.
				double scaledWd = imgw;
				double scaledHt = imgh;
				//must be scaled
				//scale it down to fit in the <= direction
				if (_imageSize.Width < _imageSize.Height)
				{
					//height must be scaled
					_logger.LogInfo(LogLevel.TRACE, "LoadBitmap  scaledHt = limitHeight = " + imgh.ToString());
					scaledHt = imgh;
					scaledWd = imgh * ((float)_imageSize.Width / (float)_imageSize.Height);
				}
				else
				{
					//width must be scaled
					_logger.LogInfo(LogLevel.TRACE, "LoadBitmap  scaledHt = limitWidth = " + imgw.ToString());
					scaledWd = imgw;
					scaledHt = (imgw) * ((float)_imageSize.Height / (float)_imageSize.Width);
				}

				if (scaledWd > limit.Width - 2 * horzBorder)
				{
					scaledHt = (limit.Width - 2 * horzBorder) * ((float)_imageSize.Height / (float)_imageSize.Width);
					scaledWd = limit.Width - 2 * horzBorder;
				}
				if (scaledHt > limit.Height - 2 * vertBorder)
				{
					scaledWd = (limit.Height - 2 * vertBorder) * ((float)_imageSize.Width / (float)_imageSize.Height);
					scaledHt = limit.Height - 2 * vertBorder;
				}

				// Because scaledWd and scaledHt already share the image's aspect ratio,
				// ResizeImage's cover rule gives this exact size, apart from float rounding.
				image = ResizeImage(image, (float)scaledWd, (float)scaledHt);
			}
			//code to create image format for photosize based on A4page margin points and resizing the pic if the wxh of pic is greater than marginPoint.
			IIppPhotoSize selectedSize = _ippPrintViewModel.PhotoSize;
			// For a fixed photo size, the image is shrunk to fit that size and centred on a white
			// page of imgw x imgh, but only when the box is taller than the photo.
			if (selectedSize != null && selectedSize.IppIdentifier.ToString() != "psFullPage")
			{
				// The photo size is converted with GetPhotoSize. If the box is not taller than the
				// result, the image is left as fit above.
				var orgImgSize = new RectSizeF(selectedSize.PhotoSize.Width, selectedSize.PhotoSize.Height);
				orgImgSize = GetPhotoSize(orgImgSize);
				if (imgh > orgImgSize.Height)
				{
					// ResizeImage covers its box, so it is given the photo size's box at the image's aspect.
					float fit = Math.Min(orgImgSize.Width / (float)_imageSize.Width, orgImgSize.Height / (float)_imageSize.Height);
					image = ResizeImage(image, fit * _imageSize.Width, fit * _imageSize.Height);
					image = CreateImageInPageSize(image, new RectSize((uint)imgw, (uint)imgh));
				}
			}
			//code to create image format for fullpage with media size used in Photo sizes.
			if (selectedSize != null && selectedSize.IppIdentifier.ToString() == "psFullPage")
				{
				// Full page: the image is scaled to cover the limit, then centred on a white imgw
				// x imgh canvas. Any part beyond that canvas is not drawn.
				image = ResizeImage(image, limit.Width, limit.Height);
					image = CreateImageInPageSize(image, new RectSize((uint)imgw, (uint)imgh));
				}
			// The view model's preview image and page index are set on every call, including
			// non-preview calls.
			_ippPrintViewModel.BmpImageSource = image;
			_ippPrintViewModel.CurrentPageNumber = 0;
		    if(!isPreview)
            {
				// Non-preview output is a PNG named "Saved_" plus the copied file's name, placed
				// in the view model's temp folder. The path is added to DeleteList before the file
				// is written.
				var filename = Path.GetFileName(IppCopiedFilePath);
				string directory = Path.GetDirectoryName(IppCopiedFilePath);
				var fileMgr = NSFileManager.DefaultManager;
				string rawFolderPath = _ippPrintViewModel.GetTempFolderPath();
				string toPrintFileName = "Saved_" + filename;
				string toSaveFullPath = Path.Combine(rawFolderPath, toPrintFileName);
				var dstUrl = new NSUrl(toSaveFullPath, false);
				_ippPrintViewModel.DeleteList.Add(toSaveFullPath);
				CGImageDestination dest = CGImageDestination.Create(dstUrl, UTType.PNG, 1);
				dest.AddImage(image.CGImage, null);
				dest.Close();
				SavedImageName = dstUrl.Path;
			}
			// The grayscale conversion runs after the PNG is written. The saved file therefore
			// holds the image as it was before conversion; only BmpImageSource receives the gray
			// version.
			if (_ippPrintViewModel.ColorMode.IppIdentifier.Equals("monochrome"))
			{
				image = ConvertToGrayScale(image);
				_ippPrintViewModel.BmpImageSource = image;
			}
			_logger.LogExit("LoadBitmap");
		}

		/// <summary>
		/// Layout for photo jobs on roll media. It works out the printable box and the margin,
		/// measures the image, and decides on rotation for auto and custom sizes. It then fits,
		/// crops or keeps the image, applies rotation, crop or resize, and positions the result.
		/// Preview output goes to BmpImageSource; print output is saved as a PNG.
		/// </summary>
		async Task LoadBitmapOnRoll(RectSize limit, bool asLandscape, bool rotateWithHolder, bool isPreview, bool isBorderless, bool isCropped = false, bool isRoll = false)
		{
			_logger.LogEnter("LoadBitmapOnRoll asLandscape = " + asLandscape.ToString() + " paper size is " + limit.ToString());
			int cropX = 0, cropY = 0, cropW = 0, cropH = 0;

			// pageLimit keeps the requested size. printLimit becomes the roll's printable area.
			RectSize pageLimit = limit;
			RectSize printLimit = limit;

			// this is the printable area of the roll only

			if (isRoll)
			{
				isCropped = false;
				// RollPrintableWidth is divided by 2.54 and floored, so 2032 becomes 800. The
				// height comes from RollHeight, except for "auto" sizes, which keep the limit
				// height and also replace limit itself. "custom" sizes also keep the limit height.
				var printableWidth = (uint)Math.Floor(_ippPrintViewModel.RollPrintableWidth / 2.54);
				printLimit = new RectSize(printableWidth, (uint)RollHeight);
				if (_ippPrintViewModel.MediaSize.IppIdentifier.Contains("auto"))
				{
					printLimit = new RectSize(printableWidth, limit.Height);
					limit = printLimit;
				}
				else if (_ippPrintViewModel.MediaSize.IppIdentifier.Contains("custom"))
				{
					var h = limit.Height;
					printLimit = new RectSize(printableWidth, h);
				}
			}
			// A single margin value, the largest media margin or 10 by default, is applied on
			// every side. Borderless printing sets it to 0.
			int contBorder = GetMargin();

			if (isBorderless)
				contBorder = 0;
			double imgw = (limit.Width - 2 * contBorder);
			double imgh = (limit.Height - 2 * contBorder);

			uint sourceImgWidth = 0, sourceImgHeight = 0;
			NSImage image = new NSImage(_storageFile.Path);
			// Pixel size is read the same way as in LoadBitmap. A failure leaves both source sizes
			// at 0.
			using (NSData tiffData = image.AsTiff())
			{
				try
				{
					var bitmap = NSBitmapImageRep.ImageRepFromData(tiffData) as NSBitmapImageRep;
					sourceImgWidth = _imageSize.Width = (uint)bitmap.PixelsWide;
					sourceImgHeight = _imageSize.Height = (uint)bitmap.PixelsHigh;
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			// For auto and custom sizes, rotation is set when the image and the printable box
			// differ in orientation. For example, a 3000x2000 image in an 800x1200 box rotates. A
			// square image or box never rotates. For other media, ShouldRotate keeps whatever
			// value it already had.
			if (_ippPrintViewModel.MediaSize.IppIdentifier.Contains("auto"))
			{
				isCropped = false;
				ShouldRotate = false;
				if (sourceImgWidth > sourceImgHeight && imgw < imgh)
				{
					ShouldRotate = true;
				}
				if (sourceImgHeight > sourceImgWidth && imgw > imgh)
				{
					ShouldRotate = true;
				}
			}
			else if (_ippPrintViewModel.MediaSize.IppIdentifier.Contains("custom"))
            {
				isCropped = false;
				ShouldRotate = false;
				if (sourceImgWidth > sourceImgHeight && imgw < imgh)
				{
					ShouldRotate = true;
				}
				if (sourceImgHeight > sourceImgWidth && imgw > imgh)
				{
					ShouldRotate = true;
				}
			}
			// Width and height are swapped here, before any fit maths, so that every later
			// calculation and ResizeImage already see the rotated dimensions.
			if(ShouldRotate)
            {
				var w = sourceImgWidth;
				sourceImgWidth = sourceImgHeight;
				sourceImgHeight = w;
				_imageSize.Width = sourceImgWidth;
				_imageSize.Height = sourceImgHeight;
			}


			// For auto sizes, the box keeps its full size and ResizeImage later scales the image
			// to cover it.
			if (!_ippPrintViewModel.MediaSize.IppIdentifier.Contains("auto"))
			{
				if ((imgw >= sourceImgWidth) && (imgh >= sourceImgHeight))
				{
					imgw = sourceImgWidth;
					imgh = sourceImgHeight;
					isCropped = false;
				}
				else if (isCropped)
				{
					if (imgw >= sourceImgWidth)
					{
						imgw = sourceImgWidth;
						cropX = 0;
						cropW = Convert.ToInt32(imgw);
					}
					else
					{
						// Centre crop. For example, a 3000-wide image in a 1000-wide box gives
						// cropX = 1500 - 500 = 1000 and cropW = 1000.
						cropX = Convert.ToInt32(sourceImgWidth / 2 - imgw / 2);
						cropW = Convert.ToInt32(imgw);
					}

					if (imgh >= sourceImgHeight)
					{
						imgh = sourceImgHeight;
						cropY = 0;
						cropH = Convert.ToInt32(imgh);
					}
					else
					{
						cropY = Convert.ToInt32(sourceImgHeight / 2 - imgh / 2);
						cropH = Convert.ToInt32(imgh);
					}
				}
				else
				{
					// Aspect-preserving fit within the box less the margin on each side. The logic
					// matches the fit step in LoadBitmap.
					double scaledWd = imgw;
					double scaledHt = imgh;
					//must be scaled
					//scale it down to fit in the <= direction
					if (sourceImgWidth < sourceImgHeight)
					{
						//height must be scaled
						_logger.LogInfo(LogLevel.TRACE, "LoadBitmapOnRoll  scaledHt = limitHeight = " + imgh.ToString());
						scaledHt = imgh;
						scaledWd = imgh * ((float)sourceImgWidth / (float)sourceImgHeight);
					}
					else
					{
						//width must be scaled
						_logger.LogInfo(LogLevel.TRACE, "LoadBitmapOnRoll  scaledHt = limitWidth = " + imgw.ToString());
						scaledWd = imgw;
						scaledHt = (imgw) * ((float)sourceImgHeight / (float)sourceImgWidth);
					}
					if (scaledWd > limit.Width - 2 * contBorder)
					{
						scaledHt = (limit.Width - 2 * contBorder) * ((float)sourceImgHeight / (float)sourceImgWidth);
						scaledWd = limit.Width - 2 * contBorder;
					}
					if (scaledHt > limit.Height - 2 * contBorder)
					{
						scaledWd = (limit.Height - 2 * contBorder) * ((float)sourceImgWidth / (float)sourceImgHeight);
						scaledHt = limit.Height - 2 * contBorder;
					}
					imgw = scaledWd;
					imgh = scaledHt;
				}
			}
            // The 90-degree rotation is applied to the pixels only now, after _imageSize was
            // swapped above.
            if (ShouldRotate)
			{
				image = RotateImage(image, 90);
			}

			if (isCropped)
			{
                image = CropImage(image, cropX, cropY, new CoreGraphics.CGRect(cropX, cropY, cropW, cropH));
			}
            else
            {
                image = ResizeImage(image, (float)imgw, (float)imgh);
            }
			// First, center the image in the area
			float pHeight = (float)image.Size.Height;
			float pWidth = (float)image.Size.Width;
			int centerY = (int)limit.Height;
			// The image is centred in the limit, with 0.05 added before the integer truncation.
			// Roll media pins both margins to contBorder. Without borderless, neither margin may
			// go below contBorder.
			int hMargin = (int)((limit.Width - pWidth + 0.05f) / 2);
			int vMargin = (int)((centerY - pHeight + 0.05f) / 2);
			if (isRoll)
			{
				hMargin = contBorder;
				vMargin = contBorder;
			}
			if(hMargin < contBorder && !isBorderless) hMargin = contBorder;
			if (vMargin < contBorder && !isBorderless) vMargin = contBorder;
			int destX = hMargin;
			int destX1 = (int)(((printLimit.Width - pageLimit.Width) + (pageLimit.Width / 2) - pWidth / 2) - hMargin / 2);
			int destY = (int)(printLimit.Height - pHeight - vMargin);
			// destY1 is the vertical position used when placing the image on a custom roll
			// preview.
			float destY1 = (int)printLimit.Height / 2 - pHeight / 2 + vMargin / 2; // center vertically
			if(isPreview)
            {
				if (IsGrayScale )
				{
					image = ConvertToGrayScale(image);
				}

				// Only custom sizes that are not auto are drawn onto a white canvas of the roll's
				// printable size for preview.
				if(_ippPrintViewModel.MediaSize.IppIdentifier.Contains("custom") && !_ippPrintViewModel.MediaSize.IppIdentifier.Contains("auto"))
                {
					image = PlaceImageOnRoll(image, (float)printLimit.Width,(float)printLimit.Height, destX, destY1);
				}
			}

			if (isPreview)
			{
				_ippPrintViewModel.BmpImageSource = image;
			}   
			if (!isPreview)
			{
				var filename = Path.GetFileName(IppCopiedFilePath);
				var directory = Path.GetDirectoryName(IppCopiedFilePath);
				var toPrintFileName = "Saved_" + filename;
				var fileMgr = NSFileManager.DefaultManager;
				string rawFolderPath = _ippPrintViewModel.GetTempFolderPath();
				string toSaveFullPath = Path.Combine(rawFolderPath, toPrintFileName);
				var dstUrl = new NSUrl(toSaveFullPath, false);
				CGImageDestination dest = CGImageDestination.Create(dstUrl, UTType.PNG, 1);
				_ippPrintViewModel.DeleteList.Add(toSaveFullPath);
				// For custom sizes, the saved PNG is first resized to cover half the page width
				// and height. ResizeImage leaves the image unchanged if that would enlarge it.
				if (_ippPrintViewModel.MediaSize.IppIdentifier.Contains("custom"))
				{
					var width = (int)pageLimit.Width / 2;
					var height = (int)pageLimit.Height / 2;
					var x = (int)width / 2;
					var wImage = (int)image.Size.Width / 2;
					var y = (int)height / 2;
					var hImage = (int)image.Size.Height / 2;
					image = ResizeImage(image, (float)width, (float)height);
					dest.AddImage(image.CGImage, null);
					dest.Close();
				}
				else
				{
					dest.AddImage(image.CGImage, null);
					dest.Close();
				}

				SavedImageName = dstUrl.Path;
			}
			_logger.LogExit("LoadBitmapOnRoll");
		}

		/// <summary>
		/// Converts each margin of the media entry whose source matches the last chosen source,
		/// using the same formula as LoadBitmap, and returns the largest of the four. It returns 10
		/// when MediaColReady is null or no entry matches.
		/// </summary>
		int GetMargin()
		{
			if (MediaColReady != null)
			{
				IMediaCollection selectedMediaCol = MediaColReady.Find(item => item.MediaSource == LastSavedSettings.LastPrintSettings.MediaSourceId);
				if (selectedMediaCol != null)
				{
					int dpi = MAX_PRINTDPI;
					int rightMargin = (int)(Math.Floor((selectedMediaCol.MediaRightMargin / 2540 * dpi + 500) / 100d));
					int leftMargin = (int)(Math.Floor((selectedMediaCol.MediaLeftMargin / 2540 * dpi + 500) / 100d));
					int topMargin = (int)(Math.Floor((selectedMediaCol.MediaTopMargin / 2540 * dpi + 500) / 100d));
					int bottomMargin = (int)(Math.Floor((selectedMediaCol.MediaBottomMargin / 2540 * dpi + 500) / 100d));

					int mwidth = Math.Max(rightMargin, leftMargin);
					int mheight = Math.Max(topMargin, bottomMargin);
					//return the max margin value
					return Math.Max(mwidth, mheight);
				}
			}
			else
			{
				return 10; //initial value in this implementation
			}
			return 10; //initial value in this implementation
		}

		/// <summary>
		/// Returns the given name without touching the file or using the angle.
		/// </summary>
		public async Task<string> RotateAndSaveImage(string fileFullname, int angle = 90)
		{
			await Task.Delay(0);
			return fileFullname;
		}

		/// <summary>
		/// Draws the image into an 8-bit device-gray bitmap with no alpha, sized to the image's
		/// point size, and wraps the result in a new NSImage of the same size.
		/// </summary>
		private NSImage ConvertToGrayScale(NSImage image)
		{
			Drawing.RectangleF imageRect = new Drawing.RectangleF(Drawing.PointF.Empty, (Drawing.SizeF)image.Size);
            using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceGray())
			{
				using (CGBitmapContext context = new CGBitmapContext(IntPtr.Zero, (int)imageRect.Width, (int)imageRect.Height, 8, 0, colorSpace, CGImageAlphaInfo.None))
				{
					context.DrawImage(imageRect, image.CGImage);
					using (CGImage monoImage = context.ToImage())
					{
						return new NSImage(monoImage, image.Size);
					}
				}
			}
		}

		/// <summary>
		/// Scales by the larger of the two ratios, so the result covers the box and matches it on
		/// at least one side. For example, 4000x3000 into 1000x1000 uses max(0.25, 0.333) and gives
		/// 1333x1000. A ratio above 1 returns the image untouched, so images are never enlarged.
		/// The ratios use _imageSize, not image.Size, and the new size is stored back into
		/// _imageSize.
		/// </summary>
		NSImage ResizeImage(NSImage image, float width, float height)
		{
			float percentX = Math.Max(width / (float)_imageSize.Width, height / (float)_imageSize.Height);
			if ( percentX >1 )
			{
				return image;
			}
			float destWidth = (float)(percentX * (float)_imageSize.Width);
			float destHeight = (float)(percentX * (float)_imageSize.Height);
			CGRect destinationRect = new CGRect(0, 0, destWidth, destHeight);
			var destinationImage = new NSImage(new CGSize(destWidth, destHeight));
			destinationImage.LockFocus();
			image.DrawInRect(destinationRect, CGRect.Empty, NSCompositingOperation.SourceOver, 1.0f);
			// resample from a hi-res CGImage to a lo-def NSImage
			destinationImage.UnlockFocus();
			_imageSize.Width = (uint)destWidth;
			_imageSize.Height = (uint)destHeight;
			return destinationImage;
		}

		/// <summary>
		/// Draws the rect region of the source into a new canvas the size of rect, at position (x,
		/// y) within that canvas.
		/// </summary>
		NSImage CropImage(NSImage image,int x,int y, CGRect rect)
		{
			var destinationImage = new NSImage(rect.Size);
			destinationImage.LockFocus();
			image.Draw(new CGRect(x, y, rect.Width, rect.Height), rect, NSCompositingOperation.SourceOver, 1);
			destinationImage.UnlockFocus();
			return destinationImage;
		}

		/// <summary>
		/// Makes a white canvas equal to the bitmap's pixel size plus borderWidth on every side,
		/// then centres the image on it at its point size.
		/// </summary>
		NSImage AddImageBorder(NSImage image, float borderWidth)
		{
			NSImage destinationImage = null;
			using (NSData tiffData = image.AsTiff())
			{
				var bitmap = NSBitmapImageRep.ImageRepFromData(tiffData) as NSBitmapImageRep;
				var destinationRect = new CGSize(bitmap.PixelsWide + (borderWidth * 2), bitmap.PixelsHigh + (borderWidth * 2));
				destinationImage = new NSImage(destinationRect);
				destinationImage.LockFocus();
				NSColor.White.SetFill();
				NSBezierPath.FillRect(new CGRect(0, 0, destinationRect.Width, destinationRect.Height));
				CGRect rect = CGRect.Empty;
				rect.Height = image.Size.Height;
				rect.Width = image.Size.Width;
				rect.X = (destinationImage.Size.Width / 2) - (rect.Width / 2);
				rect.Y = (destinationImage.Size.Height / 2) - (rect.Height / 2);
				image.DrawInRect(rect, CGRect.Empty,NSCompositingOperation.SourceAtop, 1.0f);
				// resample from a hi-res CGImage to a lo-def NSImage
				destinationImage.UnlockFocus();
			}
			return destinationImage;
		}
		/// <summary>
		/// Place the image on top Left or Top Middle of the Roll provided in preview.
		/// when the media type selected is custom
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		NSImage PlaceImageOnRoll(NSImage image, float rollWidth,float rollHeight, double x=0, double y=0)
		{
			NSImage destinationImage = null;
			using (NSData tiffData = image.AsTiff())
			{
				var bitmap = NSBitmapImageRep.ImageRepFromData(tiffData) as NSBitmapImageRep;
				var destinationRect = new CGSize(rollWidth, rollHeight);
				destinationImage = new NSImage(destinationRect);
				destinationImage.LockFocus();
				NSColor.White.SetFill();
				NSBezierPath.FillRect(new CGRect(0, 0, destinationRect.Width, destinationRect.Height));
				CGRect rect = CGRect.Empty;
				rect.Height = image.Size.Height;
				rect.Width = image.Size.Width;
				rect.X = (nfloat)x;
				rect.Y = (nfloat)y;
				image.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.SourceAtop, 1.0f);
				// resample from a hi-res CGImage to a lo-def NSImage
				destinationImage.UnlockFocus();
			}
			return destinationImage;
		}

		/// <summary>
		/// Fills a white canvas of the given size and centres the image on it. The drawn rectangle
		/// takes its size from _imageSize, so this must follow the ResizeImage call that produced
		/// the image.
		/// </summary>
		NSImage CreateImageInPageSize(NSImage image, RectSize limit)
		{
			var destinationRect = new CGSize(limit.Width, limit.Height);
			var destinationImage = new NSImage(destinationRect);
			destinationImage.LockFocus();
			NSColor.White.SetFill();
			NSBezierPath.FillRect(new CGRect(0, 0, destinationRect.Width, destinationRect.Height));
			CGRect rect = CGRect.Empty;
			rect.Height = _imageSize.Height;
			rect.Width = _imageSize.Width;
			rect.X = (limit.Width / 2) - (rect.Width / 2);
			rect.Y = (limit.Height / 2) - (rect.Height / 2);
			image.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.Copy, 1.0f);
			// resample from a hi-res CGImage to a lo-def NSImage
			destinationImage.UnlockFocus();
			return destinationImage;
		}

		/// <summary>
		/// Rotate the image only by 90 (to support print orientation)
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		NSImage RotateImage(NSImage image, int angle)
		{
			angle = angle % 360;
			if (angle == 0)
				return image;

			var sourceSize = image.Size;
			var srcBounds = new CGRect(0, 0, image.Size.Width, image.Size.Height);
			
			// 1 - Figure out how big the destination rectangle will be
			Foundation.NSAffineTransform trans = new NSAffineTransform();
			trans.RotateByDegrees(angle);
			var srcPath = NSBezierPath.FromRect(srcBounds);
			srcPath.TransformUsingAffineTransform(trans);
			var rotatedBounds = new CGRect(0, 0, srcPath.Bounds.Size.Width, srcPath.Bounds.Size.Height); // get the 'box' rect size for the rotated image

			//2 - Create a new NSImage the right size to fit the rotated image
			NSImage rotatedImage = new NSImage(rotatedBounds.Size);

			//3 - Move the source bounds into position so the center of the image will be drawn returned to the proper position.
			srcBounds.X = rotatedBounds.X + ((rotatedBounds.Width - srcBounds.Width) / 2f);
			srcBounds.Y = rotatedBounds.Y + ((rotatedBounds.Height - srcBounds.Height) / 2f);

			//4 - Create the appropriate transform to rotate about the center of the new image.
			trans = new NSAffineTransform();
			trans.Translate(rotatedBounds.Width / 2f, rotatedBounds.Height / 2f);
			trans.RotateByDegrees(angle);
			trans.Translate(-rotatedBounds.Width / 2f, -rotatedBounds.Height / 2f);

			//5 - Draw the image in the new rect with the rotation transform applied
			rotatedImage.LockFocus();
			trans.Concat();
			image.Draw(srcBounds, CGRect.Empty, NSCompositingOperation.Copy, 1.0f);
			rotatedImage.UnlockFocus();
			return rotatedImage;
		}

		/// <summary>
		/// Scales to a height of 200 points and keeps the aspect ratio. For example, 400x300
		/// becomes about 266.7x200.
		/// </summary>
		NSImage ReduceImage(NSImage image)
		{
			nfloat destinationHeight = 200; // just a value we are using here
			var sourceSize = image.Size;
			var destinationSize = new CGSize(destinationHeight * sourceSize.Width / sourceSize.Height, destinationHeight);
			var reducedImage = new NSImage(destinationSize);
			reducedImage.LockFocus();
			image.DrawInRect(new CGRect(0, 0, destinationSize.Width, destinationSize.Height), CGRect.Empty, NSCompositingOperation.Copy, 1.0f);
			reducedImage.UnlockFocus();
			return reducedImage;
		}

		/// <summary>
		/// Returns newname and performs no copy.
		/// </summary>
		async Task<string> CopyToJpg(IHPFile storageFile, string newname)
		{
			return newname;
		}

		/// <summary>
		/// Only the managed path clears state. It drops references and resets paths and names,
		/// after which ToString would fail.
		/// </summary>
		internal void Dispose(bool freeManagedObjectsAlso)
		{
			if (freeManagedObjectsAlso)
			{
				_image = null;
				_writeableImage = null;
				_storageFile = null;
				_writeableImageSize = new RectSize(0, 0);
				_imagePath = string.Empty;
				_displayName = string.Empty;
			}
		}

		/// <summary>
		/// Clears managed state and suppresses the finalizer, which would otherwise run
		/// Dispose(false) for nothing.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        /// <summary>
        /// This RectSize overload also completes at once with false.
        /// </summary>
        public Task<bool> GenerateImage(RectSize limit, bool rotateWithHolder, bool isPreview = false, bool isCropped = false)
        {
            return Task.FromResult(false);
        }

		public string DisplayName
		{
			get { return _displayName; }
			set { SetProperty(ref _displayName, value); }
		}

		public string ImagePath
		{
			get { return _imagePath; }
			set { SetProperty(ref _imagePath, value); }
		}

		public RectSize BitmapImageSize
		{
			get { return _bmpImageSize; }
			set { SetProperty(ref _bmpImageSize, value); }
		}

		/// <summary>
		/// RollHeight supplies the roll printable height in LoadBitmapOnRoll and the roll size for
		/// document jobs in GetMediaSize.
		/// </summary>
		public int RollHeight{ get; set; }
		public bool IsRoll { get; set; }  = false;
		public bool IsGrayScale { get; set; } = false;

		public RectSize WriteableImagePixelSize
		{
			// The getter recomputes the size from _writeableImage on every read, replacing
			// whatever the setter stored. It is 0x0 when there is no writeable image.
			get
			{
				_writeableImageSize = new RectSize(0, 0);
				if (_writeableImage != null)
				{
					_writeableImageSize = new RectSize(
									(uint)_writeableImage.Size.Width,
					                (uint)_writeableImage.Size.Height);
				}
				return _writeableImageSize;
			}
			set { SetProperty(ref _writeableImageSize, value); }
		}

		public List<IMediaCollection> MediaColReady { get; set; }

		public RectSize PaperSize
		{
			get { return _paperSize; }
			set { SetProperty(ref _paperSize, value); }
		}


		public RectSize Margins
		{
			get { return _margins; }
			set { SetProperty(ref _margins, value); }
		}

		public bool ShouldRotate { get; set; } = false;

		public bool Redraw { get; set; }

		/// <summary>
		/// Compares the file name's extension, lower-cased, against the list using Contains. For
		/// example, "JPG" passes and "png" passes.
		/// </summary>
		private bool IsSupportedImageExtension()
		{
			string[] supportedExtensions = new string[4] { "jpg", "jpeg", "png", "bmp" };

			var objcString = new NSString(_storageFile.Name);
			var ext = objcString.PathExtension.ToString();

			return supportedExtensions.Any(x => ext.ToLower().Contains(x));
		}

		/// <summary>
		/// Main entry point. A zero-width limit is replaced with the saved media size, swapped for
		/// landscape except on roll. The image is rebuilt when there is no writeable image, when
		/// its size differs, when Redraw is set, or on any non-preview call; otherwise the current
		/// one is reused.
		/// </summary>
		public async Task GenerateWritableImage(RectSize limit, bool asLandscape, bool rotateWithHolder,bool bPreview = false, bool isCropped = false)
		{
			_logger.LogEnter("PrintIppItem::GenerateWritableImage RectSize - " + limit?.ToString() + " path = " + ImagePath + "preview = " + bPreview);
			if (limit.Width < double.Epsilon)
			{
				_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::GenerateWritableImage limit is empty, so get media RectSize ");
				var newsize = GetMediaSize(LastSavedSettings);
				// If no media size can be found, the zero-width limit is passed on unchanged.
				if (newsize.Width > double.Epsilon)
				{
					uint w = newsize.Width;
					uint h = newsize.Height;
					if (asLandscape && !IsRoll)
					{
						Swap(ref w, ref h);
					}
					limit = new RectSize(w, h);
				}
			}
			_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::GenerateWritableImage new limit is " + limit?.ToString());
			bool createImage = false;
			if (WriteableImage != null)
			{
				if ((Math.Abs(WriteableImagePixelSize.Width - limit.Width) > double.Epsilon) ||
				   (Math.Abs(WriteableImagePixelSize.Height - limit.Height) > double.Epsilon))
				{
					_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::GenerateWritableImage orientation changed, create new one");
					createImage = true;
				}
			}
			else
			{
				_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::GenerateWritableImage no previous image, create new one");
				createImage = true;
			}
			if(Redraw || createImage || !bPreview)
            {
				_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::Create New WriteableImage RectSize - " + limit?.ToString() + " path = " + ImagePath);
				bool b = false;
				if (LastSavedSettings.LastPrintSettings != null)
					b = LastSavedSettings.LastPrintSettings.BorderLessEnabled;
				// The isCropped argument is always replaced by the saved FitPage setting, so only
				// "crop" turns cropping on.
				isCropped = LastSavedSettings.LastPrintSettings.FitPage == "crop";
				if (IsRoll && JobType == PrintingJobType.Photo)
				{
					await LoadBitmapOnRoll(limit, asLandscape, rotateWithHolder, bPreview, b, isCropped,IsRoll);
				}
				else
				{
					await LoadBitmap(limit, asLandscape, rotateWithHolder, bPreview, b, isCropped,IsRoll);
				}
				// A full collection runs after each rebuild to release the large intermediate
				// images.
				System.GC.Collect();
			}
            else
            {
				_logger.LogInfo(LogLevel.DEBUG, "PrintIppItem::reuse WriteableImage RectSize - " + limit?.ToString() + " path = " + ImagePath);
			}
		}

		/// <summary>
		/// Roll document jobs use the view model's printable width and RollHeight as given, with no
		/// 2.54 conversion. Otherwise the saved media size id is looked up, falling back to US
		/// letter when no print settings exist. A null settings object returns 0x0.
		/// </summary>
		private RectSize GetMediaSize(ILastSelectedSettings lastSettings)
		{
			if (lastSettings != null)
			{
				if (_ippPrintViewModel.MediaSource != null && _ippPrintViewModel.MediaSource.IppIdentifier.Contains("roll")
					&& JobType == PrintingJobType.Document)
				{
					return new RectSize((uint)_ippPrintViewModel.RollPrintableWidth, (uint)RollHeight);
				}
				string selectedMediaSizeId = lastSettings.LastPrintSettings != null ? lastSettings.LastPrintSettings.MediaSizeId : "na_letter_8.5x11in";
				var selected = _ippPrintViewModel.GetMediaSize(selectedMediaSizeId);
				return new RectSize((uint)selected.Width, (uint)selected.Height);
			}
			return new RectSize(0, 0);
		}
		private static void Swap<T>(ref T v1, ref T v2)
		{
			T vTemp = v1;
			v1 = v2;
			v2 = vTemp;
		}

        /// <summary>
        /// The setter raises a change notice for JobType on every assignment, even when the value
        /// is the same.
        /// </summary>
        public PrintingJobType JobType { get => _jobType; 
			set { 
				_jobType = value; 
				OnPropertyChanged("JobType"); 
			} 
		}
        public uint PageCount { get; set; }
        public IPrintImageItem PrintImageItem { get ; set ; }

        /// <summary>
        /// Completes at once with false for any page.
        /// </summary>
        public Task<bool> RenderIppPage(uint pageNumber, RectSize limit)
        {
            return Task.FromResult(false);
        }

        public ILastSelectedSettings LastSavedSettings { get ; set ; }
		public string IppCopiedFilePath { get; set; }
		public string SavedImageName { get; set; }
    }
}
