/*
 * Holds the print-settings state that the print screen binds to: option lists for each picker, the
 * current selections, button visibility flags, custom-size texts and status messages, each raising
 * change notifications through SetProperty. The selection setters copy the chosen option's
 * identifier into LastSelectedSettings.LastPrintSettings, so the stored settings follow the UI as
 * the user picks. InitializeSettings resets this state on the UI thread, gets printer capabilities
 * from the saved store, cached defaults or the printer (retrying and prompting on timeout), and
 * loads the stored settings for the job type. It then applies defaults, saves, and works out roll
 * width, busy state and borderless availability. Last, DoBackgroundOptimization reads a stored
 * app-settings flag to decide whether to run a connectivity optimization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.SysUtils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.IppPrintVm.Abstractions;
using IXVEVO.ExtensionsVm.IppPrintVm;
using IXVEVO.Jarvis.DeviceSvcs.Ipp;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;

namespace IXVEVO.ExtensionsVm.IppPrintVm
{
    /// <summary>
    /// ViewModel that holds the local print job settings and controls various events related to
    /// job settings UI button based on current selection.
    /// </summary>
    public partial class PrintIppViewModel : BindableBase
    {
        public string PageCountMessage
        {
            get
            {
                return _pageCountMessage;
            }
            set
            {
                SetProperty(ref _pageCountMessage, value);
            }
        }

        public string JobState
        {
            get
            {
                return _jobState;
            }
            set
            {
                SetProperty(ref _jobState, value);
            }
        }

        /// <summary>
        /// Bindable flag with change notification; nothing in this part of the class reads it.
        /// </summary>
        public bool PrintOpStop
        {
            get
            {
                return _printOpStop;
            }
            set
            {
                SetProperty(ref _printOpStop, value);
            }
        }

        /// <summary>
        /// Numeric job state kept beside the JobState text; both are plain notifying values.
        /// </summary>
        public int JobStateNum
        {
            get
            {
                return _jobStateNum;
            }
            set
            {
                SetProperty(ref _jobStateNum, value);
            }
        }

        /// <summary>
        /// Read by InitializeSettings after the timeout prompt closes: false stops the capability
        /// retries, true starts a new round of attempts.
        /// </summary>
        public bool RetryConnectingPrinter
        {
            get
            {
                return _retryConnectingPrinter;
            }
            set
            {
                SetProperty(ref _retryConnectingPrinter, value);
            }
        }


        #region Properties

        public bool ShowCustomSizeOption
        {
            get
            {
                return _showCustomSizeOption;
            }
            set { SetProperty(ref _showCustomSizeOption, value); }
        }

        public bool ShowCustomHeightMismatch
        {
            get { return _showCustomHeightMismatch; }
            set { SetProperty(ref _showCustomHeightMismatch, value); }
        }

        public bool ShowCustomWidthMismatch
        {
            get { return _showCustomWidthMismatch; }
            set { SetProperty(ref _showCustomWidthMismatch, value); }
        }

        public string CustomSizeWidth
        {
            get { return _customSizeWidth; }
            set { SetProperty(ref _customSizeWidth, value); }
        }

        public string CustomSizeWidthPlaceholderText
        {
            get { return _customSizeWidthPlaceholderText; }
            set { SetProperty(ref _customSizeWidthPlaceholderText, value); }
        }

        public string CustomSizeWidthToolTipText
        {
            get { return _customSizeWidthToolTipText; }
            set { SetProperty(ref _customSizeWidthToolTipText, value); }
        }

        /// <summary>
        /// Raw text of the custom height box; no parsing or range check happens in this setter.
        /// </summary>
        public string CustomSizeHeight
        {
            get { return _customSizeHeight; }
            set
            {

                SetProperty(ref _customSizeHeight, value);

            }
        }

        public string CustomSizeHeightPlaceholderText
        {
            get { return _customSizeHeightPlaceholderText; }
            set { SetProperty(ref _customSizeHeightPlaceholderText, value); }
        }

        public string CustomSizeHeightToolTipText
        {
            get { return _customSizeHeightToolTipText; }
            set { SetProperty(ref _customSizeHeightToolTipText, value); }
        }

        public bool IsCancelEnabled

        {
            get

            {
                return _isCancelEnabled;
            }
            set
            {
                SetProperty(ref _isCancelEnabled, value);

                // Logged after SetProperty, so the message shows the new cancel state together
                // with the current print, cancel and done fields; with no logger nothing is
                // written.
                _logger?.LogInfo(
                  "set _isCancelEnabled " + value +
                  " current: Print is " + (_isPrintVisible ? "visible and " : "hidden and ") +
                          (_isPrintEnabled ? "enabled " : "disabled ") + " Cancel is " +
                          (_isCancelVisible ? "visible and " : "hidden and ") +
                          (_isCancelEnabled ? "enabled " : "disabled ") + " Done is " +
                          (_isDoneVisible ? "visible and enabled" : "hidden"));


            }
        }


        public bool IsCancelVisible
        {
            get
            {
                return _isCancelVisible;
            }
            set
            {
                SetProperty(ref _isCancelVisible, value);


            }
        }

        public bool IsDoneVisible
        {
            get
            {
                return _isDoneVisible;
            }
            set
            {
                SetProperty(ref _isDoneVisible, value);
                // Only a change to visible is logged; hiding Done writes nothing.
                if (_isDoneVisible)
                {
                    _logger.LogInfo("Making Done Visible");
                }


            }
        }

        public bool IsPrintVisible
        {
            get
            {
                return _isPrintVisible;
            }
            set
            {
                SetProperty(ref _isPrintVisible, value);


            }
        }

        public string DeviceModelName
        {
            get
            {
                // Has no backing field: each read goes to the helper's current device, so the
                // value tracks whichever device is current at that moment.
                return RemotePrintHelper.CurrentDevice.ModelName;
            }
        }

        /// <summary>
        /// Indicates the selected media size name on UI.
        /// </summary>
        public string MediaSizeName
        {
            get
            {
                string mediaSizeName = string.Empty;
                // Each step up to MediaSizeId is null-checked, so a missing part leaves the name
                // empty.
                if (ItemToPrint?.LastSavedSettings?.LastPrintSettings?.MediaSizeId != null)
                {
                    // Maps the stored IPP media size identifier to the display name the UI shows.
                    mediaSizeName = _supportedMediaSizes.GetUserFriendlyName(ItemToPrint.LastSavedSettings.LastPrintSettings.MediaSizeId);
                }
                return mediaSizeName;
            }
        }

        /// <summary>
        /// Indicates weather the job type is photo or document.
        /// </summary>
        public PrintingJobType JobType
        {
            get
            {
                // Precedence is the item's own job type, then a non-default local type, then
                // Photo. With ItemToPrint null and _localJobType left at its default, the getter
                // returns Photo.
                if (ItemToPrint != null)
                {
                    return ItemToPrint.JobType;
                }
                else if (_localJobType != default(PrintingJobType))
                {
                    return _localJobType;
                }

                return PrintingJobType.Photo;
            }
            set
            {
                // With no item to print the value is not stored anywhere, so the getter goes on
                // returning its fallback even though a change is announced.
                if (ItemToPrint != null)
                {
                    ItemToPrint.JobType = value;
                }
                OnPropertyChanged("JobType");
            }
        }


        /// <summary>
        /// Plain auto-property: changing it raises no change notification, so bindings do not
        /// refresh when it changes.
        /// </summary>
        public bool IsLastPagePrinting
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the Media Sizes illustrated in the view will collection.
        /// </summary>
        public ObservableCollection<IIppMediaSize> MediaSizeCollection
        {
            get
            {
                return _mediaSizeCollection;
            }
            set
            {
                SetProperty(ref _mediaSizeCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Photo Sizes illustrated in the view will collection.
        /// </summary>
        public ObservableCollection<IIppPhotoSize> PhotoSizeCollection
        {
            get
            {
                return _photoSizeCollection;
            }
            set
            {
                SetProperty(ref _photoSizeCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Orientations illustrated in the view will collection
        /// </summary>
        public ObservableCollection<IIppOrientation> OrientationCollection
        {
            get
            {
                return _orientationCollection;
            }
            set
            {
                SetProperty(ref _orientationCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Fit Page Settings illustrated in the view will collection.
        /// </summary>
        public ObservableCollection<IIppFitPage> FitPageCollection
        {
            get
            {
                return _fitPageCollection;
            }
            set
            {
                SetProperty(ref _fitPageCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Media Types illustrated in the view will collection.
        /// </summary>
        public ObservableCollection<IIppMediaType> MediaTypeCollection
        {
            get
            {
                return _mediaTypeCollection;
            }
            set
            {
                SetProperty(ref _mediaTypeCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the page range option is shown.
        /// </summary>
        public bool ShowPageRange
        {
            get
            {
                return _showPageRange;
            }
            set
            {
                SetProperty(ref _showPageRange, value);
            }
        }


        public bool SingleOptionInDuplex
        {
            get
            {
                return _singleOptionInDuplex;
            }
            set
            {
                SetProperty(ref _singleOptionInDuplex, value);
            }
        }

        public bool BorderlessOptionAvailable
        {
            get
            {
                return _borderlessOptionAvailable;
            }
            set
            {
                SetProperty(ref _borderlessOptionAvailable, value);
            }
        }


        public bool MediaTypesAvailable
        {
            get
            {
                // The getter recomputes the backing field on every read, so a value given to the
                // setter lasts only until the next read. Only photo jobs with a non-empty media
                // type list report true; a document job with three media types reports false.
                if (JobType == PrintingJobType.Photo)
                {
                    // A null collection gives a null Count, and a lifted comparison with null is
                    // false, so no list means no media types.
                    _mediaTypesAvailable = MediaTypeCollection?.Count > 0 ? true : false;
                }
                else // PDf or Document
                {
                    _mediaTypesAvailable = false;
                }
                return _mediaTypesAvailable;
            }
            set
            {
                SetProperty(ref _mediaTypesAvailable, value);
            }
        }

        /// <summary>
        /// Gets or sets the Input Trays illustrated in the view will collection
        /// </summary>
        public ObservableCollection<IIppMediaSource> MediaSourceCollection
        {
            get
            {
                return _mediaSourceCollection;
            }
            set
            {
                SetProperty(ref _mediaSourceCollection, value);
            }
        }


        /// <summary>
        /// Gets or sets the Print Quality Settings illustrated in the view will collection.
        /// </summary>
        public ObservableCollection<IIppPrintQuality> PrintQualityCollection
        {
            get
            {
                return _pqCollection;
            }
            set
            {
                SetProperty(ref _pqCollection, value);
            }
        }

        public ObservableCollection<IIppColorMode> ColorModeCollection
        {
            get
            {
                return _colorModeCollection;
            }
            set
            {
                SetProperty(ref _colorModeCollection, value);
            }
        }


        /// <summary>
        /// Gets or sets the Print BorderLess options present.
        /// </summary>
        public ObservableCollection<IIppBorderLessMode> BorderLessOptionCollection
        {
            get
            {
                return _borderLessModeCollection;
            }
            set
            {
                SetProperty(ref _borderLessModeCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Print Private Pickup options present.
        /// </summary>
        public ObservableCollection<IIppPrivatePickupMode> PrivatePickupOptionCollection
        {
            get
            {
                return _privatePickupModeCollection;
            }
            set
            {
                SetProperty(ref _privatePickupModeCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the duplex printing options present.
        /// </summary>
        public ObservableCollection<IIppDuplexPrinting> DuplexPrintingCollection
        {
            get
            {
                return _duplexPrintingCollection;
            }
            set
            {
                SetProperty(ref _duplexPrintingCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the range printing options present.
        /// </summary>
        public ObservableCollection<IIppRangePrinting> RangePrintingCollection
        {
            get
            {
                return _rangePrintingCollection;
            }
            set
            {
                SetProperty(ref _rangePrintingCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets the Number of copies chosen by the user to print.
        /// </summary>
        public ushort NumberOfCopies
        {
            get
            {
                return _numberOfCopies;
            }
            set
            {
                SetProperty(ref _numberOfCopies, value);

                // Copies reach the stored settings only when a settings object exists; otherwise
                // only this field changes.
                if (LastSelectedSettings?.LastPrintSettings != null)
                {
                    LastSelectedSettings.LastPrintSettings.Copies = _numberOfCopies;
                }
            }
        }

        public string NumberOfCopiesText
        {
            get
            {
                return _numberOfCopiesText;
            }
            set
            {
                SetProperty(ref _numberOfCopiesText, value);
            }
        }

        /// <summary>
        /// Gets or sets the Print Error message dislayed to the user when 
        /// the Page range entered is incorrect.
        /// </summary>
        public string PageRangeErrorMessage
        {
            get
            {
                return _pageRangeErrorMessage;
            }
            set
            {
                SetProperty(ref _pageRangeErrorMessage, value);
            }
        }

        public string RangeMessageColor
        {
            get
            {
                return _rangeMessageColor;
            }
            set
            {
                SetProperty(ref _rangeMessageColor, value);
            }
        }


        #region Selections
        /// <summary>
        /// Gets or sets the selected media size(Eg. Letter etc).
        /// </summary>
        public IIppMediaSize MediaSize
        {
            get
            {
                return _mediaSize;
            }
            set
            {
                SetProperty(ref _mediaSize, value);
                // Unlike the other selection setters this one also writes when the new value is
                // null, so setting MediaSize to null clears the stored media size identifier as
                // well.
                if (LastSelectedSettings?.LastPrintSettings != null)
                {
                    LastSelectedSettings.LastPrintSettings.MediaSizeId = _mediaSize?.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected photo size (4 by 6 etc).
        /// </summary>
        public IIppPhotoSize PhotoSize
        {
            get
            {
                return _photoSize;
            }
            set
            {
                SetProperty(ref _photoSize, value);
                // A null selection skips the write, so resetting PhotoSize to null leaves the
                // stored photo size identifier untouched; the selection setters below follow the
                // same rule.
                if (LastSelectedSettings?.LastPrintSettings != null && _photoSize != null)
                {
                    LastSelectedSettings.LastPrintSettings.PhotoSizeId = _photoSize.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected fit page settings (scalable, crop etc).
        /// </summary>
        public IIppFitPage FitPage
        {
            get
            {
                return _fitPage;
            }
            set
            {
                SetProperty(ref _fitPage, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _fitPage != null)
                {
                    LastSelectedSettings.LastPrintSettings.FitPage = _fitPage.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected orientation.
        /// </summary>
        public IIppOrientation Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                SetProperty(ref _orientation, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _orientation != null)
                {
                    LastSelectedSettings.LastPrintSettings.OrientationId = _orientation.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected media type (Eg. Plain paper, Label etc.).
        /// </summary>
        public IIppMediaType MediaType
        {
            get
            {
                return _mediaType;
            }
            set
            {
                SetProperty(ref _mediaType, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _mediaType != null)
                {
                    LastSelectedSettings.LastPrintSettings.MediaTypeId = _mediaType.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected media source.
        /// </summary>
        public IIppMediaSource MediaSource
        {
            get
            {
                return _mediaSource;
            }
            set
            {
                SetProperty(ref _mediaSource, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _mediaSource != null)
                {
                    LastSelectedSettings.LastPrintSettings.MediaSourceId = _mediaSource.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected print quality.
        /// </summary>
        public IIppPrintQuality PrintQuality
        {
            get
            {
                return _printQuality;
            }
            set
            {
                SetProperty(ref _printQuality, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _printQuality != null)
                {
                    // Print quality is stored as its enum value, not as an IPP identifier string.
                    LastSelectedSettings.LastPrintSettings.PrintQualityId = _printQuality.PrintQualityEnum;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected color Mode.
        /// </summary>
        public IIppColorMode ColorMode
        {
            get
            {
                return _colorMode;
            }
            set
            {
                SetProperty(ref _colorMode, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _colorMode != null)
                {
                    LastSelectedSettings.LastPrintSettings.ColorModeId = _colorMode.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected printing border less mode.
        /// </summary>
        public IIppBorderLessMode BorderLessMode
        {
            get
            {
                return _borderLessMode;
            }
            set
            {
                SetProperty(ref _borderLessMode, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _borderLessMode != null)
                {
                    // The borderless option's identifier is what gets stored as BorderLessEnabled.
                    LastSelectedSettings.LastPrintSettings.BorderLessEnabled = _borderLessMode.IppIdentifier;
                }
            }
        }


        /// <summary>
        /// Gets or sets the selected duplex printing option. 
        /// </summary>
        public IIppDuplexPrinting DuplexPrinting
        {
            get
            {
                return _duplexPrinting;
            }
            set
            {
                SetProperty(ref _duplexPrinting, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _duplexPrinting != null)
                {
                    LastSelectedSettings.LastPrintSettings.DuplexPrinting = _duplexPrinting.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected range printing option. 
        /// </summary>
        public IIppRangePrinting RangePrinting
        {
            get
            {
                return _rangePrinting;
            }
            set
            {
                SetProperty(ref _rangePrinting, value);
                if (LastSelectedSettings?.LastPrintSettings != null && _rangePrinting != null)
                {
                    LastSelectedSettings.LastPrintSettings.RangePrinting = _rangePrinting.IppIdentifier;
                }
            }
        }

        /// <summary>
        /// Filled by the GetPrinterReadyCapabilities callback in InitializeSettings and passed to
        /// GetRollWidth there.
        /// </summary>
        public List<IMediaCollection> MediaColReady { get; set; }

        /// <summary>
        /// Store that InitializeSettings loads from and writes to; when it is null there, the
        /// method falls back to the selected-settings store.
        /// </summary>
        public ILastSelectedSettings LastSavedSettings { get; set; }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the result of SetDefaults. The order matters: capabilities must exist before the
        /// stored settings are built or defaulted, and both stores are given the same settings
        /// object before SetDefaults runs.
        /// </summary>
        public async Task<bool> InitializeSettings()
        {
            Logger?.LogEnter();
            // Bound properties are reset on the UI thread. Several selection setters skip null, so
            // clearing the selections here does not wipe their stored identifiers.
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
           {
               // WaitingForData and _settingsRetrievalStarted are first cleared and then set again
               // below, so the block ends with the view waiting and retrieval marked as started.
               WaitingForData = false;
               MediaSize = null;
               PhotoSize = null;
               MediaType = null;
               MediaTypesAvailable = false;
               MediaSource = null;
               PrintQuality = null;
               ColorMode = null;
               Orientation = null;
               BorderLessMode = null;
               DuplexPrinting = null;
               RangePrinting = null;

               BmpImageSource = null;
               PrintJobCancelToken = null;
               StatusMessage = string.Empty;
               PageCountMessage = string.Empty;
               SingleOptionInDuplex = true;

               _docRenderingStarted = false;
               _docRendered = false;

               _settingsRetrieved = false;
               _settingsRetrievalStarted = false;
               WaitingForData = true;
               _settingsRetrievalStarted = true;
               // This status stays on screen until the settings work finishes and it is cleared
               // near the end of the method.
               StatusMessage = _resourceInstance.GetString("IppPrint_GetRemotePrintingStatus/Text");

           });

            // Update RemotePrinter settings before geting remote capabilities
            await RemotePrintHelper.UpdateRemotePrinter();

            PrinterCapabilites value = null;

            // Capabilities come from the saved store's cached copy first, then from cached
            // defaults when the current device prints remotely; if neither gives a value, the
            // printer is queried below.
            if (LastSavedSettings != null)
            {
                await LastSavedSettings.LoadLastSettings("PrinterCapabilities");
                value = LastSavedSettings?.LastPrinterCapabilites;
            }
            else if (RemotePrintHelper.CurrentDevice != null && RemotePrintHelper.ShouldPrintRemotely())
            {
                //Load from Cache if available
                value = RemotePrintHelper.UpdateSettingsFromDefaults();
                LastSavedSettings = _lastSelectedSettings;
            }
            LastSavedSettings = LastSavedSettings ?? _lastSelectedSettings;

            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                // in case it's not set, let's figure out from RemotePrintHelper.RemotePrinter
                CheckNSetPrivatePickup();
            });

            // Kept for IsBorderlessOptionAvailable, which reads it at the end of
            // InitializeSettings.
            _claimedPrinterSettings = RemotePrintHelper.RemotePrinter?.claimedPrinterSettings;


            if (value == null)
            {
                // GetPrinterCapabilities reports capabilities through this callback and returns
                // success separately, so value is filled by side effect.
                Action<PrinterCapabilites> action = (value1) =>
                {
                    value = value1;
                };
                bool result = await RemotePrintHelper.GetPrinterCapabilities(action);
                // Trace: the first call fails, then each pass calls again and decrements. Passes
                // leave retries at 4, 3, 2 and then 1, so the prompt appears on the fourth pass,
                // the fifth call in all.
                int retries = 5;
                while (!result)
                {
                    result = await RemotePrintHelper.GetPrinterCapabilities(action);
                    retries--;
                    // only show error message if capabilities are missing
                    if (retries == 1)
                    {
                        await AsyncUiContext.Default.ExecuteOnUiThread(() =>
                        {
                            ShowPrintTimeOut = true;
                        });
                        // Polls every 100 ms, holding this method until ShowPrintTimeOut turns
                        // false again; only then is RetryConnectingPrinter read.
                        while (ShowPrintTimeOut)
                        {
                            await Task.Delay(100);
                        }
                        // Declining the retry leaves value null, and the null capabilities are
                        // still stored and passed to UpdateCustomSizeProperties and SetDefaults.
                        if (!RetryConnectingPrinter)
                            break;
                        // Restarting at 5 gives another four passes before the prompt comes back.
                        retries = 5;
                    }
                }
                // LastSavedSettings is not null here: when no saved store was given it fell back
                // to the selected-settings store above.
                LastSavedSettings.LastPrinterCapabilites = value;
            }

            // update custom size properties for width, height and dropdown
            UpdateCustomSizeProperties(value);

            // Both stores hold the same capabilities, whether cached, defaulted, fetched or null.
            LastSavedSettings.LastPrinterCapabilites = value;
            this.LastSelectedSettings.LastPrinterCapabilites = value;

            // Photo and document jobs load separate stored settings; any other job type loads
            // neither and keeps whatever LastPrintSettings already holds.
            if (JobType == PrintingJobType.Photo)
            {
                await LastSavedSettings.LoadLastSettings("PrintSettingsPhoto");
            }
            else if (JobType == PrintingJobType.Document)
            {
                await LastSavedSettings.LoadLastSettings("PrintSettingsPdf");
            }

            // With nothing stored, fresh settings are built from the job type and the capabilities
            // just found.
            IPrintSettings printSettings = LastSavedSettings.LastPrintSettings ?? new PrintSettings(JobType, value, _resourceInstance, _logger);
            await LastSavedSettings.LoadLastSettings("PrintingJobType");
            // Records the current job type so the next load knows which kind of job was last set
            // up.
            if (JobType != LastSavedSettings.LastPrintJobType)
            {
                LastSavedSettings.LastPrintJobType = JobType;
            }
            // Both stores get the same object, so later selection setters that write into
            // LastSelectedSettings.LastPrintSettings also change what LastSavedSettings holds.
            this.LastSelectedSettings.LastPrintSettings = printSettings;
            LastSavedSettings.LastPrintSettings = printSettings;

            await RemotePrintHelper.GetPrinterReadyCapabilities(value1 =>
            {
                // Kept for the roll width step after the defaults are applied.
                MediaColReady = value1;
            });

            // Setting defaults should happen on UI thread
            bool success = false;
            await AsyncUiContext.Default.ExecuteOnUiThread(async () =>
            {
                // The result is captured from the UI-thread lambda and returned at the end of the
                // method.
                success = await SetDefaults();
            });
            // Saves after the defaults are applied, so what is stored reflects the settings the UI
            // now shows.
            await SaveSettings();


            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                // Roll width comes from the ready media collections taken from the printer above.
                RollWidth = GetRollWidth(MediaColReady);
            });

            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                StatusMessage = string.Empty;
            });
            // Marks settings as ready before the next block decides whether the view still waits
            // for the preview.
            _settingsRetrieved = true;
            await AsyncUiContext.Default.ExecuteOnUiThread(() =>
            {
                // Keeps the busy state only while rendering has started but not finished; when
                // rendering never started or is done, waiting ends here.
                if (_docRenderingStarted && !_docRendered)
                {
                    StatusMessage = _resourceInstance.GetString("IppPrint_CreatingPreview/Text");
                    // _docRendered is false in this branch, so this sets WaitingForData to true.
                    WaitingForData = !_docRendered;
                }
                else
                {
                    WaitingForData = false;
                }

                // Uses the claimed printer settings cached before the capability fetch.
                BorderlessOptionAvailable = IsBorderlessOptionAvailable();
            });

            // Awaited before returning, so the optimization check adds to the time
            // InitializeSettings takes.
            await DoBackgroundOptimization();

            Logger?.LogExit($" ret {success}");
            return success;
        }
        #endregion

        /// <summary>
        /// Works from a flag stored as text under the optimized-settings name. When it reads as
        /// true the optimization runs; the flag is deleted after a success so it does not run
        /// again, and kept after a failure so the next initialization tries again.
        /// </summary>
        private async Task DoBackgroundOptimization()
        {
            _logger.LogEnter();

            string PAOPtSettingsName = GetOptimizedSettingsName();
            string fileName = "HPPrinterControlSettings.xml";
            // This is the settings file used for both the flag lookup and its deletion.
            fileName = "HPSmartSettings.xml";

            if (_appSettings != null)
            {
                // if PAOPtSettingsName setting name is stored, lets ping 
                Setting val = await _appSettings.GetAppSetting(fileName, PAOPtSettingsName);
                // The string == operator is ordinal and case-sensitive, so only the exact text of
                // bool.TrueString counts as set; a lowercase value is ignored.
                if (val != null && val.SettingValue != null && val.SettingValue == bool.TrueString)
                {
                    _logger?.LogInfo($"SetOptimizedConnectivity app settings {PAOPtSettingsName} file{fileName}.");
                    // Set before the attempt and not reset in this method, whatever the outcome.
                    OptimizationProgressInBackground = true;
                    if (await SetOptimizedConnectivity())
                    {
                        if (_appSettings != null)
                        {
                            await _appSettings.DeleteAppSetting(fileName, PAOPtSettingsName);
                            _logger?.LogInfo($"Deleted app settings {PAOPtSettingsName} file{fileName}.");
                        }
                    }
                    else
                    {
                        _logger?.LogInfo($"Failed SetOptimizedConnectivity .");
                    }
                }
            }
            _logger.LogExit();
        }

        /// <summary>
        /// Private pickup is on for a claimed printer with cloud pull enabled. Otherwise it is off,
        /// unless the stub feature is enabled and the printer has claimed printer info.
        /// </summary>
        private void CheckNSetPrivatePickup()
        {
            // claimed device && cloud pull
            if (true == RemotePrintHelper.CurrentDeviceVm?.DeviceModel?.IsClaimedPrinter
                && true == RemotePrintHelper.CurrentDeviceVm?.DeviceModel?.IsCloudPullEnabled)
            {
                IsPrivatePickup = true;
                return;
            }
            IsPrivatePickup = false;
            // Reached only when the claimed-and-cloud-pull case did not apply, so the stub can
            // only turn private pickup on here.
            if (_devSettings.IsCustomFeatureEnabled("StubPrivatePickupOn"))
            {
                if (RemotePrintHelper.CurrentDeviceVm?.RemotePrinter?.claimedPrinterInfo != null)
                {
                    IsPrivatePickup = true;
                }
            }
        }

        /// <summary>
        /// Returns true at the first media combination in any input bin that allows borderless,
        /// otherwise false. An exception while walking the nested lists, such as from a null inner
        /// list, is logged and also gives false.
        /// </summary>
        private bool IsBorderlessOptionAvailable()
        {
            try
            {
                List<InputBin> inBins = _claimedPrinterSettings?.print_supported_settings?.input_bins?.input_bin;

                if (inBins != null)
                {
                    foreach (InputBin tmp in inBins)
                    {
                        // Each bin's media_combinations and its list are read without null checks;
                        // any exception there falls to the catch below.
                        foreach (MediaCombination media in tmp.media_combinations.media_combination)
                        {
                            if (media.borderless_enabled)
                            {
                                _logger?.LogInfo($"borderless enabled : {media.borderless_enabled}");
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    // No input bins reported means no borderless option; this case is logged and
                    // falls through to false.
                    _logger?.LogInfo("inputbins is null");
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(nameof(IsBorderlessOptionAvailable), ex);
            }
            return false;
        }
    }

}
