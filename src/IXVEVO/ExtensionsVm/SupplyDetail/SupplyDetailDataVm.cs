/*
 * Holds the display state for one printer supply. The constructor checks its three dependencies,
 * stores them, runs UpdateSupplyLevels on the wrapped supply record, then copies the tri-color,
 * outline and recharge values from the wrapper. UpdateSupplyLevels stores the record and takes the
 * name and type from it. It replaces them with resource strings when the supply code or type text
 * matches a known case, and joins the supported list into one string. The letter, icons,
 * visibility flags and warning image are rebuilt only when the level or state differs from the
 * stored one. SupplyLongName is computed from the name and type, so both of their setters also
 * announce it.
 */
using System;
using System.IO;
using IXVEVO.CoreVm;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.SupplyDetail
{
    /// <summary>
    /// Shows one supply. The name and type strings are rebuilt from SupplyData on every
    /// UpdateSupplyLevels call; the letter, icons and visibility flags whenever it sees a new
    /// level or state.
    /// </summary>
    public class SupplyDetailDataVm : BindableBase, ISupplyDetailDataVm
    {
        /// <summary>
        /// Starts at -10 so the first UpdateSupplyLevels call enters the refresh block, unless the
        /// incoming level is also -10 and the state is IN_S_OK.
        /// </summary>
        private int _supplyLevel = -10;
        private StatusType _supplyState = StatusType.IN_S_OK;
        private Stream _warningImage;
        private string _supplyName;
        private string _supplyType;
        private Stream _supportedIcon;
        private Stream _instantInkIcon;
        private bool _showSupportedInks;
        private bool _showInstalledInk;
        private SupplyData _supplyData;
        private readonly ICommonUiHelper _commonUiHelper;
        private readonly IResourceInstance _resourceInstance;
        private SupplyStatusOutlineEnum _supplyOutline;
        private int _numRechargesAllowed;
        private bool _isPartOfTriColorSet;

        public SupplyData SupplyDataModel 
        {
            get
            {
                return _supplyData;
            }

            set
            {
                SetProperty(ref _supplyData, value);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notice. UpdateSupplyLevels rebuilds it only when the
        /// incoming supported list is not null; otherwise the previous text stays.
        /// </summary>
        public string SupportedSupplyString { get; set; }

        public StatusType SupplyState
        {
            get { return _supplyState; }
            set { SetProperty(ref _supplyState, value); }
        }

        public Stream WarningImage
        {
            get { return _warningImage; }
            set { SetProperty(ref _warningImage, value); }
        }

        public int SupplyLevel
        {
            get { return _supplyLevel; }
            // Assigns directly and always raises a change notice, whether or not the value
            // differs.
            set { _supplyLevel = value; OnPropertyChanged(); }
        }

        public string Letter { get; set; }

        public string SupplyName
        {
            get { return _supplyName; }
            // SupplyLongName has no field of its own, so changing the name must also announce it;
            // the same holds in the SupplyType setter.
            set { SetProperty(ref _supplyName, value); OnPropertyChanged("SupplyLongName"); }
        }
        public string SupplyType
        {
            get { return _supplyType; }
            set { SetProperty(ref _supplyType, value); OnPropertyChanged("SupplyLongName"); }
        }
  
        public string SupplyLongName
        {
            // For name "Black" and type "Cartridge" this gives "Black Cartridge"; a null part
            // concatenates as empty text, leaving a stray space.
            get { return SupplyName + " " + SupplyType; }
        }

        public Stream SupportedInkAsset
        {
            get { return _supportedIcon; }
            set { SetProperty(ref _supportedIcon, value); }
        }

        public Stream InstantInkAsset
        {
            get { return _instantInkIcon; }
            set { SetProperty(ref _instantInkIcon, value); }
        }

        public bool ShowInstalledInk
        {
            get { return _showInstalledInk; }
            set { SetProperty(ref _showInstalledInk, value); }
        }

        /// <summary>
        /// Only UpdateSupplyLevels assigns this, setting it to true for a subscription supply; it
        /// raises no change notice.
        /// </summary>
        public bool IsInstantInk { get; set; }

        public bool ShowSupportedInks
        {
            get { return _showSupportedInks; }
            set { SetProperty(ref _showSupportedInks, value); }
        }

        public SupplyStatusOutlineEnum SupplyOutline { get { return _supplyOutline; } set { _supplyOutline = value; OnPropertyChanged(); } }
        public int NumRechargesAllowed { get { return _numRechargesAllowed; } set { _numRechargesAllowed = value; OnPropertyChanged(); } }
        public bool IsPartOfTriColorSet { get { return _isPartOfTriColorSet; } set { _isPartOfTriColorSet = value; OnPropertyChanged(); } }
     
        /// <summary>
        /// Reads _supplyData, so it must run after the record is stored. Supply codes outside the
        /// switch keep whatever SupplyName already holds, which in UpdateSupplyLevels is the raw
        /// name from the record.
        /// </summary>
        private void GetSupplyLocalizedStrings()
        {
            switch (_supplyData.SupplyCode)
            {
                case SupplyCodes.BLACK:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Black");
                    break;
                case SupplyCodes.YELLOW:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Yellow");
                    break;
                case SupplyCodes.CYAN:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Cyan");
                    break;
                case SupplyCodes.MAGENTA:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Magenta");
                    break;
                case SupplyCodes.PHOTO:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Photo");
                    break;
                case SupplyCodes.TRICOLOR:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Tri-color");
                    break;
                case SupplyCodes.MATTE_BLACK:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Matte-Black-color");
                    break;
                case SupplyCodes.CHROMATIC_RED:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Chromatic-Red-color");
                    break;
                case SupplyCodes.CHROMATIC_BLUE:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Chromatic-Blue-color");
                    break;
                case SupplyCodes.CHROMATIC_GREEN:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Chromatic-Green-color");
                    break;
                case SupplyCodes.GRAY:
                    SupplyName = _resourceInstance.GetString("SupplyDetail_Gray-color");
                    break;
            }

            if (_supplyData.SupplyType != null)
            {
                // Case-insensitive substring test with "ink" checked first: "InkCartridge" gives
                // the cartridge string and "Toner" gives the toner cartridge string. Text matching
                // neither, or a null type, leaves the raw SupplyType in place.
                if (_supplyData.SupplyType.ToLowerInvariant().Contains("ink"))
                {
                    SupplyType = _resourceInstance.GetString("SupplyDetail_Cartridge");
                }
                else if (_supplyData.SupplyType.ToLowerInvariant().Contains("toner"))
                {
                    SupplyType = _resourceInstance.GetString("SupplyDetail_TonerCartridge");
                }
            }
        }
        /// <summary>
        /// Checks dependencies in the order helper, resource instance, supply wrapper, and throws
        /// ArgumentNullException for the first null one.
        /// </summary>
        public SupplyDetailDataVm(SupplyDataVm supplyData, ICommonUiHelper commonUiHelper, IResourceInstance resourceInstance)
        {
            if (commonUiHelper == null)
            {
                throw new ArgumentNullException("commonUiHelper");
            }
            if (resourceInstance == null)
            {
                throw new ArgumentNullException("resourceInstance");
            }
            if (supplyData == null)
            {
                throw new ArgumentNullException("supplyData");
            }

            // Both fields must be set before UpdateSupplyLevels, which uses the resource instance
            // for strings and the helper for graphic assets.
            _resourceInstance = resourceInstance;
            _commonUiHelper = commonUiHelper;
            UpdateSupplyLevels(supplyData.Supply);
            IsPartOfTriColorSet = supplyData.IsPartOfTriColorSet;
            SupplyOutline = supplyData.SupplyOutline;
            NumRechargesAllowed = supplyData.NumRechargesAllowed;
        }

        public void UpdateSupplyLevels(SupplyData supplyData)
        {
            // Stored first because GetSupplyLocalizedStrings reads _supplyData rather than taking
            // the record as an argument; a null record throws on the next line.
            SupplyDataModel = supplyData;
            SupplyName = supplyData.SupplyName;
            SupplyType = supplyData.SupplyType;
            GetSupplyLocalizedStrings();
            bool stateChanged = _supplyState != supplyData.SupplyState;
            SupplyState = supplyData.SupplyState;

            if (supplyData.SupplySupportedList != null)
            {
                // Each entry is followed by ", " and the last separator is removed: ["A", "B"]
                // becomes "A, B, " and then "A, B". An empty list leaves the string null, which
                // the check below skips.
                SupportedSupplyString = null;
                foreach (var s in supplyData.SupplySupportedList)
                {
                    SupportedSupplyString += s;
                    SupportedSupplyString += ", ";
                }
                if (!string.IsNullOrEmpty(SupportedSupplyString))
                {
                    SupportedSupplyString = SupportedSupplyString.Remove(SupportedSupplyString.Length - 2);
                }
            }
            // The state change was recorded before SupplyState was assigned above.
            if (_supplyLevel != supplyData.SupplyLevel || stateChanged)
            {
                // An empty label code falls back to "U"; the label code must not be null, since
                // its Length is read.
                Letter =  supplyData.SupplyLabelCode.Length > 0 ? supplyData.SupplyLabelCode : "U";

                SupplyLevel = supplyData.SupplyLevel;
                // Reset to defaults first so icons and flags from an earlier call don't carry
                // over; the branches below only turn sections off or set assets.
                SupportedInkAsset = null;
                InstantInkAsset = null;
                ShowSupportedInks = true;
                ShowInstalledInk = true;

                // A subscription shows only the instant-ink icon and hides both the supported and
                // installed sections.
                if (supplyData.IsSubscription)
                {
                    InstantInkAsset = _commonUiHelper.GetGraphicAsset(Asset.InstantInk);
                    ShowSupportedInks = false;
                    ShowInstalledInk = false;
                    IsInstantInk = true;
                }
                
                // A missing or empty supported list hides that section and shows the
                // unknown-supplies icon, except for subscriptions, which already hid it.
                if (supplyData.SupplySupportedList == null || supplyData.SupplySupportedList.Count == 0)
                {
                    if (!supplyData.IsSubscription)
                    {
                        ShowSupportedInks = false;
                        SupportedInkAsset = _commonUiHelper.GetGraphicAsset(Asset.SuppliesUnknown);
                    }
                }
                
                // With no installed-supply information the installed section is hidden, even for
                // non-subscription supplies.
                if (supplyData.SupplyInstalled == null)
                {
                    ShowInstalledInk = false;
                }
               
                // _supplyState was already updated above, so the warning asset matches the new
                // state.
                WarningImage = _commonUiHelper.GetSupplyWarningAsset(_supplyState);
            }
        }
    }
}
