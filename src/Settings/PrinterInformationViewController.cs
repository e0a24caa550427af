/*
 * Shows a printer's information table and three preference popups (region, language, auto-off) by
 * relaying a PrinterInformationViewModel and its SettingsVm to AppKit controls. ViewWillAppear
 * fills localized text on each appearance. The first ViewDidAppear verifies the connection and
 * builds the view models, the table source and delegate, and the initial popup state. Every
 * appearance then subscribes to the view model events, and ViewDidDisappear removes those
 * subscriptions. Collection events mirror items into the table, and property events drive popup
 * state, popup contents and alerts. Popup picks write back into SettingsVm and leave alert text
 * for a save dialog that the view model can trigger later.
 */
using AppKit;
using Foundation;
using System;
using IXVEVO.ExtensionsVm.PrinterInformation;
using System.Linq;
using CoreGraphics;
using Gotham_Common;
using Gotham_CustomControls;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.RegistrationVm;
using HPResourceInstance.Abstractions;

namespace Settings
{
    [Register("PrinterInformationViewController")]
    public partial class PrinterInformationViewController : BaseViewController
    {
        /// <summary>
        /// Guards the one-time setup in ViewDidAppear; it becomes true only at the end of that
        /// method, so later appearances just re-subscribe to events.
        /// </summary>
        private bool _appeared = false;

        /// <summary>
        /// Turns true after the first collection change reaches the table and is never reset here.
        /// </summary>
        private bool _detailsLoaded = false;

        /// <summary>
        /// Wrapping the store in WillChangeValue/DidChangeValue lets key-value observers of this
        /// exported key see every assignment, including ones that leave the value unchanged.
        /// </summary>
        [Export("DetailsLoaded")]
        public bool DetailsLoaded
        {
            get
            {
                return _detailsLoaded;
            }
            set
            {
                this.WillChangeValue("DetailsLoaded");
                _detailsLoaded = value;
                this.DidChangeValue("DetailsLoaded");
            }
        }

        /// <summary>
        /// Starts true without running the setter, so this initial value alone does not disable the
        /// popups.
        /// </summary>
        private bool _waitingForPreferences = true;

        [Export("WaitingForPreferences")]
        public bool WaitingForPreferences
        {
            get
            {
                return _waitingForPreferences;
            }
            set
            {
                this.WillChangeValue("WaitingForPreferences");
                _waitingForPreferences = value;
                this.DidChangeValue("WaitingForPreferences");
                // While waiting, all three popups are disabled whatever SettingsVm allows; once
                // waiting ends, each popup takes its own enable flag back from SettingsVm, which
                // needs _vm to exist by then.
                if (_waitingForPreferences)
                {
                    RegionPopup.Enabled = false;
                    LanguagePopup.Enabled = false;
                    AutoOffPopup.Enabled = false;
                }
                else
                {
                    RegionPopup.Enabled = _vm.SettingsVm.SetCountryEnabled;
                    LanguagePopup.Enabled = _vm.SettingsVm.SetLanguageEnabled;
                    AutoOffPopup.Enabled = _vm.SettingsVm.AutoOffEnabled;
                }
            }
        }

        /// <summary>
        /// Fed by the ShowPreference, ShowSetLanguage and ShowAutoOff events, so whichever of them
        /// fires last decides the value.
        /// </summary>
        private bool _preferencesLoaded = false;

        [Export("PreferencesLoaded")]
        public bool PreferencesLoaded
        {
            get
            {
                return _preferencesLoaded;
            }
            set
            {
                this.WillChangeValue("PreferencesLoaded");
                _preferencesLoaded = value;
                this.DidChangeValue("PreferencesLoaded");
            }
        }

        /// <summary>
        /// Holds the online state found by the connection check in the first ViewDidAppear;
        /// ViewWillAppear copies it back to SelectedDevice, so on the very first appearance
        /// IsOnline is set to false until that check runs.
        /// </summary>
        private bool _hyperlinkbtnStatus = false;

        /// <summary>
        /// Title and body for the save dialog, filled by the popup that was changed last; both stay
        /// empty until a popup selection arrives.
        /// </summary>
        private string _alertTitle = string.Empty;

        private string _alertText = string.Empty;

