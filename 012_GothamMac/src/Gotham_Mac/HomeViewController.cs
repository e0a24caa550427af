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
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.SysUtils;

namespace Gotham_Mac
{
    /// <summary>
    /// The home page: the selected printer with its status, the printer picker (the user's printers)
    /// and the home tiles the application capabilities give for the printer, by group. A tile opens
    /// the page its command names.
    /// </summary>
    public class HomeViewController : BaseViewController
    {
        private readonly IApplicationCapabilitiesVm _appCaps;
        private readonly IShellTitleBar _titleBar;
        private readonly NSTextField _printerName = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _printerStatus = NSTextField.CreateLabel(string.Empty);
        private readonly NSPopUpButton _printers = new NSPopUpButton();
        private readonly NSView _tiles = new NSView();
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
            _appCaps.TilesPersonalizedMessage += async (sender, tiles) => await LoadTilesAsync();
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_printerName);
            View.AddSubview(_printerStatus);
            View.AddSubview(_printers);
            View.AddSubview(_tiles);
        }

        public override async void ViewWillAppear()
        {
            base.ViewWillAppear();
            await ReloadAsync();
        }

        /// <summary>
        /// Reads the user's printers into the picker and shows the selected one.
        /// </summary>
        private async Task ReloadAsync()
        {
            _logHelper.LogEnter();
            _rows = _deviceManager.AppUserDevices.OfType<SmartAppDeviceDataContract>()
                .Select(d => PickerDeviceVm.GetNewDevice(d, _deviceManager, null, _connectionHelper, logHelper: _logHelper)).ToList();
            _printers.RemoveAllItems();
            _printers.AddItems(_rows.Select(r => $"{r.ModelName} [{r.AddressString}]").ToArray());
            var selected = _rows.FirstOrDefault(r => r.DeviceModel.Equals(_deviceManager.SelectedItem));
            _printers.SelectItem(_rows.IndexOf(selected));
            SelectedDevice = selected == null ? null : new PickerDeviceModel(selected);
            _printerName.StringValue = selected?.DisplayName ?? string.Empty;
            _printerStatus.StringValue = string.Empty;
            if (selected != null)
            {
                await selected.Initialize();
                _printerStatus.StringValue = (string)new StatusToStringConverter().Convert(selected.CompositeStatusVm, typeof(string), null);
            }
            await LoadTilesAsync();
            _logHelper.LogExit(selected?.ToString());
        }

        private async Task LoadTilesAsync()
        {
            var groups = await _appCaps.GetListAvailableGroups(SelectedDevice?.Device);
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
            var index = (int)_printers.IndexOfSelectedItem;
            if (index < 0 || index >= _rows.Count)
            {
                return;
            }
            _deviceManager.SelectedItem = _rows[index].DeviceModel;
            await _deviceManager.SaveApplicationDevicesAsync();
            await ReloadAsync();
        }
    }
}
