/*
 * Holds the editable state of one Smart Task and keeps the destination list summaries and the main
 * view model's Done button in step with it. UpdateFromShortcut loads a shortcut and refreshes all
 * three list items; UpdateToShortcut writes the edits back, building new document handling from
 * the OCR choices. Each Update...DestinationProperties call pushes selection into the destinations
 * and rebuilds its item through UpdateListItem. The string selectors translate between display
 * texts and enum values through the shortcuts manager's dictionaries.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SmartTasks.Utils;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Storage;
using IXVEVO.MosaicService;
using IXVEVO.SmartTasks;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// <summary>
    /// The Smart Task being created or edited: its title, a copy of its destinations, its file
    /// handling, and the destination list (print, e-mail, save to) that sums each one up. It can
    /// be saved once it has a destination.
    /// </summary>
    public class SmartTaskViewModel : BindableBase
    {
        /// <summary>
        /// Shared with the main view model, which holds the recipients text, the repository
        /// connection call and the Done button state this class writes.
        /// </summary>
        private readonly SmartTasksMainViewModel _stmainVm;
        private readonly IShortcutsManager _shortcutsManager;
        private readonly IResourceInstance _resourceInstance;
        private string _selectedShortcutTitle;
        private DestinationListItem _selectedDestinationListItem;
        private bool _isPrintSelected;
        private bool _isEmailSelected;

        public SmartTaskViewModel(SmartTasksMainViewModel stmainVm, IShortcutsManager shortcutsManager, IResourceInstance resourceInstance)
        {
            _stmainVm = stmainVm;
            _shortcutsManager = shortcutsManager;
            _resourceInstance = resourceInstance;
            // Created once in a fixed order; UpdateListItem looks items up by ItemName with First,
            // so removing one would make its update throw.
            DestinationList = new ObservableCollection<DestinationListItem>
            {
                new DestinationListItem<PrintDestination> { ItemName = DestinationListItemId.Print, Title = resourceInstance?.GetString("DestinationList_Print") },
                new DestinationListItem<EmailDestination> { ItemName = DestinationListItemId.Email, Title = resourceInstance?.GetString("DestinationList_Email") },
                new DestinationListItem<SaveToDestination> { ItemName = DestinationListItemId.SaveTo, Title = resourceInstance?.GetString("DestinationList_SaveTo") }
            };
            // Runs after the list exists, so a new instance always has a non-null
            // SelectedShortcutDestinations for the selectors below.
            InitializeDestinations();
        }

        public ObservableCollection<DestinationListItem> DestinationList { get; }

        public DestinationListItem SelectedDestinationListItem
        {
            get => _selectedDestinationListItem;
            set => SetProperty(ref _selectedDestinationListItem, value);
        }

        public string SelectedShortcutTitle
        {
            get => _selectedShortcutTitle;
            set => SetProperty(ref _selectedShortcutTitle, value);
        }

        public string SelectedShortcutUuid { get; set; }

        public string SelectedShortcutBaseFileName { get; set; }

        public DestinationViewModel SelectedShortcutDestinations { get; private set; }

        public bool IsPrintSelected
        {
            get => _isPrintSelected;
            set => SetProperty(ref _isPrintSelected, value);
        }

        public bool IsEmailSelected
        {
            get => _isEmailSelected;
            set => SetProperty(ref _isEmailSelected, value);
        }

        public bool IsOcrEnabled { get; set; }

        public bool IsSmartNameEnabled { get; set; }

        public OcrDocumentTypes SelectedOcrFileType { get; set; }

        public OcrLanguages SelectedOcrLanguage { get; set; }

        public DefaultDocumentTypes SelectedDefaultFileType { get; set; }

        /// <summary>
        /// While set, turning a cloud repository on connects to it.
        /// </summary>
        public bool DoConnect { get; set; }

        /// <summary>
        /// The print colour by its text in the main view model's PrintColorList.
        /// </summary>
        public string SelectedPrintColor
        {
            // Reverse lookup: takes the first text whose dictionary value equals the current
            // colour, compared as ints; no match gives null.
            get => _shortcutsManager.ColorCollectionDict.FirstOrDefault(t => (int)t.Value == (int)SelectedShortcutDestinations.Print.Color).Key;
            // Indexes the dictionary directly, so the text set must be one of its keys.
            set => SelectedShortcutDestinations.Print.Color = (PrintConfigColor)_shortcutsManager.ColorCollectionDict[value];
        }

        /// <summary>
        /// The two-sided printing by its text in the main view model's PrintDuplexList.
        /// </summary>
        public string SelectedPrintDuplex
        {
            // Same pattern as the colour: int comparison of the duplex value, null when unmatched,
            // and the setter needs a text that is a key.
            get => _shortcutsManager.DuplexCollectionDict.FirstOrDefault(t => (int)t.Value == (int)SelectedShortcutDestinations.Print.Duplex).Key;
            set => SelectedShortcutDestinations.Print.Duplex = (PrintConfigPrintDuplex)_shortcutsManager.DuplexCollectionDict[value];
        }

        /// <summary>
        /// The file type by its text in the main view model's DefaultFileTypeList.
        /// </summary>
        public string SelectedFileType
        {
            get => _shortcutsManager.DefaultFileTypeCollectionDict.FirstOrDefault(t => t.Value == SelectedDefaultFileType).Key;
            set => SelectedDefaultFileType = _shortcutsManager.DefaultFileTypeCollectionDict[value];
        }

        /// <summary>
        /// New destinations, none selected; the repositories are the main view model's.
        /// </summary>
        public void InitializeDestinations()
        {
            // The whole object is replaced rather than a property changed, so the notification is
            // raised by hand after it.
            SelectedShortcutDestinations = new DestinationViewModel(_resourceInstance, _stmainVm);
            OnPropertyChanged(nameof(SelectedShortcutDestinations));
        }

        /// <summary>
        /// Takes the shortcut's values to edit, its destinations as a copy.
        /// </summary>
        public void UpdateFromShortcut(ShortcutViewModel shortcut)
        {
            SelectedShortcutTitle = shortcut.Title;
            SelectedShortcutUuid = shortcut.Uuid;
            SelectedShortcutBaseFileName = shortcut.BaseFileName;
            SelectedShortcutDestinations = new DestinationViewModel(shortcut.Destinations, _stmainVm);
            OnPropertyChanged(nameof(SelectedShortcutDestinations));
            // The flags are read back from the new destinations before the Update calls below,
            // which write them into the destinations again and refresh the list.
            IsPrintSelected = SelectedShortcutDestinations.Print.IsSelected;
            IsEmailSelected = SelectedShortcutDestinations.Email.IsSelected;
            // Example: two recipients a and b become the text "a, b", which the email list item
            // later shows.
            _stmainVm.SmartTaskRecipients = string.Join(", ", SelectedShortcutDestinations.Email.Recipients);

            var handling = shortcut.DocumentHandling;
            IsOcrEnabled = handling.IsEnabledOcr;
            // IsSmartNameEnabled is true exactly when the stored value is PrintOff, and
            // UpdateToShortcut maps it back the same way, so a round trip keeps it.
            IsSmartNameEnabled = handling.SmartName == OcrConfigSmartName.PrintOff;
            SelectedOcrFileType = _shortcutsManager.ConvertEnum(handling.OcrOutputFileType, OcrDocumentTypes.Pdf);
            // The shortcut's OCR language is used only while OCR is on; otherwise, and as the
            // conversion fallback, the manager's default locale is taken.
            SelectedOcrLanguage = handling.IsEnabledOcr ? _shortcutsManager.ConvertEnum(handling.OcrLanguage, _shortcutsManager.DefaultLocale) : _shortcutsManager.DefaultLocale;
            SelectedDefaultFileType = _shortcutsManager.ConvertEnum(handling.NonOcrOutputFileType, DefaultDocumentTypes.Pdf);

            // Run after every field above is set, since the summaries read the selection flags,
            // colour, duplex and recipients.
            UpdatePrintDestinationProperties();
            UpdateEmailDestinationProperties();
            UpdateSaveToDestinationProperties();
        }

        /// <summary>
        /// Gives the shortcut the values edited.
        /// </summary>
        public void UpdateToShortcut(ShortcutViewModel shortcut)
        {
            shortcut.Title = SelectedShortcutTitle;
            shortcut.BaseFileName = SelectedShortcutBaseFileName;
            shortcut.Destinations = SelectedShortcutDestinations;
            shortcut.DocumentHandling = new DocumentFileHandling
            {
                IsEnabledOcr = IsOcrEnabled,
                SmartName = IsOcrEnabled ? (IsSmartNameEnabled ? OcrConfigSmartName.PrintOff : OcrConfigSmartName.PrintOn) : (OcrConfigSmartName?)null,
                OcrOutputFileType = _shortcutsManager.ConvertEnum(SelectedOcrFileType, OcrConfigOcrOutputFileType.PDF),
                OcrLanguage = _shortcutsManager.ConvertEnum(SelectedOcrLanguage, OcrConfigOcrLanguage.en_US),
                NonOcrOutputFileType = IsOcrEnabled ? (SmartTaskFileType?)null : _shortcutsManager.ConvertEnum(SelectedDefaultFileType, SmartTaskFileType.PDF)
            };
        }

        public void UpdatePrintDestinationProperties()
        {
            var print = SelectedShortcutDestinations.Print;
            print.IsSelected = IsPrintSelected;
            // Example: Copies "1" picks the singular resource and "3" the plural; the copies value
            // is formatted into it, then the colour and duplex texts follow after commas.
            UpdateListItem(DestinationListItemId.Print, print.IsSelected,
                $"{string.Format(_resourceInstance.GetString(print.Copies == "1" ? "PrintCopy" : "PrintCopies"), print.Copies)}, {SelectedPrintColor}, {SelectedPrintDuplex}");
        }

        public void UpdateEmailDestinationProperties()
        {
            var email = SelectedShortcutDestinations.Email;
            email.IsSelected = IsEmailSelected;
            // The subtitle is the recipients text kept on the main view model, not a list read
            // from the destination.
            UpdateListItem(DestinationListItemId.Email, email.IsSelected, _stmainVm.SmartTaskRecipients);
        }

        public void UpdateSaveToDestinationProperties()
        {
            var saveTo = SelectedShortcutDestinations.SaveTo;
            // Unlike print and email, no flag is pushed here; the save-to selection is read as the
            // destinations already hold it.
            UpdateListItem(DestinationListItemId.SaveTo, saveTo.IsSelected, saveTo.DisplayName);
        }

        /// <summary>
        /// A repository turned on is connected while DoConnect is set, and turned off again where
        /// the user does not let Smart Tasks save there; turning one off needs nothing of the cloud.
        /// </summary>
        public async void ConnectRepoDestination(string destination, bool connect)
        {
            // Nothing happens when connect is false or DoConnect is clear. The method is async
            // void, so callers cannot await it and the callback may run after it returns.
            if (connect && DoConnect)
            {
                // The callback deselects a repository that did not connect and refreshes the
                // save-to summary in either case.
                await _stmainVm.ConnectRepositoryDestinationAsync(destination, connected =>
                {
                    if (!connected)
                    {
                        SelectedShortcutDestinations.SaveTo.SetCloudSelected(destination, false);
                    }
                    UpdateSaveToDestinationProperties();
                }, 0);
            }
        }

        /// <summary>
        /// The repositories the Smart Tasks service offers, named as Mosaic names them where it
        /// does; one the user has let Smart Tasks save to is connected.
        /// </summary>
        public Task<ObservableCollection<CloudDestinationType>> CreateRepositoryCollection(ObservableCollection<ServiceFeature> mosaicServices,
            ObservableCollection<SupportedRepositoryCapability> tenzingCapabilities, IHPFileSystem fileSystem, ISmartTaskHelper smartTaskHelper)
        {
            // Example: a capability of type T with a Mosaic feature named T shows that feature's
            // display name; without one, or with no Mosaic list, it shows T. Authorized
            // capabilities start as connected.
            var repositories = new ObservableCollection<CloudDestinationType>(tenzingCapabilities.Select(c => new CloudDestinationType(_stmainVm)
            {
                Destination = c.Type,
                DisplayName = mosaicServices?.FirstOrDefault(f => f.FeatureName == c.Type)?.DisplayName ?? c.Type,
                ConnectionState = c.IsAuthorized ? SmartTaskConstants.RepositoryConnectionState.Connected : SmartTaskConstants.RepositoryConnectionState.NotConnected
            }));
            return Task.FromResult(repositories);
        }

        private void UpdateListItem(string itemName, bool isSelected, string subTitle)
        {
            // First throws when no item has the name; the Update methods pass only the three names
            // set in the constructor.
            var item = DestinationList.First(i => i.ItemName == itemName);
            item.SubTitle = isSelected ? subTitle : null;
            item.ShowSubTitle = isSelected;
            item.ShowNotAdded = !isSelected;
            var destinations = SelectedShortcutDestinations;
            // Recomputed from all three destinations on every update, so Done is enabled exactly
            // while at least one is selected.
            _stmainVm.EnableDoneBtn = destinations.Print.IsSelected || destinations.Email.IsSelected || destinations.SaveTo.IsSelected;
        }
    }
}