        /// <summary>
        /// Last selected positions in the region, language and auto-off popups, written both when a
        /// popup is rebuilt and when the user picks an item.
        /// </summary>
        private int _regionNdx;

        private int _languageNdx;

        private int _autoOffNdx;

        /// <summary>
        /// Comes from the common text module and is handed to the table delegate.
        /// </summary>
        private string _refreshTooltip = string.Empty;

        /// <summary>
        /// The table item whose Id is "Status", caught as items arrive; Refresh re-runs the list
        /// command on it and does nothing while it is null.
        /// </summary>
        private InformationItem _statusInfoItem;

        /// <summary>
        /// Static, so the lookup happens once and all instances share the result;
        /// InfoResourceInstance is also public for use outside this class.
        /// </summary>
        private static IResourceInstance _settingsResourceInstance;

        public static IResourceInstance InfoResourceInstance;

        /// <summary>
        /// Null until the first ViewDidAppear creates it, which is why the event handlers and popup
        /// rebuilders check it first.
        /// </summary>
        private PrinterInformationViewModel _vm;

        private RegistrationViewModel _registrationVm;

        /// <summary>
        /// Backing stores for the exported label strings below, all assigned in ViewWillAppear.
        /// </summary>
        string _preferencesTitleText;
        string _printerLanguageText;
        string _countryRegionText;
        string _autoOffText;
        string _registerPrinterText;

        [Export("PreferencesTitleText")]
        public string PreferencesTitleText
        {
            get
            {
                return _preferencesTitleText;
            }
            set
            {
                this.WillChangeValue("PreferencesTitleText");
                _preferencesTitleText = value;
                this.DidChangeValue("PreferencesTitleText");
            }
        }

        [Export("PrinterLanguageText")]
        public string PrinterLanguageText
        {
            get
            {
                return _printerLanguageText;
            }
            set
            {
                this.WillChangeValue("PrinterLanguageText");
                _printerLanguageText = value;
                this.DidChangeValue("PrinterLanguageText");
            }
        }

        [Export("CountryRegionText")]
        public string CountryRegionText
        {
            get
            {
                return _countryRegionText;
            }
            set
            {
                this.WillChangeValue("CountryRegionText");
                _countryRegionText = value;
                this.DidChangeValue("CountryRegionText");
            }
        }

        [Export("AutoOffText")]
        public string AutoOffText
        {
            get
            {
                return _autoOffText;
            }
            set
            {
                this.WillChangeValue("AutoOffText");
                _autoOffText = value;
                this.DidChangeValue("AutoOffText");
            }
        }

