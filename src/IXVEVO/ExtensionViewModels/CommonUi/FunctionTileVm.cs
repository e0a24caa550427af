/*
 * Bindable counterpart of a FunctionTile for a settings view. One constructor copies the tile's
 * fields except IsToggleHidden; the other builds an instance from explicit values. IsToggleEnabled
 * resolves the effective state the same way FunctionTile does, from the user override when set and
 * otherwise from the default, and logs each read and change through the optional Logger. Title,
 * Description, IsToggleHidden and IsToggleEnabled notify bindings; the remaining properties are
 * plain.
 */
using IXVEVO.Jarvis.Logger;


namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class FunctionTileVm : BindableBase
    {
        private bool _isToggleHidden;
        private bool _isToggleEnabled;
        private string _title;
        private string _description;

        public FunctionTileVm()
        {
        }

        /// <summary>
        /// With a null tile only Logger is set, and every other member keeps its default.
        /// </summary>
        public FunctionTileVm(FunctionTile tile, ILogHelper logger)
        {
            if (tile != null)
            {
                SortId = tile.SortId;
                IsFeatureEnabledByDefault = tile.IsFeatureEnabledByDefault;
                IsFeatureEnabledByUser = tile.IsFeatureEnabledByUser;
                IsFeatureChangedByUser = tile.IsFeatureChangedByUser;
                ResourceId = tile.ResourceId;
                IsService = tile.IsService;
                HidePerRegion = tile.HidePerRegion;
                HideInPersonalize = tile.HideInPersonalize;
                Title = tile.Title;
                Description = tile.Description;
                TileColor = tile.TileColor;
                TileImage = tile.TileImage;
                TileGlyph = tile.TileGlyph;
                TextColor = tile.TextColor;
            }
            Logger = logger;
        }

        /// <summary>
        /// Logger stays null here, so IsToggleEnabled reads and changes are not logged until Logger
        /// is assigned.
        /// </summary>
        public FunctionTileVm(string sortId, bool isEnabled, string resourceId = null, bool isService = false,
                bool hidePerRegion = false, bool hideInPersonalize = false, bool dragNotAllowed = false,
                string localizedTitle = null, string localizedDescription = null)
        {
            SortId = sortId;
            IsFeatureEnabledByDefault = isEnabled;
            ResourceId = resourceId;
            IsService = isService;
            HidePerRegion = hidePerRegion;
            HideInPersonalize = hideInPersonalize;
            Title = localizedTitle;
            Description = localizedDescription;
        }

        public string SortId { get; private set; }
        public  bool IsFeatureEnabledByDefault { get; private set; }
        public bool IsFeatureChangedByUser { get; set; }
        public bool IsFeatureEnabledByUser { get; set; }
        public string ResourceId { get; private set; }
        public bool IsService { get; private set; }
        public bool HidePerRegion { get; private set; }
        public bool HideInPersonalize { get; private set; }

        public string TextColor { get; set; }
        public string TileColor { get; set; }
        public string TileGlyph { get; set; }
        public bool TileImage { get; set; }
        
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged;
        /// Description and IsToggleHidden behave the same way.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public bool IsToggleHidden
        {
            get { return _isToggleHidden; }
            set
            {
                _isToggleHidden = value;
                OnPropertyChanged("IsToggleHidden");
            }
        }

        /// <summary>
        /// The getter writes a DIAG line on each read when Logger is set, so every binding refresh
        /// and every ToString call adds a log entry.
        /// </summary>
        public bool IsToggleEnabled
        {
            get
            {
                if (IsFeatureChangedByUser)
                    _isToggleEnabled = IsFeatureEnabledByUser;
                else
                    _isToggleEnabled = IsFeatureEnabledByDefault;

                Logger?.LogInfo(LogLevel.DIAG, $"{SortId} IsFeatureChangedByUser:{IsFeatureChangedByUser}, IsFeatureEnabledByDefault:{IsFeatureEnabledByDefault} IsFeatureEnabledByUser:{IsFeatureEnabledByUser}");
                return _isToggleEnabled;
            }
            set
            {
                // Compares with the value cached at the last read. Only a difference writes the
                // user flags and notifies; IsFeatureEnabledByUser and IsFeatureChangedByUser
                // themselves raise no notification.
                if (value != _isToggleEnabled)
                {
                    IsFeatureEnabledByUser = value;
                    IsFeatureChangedByUser = true;
                    Logger?.LogInfo(LogLevel.DIAG, $"{SortId} IsFeatureEnabledByUser changed old value:{_isToggleEnabled}, new value IsFeatureEnabledByUser:{value} IsFeatureChangedByUser:{IsFeatureChangedByUser}");
                    _isToggleEnabled = value;
                    OnPropertyChanged("IsToggleEnabled");
                }
            }
        }

        public ILogHelper Logger { get; set; }

        public override string ToString()
        {
            return "FunctionTileVm:(" + SortId + "):(" + (IsToggleEnabled ? "ON" : "OFF") + ") res:" + ResourceId +
                    " title:" + Title + " desc:" + Description + " "
                    + $"def:{(IsFeatureEnabledByDefault ? "ON" : "OFF")} serv:{IsService} reg:{HidePerRegion} hidePers:{HideInPersonalize}" +
                    "usr:" + (IsFeatureEnabledByUser ? "ON" : "OFF") + " "
                    + (IsToggleHidden ? "Hide" : "Show");
        }
    }
}
