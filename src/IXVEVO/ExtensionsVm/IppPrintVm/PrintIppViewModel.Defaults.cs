/*
 * Builds the print view model's option lists from the printer's reported capabilities and picks a
 * starting value for each one. It also writes the user's current choices back to persisted
 * settings, converts roll and media dimensions, and holds page-count and current-page state for
 * the print flow. SetDefaults fills every collection through its mapping helper and then chooses a
 * selection for each. The usual order of preference is the printer's own default, then
 * CustomPrintArguments where it applies, then the last saved setting, then the first entry in the
 * list. SaveSettings copies the selections back into LastSavedSettings and stores them under keys
 * chosen by the job type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    public partial class PrintIppViewModel : BindableBase
    {
       
  
        /// <summary>
        /// gets the rollwidth for the specified roll type datails printing 
        /// </summary>
        /// <param name="mediaColReady"></param>
        /// <returns></returns>
        private int GetRollWidth(List<IMediaCollection> mediaColReady)
        {
            if (mediaColReady != null)
            {
                int totalRollWidth = 0;

                foreach (var mediaCol in mediaColReady)
                {
                    if (mediaCol.MediaSource.Contains("roll"))
                    {
                        int rollBaseWidth = 0;

                        // xDim can exceed the int range, so larger values are clamped to
                        // Int32.MaxValue - 1 before the cast instead of overflowing.
                        if (mediaCol.Media.xDim > Int32.MaxValue)
                        {
                            rollBaseWidth = Int32.MaxValue - 1;
                        }
                        else
                        {
                            rollBaseWidth = (Int32)mediaCol.Media.xDim;
                        }

                        // Both margins are subtracted from the raw width before dividing, so
                        // margins are taken in the same units as xDim.
                        RollPrintableWidth = (rollBaseWidth - (mediaCol.MediaLeftMargin + mediaCol.MediaRightMargin)) / 10;
                        totalRollWidth = rollBaseWidth / 10;
                        RollWidthDictionary.Add(mediaCol.MediaSource, rollBaseWidth / 10);
                        RollPrintableWidthDictionary.Add(mediaCol.MediaSource, RollPrintableWidth);
                    }
                }
                return totalRollWidth;
            }

            return 0;
        }

        /// <summary>
        /// The copy count is always written. Each ID is written only when its selection is
        /// non-null, so a missing selection keeps whatever value was saved before.
        /// </summary>
        public async Task SaveSettings()
        {
            _logger.LogEnter();
            LastSavedSettings.LastPrintSettings.Copies = NumberOfCopies;
            if (MediaSize != null)
                LastSavedSettings.LastPrintSettings.MediaSizeId = MediaSize.IppIdentifier;
            if (MediaType != null)
                LastSavedSettings.LastPrintSettings.MediaTypeId = MediaType.IppIdentifier;
            if (MediaSource != null)
                LastSavedSettings.LastPrintSettings.MediaSourceId = MediaSource.IppIdentifier;
            if (PrintQuality != null)
                LastSavedSettings.LastPrintSettings.PrintQualityId = PrintQuality.PrintQualityEnum;
            if (ColorMode != null)
                LastSavedSettings.LastPrintSettings.ColorModeId = ColorMode.IppIdentifier;

            LastSavedSettings.LastPrintJobType = JobType;
            // The job type is saved first. The print settings are then saved under a job-specific
            // key, so document and photo jobs each keep their own last settings.
            await LastSavedSettings.SaveLastSettings("PrintingJobType");
            _logger.LogInfo(LogLevel.Debug, "SaveSettings _printSettings:" + LastSavedSettings.LastPrintSettings.ToString());
            // Only Document goes to the PDF key; every other job type is stored as a photo
            // setting.
            if (JobType == PrintingJobType.Document)
            {
                await LastSavedSettings.SaveLastSettings("PrintSettingsPdf");
            }
            else
            {
                await LastSavedSettings.SaveLastSettings("PrintSettingsPhoto");
            }

            _logger.LogExit();

        }

        /// <summary>
        /// Returns true only when both LastSavedSettings and its LastPrintSettings are present.
        /// Otherwise the collections may be built but no selection is made. Collections that come
        /// from capabilities are built only when LastPrinterCapabilites exists. The remaining
        /// collections come from fixed mappings and are always rebuilt.
        /// </summary>
        private async Task<bool> SetDefaults()
        {
            _logger.LogEnter();
            var success = false;
            if (LastSavedSettings != null)
            {
                if (LastSavedSettings.LastPrinterCapabilites != null)
                {
                    _supportedMediaSizes.CreateCollection(MediaSizeCollection, LastSavedSettings?.LastPrinterCapabilites?.MediaSizesSupported);
                    _supportedMediaSizes.CreateCollection(DefaultMediaSizeCollection, LastSavedSettings?.LastPrinterCapabilites?.MediaSizesSupported);
                    _supportedMediaTypes.CreateCollection(MediaTypeCollection, LastSavedSettings?.LastPrinterCapabilites?.MediaTypesSupported);
                    // Media sources also receive MediaColReady, so the source list reflects the
                    // media currently loaded as well as the supported sources.
                    _supportedMediaSources.CreateCollection(MediaSourceCollection, LastSavedSettings?.LastPrinterCapabilites?.MediaSourcesSupported,MediaColReady);
                }

                _supportedPhotoSizes.CreateCollection(PhotoSizeCollection);
                _printQualityMapping.CreateCollection(PrintQualityCollection);
                _colorModeMapping.CreateCollection(ColorModeCollection);
                _orientationMapping.CreateCollection(OrientationCollection);
                _borderLessModeMapping.CreateCollection(BorderLessOptionCollection);
                _privatePickupMapping.CreateCollection(PrivatePickupOptionCollection, RemotePrintHelper.CurrentDevice);

                // The supported duplex modes are read from the first input bin of the claimed
                // printer settings.
                var duplexOptions = _claimedPrinterSettings?.print_supported_settings?.input_bins.input_bin[0].plex_supported.plex;
                _duplexPrintingMapping.CreateCollection(DuplexPrintingCollection, duplexOptions);

                _rangePrintingMapping.CreateCollection(RangePrintingCollection);
                _fitPageMapping.CreateCollection(FitPageCollection);

                if (LastSavedSettings.LastPrintSettings != null)
                {
                    //// Media Size
                    if (MediaSizeCollection.Count > 0)
                    {
                        // The printer's default media size name takes priority. When it is null or
                        // empty, the last saved size ID is used. When neither matches any entry,
                        // the first size in the collection is selected.
                        var defaultMediaSize = _claimedPrinterSettings?.print_default_settings?.input_bins?.input_bin_default?.default_media_combination.media_size_name;
                        if (string.IsNullOrEmpty(defaultMediaSize))
                        {
                            defaultMediaSize = LastSavedSettings.LastPrintSettings.MediaSizeId;
                        }

                        var defaultMediaSizes = MediaSizeCollection.Where(t => t.IppIdentifier.Equals(defaultMediaSize));

                        MediaSize = defaultMediaSizes.DefaultIfEmpty(MediaSizeCollection.First()).FirstOrDefault();
                        _logger.LogInfo(LogLevel.Info, "MediaSize - " + MediaSize?.IppIdentifier);
                    }

                    // Privatepickup
                    if (PrivatePickupOptionCollection.Count > 0)
                    {
                        // A null device or null flag counts as false. When cloud pull is already
                        // enabled, the option is shown but cannot be changed, with the first entry
                        // selected.
                        if ((RemotePrintHelper.CurrentDevice?.IsCloudPullSupported ?? false) && true == RemotePrintHelper.CurrentDevice?.IsCloudPullEnabled)
                        {
                            PrivatePickupOptionAvailable = true;
                            PrivatePickupOptionEnable = false;
                            PrivatePickupOption = PrivatePickupOptionCollection[0];
                        }
                        else
                        {
                            // When cloud pull is supported and settable but not enabled, the
                            // option is shown and can be changed by the user.
                            if ((RemotePrintHelper.CurrentDevice?.IsCloudPullSupported ?? false) && true == RemotePrintHelper.CurrentDevice?.IsCloudPullSettable)
                            {
                                PrivatePickupOptionAvailable = true;
                                PrivatePickupOptionEnable = true;
                                PrivatePickupOption = PrivatePickupOptionCollection[0];
                            }
                            else
                            {
                                // The current PrivatePickupOption is left unchanged here; only the
                                // availability flags are cleared.
                                PrivatePickupOptionAvailable = false;
                                PrivatePickupOptionEnable = false;
                                
                            }
                        }
                    }
                    else
                    {
                        PrivatePickupOptionAvailable = false;
                        PrivatePickupOptionEnable = false;
                    }

                    // Photo Size
                    if (PhotoSizeCollection.Count > 0)
                    {
                        PhotoSize = PhotoSizeCollection.First();
                        _logger.LogInfo(LogLevel.Info, "PhotoSize - " + PhotoSize.IppIdentifier);
                    }

                    //// Media Types
                    if (MediaTypeCollection.Count > 0)
                    {
                        // The same fallback as media size applies here, but the value comes from
                        // the media_size_type field of the default media combination.
                        var defaultMediaType = _claimedPrinterSettings?.print_default_settings?.input_bins?.input_bin_default?.default_media_combination.media_size_type;
                        if (string.IsNullOrEmpty(defaultMediaType))
                        {
                            defaultMediaType = LastSavedSettings.LastPrintSettings.MediaTypeId;
                        }

                        var defaultMediaTypes = MediaTypeCollection.Where(t => t.IppIdentifier.Equals(defaultMediaType));
                        MediaType = defaultMediaTypes.DefaultIfEmpty(MediaTypeCollection.First()).FirstOrDefault();
                        // A change is raised for MediaTypesAvailable because the collection was
                        // rebuilt above and anything bound to it must re-evaluate.
                        OnPropertyChanged("MediaTypesAvailable");
                        _logger.LogInfo(LogLevel.Info, "MediaType - " + MediaType?.IppIdentifier);
                    }

                    //// Media Sources (Input Trays)
                    if (MediaSourceCollection.Count > 0)
                    {
                        // The tray choice ignores saved settings. It prefers "auto", then "main",
                        // and otherwise uses the first source.
                        var defaultMediaSources = MediaSourceCollection.Where(t => t.IppIdentifier.Equals("auto"));
                        if (!defaultMediaSources.Any())
                        {
                            defaultMediaSources = MediaSourceCollection.Where(t => t.IppIdentifier.Equals("main"));
                        }
                        MediaSource = defaultMediaSources.DefaultIfEmpty(MediaSourceCollection.First()).FirstOrDefault();
                        _logger.LogInfo(LogLevel.Info, "MediaSource - " + MediaSource?.IppIdentifier);
                    }

                    if (PrintQualityCollection.Count > 0)
                    {

                        IIppPrintQuality defaultQuality = null;
                        // A saved match only records a candidate. The first entry that equals the
                        // printer default wins and ends the loop. An unknown or missing printer
                        // default counts as Normal, so the saved quality is used only when no
                        // entry is Normal or the printer default. Example: with [Draft, Normal,
                        // High], saved High and no printer default, Normal matches at index 1 and
                        // is selected, and High is never reached.
                        foreach (var pq in PrintQualityCollection)
                        {
                            if (pq.PrintQualityEnum == LastSavedSettings.LastPrintSettings.PrintQualityId)
                                defaultQuality = pq;
                            //default settings from the printer capability
                            PrintQualitySupported printQualitySupported = PrintQualitySupported.Normal;
                            // This reads the printer's default through RemotePrintHelper, whereas
                            // the other options read it from _claimedPrinterSettings.
                            string quality = RemotePrintHelper?.RemotePrinter?.claimedPrinterSettings?.print_default_settings?.print_quality_default;
                            if (quality != null)
                            {
                                switch (quality)
                                {
                                    case "normal":
                                        printQualitySupported = PrintQualitySupported.Normal;
                                        break;
                                    case "draft":
                                        printQualitySupported = PrintQualitySupported.Draft;
                                        break;
                                    case "high":
                                        printQualitySupported = PrintQualitySupported.High;
                                        break;
                                }
                            }
                           
                            if (pq.PrintQualityEnum == printQualitySupported)
                            {
                                defaultQuality = pq;
                                break;
                            }
                        }
                        // When no candidate was found, defaultQuality is null, nothing matches, and
                        // the first quality is used.
                        var defaultPrintQuality = PrintQualityCollection.Where(t => t.Equals(defaultQuality));
                        PrintQuality = defaultPrintQuality.DefaultIfEmpty(PrintQualityCollection.First()).FirstOrDefault();
                        _logger.LogInfo(LogLevel.Info, "PrintQuality - " + PrintQuality?.LocalizedName);
                    }

                    if (ColorModeCollection.Count > 0)
                    {
                        // default(IIppColorMode) is null for an interface type. The loop keeps the
                        // last entry that matches the saved ID, unless an entry matches the
                        // printer or custom default first.
                        IIppColorMode defaultColorMode = default(IIppColorMode);
                        foreach (var cm in ColorModeCollection)
                        {
                            if (cm.IppIdentifier == LastSavedSettings.LastPrintSettings.ColorModeId)
                                defaultColorMode = cm;

                            //default settings from the printer capability
                            var job = _claimedPrinterSettings?.print_default_settings?.color_default;
                            // Whenever CustomPrintArguments exists, its Color replaces the printer
                            // default, even when that Color is null.
                            if(CustomPrintArguments != null )
                            {
                                job = CustomPrintArguments.Color;
                            }
                            if (cm.IppIdentifier == job)
                            {
                                defaultColorMode = cm;
                                break;
                            }
                        }
                        var defaultColorModes = ColorModeCollection.Where(t => t.Equals(defaultColorMode));
                        ColorMode = defaultColorModes.DefaultIfEmpty(ColorModeCollection.First()).FirstOrDefault();
                        _logger.LogInfo(LogLevel.Info, "ColorMode - " + ColorMode?.IppIdentifier);
                    }

                    //// Orientation
                    if (OrientationCollection.Count > 0)
                    {
                        Orientation = OrientationCollection.First();
                        _logger.LogInfo(LogLevel.Info, "Orientation - " + Orientation?.IppIdentifier);
                    }

                    /// Borderless
                    if (BorderLessOptionCollection.Count > 0)
                    {
                        BorderLessMode = BorderLessOptionCollection.First();

                        _logger.LogInfo(LogLevel.Info, "(BorderLessOption - " + BorderLessMode?.IppIdentifier);
                    }

                    //// Double Sided
                    if (DuplexPrintingCollection.Count > 0)
                    {
                        // SingleOptionInDuplex marks whether exactly one duplex mode is offered.
                        if (DuplexPrintingCollection.Count == 1)
                        {
                            SingleOptionInDuplex = true;
                        }
                        else if (DuplexPrintingCollection.Count > 1)
                        {
                            SingleOptionInDuplex = false;
                        }

                        var dplxDefault = _claimedPrinterSettings?.print_default_settings?.input_bins?.input_bin_default?.plex_default;

                        // As with color, custom arguments override the printer's default plex
                        // value whenever they are present.
                        if (CustomPrintArguments != null)
                        {
                            dplxDefault = CustomPrintArguments.Duplex;
                        }

                        IIppDuplexPrinting defaultDuplexPrinting = null;
                        foreach (var dp in DuplexPrintingCollection)
                        {
                            if (dp.IppIdentifier == LastSavedSettings.LastPrintSettings.DuplexPrinting)
                                defaultDuplexPrinting = dp;
                            if (dp.IppIdentifier == dplxDefault)
                            {
                                defaultDuplexPrinting = dp;
                                break;
                            }
                        }

                        // A saved duplex choice counts only when some default exists. If
                        // dplxDefault is null, the first option is always used, whatever was saved
                        // last time.
                        if (dplxDefault != null)
                        {
                            // defaultDuplexPrinting holds either the entry matching the default or
                            // the last entry matching the saved setting. It is null if neither
                            // matched, and then the first option is used.
                            DuplexPrinting = defaultDuplexPrinting ?? DuplexPrintingCollection.First();
                        }
                        else
                        {
                            DuplexPrinting = DuplexPrintingCollection.First();
                        }
                        _logger.LogInfo(LogLevel.Info, "DuplexPrinting - " + DuplexPrinting?.IppIdentifier);
                    }

                    //// Range Printing
                    if (RangePrintingCollection.Count > 0)
                    {
                        RangePrinting = RangePrintingCollection.First();
                        _logger.LogInfo(LogLevel.Info, "RangePrinting - " + RangePrinting?.IppIdentifier);
                    }

                    //// Fit Page                    
                    if (FitPageCollection.Count > 0)
                    {
                        FitPage = FitPageCollection.First();
                        _logger.LogInfo(LogLevel.Info, "FitPage - " + FitPage?.IppIdentifier);
                    }

                    //// Number of Copies
                    ushort numCopies = Convert.ToUInt16(_claimedPrinterSettings?.print_default_settings?.copies_default); 
                    // Custom copy counts are capped at 99 before the conversion. Example:
                    // NoOfCopies 150 becomes 99.
                    if(CustomPrintArguments != null)
                    {
                        uint copies = CustomPrintArguments.NoOfCopies;
                        if(copies > 99)
                        {
                            copies = 99;
                        }
                        numCopies = Convert.ToUInt16(copies);
                    }                    

                    NumberOfCopies = numCopies;
                    // A zero count, whether from the printer default or from custom arguments, is
                    // raised to 1 so a job always prints at least one copy.
                    if (NumberOfCopies == 0)
                        NumberOfCopies++;
                    // The text form is updated as well so the displayed count matches the numeric
                    // property.
                    NumberOfCopiesText = NumberOfCopies.ToString();
                    _logger.LogInfo(LogLevel.Info, "NumberOfCopies - " + NumberOfCopies);
                    success = true;
                }

                // This await runs only when LastSavedSettings exists; otherwise the method
                // completes synchronously.
                await Task.Delay(1);
            }
            _logger.LogExit();
            return success;
        }

        /// <summary>
        /// Looks up the media size by ID and scales each side down by 10, rounding halves up. (x +
        /// 5) / 10 is floored, so 2159 gives floor(216.4) = 216 and 2795 gives floor(280.0) = 280.
        /// </summary>
        public RectSizeF GetMediaSize(string mediaSizeId)
        {
            var mediaSize = _supportedMediaSizes.GetMediaSize(mediaSizeId);
            double roundedWidth = Math.Floor((mediaSize.Width + 5) / 10);
            double roundedHeight = Math.Floor((mediaSize.Height + 5) / 10);
            return new RectSizeF((int)roundedWidth, (int)roundedHeight);
        }

        /// <summary>
        /// NumberOfPages
        /// </summary>
        public int NumberOfPages
        {
            get { return _numberOfPages; }
            // The setter raises the change notification on every assignment, even when the value
            // is unchanged.
            set
            {
                _numberOfPages = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// NumberOfPagesInMultiPageDocument
        /// </summary>
        public int NumberOfPagesInMultiPageDocument
        {
            get { return _numberOfPagesInPdf; }
            // The value is stored in _numberOfPagesInPdf and a notification is raised on every
            // set.
            set
            {
                _numberOfPagesInPdf = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CurrentPageNumber
        /// </summary>
        public int CurrentPageNumber { get; set; }

        /// <summary>
        /// ScalingType
        /// </summary>
        public PrintServiceScaling ScalingType { get; set; }

        /// <summary>
        /// PaperSize
        /// </summary>
        public PrintMediaSize PaperSize { get; set; }

        /// <summary>
        /// Setting a non-null value simply replaces the current description. Setting null first
        /// moves any existing description into _savePageDescription.
        /// </summary>
        public IPageDescription CurrentPageDescription
        {
            get
            {
                return _currentPageDescription;
            }
            set
            {
                if (value == null)
                {
                    // had to save current page when set null, so when got back from print page, still count the 
                    // printed page even if didn't go through preview process
                    if (_currentPageDescription != null)
                    {
                        _savePageDescription = _currentPageDescription;
                        _logger.LogInfo(LogLevel.Info, "_savePageDescription is " + _currentPageDescription?.ToString());
                    }
                }

                // The assignment happens after the stash so the previous description is not lost.
                // The notification is raised for null values too.
                _currentPageDescription = value;
                OnPropertyChanged();
            }
        }

    }

}