        [Export("RegisterPrinterText")]
        public string RegisterPrinterText
        {
            get
            {
                return _registerPrinterText;
            }
            set
            {
                this.WillChangeValue("RegisterPrinterText");
                _registerPrinterText = value;
                this.DidChangeValue("RegisterPrinterText");
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public PrinterInformationViewController(IntPtr handle) : base (handle)
        {
            // Every constructor path ends in the same Initialize, so resource setup does not
            // depend on how the controller was created.
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PrinterInformationViewController(NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        
        // Call to load from the XIB/NIB file
        public PrinterInformationViewController() : base ("PrinterInformationView", NSBundle.MainBundle)
        {
            Initialize ();
        }
        
        // Shared initialization code
        void Initialize()
        {
            // With no device manager, resource lookup is skipped; the static instances then keep
            // whatever an earlier instance already loaded.
            if (_deviceManager == null)
            {
                return;
            }
            // Each static resource instance is fetched only while it is still null.
            if (_settingsResourceInstance == null)
            {
                _settingsResourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SettingsText);
            }
            if (InfoResourceInstance == null)
            {
                InfoResourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.PrinterInfoText);
            }

            IResourceInstance commonInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.CommonText);
            // If the common text module is not registered, the tooltip becomes null instead of
            // throwing.
            _refreshTooltip = commonInstance?.GetString(@"RefreshBtn.Label");
        }
        #endregion

        /// <summary>
        /// Runs on every appearance, before ViewDidAppear; async void means callers do not wait for
        /// the install status check at the end.
        /// </summary>
        public override async void ViewWillAppear()
        {
            base.ViewWillAppear();

            // Restores the online flag recorded by the last connection check, which is still false
            // before the first check has run.
            SelectedDevice.IsOnline = _hyperlinkbtnStatus;

            TitleTextView.StringValue = InfoResourceInstance.GetString("PrinterInfo_SplitViewName");
            NoteDetailTextView.StringValue = InfoResourceInstance.GetString("Notice.Text");

            // Each assignment goes through the exported setters, so bound labels are notified.
            RegisterPrinterText = InfoResourceInstance.GetString("RegisterPrinter.Content");
            PreferencesTitleText = InfoResourceInstance.GetString("PrinterInfo_Preferences.Text");
            PrinterLanguageText = _settingsResourceInstance.GetString("SelectLanguage");
            CountryRegionText = _settingsResourceInstance.GetString("FSW_CountryRegion.Text");
            AutoOffText = _settingsResourceInstance.GetString("AutoOff");

            await CheckAndUpdateInstallStatus();
        }

        public async override void ViewDidAppear()
        {
            base.ViewDidAppear();

            if (!_appeared)
            {
                //Confirm the connection settings we have is still valid
                await _connectionHelper.VerifyDeviceConnection(SelectedDevice.Device.DeviceModel.Discovery, true);
                // Captured right after verification so that later ViewWillAppear calls can restore
                // it.
                _hyperlinkbtnStatus = SelectedDevice.IsOnline;

                // The view model is built once and reused across appearances; its SettingsVm and
                // DeviceAuthentication supply most of the events handled below.
                _vm = new PrinterInformationViewModel(_deviceManager, SelectedDevice.Device.PrinterStatus, _connectionHelper, _devSettings, _logHelper);
                _vm.CurrentDeviceVm = SelectedDevice.Device;

                //don't show the PRINTER INFO popups, because here PRINTER PREFERENCES has its own popup structure
                _vm.ShowSavePopup = false;
                _vm.SettingsVm.ShowErrorDialog = false;

                // One data source instance is shared by the table and its delegate;
                // ItemCollection_CollectionChanged fills its Data list.
                PrinterInformationTableDataSource tableDataSource = new PrinterInformationTableDataSource();
                InfoTable.DataSource = tableDataSource;
                InfoTable.Delegate = new PrinterInformationTableDelegate(tableDataSource, this, _refreshTooltip);

                // Reordering the table here for RTL systems
                if (UILayoutUtils.macOSVersionAsFloat() < 10.12f && UILayoutUtils.UILayoutIsRTL())
                {
                    // Runs only on macOS before 10.12 with a right-to-left layout: for example,
                    // 10.11 in RTL swaps the first two columns, while 10.12 and later keep the
                    // original order.
                    InfoTable.MoveColumn(0, 1);
                }

                // Used only by the PII opt-in segue to fetch the registration URI.
                _registrationVm = new RegistrationViewModel(_deviceManager, _appSettings, _logHelper);
                _registrationVm.AppSettingsXml = "HPSmartSettings.xml";
                _registrationVm.PiiOptInSettingName = "PIIDataTransmissionOptin";

                // Initial visibility and enable state come from SettingsVm; later changes arrive
                // through SettingsVm_PropertyChanged.
                RegionLabel.Hidden = !_vm.SettingsVm.ShowSetCountry;
                RegionPopup.Hidden = !_vm.SettingsVm.ShowSetCountry;
                NoteDetailTextView.Hidden = !_vm.SettingsVm.ShowSetCountry;
                LanguageLabel.Hidden = !_vm.SettingsVm.ShowSetLanguage;
                LanguagePopup.Hidden = !_vm.SettingsVm.ShowSetLanguage;
                AutoOffLabel.Hidden = !_vm.SettingsVm.ShowAutoOff;
                AutoOffPopup.Hidden = !_vm.SettingsVm.ShowAutoOff;

                RegionPopup.Enabled = _vm.SettingsVm.SetCountryEnabled;
                LanguagePopup.Enabled = _vm.SettingsVm.SetLanguageEnabled;
                AutoOffPopup.Enabled = _vm.SettingsVm.AutoOffEnabled;
            }

            // Subscribing on every appearance stays balanced only because ViewDidDisappear removes
            // the same four handlers; without that, a second appearance would attach each handler
            // twice.
            _vm.ItemCollection.CollectionChanged += ItemCollection_CollectionChanged;
            _vm.PropertyChanged += PrinterInfoVm_PropertyChanged;
            _vm.SettingsVm.PropertyChanged += SettingsVm_PropertyChanged;
            _vm.SettingsVm.DeviceAuthentication.PropertyChanged += DeviceAuth_PropertyChanged;

            if (!_appeared)
            {
                // Starts collection once and does not await it; the handlers are attached above
                // first, so the items and property changes it raises are not missed.
                _vm?.CollectDeviceInfoAsync().ConfigureAwait(false);
            }

            _appeared = true;
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();

            // Don't let the PrinterInfo view model respond to events while we're away
            if (_vm != null)
            {
                // Matches the subscriptions in ViewDidAppear one for one, so the view model stops
                // driving controls while the view is hidden.
                _vm.ItemCollection.CollectionChanged -= ItemCollection_CollectionChanged;
                _vm.PropertyChanged -= PrinterInfoVm_PropertyChanged;
                _vm.SettingsVm.PropertyChanged -= SettingsVm_PropertyChanged;
                _vm.SettingsVm.DeviceAuthentication.PropertyChanged -= DeviceAuth_PropertyChanged;
            }
        }

        public void Refresh()
        {
            // Does nothing until an item with Id "Status" has arrived.
            if (_statusInfoItem != null)
            {
                _vm.ListItemCommand.Execute(_statusInfoItem);
            }
        }

        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);

