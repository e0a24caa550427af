/*
 * Describes a function tile shown for a device. It holds the tile's command, page, sort key, size,
 * colors and image size. It also holds flags for attention, lock, enabled state and association.
 */
using System;
using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public interface IDeviceFunctionVm 
    {
        Uri Icon { get; }
        string Title { get; }
        IExtensionCommand Command { get; set; }
        AppItem AppItem { get; }
        PageId PageId { get; }
        string SortId { get; }
        string TileGlyph { get; }
        bool IsAssociated { get; }
        int TileWidth { get; }
        int TileHeight { get; }
        string TileOpacity { get; }
        bool AttentionFlag { get; set; }
        bool EnableSeparator { get; }
        string TileColor { get; }
        bool TileImage { get; set; }
        string TextColor { get; }
        int ImageWidth { get; }
        int ImageHeight { get; }
        bool Enabled { get; set; }
        string Foreground { get; set; }
        bool GreyTitleIfOfflineDevice { get; }
        bool IsLocked { get; set; }
        /// <summary>
        /// Takes state from another tile view model and a device.
        /// </summary>
        void UpdateFrom(IDeviceFunctionVm other, DeviceDataContract device);
    }
}
