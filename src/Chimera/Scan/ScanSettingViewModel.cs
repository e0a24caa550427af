using System.Collections.Generic;
using System.Linq;
using Chimera.Discovery.DataModel;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace Chimera.Scan
{
    /// <summary>
    /// The scan settings the user chooses, and what the scanner offers to choose from. The source,
    /// page size and resolution choices write through to Settings.
    /// </summary>
    public class ScanSettingViewModel : BindableBase
    {
        private readonly IResourceInstance _resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.ScanCapture);
        private int _userSourceSelection = (int)InputPaperSource.Flatbed;
        private int _userPageSizeSelectionMacUsb;
        private List<string> _macUsbPageSizeCollection;
        private List<int> _resolutionCollection;
        private bool _isDuplexSupported;

        public ScanSettings Settings { get; set; } = new ScanSettings();

        public ScannerCapabilities ScannerCapabilities { get; set; } = new ScannerCapabilities();

        /// <summary>
        /// The page sizes offered, each with the resource id of its name.
        /// </summary>
        public Dictionary<ScanPageSize, string> DictDisplayPageSizeMac { get; } = new Dictionary<ScanPageSize, string>();

        /// <summary>
        /// The source chosen, as an InputPaperSource value.
        /// </summary>
        public int UserSourceSelection
        {
            get { return _userSourceSelection; }
            set
            {
                Settings.PaperSource = (InputPaperSource)value;
                SetProperty(ref _userSourceSelection, value);
            }
        }

        /// <summary>
        /// 1 scans both sides of each sheet in the feeder, 0 the front only.
        /// </summary>
        public int UserAdfOptionSelection { get; set; }

        public bool IsDuplexSupported
        {
            get { return _isDuplexSupported; }
            set { SetProperty(ref _isDuplexSupported, value); }
        }

        /// <summary>
        /// The names of the page sizes the selected source offers.
        /// </summary>
        public List<string> MacUsbPageSizeCollection
        {
            get { return _macUsbPageSizeCollection; }
            set
            {
                SetProperty(ref _macUsbPageSizeCollection, value);
                ApplyPageSize();
            }
        }

        /// <summary>
        /// The place of the chosen page size in MacUsbPageSizeCollection.
        /// </summary>
        public int UserPageSizeSelectionMacUsb
        {
            get { return _userPageSizeSelectionMacUsb; }
            set
            {
                SetProperty(ref _userPageSizeSelectionMacUsb, value);
                ApplyPageSize();
            }
        }

        /// <summary>
        /// The resolutions (dpi) the selected source offers; set to null, it is read anew from the
        /// scanner's capabilities.
        /// </summary>
        public List<int> ResolutionCollection
        {
            get
            {
                var offered = Settings.PaperSource == InputPaperSource.AutoDocumentFeeder ? ScannerCapabilities.supportedAdfResolutions : ScannerCapabilities.supportedFlatbedResolutions;
                return _resolutionCollection ?? offered?.Select(r => r.x).ToList() ?? new List<int>();
            }
            set
            {
                _resolutionCollection = value;
                OnPropertyChanged();
            }
        }

        private void ApplyPageSize()
        {
            var name = _macUsbPageSizeCollection?.ElementAtOrDefault(_userPageSizeSelectionMacUsb);
            foreach (var size in DictDisplayPageSizeMac.Where(s => name != null && (_resources?.GetString(s.Value) ?? s.Value) == name))
            {
                Settings.PageSize = size.Key;
            }
        }
    }
}