            switch (segue.Identifier)
            {
                case "PiiOptinSegue":
                    {
                        // The "as" cast gives null if the destination is some other type, and the
                        // next line would then throw.
                        PiiOptinViewController destVC = segue.DestinationController as PiiOptinViewController;
                        destVC.Presentor = this;
                        destVC.AllowContinue = true;
                        // Cancelling the opt-in sheet still opens the registration URI, which the
                        // workspace hands to the default handler for that URL.
                        destVC.CancelEvent += (async (optin, e) =>
                        {
                            var uri = await _registrationVm.GetRegistrationUri();
                            NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(uri));
                        });

                        // Asks the base class to navigate to the system setup page.
                        destVC.ChangePreferencesEvent += ((optin, e) =>
                        {
                            base.RaiseNavigationCommandEvent(IXVEVO.ExtensionViewModels.CommonUi.PageId.SystemSetup);
                        });
                        break;
                    }
            }
        }

        private void ItemCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change the data source; other actions fall through to the reload
            // below, which leaves the table rows as they were.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                PrinterInformationTableDataSource tableData = InfoTable.DataSource as PrinterInformationTableDataSource;
                if (tableData != null)
                {
                    foreach (InformationItem item in e.NewItems)
                    {
                        // Remembers the status row so Refresh can re-run the list command on it.
                        if (item.Id.Equals("Status"))
                        {
                            _statusInfoItem = item;
                        }

                        // A single item added at index 2 in the view model goes to position 2 of
                        // Data, so both lists keep the same order.
                        tableData.Data.Insert(e.NewStartingIndex, item);
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                PrinterInformationTableDataSource tableData = InfoTable.DataSource as PrinterInformationTableDataSource;
                if (tableData != null)
                {
                    foreach (InformationItem item in e.OldItems)
                    {
                        // Removal goes by item equality rather than by OldStartingIndex.
                        tableData.Data.Remove(item);
                    }
                }
            }

            // Reloads after any change action, then marks the details as loaded.
            InfoTable.ReloadData();

            DetailsLoaded = true;
        }

        private void PrinterInfoVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Events can arrive before the first ViewDidAppear has built _vm.
            if (_vm == null)
            {
                return;
            }

            var vm = _vm;
            string debugline = "PrinterInfoVm_PropertyChanged: " + e.PropertyName + "= ";
            switch (e.PropertyName)
            {
                case "ShowSavePopup":
                    {
                        debugline += vm.ShowSavePopup.ToString();
                        // The dialog opens only when the flag turns true; turning it false does
                        // nothing here.
                        if (vm.ShowSavePopup)
                        {
                            ShowSaveDialog();
                        }
                        break;
                    }
                case "WaitingForSaveProgress":
                    {
                        debugline += vm.WaitingForSaveProgress.ToString();
                        // A save in progress disables the preference popups through the
                        // WaitingForPreferences setter.
                        WaitingForPreferences = vm.WaitingForSaveProgress;
                        break;
                    }
                case "StatusString":
                    {
                        debugline += vm.StatusString;
                        break;
                    }
                default:
                    {
                        debugline += "not handled";
                        break;
                    }
            }
        }

        private async void SettingsVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_vm == null)
            {
                return;
            }

            var vm = _vm.SettingsVm;
            string debugline = "SettingsVm_PropertyChanged: " + e.PropertyName + "= ";
            switch (e.PropertyName)
            {
                case "WaitingForData":
                    {
                        debugline += vm.WaitingForData.ToString();
                        // Waiting for data disables the popups; when it turns false they are
                        // re-enabled from the SettingsVm flags.
                        WaitingForPreferences = vm.WaitingForData;
                        break;
                    }
                case "ShowPreference":
                    {
                        debugline += vm.ShowPreference.ToString();
                        PreferencesLoaded = vm.ShowPreference;
                        break;
                    }
                case "ShowSystemSettingsNotSupported":
                    {
                        debugline += vm.ShowSystemSettingsNotSupported.ToString();
                        // Ends the wait even though settings are unsupported, so the popups take
                        // the SettingsVm enable flags again.
                        WaitingForPreferences = false;
                        break;
                    }
                case "SetCountryEnabled":
                    {
                        debugline += vm.SetCountryEnabled.ToString();
                        // These three cases update one popup each without touching the others or
                        // WaitingForPreferences.
                        RegionPopup.Enabled = vm.SetCountryEnabled;
                        break;
                    }
                case "SetLanguageEnabled":
                    {
                        debugline += vm.SetLanguageEnabled.ToString();
                        LanguagePopup.Enabled = vm.SetLanguageEnabled;
                        break;
                    }
                case "AutoOffEnabled":
                    {
                        debugline += vm.AutoOffEnabled.ToString();
                        AutoOffPopup.Enabled = vm.AutoOffEnabled;
                        break;
                    }
                case "ShowSetCountry":
                    {
                        debugline += vm.ShowSetCountry.ToString();
                        // The notice text shows and hides together with the region controls.
                        RegionLabel.Hidden = !vm.ShowSetCountry;
                        RegionPopup.Hidden = !vm.ShowSetCountry;
                        NoteDetailTextView.Hidden = !vm.ShowSetCountry;
                        break;
                    }
                case "ShowSetLanguage":
                    {
                        debugline += vm.ShowSetLanguage.ToString();
                        // This and the ShowAutoOff case also overwrite PreferencesLoaded, as
                        // ShowPreference does.
                        PreferencesLoaded = vm.ShowSetLanguage;
                        LanguageLabel.Hidden = !vm.ShowSetLanguage;
                        LanguagePopup.Hidden = !vm.ShowSetLanguage;
                        break;
                    }
                case "ShowAutoOff":
                    {
                        debugline += vm.ShowAutoOff.ToString();
                        PreferencesLoaded = vm.ShowAutoOff;
                        AutoOffLabel.Hidden = !vm.ShowAutoOff;
                        AutoOffPopup.Hidden = !vm.ShowAutoOff;
                        break;
                    }
                case "SelectedCountryAndRegion":
                    {
                        debugline += vm.SelectedCountryAndRegion;
                        // Each selection change rebuilds the whole matching popup from its source
                        // list and reselects the current value.
                        UpdateRegionCombo();
                        break;
                    }
                case "SelectedLang":
                    {
                        debugline += vm.SelectedLang;
                        UpdateLanguageCombo();
                        break;
                    }
                case "SelectedAutoInterval":
                    {
                        debugline += vm.SelectedAutoInterval;
                        UpdateAutoOffCombo();
                        break;
                    }
                case "ShowErrorDialog":
                    {
                        debugline += vm.ShowErrorDialog.ToString();
                        if (vm.ShowErrorDialog)
                        {
                            // The close button passes 3 as its result value; the error is cleared
                            // only when the returned value equals AlertResult.Ok.
                            AlertArguments args = new AlertArguments(AlertStyle.Error, vm.ErrorTitle, vm.ErrorMessage, null);
                            args.AddButton(AlertButtonStyle.Primary, InfoResourceInstance.GetString("Close.Content"), 3, shouldStyle: true, shouldLocalize: true);
                            AlertResultCommandArgs result = await DisplayAlert(args);
                            if (result != null && result.Value == (int)AlertResult.Ok)
                            {
                                _vm.CloseErrorDialogHandler();
                            }
                        }
                        break;
                    }
                default:
                    {
                        debugline += "not handled";
                        break;
                    }
            }
        }

        /// <summary>
        /// Uses the title and text left by the last popup selection, with the device image scaled
        /// to 50 by 50.
        /// </summary>
        private async void ShowSaveDialog()
        {
            var CurrentDeviceImage = GetResizedImage(SelectedDevice.DeviceImageSmall, 50, 50);
            AlertArguments args = new AlertArguments(AlertStyle.Question, _alertTitle, _alertText, CurrentDeviceImage);
            args.AddButton(AlertButtonStyle.Primary, InfoResourceInstance.GetString("Save.Content"), (int)AlertResult.Save, true);
            args.AddButton(AlertButtonStyle.Secondary, InfoResourceInstance.GetString("Cancel.Content"), (int)AlertResult.Cancel, true);

            AlertResultCommandArgs result = await DisplayAlert(args);
            if (result != null)
            {
                switch (result.Value)
                {
                    case (int)AlertResult.Save:
                        {
                            // Clears both dialog flags before saving; of the enable flags, only
                            // country and language are set true before the save is awaited.
                            _vm.ShowSavePopup = false;
                            _vm.SettingsVm.ShowErrorDialog = false;

                            _vm.SettingsVm.SetCountryEnabled = true;
                            _vm.SettingsVm.SetLanguageEnabled = true;
                            await _vm.SaveComboBoxChange();
                            break;
                        }
                    case (int)AlertResult.Cancel:
                        {
                            // Cancel passes the close to the view model, which decides how to undo
                            // the pending change.
                            _vm.HandleCloseButtonClick();
                            break;
                        }
                    case (int)AlertResult.Ok:
                        {
                            _vm.CloseErrorDialogHandler();
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        private void UpdateRegionCombo()
        {
            // An empty source leaves the popup as it was; otherwise the items are rebuilt in
            // source order.
            if (_vm != null && _vm.SettingsVm.CountriesSource.Any())
            {
                RegionPopup.RemoveAllItems();
                foreach (string str in _vm.SettingsVm.CountriesSource)
                {
                    RegionPopup.AddItem(new NSString(str));
                }

                // The current value is selected only if it is in the list: with ["A","B","C"] and
                // "B" selected, index 1 is chosen. Because NSPopUpButton drops an existing item
                // with the same title, source entries need unique titles for these indexes to line
                // up.
                if(_vm.SettingsVm.CountriesSource.Contains(_vm.SettingsVm.SelectedCountryAndRegion))
                {
                    _regionNdx = _vm.SettingsVm.CountriesSource.IndexOf(_vm.SettingsVm.SelectedCountryAndRegion);
                    RegionPopup.SelectItem(_regionNdx);
                }
            }
        }

        private void UpdateLanguageCombo()
        { 
            // Same rebuild and reselect rules as the region popup, applied to the language list.
            if (_vm != null && _vm.SettingsVm.LanguagesSource.Any())
            {
                LanguagePopup.RemoveAllItems();
                foreach (string str in _vm.SettingsVm.LanguagesSource)
                {
                    LanguagePopup.AddItem(new NSString(str));
                }

                if (_vm.SettingsVm.LanguagesSource.Contains(_vm.SettingsVm.SelectedLang))
                {
                    _languageNdx = _vm.SettingsVm.LanguagesSource.IndexOf(_vm.SettingsVm.SelectedLang);
                    LanguagePopup.SelectItem(_languageNdx);
                }
            }
        }

        private void UpdateAutoOffCombo()
        {
            // Same rebuild and reselect rules as the region popup, applied to the auto-off
            // interval list.
            if (_vm != null && _vm.SettingsVm.AutoIntervalSource.Any())
            {
                AutoOffPopup.RemoveAllItems();
                foreach (string str in _vm.SettingsVm.AutoIntervalSource)
                {
                    AutoOffPopup.AddItem(new NSString(str));
                }

                if (_vm.SettingsVm.AutoIntervalSource.Contains(_vm.SettingsVm.SelectedAutoInterval))
                {
                    _autoOffNdx = _vm.SettingsVm.AutoIntervalSource.IndexOf(_vm.SettingsVm.SelectedAutoInterval);
                    AutoOffPopup.SelectItem(_autoOffNdx);
                }
            }
        }

        //strongly typed view accessor
        public new PrinterInformationView View
        {
            get
            {
                // The cast throws if the loaded root view is not a PrinterInformationView.
                return (PrinterInformationView)base.View;
            }
        }

        #region OnClick for PopupListItem

        /// <summary>
        /// One action serves all three popups; the popup's Identifier chooses the branch, and any
        /// other identifier is ignored.
        /// </summary>
        [Action("PopupItem_Selected:")]
        void PopupItem_Selected(NSObject sender)
        {
            NSPopUpButton popup = sender as NSPopUpButton;
            if (popup != null)
            {
                string trackingIdentifier = popup.Identifier;
                // IndexOfSelectedItem is -1 when nothing is selected, and the bounds checks below
                // handle that case.
                int selectedRowNdx = (int)popup.IndexOfSelectedItem;

                if (trackingIdentifier.Equals("LanguagePopupId"))
                {
                    // The alert strings are stored before the view model is told, so a save dialog
                    // that opens afterwards shows this popup's text.
                    _alertTitle = InfoResourceInstance.GetString("SetLanguage_Title");
                    _alertText = InfoResourceInstance.GetString("SetLanguage_Body");

                    // Out-of-range indexes skip the assignment: with 3 languages, index 3 leaves
                    // SelectedLang unchanged, yet 3 is still stored and passed to the handlers.
                    if (selectedRowNdx >= 0 && _vm.SettingsVm.LanguagesSource.Count > selectedRowNdx)
                    {
                        _vm.SettingsVm.SelectedLang = _vm.SettingsVm.LanguagesSource[selectedRowNdx];
                    }

                    _languageNdx = selectedRowNdx;
                    // SelectedLang is set first, then the change handler runs, then the
                    // drop-down-closed handler.
                    _vm.HandleLanguageChanged(selectedRowNdx);
                    _vm.Handle_Lang_DropDownClosed();
                }
                else if (trackingIdentifier.Equals("RegionPopupId"))
                {
                    _alertTitle = InfoResourceInstance.GetString("SetCountry_Title");
                    _alertText = InfoResourceInstance.GetString("SetCountry_Body");

                    if (selectedRowNdx >= 0 && _vm.SettingsVm.CountriesSource.Count > selectedRowNdx)
                    {
                        _vm.SettingsVm.SelectedCountryAndRegion = _vm.SettingsVm.CountriesSource[selectedRowNdx];
                    }

                    _regionNdx = selectedRowNdx;
                    // Same order as the language branch: selected value, then change handler, then
                    // close handler.
                    _vm.HandleCountryChanged(selectedRowNdx);
                    _vm.Handle_CountryRegion_DropDownClosed();
                }
                else if (trackingIdentifier.Equals("AutoOffPopupId"))
                {
                    _alertTitle = InfoResourceInstance.GetString("AutoOff_Title");
                    _alertText = InfoResourceInstance.GetString("AutoOff_Body");

                    if (selectedRowNdx >= 0 && _vm.SettingsVm.AutoIntervalSource.Count > selectedRowNdx)
                    {
                        _vm.SettingsVm.SelectedAutoInterval = _vm.SettingsVm.AutoIntervalSource[selectedRowNdx];
                    }

                    _autoOffNdx = selectedRowNdx;
                    // Same order again for the auto-off interval.
                    _vm.HandleAutoOffChanged(selectedRowNdx);
                    _vm.Handle_AutoInterval_DropDownClosed();
                }
            }
        }

        #endregion

    }
}
