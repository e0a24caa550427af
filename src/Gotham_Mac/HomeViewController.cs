/*
 * Builds the home page around the device manager's selected printer. ViewWillAppear starts
 * ReloadAsync and keeps its task in Loaded. ReloadAsync rebuilds the picker rows from the user's
 * printers, shows the selected printer's name and status, rebuilds the tiles through
 * LoadTilesAsync, and then appends the setup-mode printers found nearby. Picking one of the user's
 * printers saves the new selection and reloads. Picking a setup-mode printer, or pressing Add
 * Printer, navigates to the printer setup through the title bar. The tiles are also rebuilt when
 * the capabilities raise TilesPersonalizedMessage or the cloud queue calls
 * ReloadBottomTileCloudQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using DevicePicker;
using Gotham_Common;
using IXVEVO.CoreVm;
using IXVEVO.CoreVm.Converters;
using IXVEVO.ExtensionsVm.OobeSetup.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;

namespace Gotham_Mac
{
    /// <summary>
    /// The home page: the selected printer with its status, the printer picker (the user's printers,
    /// then the printers in setup mode around) with its Add Printer, and the home tiles the
    /// application capabilities give for the printer, by group. A tile opens the page its command
    /// names; a printer in setup mode chosen, or Add Printer, starts the printer setup.
    /// </summary>
    public class HomeViewController : BaseViewController
    {
        private readonly IApplicationCapabilitiesVm _appCaps;
        private readonly IShellTitleBar _titleBar;
        private readonly NSTextField _printerName = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _printerStatus = NSTextField.CreateLabel(string.Empty);
        private readonly NSPopUpButton _printers = new NSPopUpButton();
        private readonly NSView _tiles = new NSView();
        private readonly NSButton _addPrinter;
        /// <summary>
        /// Holds the picker's entries in the same order as the popup's items, so a popup index is
        /// also a row index. Each reload replaces this with a new list.
        /// </summary>
        private List<PickerDeviceVm> _rows = new List<PickerDeviceVm>();

        public HomeViewController(IApplicationCapabilitiesVm appCaps, IShellTitleBar titleBar)
        {
            _appCaps = appCaps;
            _titleBar = titleBar;
            Name = SystemInfoStatic.GetAppName();
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.NSToolbarFlexibleSpaceItem, ToolbarItem.Title, ToolbarItem.NSToolbarFlexibleSpaceItem };
            _printerName.Identifier = "Printer";
            _printerStatus.Identifier = "Status";
            _printers.Identifier = "Printers";
            _tiles.Identifier = "Tiles";
            _printers.Activated += Printers_Activated;
            _addPrinter = NSButton.CreateButton(HPResourceInstance.Abstractions.ResourceModule.GetRegisteredInstance(HPResourceInstance.Abstractions.ResourceModuleId.Default).GetString("AddPrinter.Content"),
                () => StartSetup(new OobeExtCommandEventArgs { LaunchFrom = OobeLaunchFrom.DPEntryPoint.ToString(), CanCreateOwsSession = true }));
            _addPrinter.Identifier = "AddPrinter";
            // The tiles are rebuilt from the capabilities on this event; the tiles the event
            // passes are not used.
            _appCaps.TilesPersonalizedMessage += async (sender, tiles) => await LoadTilesAsync();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_printerName);
            View.AddSubview(_printerStatus);
            View.AddSubview(_printers);
            View.AddSubview(_addPrinter);
            View.AddSubview(_tiles);
        }

        /// <summary>
        /// Done once the page shows the selected printer and its tiles.
        /// </summary>
        public Task Loaded { get; private set; } = Task.CompletedTask;

        public override async void ViewWillAppear()
        {
            base.ViewWillAppear();
            // Loaded is replaced before it is awaited, so callers waiting on it wait for this
            // reload rather than an earlier one.
            Loaded = ReloadAsync();
            await Loaded;
        }

        /// <summary>
        /// Reads the user's printers into the picker and shows the selected one.
        /// </summary>
        private async Task ReloadAsync()
        {
            _logHelper.LogEnter();
            // Only SmartAppDeviceDataContract devices become rows; other kinds of device in
            // AppUserDevices are not shown.
            _rows = _deviceManager.AppUserDevices.OfType<SmartAppDeviceDataContract>()
                .Select(d => PickerDeviceVm.GetNewDevice(d, _deviceManager, null, _connectionHelper, logHelper: _logHelper)).ToList();
            _printers.RemoveAllItems();
            _printers.AddItems(_rows.Select(r => $"{r.ModelName} [{r.AddressString}]").ToArray());
            var selected = _rows.FirstOrDefault(r => r.DeviceModel.Equals(_deviceManager.SelectedItem));
            // With no match, IndexOf gives -1, which leaves the popup with no selected item.
            _printers.SelectItem(_rows.IndexOf(selected));
            SelectedDevice = selected == null ? null : new PickerDeviceModel(selected);
            _printerName.StringValue = selected?.DisplayName ?? string.Empty;
            // The status is cleared first so a stale status never shows while the new one loads;
            // with no selected printer it stays empty.
            _printerStatus.StringValue = string.Empty;
            if (selected != null)
            {
                await selected.Initialize();
                _printerStatus.StringValue = (string)new StatusToStringConverter().Convert(selected.CompositeStatusVm, typeof(string), null);
            }
            await LoadTilesAsync();
            // The list is remembered before the slow setup-mode search. If another reload replaces
            // _rows in the meantime, the stale results are dropped so the rows and popup items
            // stay aligned.
            var rows = _rows;
            var setupMode = await SetupModePrinters();
            if (rows == _rows)
            {
                _rows.AddRange(setupMode);
                _printers.AddItems(setupMode.Select(r => $"{r.ModelName} [{r.AddressString}]").ToArray());
            }
            _logHelper.LogExit(selected?.ToString());
        }

        private async Task LoadTilesAsync()
        {
            // With no selected printer, a null device is passed.
            var groups = await _appCaps.GetListAvailableGroups(SelectedDevice?.Device);
            // Old tiles and group labels are removed first, so repeated calls do not pile them up.
            foreach (var old in _tiles.Subviews)
            {
                old.RemoveFromSuperview();
            }
            foreach (var group in groups)
            {
                _tiles.AddSubview(NSTextField.CreateLabel(group.Title));
                foreach (var function in group.Items)
                {
                    var tile = new NSButton
                    {
                        Identifier = function.SortId,
                        Title = function.Title,
                        Enabled = function.TileOpacity != "0.3",
                        AlphaValue = function.GreyTitleIfOfflineDevice && SelectedDevice?.IsOnline != true ? 0.5f : 1
                    };
                    // Each handler captures its own function, so every tile navigates to its own
                    // page and command.
                    tile.Activated += (sender, e) => _titleBar.NavigateTo(function.PageId, function.Command);
                    _tiles.AddSubview(tile);
                }
            }
        }

        /// <summary>
        /// Follows the cloud queue page's ReloadBottomTileCloudQueueEvent: the tiles again.
        /// </summary>
        public async void ReloadBottomTileCloudQueue(object sender, EventArgs e)
        {
            await LoadTilesAsync();
        }

        private async void Printers_Activated(object sender, EventArgs e)
        {
            // Guards against no selection (-1) and against any index beyond the rows.
            var index = (int)_printers.IndexOfSelectedItem;
            if (index < 0 || index >= _rows.Count)
            {
                return;
            }
            // A setup-mode row never becomes the selected printer; it starts the setup and leaves
            // the selection unchanged.
            if (_rows[index].IsBeaconingDevice)
            {
                StartSetup(new OobeExtCommandEventArgs
                {
                    LaunchFrom = OobeLaunchFrom.DPBeaconingClickedEntry.ToString(),
                    BeaconingDevicePicked = _rows[index].BeaconingPrinter,
                    CanCreateOwsSession = true
                });
                return;
            }
            _deviceManager.SelectedItem = _rows[index].DeviceModel;
            // Saved before reloading, so the new selection persists even if the reload fails.
            await _deviceManager.SaveApplicationDevicesAsync();
            await ReloadAsync();
        }

        /// <summary>
        /// The printers in setup mode around, with their Bluetooth LE beacons, each shown by its setup
        /// network.
        /// </summary>
        private async Task<List<PickerDeviceVm>> SetupModePrinters()
        {
            var setupUtils = new IXVEVO.SetupUtils.SetupUtils(_deviceManager, _connectionHelper, _logHelper);
            // The BLE search runs only when this first search found printers, and lack of BLE
            // support is logged rather than thrown.
            var found = await setupUtils.FindBeaconingPrinters(null);
            try
            {
                if (found.Count > 0)
                {
                    await setupUtils.FindBeaconingBlePrinters(found);
                }
            }
            catch (NotSupportedException e)
            {
                _logHelper.LogException("BLE not supported", e);
            }
            return found.Select(d =>
            {
                var row = PickerDeviceVm.GetNewDevice(d, _deviceManager, null, _connectionHelper, logHelper: _logHelper);
                row.IsBeaconingDevice = true;
                row.BeaconingPrinter = d;
                // The address is replaced with the setup network's SSID, so the picker shows
                // "model [setup network]".
                row.AddressString = d.Discovery.WiFi.Ssid;
                return row;
            }).ToList();
        }

        private void StartSetup(OobeExtCommandEventArgs args)
        {
            _titleBar.NavigateTo(PageId.OobeInitialize, args);
        }
    }
}
